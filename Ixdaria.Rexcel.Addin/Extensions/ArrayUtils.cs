using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.Extensions
{
    /// <summary>Shapes results for Excel; an empty (null or missing) cell becomes an empty string.</summary>
    public static class ArrayUtils
    {
        public static object[,] ToRow(this object[] values)
        {
            var row = new object[1, values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                row[0, i] = values[i] ?? string.Empty;
            }

            return row;
        }

        public static object[,] ToColumn<T>(this IEnumerable<T> values)
        {
            var list = values.ToList();
            var column = new object[list.Count, 1];
            for (var i = 0; i < list.Count; i++)
            {
                column[i, 0] = (object)list[i] ?? string.Empty;
            }

            return column;
        }

        public static object[,] ToTable(this object[][] rows)
        {
            var table = new object[rows.Length, rows.Select(row => row.Length).DefaultIfEmpty(0).Max()];
            for (var i = 0; i < table.GetLength(0); i++)
            {
                for (var j = 0; j < table.GetLength(1); j++)
                {
                    table[i, j] = j < rows[i].Length ? rows[i][j] ?? string.Empty : string.Empty;
                }
            }

            return table;
        }
    }
}
