using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// リポジトリ情報取得時に発生する例外のクラス
    /// </summary>
    class MTRepositoryServiceException : MTRepositoryException
    {
        /// <summary>
        /// リポジトリのWebサービス名
        /// </summary>
        private string _strName;

        /// <summary>
        /// リポジトリのWebサービス名を取得します
        /// </summary>
        public string strName
        {
            get
            {
                return _strName;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTRepositoryServiceException()
            : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ex">InnerExceptionに設定する例外</param>
        public MTRepositoryServiceException(Exception ex)
            : base(ex)
        {
            // Only this constructor sets an empty name; the parameterless one leaves strName null.
            this._strName = string.Empty;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ex">InnerExceptionに設定する例外</param>
        /// <param name="strRepositoryName">リポジトリのWebサービス名に設定する値</param>
        public MTRepositoryServiceException(Exception ex, string strRepositoryName)
            : base(ex)
        {
            // Stores the supplied name as is, so null is kept when null is passed.
            this._strName = strRepositoryName;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="strRepositoryName">リポジトリのWebサービス名に設定する値</param>
        public MTRepositoryServiceException(string strRepositoryName)
            : base((Exception)null)
        {
            // The cast picks the base constructor that takes an Exception, so the inner exception
            // is null and only the name is carried.
            this._strName = strRepositoryName;
        }
    }
}
