/*
 * A column-oriented table: its columns and each column's values, either typed or as strings.
 */
using System.Collections.Generic;

namespace Lanviza.Services
{
    public interface ITable
    {
        IEnumerable<TableColumn> Columns { get; }

        IEnumerable<T> GetValues<T>(TableColumn column);

        IEnumerable<string> GetValues(TableColumn column);
    }
}
