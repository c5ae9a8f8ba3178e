/*
 * Key/value text config. One entry a line, "key=value" (spaces around the key and the value are
 * dropped); empty lines are skipped, and a line starting with "//" is a comment that comes back
 * as a key of its own (whole line, empty value). GetKeys returns the keys in file order.
 */
using System;
using System.Collections.Generic;

namespace Webgame.Utility
{
    public class ConfigOperator : IDisposable
    {
        private string m_file;
        private List<string> m_keys = new List<string>();
        private Dictionary<string, string> m_values = new Dictionary<string, string>();

        public ConfigOperator()
        {
        }

        public ConfigOperator(string file)
        {
            m_file = file;
        }

        /// <summary>
        /// Reads the file named in the constructor, through ResourceManager.
        /// </summary>
        public void Read()
        {
            Read(ResourceManager.Singleton.LoadTextFile(m_file), true);
        }

        /// <summary>
        /// Reads entries from text. With clear false the entries already read stay, and a key read
        /// again takes the new value.
        /// </summary>
        public void Read(string content, bool clear)
        {
            if (clear)
            {
                m_keys.Clear();
                m_values.Clear();
            }

            foreach (string raw in content.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("//"))
                {
                    Write(line, string.Empty, string.Empty);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                Write(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim(), string.Empty);
            }
        }

        public string[] GetKeys()
        {
            return m_keys.ToArray();
        }

        /// <summary>
        /// The value text of key; empty when the key is absent.
        /// </summary>
        public string GetStringValue(string key)
        {
            string value;
            if (m_values.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// The non-empty, non-comment lines of content, each split into columns at the separators.
        /// </summary>
        public List<string[]> ReadTextTable(string content, string[] separators)
        {
            List<string[]> table = new List<string[]>();
            foreach (string raw in content.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }
                table.Add(line.Split(separators, StringSplitOptions.RemoveEmptyEntries));
            }
            return table;
        }

        /// <summary>
        /// Sets key to value; a new key goes after the others. The files have no sections, so a
        /// section name is part of the key: "section/key".
        /// </summary>
        public void Write(string key, string value, string section)
        {
            if (!string.IsNullOrEmpty(section))
            {
                key = section + "/" + key;
            }
            if (!m_values.ContainsKey(key))
            {
                m_keys.Add(key);
            }
            m_values[key] = value;
        }

        public void Dispose()
        {
            m_keys.Clear();
            m_values.Clear();
        }
    }
}
