using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENRANO.Localization.Culture;
using FENRANO.Localization.Logging;

namespace FENRANO.Localization
{
    /// <summary>
    /// Texts by key and culture, from a table with a header row of KEY and one culture code a
    /// column, tab separated, and one key a row.
    /// </summary>
    public static class Localization
    {
        private static Dictionary<CultureDefinition, Dictionary<string, string>> texts = new Dictionary<CultureDefinition, Dictionary<string, string>>();

        public static CultureDefinition Culture { get; set; }

        public static void Load(byte[] data, string name)
        {
            texts = new Dictionary<CultureDefinition, Dictionary<string, string>>();
            string[] rows = Encoding.UTF8.GetString(data).Split('\n').Select(r => r.TrimEnd('\r')).Where(r => r.Length > 0).ToArray();
            CultureDefinition[] cultures = rows[0].Split('\t').Skip(1).Select(code => new CultureDefinition(code)).ToArray();
            foreach (CultureDefinition culture in cultures)
            {
                texts[culture] = new Dictionary<string, string>();
            }
            foreach (string row in rows.Skip(1))
            {
                string[] cells = row.Split('\t');
                for (int c = 0; c < cultures.Length && c + 1 < cells.Length; c++)
                {
                    texts[cultures[c]][cells[0]] = cells[c + 1];
                }
            }
        }

        public static HashSet<CultureDefinition> GetAllCultureDefinitions()
        {
            return new HashSet<CultureDefinition>(texts.Keys);
        }

        /// <summary>
        /// A key the current culture lacks is reported and comes back as it is.
        /// </summary>
        public static string GetString(string key)
        {
            if (Culture != null && texts.TryGetValue(Culture, out Dictionary<string, string> table) &&
                table.TryGetValue(key, out string text))
            {
                return text;
            }
            Log.WarningFormat("Localization: no text for {0} in {1}", key, Culture);
            return key;
        }
    }
}
