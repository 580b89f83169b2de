// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Collections.Generic;

namespace HandHistories.Objects.GameDescription
{
    /// <summary>The descriptions (regular, cap, short deck) that make up a table's type.</summary>
    public class TableType : List<TableTypeDescription>
    {
        public static TableType FromTableTypeDescriptions(params TableTypeDescription[] descriptions)
        {
            var tableType = new TableType();
            tableType.AddRange(descriptions);
            return tableType;
        }
    }
}
