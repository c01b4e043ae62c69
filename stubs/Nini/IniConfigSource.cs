// Stand-in for the Nini configuration library, which the NuGet registry here does not serve. It has
// only the members KckZuzel calls and hands the INI parsing on to ini-parser-netstandard.
using System;
using System.Collections.Generic;
using IniParser;
using IniParser.Model;

namespace Nini.Config
{
    public class IniConfigSource
    {
        public IniConfigSource(string filePath)
        {
            Configs = new Dictionary<string, IniConfig>();
            foreach (var section in new FileIniDataParser().ReadFile(filePath).Sections)
                Configs[section.SectionName] = new IniConfig(section.Keys);
        }

        /// <summary>
        /// The sections of the file by name.
        /// </summary>
        public Dictionary<string, IniConfig> Configs { get; private set; }
    }

    /// <summary>
    /// One section. A key missing from it gives the caller's default, and numbers are read in the
    /// current culture.
    /// </summary>
    public class IniConfig
    {
        private readonly KeyDataCollection m_keys;

        public IniConfig(KeyDataCollection keys)
        {
            m_keys = keys;
        }

        public string GetString(string key, string defaultValue)
        {
            return m_keys[key] ?? defaultValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            return m_keys.ContainsKey(key) ? Convert.ToDouble(m_keys[key]) : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            return m_keys.ContainsKey(key) ? Convert.ToInt32(m_keys[key]) : defaultValue;
        }
    }
}
