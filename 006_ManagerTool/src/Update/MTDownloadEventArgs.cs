/*
 * Event data describing one module download: how it was started, and which package and module it
 * concerns. The values are fixed when the object is built and can only be read afterwards; the
 * parameterless constructor gives Unknow with no package and no module.
 */
using System;

using ManagerTool.Module;

namespace ManagerTool.Update
{
    public class MTDownloadEventArgs:EventArgs
    {
        //_EEhÌJn^Cv
        public enum DownloadStartType : int
        {
            /// <summary>
            /// Unknow is also the value that MTPackageUpdateThread maps any unrecognised module
            /// start type to; AutoUpdate and ManualDownload come from AutoStart and ManualStart.
            /// </summary>
            Unknow,
            AutoUpdate,
            ManualDownload
        }

        private DownloadStartType _StartType;
        public DownloadStartType StartType
        {
            get { return this._StartType; }
        }

        private MTPackage _Package;
        public MTPackage Package
        {
            get { return this._Package; }
        }

        private MTModule _Module;
        public MTModule Module
        {
            get { return this._Module; }
        }

		/// <summary>
		/// NXð¶¬·é
		/// StartTypeÍUnknowÅClear
		/// Package / ModuleÍnullÉÝè
		/// </summary>
        public MTDownloadEventArgs()
        {
            this._StartType = DownloadStartType.Unknow;
            this._Package = null;
            this._Module = null;
        }
		/// <summary>
		/// NXð¶¬·é
		/// </summary>
		/// <param name="enumStrTyp">_EEhÌJn^Cv</param>
		/// <param name="clsPackage">pbP[WEtHb_</param>
		/// <param name="clsModule">Ú®</param>
        public MTDownloadEventArgs(DownloadStartType enumStrTyp, MTPackage clsPackage, MTModule clsModule)
        {
            this._StartType = enumStrTyp;
            this._Package = clsPackage;
            this._Module = clsModule;
        }
    }
}
