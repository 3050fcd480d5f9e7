using ManagerTool.Common;

namespace ManagerTool.Repository
{
    //リポジトリのタイプ　MT新規
    /// <summary>
    /// リポジトリの種類
    /// </summary>
    public enum RepositoryType { 
        /// <summary>
        /// エラー状態
        /// </summary>
        NONE, 
        /// <summary>
        /// DSS-R5用リポジトリ
        /// </summary>
        R5, 
        /// <summary>
        /// ODMS-R6用リポジトリ
        /// </summary>
        ODMS,
        /// <summary>
        /// ODMSサービスモード用リポジトリ※エラー防止の為定義だけ記述。実質的に使用はありません。Rev2.5.6より以前のため
        /// </summary>
        ODMS_Service = 3
    };
}
