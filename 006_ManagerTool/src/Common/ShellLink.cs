using System;
using System.Runtime.InteropServices;

namespace ManagerTool.Common
{
    /// <summary>
    /// IShellLinkのラッパクラス
    /// インスタンス化をもってオブジェクトの作成にあたる
    /// </summary>
    public sealed class ShellLink : IDisposable
    {
        internal const int MAX_PATH = 260;

        // IShellLinkのインスタンス
        private IShellLinkU shellLinkU;

        /// <summary>
        /// コンストラクタ
        /// COMオブジェクト生成失敗時はCOMExceptionを発生させる
        /// </summary>
        public ShellLink()
        {
            try
            {
                // The shell link object is created only on the NT platform; any other platform
                // fails construction.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // ShellLinkObjectのインスタンス化
                    this.shellLinkU = (IShellLinkU)(new ShellLinkObject());
                }
                else
                {
                    throw new COMException("ANSI環境で実行されています。");
                }
            }
            catch (Exception)
            {
                // Every failure, including the non-NT platform check above, reaches the caller as
                // a COMException with this one message.
                throw new COMException("IShellLinkの取得に失敗。");
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~ShellLink()
        {
            this.Dispose();
        }

        /// <summary>
        /// リソースの解放処理
        /// </summary>
        public void Dispose()
        {
            if (this.shellLinkU != null)
            {
                // Nulling the field after release makes a second Dispose, or the finalizer, do
                // nothing.
                Marshal.ReleaseComObject(this.shellLinkU);
                this.shellLinkU = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リンク先のファイルのパスプロパティ
        /// </summary>
        public string TargetPath
        {
            // The setters need the field, so they must be called before Dispose.
            set { this.shellLinkU.SetPath(value); }
        }

        /// <summary>
        /// 作業用ディレクトリのパスプロパティ
        /// </summary>
        public string WorkingDirectory
        {
            set { this.shellLinkU.SetWorkingDirectory(value); }
        }

        public int DisplayMode
        {
            set { shellLinkU.SetShowCmd(value); }
        }

        /// <summary>
        /// ショートカットの保存処理
        /// </summary>
        /// <param name="saveFilePath">保存先のファイルパス</param>
        public void Save(string saveFilePath)
        {
            System.Runtime.InteropServices.ComTypes.IPersistFile persistFile =
                    this.shellLinkU as System.Runtime.InteropServices.ComTypes.IPersistFile;
            // Null when the COM object does not expose IPersistFile.
            if (persistFile == null)
            {
                throw new COMException("IPersistFileインターフェイスへ変換失敗");
            }

            // true makes the saved path the object's current file.
            persistFile.Save(saveFilePath, true);
        }
    }
}
