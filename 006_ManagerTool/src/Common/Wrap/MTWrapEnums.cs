using System;

namespace ManagerTool.Common.Wrap
{
    /// <summary>
    /// プロファイルの種類
    /// </summary>
    [Flags]
    public enum ProfileType
    {
        /// <summary>なし</summary>
        None = 0,
        /// <summary>作成者</summary>
        Author = 1,
        /// <summary>文字起こし担当</summary>
        Transcriptionist = 2,
    }

    /// <summary>
    /// リポジトリのバージョン
    /// </summary>
    public enum RepositoryVer
    {
        /// <summary>R5</summary>
        VER_R5 = 0,
        /// <summary>R6</summary>
        VER_R6 = 1,
        /// <summary>R5.9</summary>
        VER_R5_9 = 2,
    }

    /// <summary>
    /// 戻り値
    /// </summary>
    public enum Return
    {
        /// <summary>成功</summary>
        retSuccess = 0,
        /// <summary>エラー</summary>
        retError = 1,
        /// <summary>パラメータエラー</summary>
        retErrParam = 2,
        /// <summary>アクセスエラー</summary>
        retErrAccess = 3,
        /// <summary>ファイルなし</summary>
        retNoFile = 4,
    }

    /// <summary>
    /// ユーザー管理の区分
    /// </summary>
    public enum UserManagementCategory
    {
        /// <summary>ユーザー</summary>
        User = 1,
        /// <summary>グループ</summary>
        Group = 2,
    }

    /// <summary>
    /// ユーザーの種類
    /// </summary>
    public enum UserType
    {
        /// <summary>作成者</summary>
        Author = 1,
        /// <summary>文字起こし担当</summary>
        Transcriptionist = 2,
    }
}
