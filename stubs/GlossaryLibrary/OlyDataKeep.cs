// Stand-in for GlossaryLibrary.OlyDataKeep (outside code, maker's string-table library): keeps the
// texts of one glossary in one language and hands them out as stored. Written from its callers.
//
// Glossary file: "<name>.loc" in the program's folder (AppDomain base directory), UTF-8 text:
//   # comment
//   [ENU]
//   10000=Version
// A "[LANG]" line starts a language; "ID=text" lines follow it. Texts keep escape codes such as \n
// as written; OlyDataEscCodeCnv turns them into characters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GlossaryLibrary
{
    public class OlyDataKeep : api
    {
        /// <summary>
        /// Result of OlyCreateGlossInstance. This stand-in returns SUCCESS, ELEMENT_NOT_FOUND (no file),
        /// NO_SPECIFIED_LANGUAGE (the language is not in the file), FILE_IS_BROKEN (a line it can't read)
        /// and FATAL (the file can't be read); the other names are ones callers test.
        /// </summary>
        public enum GlossaryResult
        {
            SUCCESS = 0,
            INIT_SUCCESS_CREATED_DB,
            INIT_CANNOT_CREATE_DB,
            NO_SPECIFIED_LANGUAGE,
            // 006 names the missing language so; 003 names it NO_SPECIFIED_LANGUAGE.
            NOT_INSTALLED = NO_SPECIFIED_LANGUAGE,
            FILE_IS_BROKEN,
            ELEMENT_NOT_FOUND,
            FATAL,
            GLOSSARY_ERROR
        }

        private const string cEXTENSION = ".loc";

        private Dictionary<int, string> _texts = new Dictionary<int, string>();
        private string _strLanguage = string.Empty;

        public GlossaryResult OlyCreateGlossInstance(string pid, string lang)
        {
            _texts = new Dictionary<int, string>();
            _strLanguage = string.IsNullOrEmpty(lang)
                ? ChangeOSIDtoLangID(CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpperInvariant())
                : lang;

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pid + cEXTENSION);
            if (!File.Exists(path))
            {
                return GlossaryResult.ELEMENT_NOT_FOUND;
            }
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path, Encoding.UTF8);
            }
            catch (Exception)
            {
                return GlossaryResult.FATAL;
            }

            Dictionary<int, string> texts = null;
            bool found = false;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    bool mine = string.Equals(line.Substring(1, line.Length - 2).Trim(), _strLanguage, StringComparison.OrdinalIgnoreCase);
                    found |= mine;
                    texts = mine ? _texts : new Dictionary<int, string>();
                    continue;
                }
                int eq = line.IndexOf('=');
                int id;
                if (texts == null || eq < 0 || !int.TryParse(line.Substring(0, eq).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    _texts = new Dictionary<int, string>();
                    return GlossaryResult.FILE_IS_BROKEN;
                }
                texts[id] = line.Substring(eq + 1);
            }
            return found ? GlossaryResult.SUCCESS : GlossaryResult.NO_SPECIFIED_LANGUAGE;
        }

        public virtual string GetDataString(int id)
        {
            string text;
            return _texts.TryGetValue(id, out text) ? text : string.Empty;
        }

        public string ChangeOSIDtoLangID(string osId)
        {
            string id = (osId ?? string.Empty).ToUpperInvariant();
            // Regional variants (ENG, DES, FRC, ESN, ...) share the first two letters of their language.
            // "IVL" is the invariant culture, which is English.
            switch (id.Length < 2 ? id : id.Substring(0, 2))
            {
                case "EN":
                case "IV":
                    return "ENU";
                case "DE":
                    return "DEU";
                case "FR":
                    return "FRA";
                case "IT":
                    return "ITA";
                case "ES":
                    return "ESP";
                case "RU":
                    return "RUS";
                case "SV":
                    return "SVE";
                default:
                    return id;
            }
        }

        public string GetInitLanguage()
        {
            return _strLanguage;
        }
    }
}
