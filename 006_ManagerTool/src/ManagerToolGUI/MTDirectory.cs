/*
 * Lists every file under a folder, including all subfolders. It returns an empty array instead of
 * throwing when the folder does not exist.
 */
using System.IO;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// フォルダの操作
    /// </summary>
    internal static class MTDirectory
    {
        /// <summary>
        /// フォルダ以下（サブフォルダの奥まですべて）のファイル
        /// </summary>
        /// <param name="strPath">フォルダ</param>
        /// <returns>ファイルのパス（フォルダが無ければ空）</returns>
        public static string[] GetFilesMostDeep(string strPath)
        {
            if (!Directory.Exists(strPath))
            {
                // A null or empty path also ends here, because Directory.Exists returns false for
                // both.
                return new string[0];
            }
            return Directory.GetFiles(strPath, "*", SearchOption.AllDirectories);
        }
    }
}
