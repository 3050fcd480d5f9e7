// Stand-in for the Windows Installer automation library (COM, msi.dll; namespace WindowsInstaller): Installer,
// Database, View, Record and the enums, members as 006_ManagerTool calls them. The tables of an .msi are read with
// Debian's msitools (`msiinfo export`) and written back with `msibuild -i` on Commit; the SQL of OpenView
// (SELECT / UPDATE / INSERT / DELETE on one table, WHERE with = <> < > <= >= AND OR parentheses, ? markers bound
// from the Execute record, ORDER BY) runs here on those tables.
// Transforms (.mst) are a plain stand-in: GenerateTransform writes the Property table differences as a text file
// of this stand-in, which ApplyTransform reads back; a real .mst is refused with a COMException.
// 006 creates the Installer with `new Installer()` of its own coclass declaration ManagerTool.Management.Installer;
// with this stand-in that declaration is a class derived from WindowsInstaller.Installer.
// Failures surface as COMException, as from the COM library. Its objects are plain managed objects, not COM
// objects: Marshal.ReleaseComObject refuses them with an ArgumentException (Mono has no COM objects off Windows).
using System;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    public enum MsiOpenDatabaseMode
    {
        msiOpenDatabaseModeReadOnly = 0,
        msiOpenDatabaseModeTransact = 1,
        msiOpenDatabaseModeDirect = 2,
    }

    public enum MsiTransformError
    {
        msiTransformErrorNone = 0,
    }

    public enum MsiTransformValidation
    {
        msiTransformValidationNone = 0,
    }

    public class Installer
    {
        public Installer()
        {
        }

        public Database OpenDatabase(string strDatabasePath, MsiOpenDatabaseMode emOpenMode)
        {
            if (string.IsNullOrEmpty(strDatabasePath) || !System.IO.File.Exists(strDatabasePath))
            {
                throw new COMException("OpenDatabase,DatabasePath,OpenMode: file not found: " + strDatabasePath);
            }
            return new Database(strDatabasePath, emOpenMode);
        }

        public Record CreateRecord(int intCount)
        {
            return new Record(intCount);
        }
    }

    public class Record
    {
        private readonly string[] _aryFields;

        internal Record(int intCount)
        {
            _aryFields = new string[Math.Max(0, intCount) + 1];
        }

        internal int FieldCount { get { return _aryFields.Length - 1; } }

        /// <summary>Field 1..n as text ("" when empty or out of range).</summary>
        public string get_StringData(int intField)
        {
            if (intField < 0 || intField >= _aryFields.Length)
            {
                return string.Empty;
            }
            return _aryFields[intField] ?? string.Empty;
        }

        public void set_StringData(int intField, string strValue)
        {
            if (intField < 0 || intField >= _aryFields.Length)
            {
                throw new COMException("StringData,Field: field out of range: " + intField);
            }
            _aryFields[intField] = strValue;
        }
    }
}
