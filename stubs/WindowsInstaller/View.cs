// Stand-in for the Windows Installer automation library (COM, msi.dll; namespace WindowsInstaller): View, the
// result of Database.OpenView, and the SQL subset it runs on one table (see Installer.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowsInstaller
{
    public class View
    {
        private readonly Database _clsDatabase;
        private readonly SqlStatement _clsStatement;
        private List<Record> _lstResult;
        private int _intNext;

        internal View(Database clsDatabase, SqlStatement clsStatement)
        {
            _clsDatabase = clsDatabase;
            _clsStatement = clsStatement;
        }

        /// <summary>Runs the statement; the record's fields bind the ? markers in order (null when there are none).</summary>
        public void Execute(Record clsParams)
        {
            MsiTable table = _clsDatabase.GetTable(_clsStatement.Table);
            Queue<string> queParams = new Queue<string>();
            if (clsParams != null)
            {
                for (int i = 1; i <= clsParams.FieldCount; i++)
                {
                    queParams.Enqueue(clsParams.get_StringData(i));
                }
            }
            _clsStatement.Bind(queParams);
            if (_clsStatement.Kind != SqlKind.Select && _clsDatabase.IsReadOnly)
            {
                throw new COMException("Execute: the database is open read-only");
            }
            _lstResult = null;
            _intNext = 0;
            switch (_clsStatement.Kind)
            {
                case SqlKind.Select:
                    _lstResult = _clsStatement.Select(table);
                    break;
                case SqlKind.Update:
                    _clsStatement.Update(table);
                    _clsDatabase.Changed(table);
                    break;
                case SqlKind.Insert:
                    _clsStatement.Insert(table);
                    _clsDatabase.Changed(table);
                    break;
                case SqlKind.Delete:
                    table.Rows.RemoveAll(r => _clsStatement.Matches(table, r));
                    _clsDatabase.Changed(table);
                    break;
            }
        }

        /// <summary>The next row of a SELECT, null after the last.</summary>
        public Record Fetch()
        {
            if (_lstResult == null || _intNext >= _lstResult.Count)
            {
                return null;
            }
            return _lstResult[_intNext++];
        }

        public void Close()
        {
            _lstResult = null;
            _intNext = 0;
        }
    }

    internal enum SqlKind { Select, Update, Insert, Delete }

    /// <summary>One parsed statement: SELECT/UPDATE/INSERT/DELETE on one table.</summary>
    internal class SqlStatement
    {
        internal SqlKind Kind;
        internal string Table;
        internal List<string> Columns = new List<string>();   // SELECT list ("*" for all), SET / INSERT columns
        internal List<SqlValue> Values = new List<SqlValue>(); // SET / INSERT values
        internal SqlCondition Where;
        internal List<string> OrderBy = new List<string>();
        private readonly List<SqlValue> _lstMarkers = new List<SqlValue>();

        private List<string> _lstTokens;
        private int _intPos;

        internal static SqlStatement Parse(string strSql)
        {
            SqlStatement stmt = new SqlStatement();
            stmt._lstTokens = Tokenize(strSql);
            stmt._intPos = 0;
            try
            {
                stmt.ParseStatement();
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new COMException("OpenView,Sql: unexpected end of query: " + strSql);
            }
            if (stmt._intPos != stmt._lstTokens.Count)
            {
                throw new COMException("OpenView,Sql: cannot read query: " + strSql);
            }
            return stmt;
        }

        private void ParseStatement()
        {
            string strVerb = Next().ToUpperInvariant();
            switch (strVerb)
            {
                case "SELECT":
                    Kind = SqlKind.Select;
                    // DISTINCT is read and then ignored, so in this stub duplicate rows stay in
                    // the result, whereas the Installer drops them.
                    Accept("DISTINCT");
                    do { Columns.Add(Next()); } while (Accept(","));
                    Expect("FROM");
                    // Only one table name is read after FROM. The Installer also accepts a
                    // comma-separated list of tables and joins them, but here the leftover comma
                    // makes Parse throw its cannot-read COMException.
                    Table = Next();
                    if (Accept("WHERE")) { Where = ParseOr(); }
                    if (Accept("ORDER"))
                    {
                        Expect("BY");
                        do { OrderBy.Add(Next()); } while (Accept(","));
                    }
                    break;
                case "UPDATE":
                    Kind = SqlKind.Update;
                    Table = Next();
                    Expect("SET");
                    do
                    {
                        Columns.Add(Next());
                        Expect("=");
                        Values.Add(ParseValue());
                    } while (Accept(","));
                    if (Accept("WHERE")) { Where = ParseOr(); }
                    break;
                case "INSERT":
                    Kind = SqlKind.Insert;
                    Expect("INTO");
                    Table = Next();
                    Expect("(");
                    do { Columns.Add(Next()); } while (Accept(","));
                    Expect(")");
                    Expect("VALUES");
                    Expect("(");
                    do { Values.Add(ParseValue()); } while (Accept(","));
                    Expect(")");
                    // TEMPORARY is read and ignored, so in this stub the row is added like any
                    // other. The Installer keeps temporary rows in memory only and does not save
                    // them with the database.
                    Accept("TEMPORARY");
                    break;
                case "DELETE":
                    Kind = SqlKind.Delete;
                    Expect("FROM");
                    Table = Next();
                    if (Accept("WHERE")) { Where = ParseOr(); }
                    break;
                default:
                    // Statements the Installer also runs, such as CREATE TABLE, ALTER TABLE and
                    // DROP TABLE, end here with a COMException in this stub.
                    throw new COMException("OpenView,Sql: statement not supported: " + strVerb);
            }
        }

        private SqlCondition ParseOr()
        {
            SqlCondition cond = ParseAnd();
            while (Accept("OR"))
            {
                cond = new SqlCondition { Op = "OR", Left = cond, Right = ParseAnd() };
            }
            return cond;
        }

        private SqlCondition ParseAnd()
        {
            SqlCondition cond = ParseAtom();
            while (Accept("AND"))
            {
                cond = new SqlCondition { Op = "AND", Left = cond, Right = ParseAtom() };
            }
            return cond;
        }

        private SqlCondition ParseAtom()
        {
            if (Accept("("))
            {
                SqlCondition inner = ParseOr();
                Expect(")");
                return inner;
            }
            string strColumn = Next();
            if (Accept("IS"))
            {
                bool blnNot = Accept("NOT");
                Expect("NULL");
                return new SqlCondition { Op = blnNot ? "NOTNULL" : "ISNULL", Column = strColumn };
            }
            string strOp = Next();
            if (Array.IndexOf(new string[] { "=", "<>", "<", ">", "<=", ">=" }, strOp) < 0)
            {
                throw new COMException("OpenView,Sql: operator not supported: " + strOp);
            }
            return new SqlCondition { Op = strOp, Column = strColumn, Value = ParseValue() };
        }

        private SqlValue ParseValue()
        {
            string strToken = Next();
            SqlValue value = new SqlValue();
            if (strToken == "?")
            {
                _lstMarkers.Add(value);
            }
            else if (strToken.StartsWith("'"))
            {
                value.Text = strToken.Substring(1, strToken.Length - 2);
            }
            else if (string.Equals(strToken, "NULL", StringComparison.OrdinalIgnoreCase))
            {
                value.Text = string.Empty;
            }
            else
            {
                // a number, or another column's name (not supported as a value)
                long lng;
                if (!long.TryParse(strToken, NumberStyles.Integer, CultureInfo.InvariantCulture, out lng))
                {
                    // In this stub a column name on the right of a comparison ends here, whereas
                    // the Installer can compare two columns with each other.
                    throw new COMException("OpenView,Sql: value not supported: " + strToken);
                }
                value.Text = strToken;
            }
            return value;
        }

        internal void Bind(Queue<string> queParams)
        {
            foreach (SqlValue marker in _lstMarkers)
            {
                if (queParams.Count == 0)
                {
                    throw new COMException("Execute,Params: a parameter marker has no value");
                }
                marker.Text = queParams.Dequeue();
            }
        }

        private string Next()
        {
            return _lstTokens[_intPos++];
        }

        private bool Accept(string strToken)
        {
            if (_intPos < _lstTokens.Count && string.Equals(_lstTokens[_intPos], strToken, StringComparison.OrdinalIgnoreCase))
            {
                _intPos++;
                return true;
            }
            return false;
        }

        private void Expect(string strToken)
        {
            if (!Accept(strToken))
            {
                throw new COMException("OpenView,Sql: expected " + strToken);
            }
        }

        private static List<string> Tokenize(string strSql)
        {
            List<string> lst = new List<string>();
            int i = 0;
            while (i < strSql.Length)
            {
                char ch = strSql[i];
                if (char.IsWhiteSpace(ch))
                {
                    i++;
                }
                else if (ch == '\'')
                {
                    int intEnd = strSql.IndexOf('\'', i + 1);
                    if (intEnd < 0)
                    {
                        throw new COMException("OpenView,Sql: unterminated string");
                    }
                    lst.Add(strSql.Substring(i, intEnd - i + 1));
                    i = intEnd + 1;
                }
                else if (ch == '`')
                {
                    int intEnd = strSql.IndexOf('`', i + 1);
                    if (intEnd < 0)
                    {
                        throw new COMException("OpenView,Sql: unterminated name");
                    }
                    lst.Add(strSql.Substring(i + 1, intEnd - i - 1));
                    i = intEnd + 1;
                }
                else if (ch == '<' || ch == '>')
                {
                    if (i + 1 < strSql.Length && (strSql[i + 1] == '=' || (ch == '<' && strSql[i + 1] == '>')))
                    {
                        lst.Add(strSql.Substring(i, 2));
                        i += 2;
                    }
                    else
                    {
                        lst.Add(ch.ToString());
                        i++;
                    }
                }
                else if ("=(),?*".IndexOf(ch) >= 0)
                {
                    lst.Add(ch.ToString());
                    i++;
                }
                else
                {
                    int intStart = i;
                    while (i < strSql.Length && (char.IsLetterOrDigit(strSql[i]) || strSql[i] == '_' || strSql[i] == '.' || strSql[i] == '-'))
                    {
                        i++;
                    }
                    if (i == intStart)
                    {
                        throw new COMException("OpenView,Sql: unexpected character " + ch);
                    }
                    lst.Add(strSql.Substring(intStart, i - intStart));
                }
            }
            return lst;
        }

        internal bool Matches(MsiTable table, string[] row)
        {
            return Where == null || Where.Evaluate(table, row);
        }

        internal List<Record> Select(MsiTable table)
        {
            List<int> lstIndexes = new List<int>();
            foreach (string strColumn in Columns)
            {
                if (strColumn == "*")
                {
                    for (int c = 0; c < table.Columns.Length; c++) { lstIndexes.Add(c); }
                }
                else
                {
                    lstIndexes.Add(table.ColumnIndex(strColumn));
                }
            }
            List<string[]> lstRows = table.Rows.FindAll(r => Matches(table, r));
            if (OrderBy.Count > 0)
            {
                List<int> lstOrder = OrderBy.ConvertAll(table.ColumnIndex);
                lstRows.Sort((a, b) =>
                {
                    foreach (int c in lstOrder)
                    {
                        int intCmp = SqlCondition.Compare(table, c, a[c], b[c]);
                        if (intCmp != 0) { return intCmp; }
                    }
                    return 0;
                });
            }
            List<Record> lstResult = new List<Record>();
            foreach (string[] row in lstRows)
            {
                Record rec = new Record(lstIndexes.Count);
                for (int f = 0; f < lstIndexes.Count; f++)
                {
                    rec.set_StringData(f + 1, row[lstIndexes[f]]);
                }
                lstResult.Add(rec);
            }
            return lstResult;
        }

        internal void Update(MsiTable table)
        {
            List<int> lstIndexes = Columns.ConvertAll(table.ColumnIndex);
            foreach (string[] row in table.Rows)
            {
                if (Matches(table, row))
                {
                    for (int i = 0; i < lstIndexes.Count; i++)
                    {
                        row[lstIndexes[i]] = Values[i].Text;
                    }
                }
            }
        }

        internal void Insert(MsiTable table)
        {
            if (Columns.Count != Values.Count)
            {
                throw new COMException("Execute: INSERT has " + Columns.Count + " columns and " + Values.Count + " values");
            }
            string[] row = new string[table.Columns.Length];
            for (int c = 0; c < row.Length; c++) { row[c] = string.Empty; }
            for (int i = 0; i < Columns.Count; i++)
            {
                row[table.ColumnIndex(Columns[i])] = Values[i].Text;
            }
            // a row with the same primary key is refused, as by the Installer
            List<int> lstKeys = new List<string>(table.Keys).ConvertAll(table.ColumnIndex);
            if (table.Rows.Exists(r => lstKeys.TrueForAll(k => r[k] == row[k])))
            {
                throw new COMException("Execute: a row with this key is already in table " + table.Name);
            }
            table.Rows.Add(row);
        }
    }

    internal class SqlValue
    {
        internal string Text;
    }

    internal class SqlCondition
    {
        internal string Op;
        internal string Column;
        internal SqlValue Value;
        internal SqlCondition Left;
        internal SqlCondition Right;

        internal bool Evaluate(MsiTable table, string[] row)
        {
            switch (Op)
            {
                case "AND": return Left.Evaluate(table, row) && Right.Evaluate(table, row);
                case "OR": return Left.Evaluate(table, row) || Right.Evaluate(table, row);
            }
            int c = table.ColumnIndex(Column);
            string strCell = row[c] ?? string.Empty;
            switch (Op)
            {
                case "ISNULL": return strCell.Length == 0;
                case "NOTNULL": return strCell.Length != 0;
            }
            int intCmp = Compare(table, c, strCell, Value.Text ?? string.Empty);
            switch (Op)
            {
                case "=": return intCmp == 0;
                case "<>": return intCmp != 0;
                case "<": return intCmp < 0;
                case ">": return intCmp > 0;
                case "<=": return intCmp <= 0;
                default: return intCmp >= 0;
            }
        }

        /// <summary>Integer columns compare as numbers, the others as exact text.</summary>
        internal static int Compare(MsiTable table, int intColumn, string strA, string strB)
        {
            long lngA, lngB;
            if (table.IsIntegerColumn(intColumn)
                && long.TryParse(strA, NumberStyles.Integer, CultureInfo.InvariantCulture, out lngA)
                && long.TryParse(strB, NumberStyles.Integer, CultureInfo.InvariantCulture, out lngB))
            {
                return lngA.CompareTo(lngB);
            }
            return string.CompareOrdinal(strA, strB);
        }
    }
}
