using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace LicenseAccountConsole
{
    /// <summary>
    /// Orders the rows of the licence and account lists by one column when its header is
    /// clicked. Counts compare as numbers and dates as dates; other texts compare as text.
    /// </summary>
    public class LALvItemComparerClass : IComparer
    {
        private readonly int _intColumn;
        private readonly bool _blnAscending;

        public LALvItemComparerClass(int column, bool ascending)
        {
            _intColumn = column;
            _blnAscending = ascending;
        }

        public int Compare(object x, object y)
        {
            string strX = ((ListViewItem)x).SubItems[_intColumn].Text;
            string strY = ((ListViewItem)y).SubItems[_intColumn].Text;
            int intResult;
            decimal decX, decY;
            DateTime dtX, dtY;
            if (decimal.TryParse(strX, out decX) && decimal.TryParse(strY, out decY))
            {
                intResult = decX.CompareTo(decY);
            }
            else if (DateTime.TryParse(strX, out dtX) && DateTime.TryParse(strY, out dtY))
            {
                intResult = dtX.CompareTo(dtY);
            }
            else
            {
                intResult = string.Compare(strX, strY, StringComparison.CurrentCulture);
            }
            return _blnAscending ? intResult : -intResult;
        }
    }
}
