/*
 * Performs an overwrite import or a first-time import on option managers, using the R6 library's
 * OptionMerge when present and the R5 one otherwise. Both methods report the outcome only as a
 * bool: every exception, including the ArgumentNullException they raise themselves for a missing
 * manager, is caught and the method returns false.
 */
using System;
using MTOptionManager = ManagerTool.Common.Wrap.OptionManager;
using MTOptionMerge = OptionManagement.OptionMerge;
using MTOptionMergeR5 = OptionManagementR5.OptionMerge;

namespace ManagerTool.Common.Wrap
{
  
    /// <summary>
    /// OptionMergeクラス
    /// </summary>
    internal class OptionMerge
    {
        /// <summary>
        /// 上書きインポートの実施
        /// </summary>
        /// <param name="clsDstOptMgr">反映先オプション</param>
        /// <param name="clsSrcOptMgr">反映元オプション</param>
        /// <returns>処理結果</returns>
        public static bool Replace(MTOptionManager clsDstOptMgr, MTOptionManager clsSrcOptMgr)
        {
            bool bResult = false;

            // The throws below only exit to this catch, which discards them, so a missing manager
            // and a failed merge both end as false.
            try {

                // The source's generation chooses the branch: an R6 source with an R5-only
                // destination throws instead of falling back to R5.
                if (clsSrcOptMgr.clsR6._clsOptionManager != null) {

                    if (clsDstOptMgr.clsR6._clsOptionManager != null) {

                        // A fresh merge object is built for each call, so nothing is kept between
                        // calls.
                        MTOptionMerge clsOptionMerge = new MTOptionMerge();

                        bResult = clsOptionMerge.Replace(clsDstOptMgr.clsR6._clsOptionManager, clsSrcOptMgr.clsR6._clsOptionManager);
                    }

                    else {
                        throw new ArgumentNullException("OptionMerge::Replace", "clsDstOptMgr's OptionManager was not initialized.");
                    }

                }

                else if (clsSrcOptMgr.clsR5._clsOptionManager != null) {    
                    if (clsDstOptMgr.clsR5._clsOptionManager != null) {

                        MTOptionMergeR5 clsOptionMerge = new MTOptionMergeR5();

                        bResult = clsOptionMerge.Replace(clsDstOptMgr.clsR5._clsOptionManager, clsSrcOptMgr.clsR5._clsOptionManager);
                    }

                    else {
                        throw new ArgumentNullException("OptionMerge::Replace", "clsDstOptMgr's OptionManagerR5 was not initialized.");
                    }

                }


                else {
                    throw new ArgumentNullException("OptionMerge::Replace", "OptionManager was not initialized.");

                }
            }
            catch( Exception ) {
            }

            // True only when the library's Replace itself returned true.
            return bResult;
        }

        /// <summary>
        /// 初回インポートの実施
        /// </summary>
        /// <param name="clsDstOptMgr">反映先オプション</param>
        /// <returns>処理結果</returns>
        public static bool Init(MTOptionManager clsDstOptMgr)
        {
            bool bResult = false;

            try {

                // Init needs only the destination; R6 is used when present, and R5 otherwise.
                if (clsDstOptMgr.clsR6._clsOptionManager != null) {

                    MTOptionMerge clsOptionMerge = new MTOptionMerge();

                    bResult = clsOptionMerge.Init( clsDstOptMgr.clsR6._clsOptionManager );
                }

                else if (clsDstOptMgr.clsR5._clsOptionManager != null) {

                    MTOptionMergeR5 clsOptionMerge = new MTOptionMergeR5();

                    bResult = clsOptionMerge.Init( clsDstOptMgr.clsR5._clsOptionManager );
                }

                else {
                    throw new ArgumentNullException("OptionMerge::Init", "OptionManager was not initialized.");
                }
            }
            catch( Exception ) {
            }

            // False covers both a missing manager and a library Init that failed or threw.
            return bResult;
        }

    }
}
