/*
 * Orders ListView rows by icon index first, always ascending. Rows with the same icon are then
 * ordered by the text of one column, and column 7 is compared as dates; descending order flips the
 * result of that column comparison only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// プロファイルリストのソート機能を実装するクラス
    /// </summary>
    class ListProfileItemSorter : IComparer
    {
        private int     _intCol;
        private SortOrder _enumOrder;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListProfileItemSorter()
        {
            // The column is left at 0, so the default sorter orders by the first column,
            // ascending.
            this._enumOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="column">対象列</param>
        /// <param name="newOrder">ソート順</param>
        public ListProfileItemSorter(int column, SortOrder newOrder)
        {
            this._intCol = column;
            this._enumOrder = newOrder;
        }

        /// <summary>
        /// 比較実行
        /// </summary>
        /// <param name="x">比較対象１</param>
        /// <param name="y">比較対象２</param>
        /// <returns></returns>
        public int Compare(Object x, Object y)
        {
            ListViewItem itemX;
            ListViewItem itemY;
            int result;

            itemX = (ListViewItem)x;
            itemY = (ListViewItem)y;

            //アイコンのAscending sort (increasing)
            if (itemX.ImageIndex < itemY.ImageIndex)
            {
               // Icon grouping ignores _enumOrder, so rows with the same icon stay together in the
               // same group order in both directions.
               return -1;
            }
            if (itemX.ImageIndex > itemY.ImageIndex)
            {
                return 1;
            }

            // Column 7 is parsed as dates so that, for example, a day-10 date sorts after a day-9
            // date, which text comparison would not do.
            if (this._intCol == 7)  //列番号がDate時はDateTimeのソート
            {
                result = CompareDateTime(itemX.SubItems[_intCol].Text, itemY.SubItems[_intCol].Text);
            }
            else                    //それ以外は文字列としてソート
            {
                result = String.Compare(itemX.SubItems[_intCol].Text, itemY.SubItems[_intCol].Text);
            }
            //逆選択
            if (this._enumOrder == SortOrder.Descending)
            {
                // Descending order swaps results of 1 and -1; 0 stays 0.
                switch(result)
                {
                    // Descending sort 
                    case 1:
                        result = -1;
                        break;
                    case -1:
                        result = 1;
                        break;
                    default:
                        break;
                }     
            }
            return result;
        }

        /// <summary>
        /// DateTime型でのソート
        /// </summary>
        /// <param name="date1">日時</param>
        /// <param name="date2">日時</param>
        /// <returns>結果</returns>
        private int CompareDateTime( string date1, string date2)
        {
            bool isEmpty1 = String.IsNullOrEmpty(date1);
            bool isEmpty2 = String.IsNullOrEmpty(date2);

            // Empty cells sort before filled ones: ("", "x") gives -1, and two empty cells are
            // equal.
            if (!isEmpty1 && isEmpty2)  return 1;
            if (isEmpty1 && !isEmpty2)  return -1;
            if (isEmpty1 && isEmpty2)   return 0;

            try
            {
                // Parsing uses the current culture; a value that fails to parse makes the catch
                // below return 0, treating both cells as equal.
                DateTime d1 = Convert.ToDateTime(date1);
                DateTime d2 = Convert.ToDateTime(date2);

                // Only the sign of the tick difference is used, so a later date gives 1.
                long	l = d1.Ticks - d2.Ticks;

                if (l > 0)      return 1;
                if (l == 0)     return 0;
                else            return -1;
            }
            catch (Exception){ return (0); }

        }
    }
}
