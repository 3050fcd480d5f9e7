/*
 * Specialises MTPackage so that setting the name to cDSS_PLAYER or cODMS_DT_MODULE also resets the
 * publish-target groups to cAUTHORS alone.
 */
using ManagerTool.Module;

namespace ManagerTool.Module
{
    /// <summary>
    /// MTPackageを継承して作ったアプリケーションクラス
    /// ODMS側DSS Player独自のMTPackageをオーバーライド
    /// </summary>
    public class MTDevice : MTPackage
    {

        /// <summary>コンストラクタ</summary>
        public MTDevice()
            : base()
        {
        }

        /// <summary>
        /// アプリ名
        /// </summary>
        new public string strName
        {
            set
            {
                //←これが元々のデータ項目の代入
                base.strName = value;

                //以下デバイス独自の初期動作処理を行うためのコード
                if (value == cDSS_PLAYER ||
                    value == cODMS_DT_MODULE)
                {
                    // Because strName is hidden with new rather than overridden, this runs only
                    // when the setter is called through an MTDevice-typed reference; through an
                    // MTPackage reference, only the base setter runs.
                    hstTargetPublishGroup.Clear();
                    hstTargetPublishGroup.Add(MTPackage.cAUTHORS, null);
                }

            }
            get { return base.strName; }
        }



    }
}
