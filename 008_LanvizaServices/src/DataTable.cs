/*
 * Wraps a DataFrame as an ITable. The column descriptors are built once, each holding its position
 * in the frame. Both value readers look up columns by that stored position, not by name.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Analysis;

namespace Lanviza.Services
{
    public class DataTable : ITable
    {
        private readonly DataFrame _table;

        public DataTable(DataFrame table)
        {
            this._table = table;
            this.Columns = table.Columns.Select((c, i) => new TableColumn(c.Name, i, c.DataType)).ToArray();
        }

        public IEnumerable<TableColumn> Columns { get; }

        public IEnumerable<T> GetValues<T>(TableColumn column)
        {
            return _table.Columns[column.Index].Cast<T>();
        }
        
        public IEnumerable<string> GetValues(TableColumn column)
        {
            // Values are boxed to object and converted to text; null entries stay null rather than
            // becoming empty strings.
            return _table.Columns[column.Index].Cast<object>().Select(v => v?.ToString());
        }
    }
}
