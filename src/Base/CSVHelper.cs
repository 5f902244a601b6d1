using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// One List&lt;string&gt; a row, cells split on commas.
    /// </summary>
    public static class CSVHelper
    {
        public static List<List<string>> ReadCSVFile(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// Reads the same text through Resources; the path keeps its extension.
        /// </summary>
        public static List<List<string>> ReadCSVCache(string path)
        {
            string name = Path.ChangeExtension(path, null);
            TextAsset asset = Resources.Load<TextAsset>(name);
            return Parse(asset.text);
        }

        private static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            foreach (string line in text.Replace("\r", string.Empty).Split('\n'))
            {
                if (line.Length == 0) continue;
                rows.Add(new List<string>(line.Split(',')));
            }
            return rows;
        }
    }
}
