/*
 * A non-generic comparer for module list rows: name first, ignoring case under the current
 * culture, then version with the newest first. Both arguments must be ListViewItem, or the casts
 * throw.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// モジュールリストの並び替え（名前、同じ名前はバージョンの新しい順）
    /// </summary>
    internal class ListViewItemComparer : IComparer
    {
        /// <summary>名前の列</summary>
        private const int cCOLUMN_NAME = 1;
        /// <summary>バージョンの列</summary>
        private const int cCOLUMN_VERSION = 2;

        public int Compare(object x, object y)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;
            int result = string.Compare(Column(itemX, cCOLUMN_NAME), Column(itemY, cCOLUMN_NAME), StringComparison.CurrentCultureIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            Version verX;
            Version verY;
            string strX = Column(itemX, cCOLUMN_VERSION);
            string strY = Column(itemY, cCOLUMN_VERSION);
            if (Version.TryParse(strX, out verX) && Version.TryParse(strY, out verY))
            {
                // The arguments are reversed to get newest first, so 2.10 sorts before 2.9, which
                // text order would not do.
                return verY.CompareTo(verX);
            }
            // If either version fails to parse, rows fall back to descending ordinal text order.
            return string.Compare(strY, strX, StringComparison.Ordinal);
        }

        private static string Column(ListViewItem item, int index)
        {
            // A missing sub-item reads as empty, so such rows sort first by name.
            return (item.SubItems.Count > index) ? item.SubItems[index].Text : string.Empty;
        }
    }
}
