/*
 * Represents a group profile. The constructor marks the profile type as Group, the key is the
 * group name, and isGroup always returns true. Two profiles are equal when both are MTGroupProfile
 * instances with the same group name and notes.
 */
using System.Windows.Forms;
using DSS.DSSLogger;
using ManagerTool.Configuration;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Common;

namespace ManagerTool.User
{
    /// <summary>
    /// グループのプロファイルをでーぁ構造
    /// </summary>
    public class MTGroupProfile : MTProfileClass
    {
        #region コンストラクタ・デストラクタ・Getメソッド


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTGroupProfile()
        {
            //強制登録グループフラグ設定
            _intType = (int)MTProfileClass.Type.Group;
        }

        /// <summary>
        /// グループ名を返す
        /// </summary>
        /// <returns>グループ名</returns>
        public override string getKeyStr()
        {
            // The key is only the group name, while Equals also compares notes, so two profiles
            // with the same key can still be unequal.
            return clsGroupIdentifier.strName;
        }

        /// <summary>
        /// グループフラグ
        /// </summary>
        /// <returns>true:グループ　false:ユーザー</returns>
        public override bool isGroup()
        {
            return true;
        }


        /// <summary>
        /// オーバーライド対策
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MTGroupProfile prof = obj as MTGroupProfile;
            if (prof == null)
            {
                return false;
            }
            // Uses string ==, so the comparison is ordinal and case-sensitive, and two null names
            // count as equal.
            return this.clsGroupIdentifier.strName == prof.clsGroupIdentifier.strName &&
                this.clsGroupIdentifier.strNotes == prof.clsGroupIdentifier.strNotes;
        }

        /// <summary>
        /// オーバーライド対策
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
