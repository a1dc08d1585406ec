/*
 * Builds procedure codes from a table, reading code, description, body part and views from the
 * chosen columns.
 */
using System.Collections.Generic;
using Lanviza.Config;

namespace Lanviza.Services
{
    public interface IImportProcedureCodes
    {
        IEnumerable<ProcedureCode> Import(ITable table, TableColumn codeColumn, TableColumn descriptionColumn,
                                          TableColumn bodyPartColumn, TableColumn viewsColumn);
    }
}
