/*
 * The RPMS stand-in's data: one plain text file, one record a line, fields separated by TAB, the
 * first field naming the table the record belongs to ("user", "cert", ...). Empty lines and lines
 * starting with '#' are comments and are kept. In a field, "\n" stands for a line break and "\\"
 * for a backslash. Changes made through Set/Add/Remove are written back to the file at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RpmsServer
{
    public class Data
    {
        private readonly string path;
        // Each line of the file: a comment kept as text, or a record (table first).
        private readonly List<object> lines = new List<object>();

        public Data(string path)
        {
            this.path = path;
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    lines.Add(line);
                else
                    lines.Add(line.Split('\t').Select(Unescape).ToList());
            }
        }

        private IEnumerable<List<string>> Records(string table) =>
            lines.OfType<List<string>>().Where(r => r[0] == table);

        /// <summary>The records of a table, without the table's name; a record's array is a copy.</summary>
        public IEnumerable<string[]> Rows(string table) =>
            Records(table).Select(r => r.Skip(1).ToArray()).ToList();

        /// <summary>The first record of the table whose first field is key, or null.</summary>
        public string[] Find(string table, string key) =>
            Rows(table).FirstOrDefault(r => r.Length > 0 && r[0] == key);

        /// <summary>Replaces the record whose first field is values[0], or adds it; then saves.</summary>
        public void Set(string table, params string[] values)
        {
            var record = Records(table).FirstOrDefault(r => r.Count > 1 && r[1] == values[0]);
            var fields = new[] { table }.Concat(values).ToList();
            if (record == null)
                lines.Add(fields);
            else
                lines[lines.IndexOf(record)] = fields;
            Save();
        }

        /// <summary>Adds a record at the end of the file; then saves.</summary>
        public void Add(string table, params string[] values)
        {
            lines.Add(new[] { table }.Concat(values).ToList());
            Save();
        }

        /// <summary>Removes the records of a table that match; then saves.</summary>
        public void Remove(string table, Func<string[], bool> match)
        {
            lines.RemoveAll(l => l is List<string> r && r[0] == table && match(r.Skip(1).ToArray()));
            Save();
        }

        private void Save() =>
            File.WriteAllLines(path, lines.Select(l => l as string ?? string.Join("\t", ((List<string>)l).Select(Escape))));

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", " ");

        private static string Unescape(string s) => s.Replace("\\\\", "\u0001").Replace("\\n", "\n").Replace("\u0001", "\\");
    }
}
