// Stand-in for the Windows Installer automation library (COM, msi.dll; namespace WindowsInstaller): Database,
// an .msi whose tables are read with `msiinfo export` and written back with `msibuild -i` (Debian's msitools),
// its path handed to them with '\' as '/'.
// See Installer.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowsInstaller
{
    public class Database
    {
        private const string cTRANSFORM_HEADER = "WindowsInstaller stand-in transform";

        private readonly string _strPath;
        private readonly MsiOpenDatabaseMode _emMode;
        private readonly Dictionary<string, MsiTable> _dicTables = new Dictionary<string, MsiTable>();

        internal Database(string strPath, MsiOpenDatabaseMode emMode)
        {
            _strPath = strPath.Replace('\\', '/');    // msitools take only '/'; Windows Installer either separator
            _emMode = emMode;
        }

        internal bool IsReadOnly { get { return _emMode == MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly; } }

        public View OpenView(string strSql)
        {
            return new View(this, SqlStatement.Parse(strSql));
        }

        /// <summary>Writes the changed tables into the file (nothing to do for a read-only database).</summary>
        public void Commit()
        {
            if (IsReadOnly)
            {
                return;
            }
            foreach (MsiTable table in _dicTables.Values)
            {
                if (table.Dirty)
                {
                    WriteTable(table);
                    table.Dirty = false;
                }
            }
        }

        internal void Changed(MsiTable table)
        {
            table.Dirty = true;
            if (_emMode == MsiOpenDatabaseMode.msiOpenDatabaseModeDirect)
            {
                WriteTable(table);
                table.Dirty = false;
            }
        }

        internal MsiTable GetTable(string strName)
        {
            MsiTable table;
            if (!_dicTables.TryGetValue(strName, out table))
            {
                string strIdt = RunTool("msiinfo", "export", _strPath, strName);
                table = MsiTable.ParseIdt(strIdt, strName);
                _dicTables.Add(strName, table);
            }
            return table;
        }

        private void WriteTable(MsiTable table)
        {
            string strDir = Path.Combine(Path.GetTempPath(), "msi-standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            try
            {
                string strIdt = Path.Combine(strDir, table.Name + ".idt");
                File.WriteAllText(strIdt, table.ToIdt(), new UTF8Encoding(false));
                RunTool("msibuild", _strPath, "-i", strIdt);
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }

        /// <summary>Writes the Property table differences of this database against the reference; false when there are none.</summary>
        public bool GenerateTransform(Database clsReference, string strTransformPath)
        {
            Dictionary<string, string> dicThis = PropertyValues(this);
            Dictionary<string, string> dicRef = PropertyValues(clsReference);
            StringBuilder sb = new StringBuilder();
            int intChanges = 0;
            foreach (KeyValuePair<string, string> pair in dicThis)
            {
                string strOld;
                if (!dicRef.TryGetValue(pair.Key, out strOld) || strOld != pair.Value)
                {
                    sb.Append("SET\t").Append(MsiTable.Escape(pair.Key)).Append('\t').Append(MsiTable.Escape(pair.Value)).Append("\r\n");
                    intChanges++;
                }
            }
            foreach (string strKey in dicRef.Keys)
            {
                if (!dicThis.ContainsKey(strKey))
                {
                    sb.Append("DEL\t").Append(MsiTable.Escape(strKey)).Append("\r\n");
                    intChanges++;
                }
            }
            if (intChanges == 0)
            {
                return false;
            }
            File.WriteAllText(strTransformPath, cTRANSFORM_HEADER + "\r\n" + sb.ToString(), new UTF8Encoding(false));
            return true;
        }

        /// <summary>The stand-in's transforms carry no summary stream: only checks the transform is there.</summary>
        public void CreateTransformSummaryInfo(Database clsReference, string strTransformPath,
            MsiTransformError emError, MsiTransformValidation emValidation)
        {
            // emError and emValidation are ignored here. Windows Installer records them in the
            // transform's summary information, where they set which errors are suppressed and
            // which checks are made when the transform is applied.
            if (!File.Exists(strTransformPath))
            {
                throw new COMException("CreateTransformSummaryInfo: transform not found: " + strTransformPath);
            }
        }

        /// <summary>Applies a transform written by GenerateTransform to the Property table seen through this database.</summary>
        public void ApplyTransform(string strTransformPath, MsiTransformError emError)
        {
            string[] aryLines;
            try
            {
                aryLines = File.ReadAllLines(strTransformPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new COMException("ApplyTransform: " + ex.Message);
            }
            if (aryLines.Length == 0 || aryLines[0] != cTRANSFORM_HEADER)
            {
                throw new COMException("ApplyTransform: not a transform this stand-in can read: " + strTransformPath);
            }
            // emError is ignored. Rows are set or removed without raising any conflict error,
            // whereas Windows Installer reports such conflicts unless the emError flags suppress
            // them. Only the Property table is touched, and the table is not marked Dirty, so a
            // later Commit does not write these changes back to the file.
            MsiTable table = GetTable("Property");
            for (int i = 1; i < aryLines.Length; i++)
            {
                string[] aryParts = aryLines[i].Split('\t');
                if (aryParts.Length >= 3 && aryParts[0] == "SET")
                {
                    table.SetProperty(MsiTable.Unescape(aryParts[1]), MsiTable.Unescape(aryParts[2]));
                }
                else if (aryParts.Length >= 2 && aryParts[0] == "DEL")
                {
                    table.Rows.RemoveAll(r => r[0] == MsiTable.Unescape(aryParts[1]));
                }
            }
        }

        private static Dictionary<string, string> PropertyValues(Database db)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string[] row in db.GetTable("Property").Rows)
            {
                dic[row[0]] = row[1];
            }
            return dic;
        }

        private static string RunTool(string strTool, params string[] aryArgs)
        {
            ProcessStartInfo info = new ProcessStartInfo(strTool);
            StringBuilder sbArgs = new StringBuilder();
            foreach (string strArg in aryArgs)
            {
                sbArgs.Append(" \"").Append(strArg.Replace("\"", "\\\"")).Append('"');
            }
            info.Arguments = sbArgs.ToString();
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            info.CreateNoWindow = true;
            try
            {
                using (Process process = Process.Start(info))
                {
                    System.Threading.Tasks.Task<string> taskErr = process.StandardError.ReadToEndAsync();
                    string strOut = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new COMException(string.Format("{0} failed ({1}): {2}", strTool, process.ExitCode, taskErr.Result.Trim()));
                    }
                    return strOut;
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new COMException(strTool + " could not be started (Debian package msitools): " + ex.Message);
            }
        }
    }

    /// <summary>One table in IDT form: column names, column types, key columns, rows.</summary>
    internal class MsiTable
    {
        internal string Name;
        internal string[] Columns;
        internal string[] Types;
        internal string[] Keys;
        internal List<string[]> Rows = new List<string[]>();
        internal bool Dirty;

        internal static MsiTable ParseIdt(string strIdt, string strName)
        {
            string[] aryLines = strIdt.Replace("\r\n", "\n").Split('\n');
            if (aryLines.Length < 3)
            {
                throw new COMException("OpenView: table not found: " + strName);
            }
            MsiTable table = new MsiTable();
            table.Columns = aryLines[0].Split('\t');
            table.Types = aryLines[1].Split('\t');
            string[] aryHead = aryLines[2].Split('\t');
            table.Name = aryHead[0];
            table.Keys = new string[aryHead.Length - 1];
            Array.Copy(aryHead, 1, table.Keys, 0, table.Keys.Length);
            for (int i = 3; i < aryLines.Length; i++)
            {
                if (aryLines[i].Length == 0)
                {
                    continue;
                }
                string[] aryCells = aryLines[i].Split('\t');
                string[] row = new string[table.Columns.Length];
                for (int c = 0; c < row.Length; c++)
                {
                    row[c] = c < aryCells.Length ? Unescape(aryCells[c]) : string.Empty;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        internal string ToIdt()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Join("\t", Columns)).Append("\r\n");
            sb.Append(string.Join("\t", Types)).Append("\r\n");
            sb.Append(Name);
            foreach (string strKey in Keys)
            {
                sb.Append('\t').Append(strKey);
            }
            sb.Append("\r\n");
            foreach (string[] row in Rows)
            {
                sb.Append(string.Join("\t", Array.ConvertAll(row, Escape))).Append("\r\n");
            }
            return sb.ToString();
        }

        internal int ColumnIndex(string strColumn)
        {
            int intIndex = Array.IndexOf(Columns, strColumn);
            if (intIndex < 0)
            {
                throw new COMException(string.Format("OpenView: no column {0} in table {1}", strColumn, Name));
            }
            return intIndex;
        }

        internal bool IsIntegerColumn(int intIndex)
        {
            string strType = Types[intIndex];
            return strType.Length > 0 && (strType[0] == 'i' || strType[0] == 'I');
        }

        internal void SetProperty(string strProperty, string strValue)
        {
            string[] row = Rows.Find(r => r[0] == strProperty);
            if (row == null)
            {
                Rows.Add(new string[] { strProperty, strValue });
            }
            else
            {
                row[1] = strValue;
            }
        }

        // IDT text: tab, carriage return and line feed inside a value are written as 0x15, 0x11 and 0x19
        internal static string Escape(string strValue)
        {
            return (strValue ?? string.Empty).Replace('\t', '\x15').Replace('\r', '\x11').Replace('\n', '\x19');
        }

        internal static string Unescape(string strValue)
        {
            return strValue.Replace('\x15', '\t').Replace('\x11', '\r').Replace('\x19', '\n');
        }
    }
}
