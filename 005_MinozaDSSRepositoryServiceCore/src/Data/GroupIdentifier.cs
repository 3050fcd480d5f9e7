using System;
using System.Text;
using System.IO;
using Minoza.DSS.RepositoryService.Core.Util;
using Minoza.DSS.RepositoryService.Core;

namespace Minoza.DSS.RepositoryService.Core.Data
{
    class GroupIdentifier : ICachedObject
    {
        string name, notes, profilePath;
        DateTime timeStamp;

        /// <summary>
        /// Notes and ProfilePath stay null until they are assigned.
        /// </summary>
        internal GroupIdentifier(String id)
        {
            name = id;
        }

        /// <summary>
        /// Internal name, not thread safe (returns only ref).
        /// </summary>
        internal String Name { get { return name; } }

        /// <summary>
        /// Internal notes, not thread safe (returns only ref).
        /// </summary>
        internal String Notes 
        { 
            get { return notes; }
            set { notes = value; }
        }

        /// <summary>
        /// File/full path where the profile is stored
        /// </summary>
        internal String ProfilePath
        {
            get { return profilePath; }
            set 
            { 
                profilePath = value;
                try
                {
                    // When the file does not exist, timeStamp keeps its previous value, which
                    // stays default(DateTime) if no existing path was ever set.
                    if (File.Exists(profilePath))
                        timeStamp = File.GetLastWriteTime(profilePath);
                }
                finally { }
            }
        }

        #region ICachedObject Members

        public string ToNodeString(int outputVersion)
        {
            StringBuilder sb = new StringBuilder();

            // Only output version 1 is written; any other version returns an empty string rather
            // than an empty element.
            if (outputVersion == 1)
            {
                sb.AppendLine("      <Group>");
                sb.AppendLine("        <Name>" + XmlUtil.Esc(name) + "</Name>");
                sb.AppendLine("        <Notes>" + XmlUtil.Esc(notes) + "</Notes>");
                sb.AppendLine("      </Group>");
            }
            return sb.ToString();
        }

        #endregion
    }
}
