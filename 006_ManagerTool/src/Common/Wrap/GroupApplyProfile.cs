/*
 * Runs a group apply from one option manager into another. It hands both wrapped managers and the
 * hashtable to the matching library's Exec, trying R6 first and R5 otherwise. If the needed
 * manager is missing on either side, it returns false without calling anything.
 */
using System.Collections;
using MTGroupApplyProfile = OptionManagement.GroupApplyProfile;
using MTGroupApplyProfileR5 = OptionManagementR5.GroupApplyProfile;
using MTOptionManager = ManagerTool.Common.Wrap.OptionManager;

namespace ManagerTool.Common.Wrap
{

    /// <summary>
    /// GroupApplyProfileクラス
    /// </summary>
    internal class GroupApplyProfile
    {

        /// <summary>
        /// 一括適用を実行する
        /// </summary>
        /// <param name="clsDstOptMgr">反映先オプション</param>
        /// <param name="clsSrcOptMgr">反映元オプション</param>
        /// <param name="tblGroupApply">グループ適用データハッシュテーブル</param>
        /// <returns>処理成否</returns>
        public static bool Exec ( MTOptionManager clsDstOptMgr, MTOptionManager clsSrcOptMgr, Hashtable tblGroupApply )
        {

            bool bResult = false;

            // The source decides the branch. If the source has R6 but the destination only has R5,
            // the result is still false, because the R5 path is never tried.
            if (clsSrcOptMgr.clsR6._clsOptionManager != null) {

                if (clsDstOptMgr.clsR6._clsOptionManager != null) {
                    bResult = MTGroupApplyProfile.Exec(clsDstOptMgr.clsR6._clsOptionManager, clsSrcOptMgr.clsR6._clsOptionManager, tblGroupApply);
                }
            }

            else if (clsSrcOptMgr.clsR5._clsOptionManager != null) {

                if (clsDstOptMgr.clsR5._clsOptionManager != null) {
                    bResult = MTGroupApplyProfileR5.Exec(clsDstOptMgr.clsR5._clsOptionManager, clsSrcOptMgr.clsR5._clsOptionManager, tblGroupApply);
                }
            }

            // False also covers the case where neither manager exists on the source, since no
            // exception is raised here.
            return bResult;
        }
    }
}
