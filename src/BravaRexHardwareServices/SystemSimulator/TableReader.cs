using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// Reads and writes one simulator section body: a line of column names, then one
    /// comma-separated row per item. Each column names a settable property of T.
    /// </summary>
    /// <typeparam name="T">The row type.</typeparam>
    public static class TableReader<T> where T : new()
    {
        private static readonly PropertyInfo[] Columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToArray();

        /// <summary>
        /// Reads the rows of a section body.
        /// </summary>
        /// <param name="data">The column line and the rows.</param>
        /// <returns>One item per row.</returns>
        public static List<T> ReadItems(string data)
        {
            var lines = data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            var output = new List<T>();
            if (lines.Count == 0)
            {
                return output;
            }

            var header = lines[0].Split(',').Select(c => Columns.Single(p => p.Name.Equals(c.Trim(), StringComparison.OrdinalIgnoreCase))).ToArray();
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                if (cells.Length != header.Length)
                {
                    throw new FormatException(string.Format("{0} row has {1} cells, {2} expected: {3}", typeof(T).Name, cells.Length, header.Length, line));
                }

                var item = new T();
                for (int i = 0; i < header.Length; i++)
                {
                    header[i].SetValue(item, TableReader.ToValue(cells[i].Trim(), header[i].PropertyType));
                }

                output.Add(item);
            }

            return output;
        }

        /// <summary>
        /// Writes items in the form <see cref="ReadItems"/> reads.
        /// </summary>
        /// <param name="items">The items; null writes nothing.</param>
        /// <returns>The column line and the rows.</returns>
        public static string WriteItems(List<T> items)
        {
            if (items == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            builder.Append(string.Join(",", Columns.Select(p => p.Name)));
            foreach (var item in items)
            {
                builder.Append("\r\n");
                builder.Append(string.Join(",", Columns.Select(p => Convert.ToString(p.GetValue(item), CultureInfo.InvariantCulture))));
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Converts the cells of simulator tables.
    /// </summary>
    public static class TableReader
    {
        /// <summary>
        /// Parses decimal, negative decimal or 0x-hex text; a negative number keeps its two's
        /// complement bits.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The number.</returns>
        public static ulong ParseNumber(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return ulong.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return text.StartsWith("-") ? unchecked((ulong)long.Parse(text, CultureInfo.InvariantCulture)) : ulong.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static object ToValue(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(bool))
            {
                return text == "1" || bool.Parse(text);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            var number = ParseNumber(text);
            return Type.GetTypeCode(type) == TypeCode.Int32 ? (object)unchecked((int)number) : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
    }
}
