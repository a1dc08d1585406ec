/*
 * Describes one table column by name, position and the .NET type of its values; the constructor
 * wraps the string name in a TableColumnName.
 */
using System;
using Lanviza.Config;

namespace Lanviza.Services
{
    public class TableColumn
    {
        public TableColumn(string name, int index, Type type)
        {
            Name = new TableColumnName(name);
            Index = index;
            DataType = type;
        }

        public TableColumnName Name { get; }

        public int Index { get; }

        public Type DataType { get; }
    }
}
