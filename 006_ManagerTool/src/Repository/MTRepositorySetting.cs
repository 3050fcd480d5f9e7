/*
 * Holds one repository's settings as plain properties: name, type, folder, server address, port,
 * interval and order. The default constructor fills in the fixed defaults. The copy constructor
 * and SetData copy all seven values from another instance, going through the property setters so
 * that the folder is trimmed the same way.
 */
using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// リポジトリ設定情報
    /// </summary>
    public class MTRepositorySetting
    {
        #region フィールド
        /// <summary>(デフォルト値)リポジトリ名</summary>
        private const string cDEF_REPO_NAME = "";
        /// <summary>(デフォルト値)リポジトリ種別</summary>
        private const RepositoryType cDEF_REPO_TYPE = RepositoryType.NONE;
        /// <summary>(デフォルト値)保存フォルダ</summary>
        private const string cDEF_REPO_FOLDER = "";
        /// <summary>(デフォルト値)サーバアドレス</summary>
        private const string cDEF_REPO_ADDRESS = "";
        /// <summary>(デフォルト値)リポジトリ並び順序(0：共有フォルダ 1：裏ODMS 2：表ODMS)</summary>
        private const int cDEF_REPO_ORDER = 0;
        /// <summary>(デフォルト値)ポート番号</summary>
        public const int cDEF_REPO_PORT = 8000;
        /// <summary>(デフォルト値)監視間隔（分）</summary>
        public const int cDEF_REPO_INTERVAL = 600;
        #endregion

        #region フィールド
        /// <summary>リポジトリ名</summary>
        private string _name;
        /// <summary>リポジトリ種別</summary>
        private RepositoryType _type;
        /// <summary>保存フォルダ</summary>
        private string _folder;
        /// <summary>サーバアドレス</summary>
        private string _address;
        /// <summary>ポート番号</summary>
        private int _port;
        /// <summary>監視間隔（分）</summary>
        private int _interval;
        /// <summary>リポジトリ並び順序(0：共有フォルダ 1：裏ODMS 2：表ODMS)</summary>
        private int _order;
        #endregion

        #region プロパティ
        /// <summary>
        /// リポジトリ名
        /// </summary>
        public string strName
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// リポジトリ種別
        /// </summary>
        public RepositoryType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// 保存フォルダ
        /// </summary>
        public string strFolder
        {
            get { return _folder; }
            set 
            {
                _folder = value;
                // TrimEnd removes every trailing backslash, so "D:\Repo\\" becomes "D:\Repo" and a
                // drive root "C:\" becomes "C:". The value must not be null, since TrimEnd is
                // called on it.
                _folder = _folder.TrimEnd(new char[]{'\\'});
            }
        }
        /// <summary>
        /// サーバアドレス
        /// </summary>
        public string strAddress
        {
            get { return _address; }
            set { _address = value; }
        }
        /// <summary>
        /// ポート番号
        /// </summary>
        public int PortNumber
        {
            get { return _port; }
            set { _port = value; }
        }
        /// <summary>
        /// 監視間隔（分）
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }
        /// <summary>
        /// リポジトリ並び順序(0：共有フォルダ 1：裏ODMS 2：表ODMS)
        /// </summary>
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        #endregion

        #region コンストラクタ・デストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTRepositorySetting()
        {
            // Assigns through the properties, so the empty default folder also passes through the
            // trimming setter and stays "".
            strName = cDEF_REPO_NAME;
            Type = cDEF_REPO_TYPE;
            strFolder = cDEF_REPO_FOLDER;
            strAddress = cDEF_REPO_ADDRESS;
            PortNumber = cDEF_REPO_PORT;
            Interval = cDEF_REPO_INTERVAL;
            Order = cDEF_REPO_ORDER;
        }
        /// <summary>
        /// コンストラクタ（コピーです）
        /// </summary>
        /// <param name="repoSetting">コピー対象インスタンス</param>
        public MTRepositorySetting(MTRepositorySetting repoSetting)
        {
            // string.Copy throws ArgumentNullException on null, so the source's name, folder and
            // address must all be set; a null repoSetting throws NullReferenceException.
            strName = string.Copy(repoSetting.strName);
            Type = repoSetting.Type;
            // The source folder has already been trimmed, so running it through the setter again
            // leaves it unchanged.
            strFolder = string.Copy(repoSetting.strFolder);
            strAddress = string.Copy(repoSetting.strAddress);
            PortNumber = repoSetting.PortNumber;
            Interval = repoSetting.Interval;
            // Every field is an int, an enum or a copied string, so the copy shares no mutable
            // state with the source.
            Order = repoSetting.Order;
        }
       #endregion

       #region データセット
        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="clsSetting">リポジトリ設定情報</param>
        public void SetData(MTRepositorySetting clsSetting)
        {
            // Overwrites every field of this instance using the same copying and null rules as the
            // copy constructor; passing the instance itself leaves its values unchanged.
            strName = string.Copy(clsSetting.strName);
            Type = clsSetting.Type;
            strFolder = string.Copy(clsSetting.strFolder);
            strAddress = string.Copy(clsSetting.strAddress);
            PortNumber = clsSetting.PortNumber;
            Interval = clsSetting.Interval;
            Order = clsSetting.Order;
        }
        #endregion
    }
}
