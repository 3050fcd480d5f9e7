/*
 * Keeps one package group, software or firmware, in step with an update list on a server and runs
 * the resulting module downloads. checkUpdate fetches the server XML through getUpdateXMLURI and
 * getNetUpdateXml, selects package nodes with getNetUpdateXMLRootPackXPath, merges new packages
 * and new module versions into the MTPackageManager, and saves the result. Downloads go through
 * startDownloadInnerProc, which keeps one MTModuleDownloadThread per module in
 * _hstDownloadThreadList; the finish, cancel and error handlers remove that entry and raise this
 * class's start, end, cancel and error notifications. A module with a description is fetched in
 * two steps, description file then module, chained in evthndlDownload_Finished. Static lists
 * shared by all instances track when every updater has finished a full check, which sets the
 * last-update time that getNextInterval schedules from.
 */
namespace ManagerTool.Update
{
    using System;
    using System.IO;
    using System.Net;
	using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    using DSS.DSSLogger;

    using ManagerTool.Common;
    using ManagerTool.Configuration;
    using ManagerTool.Management;
    using ManagerTool.Module;

    using com.pelnotia.Update;

    using com.pelnotia.Service;
    /// <summary> MTPackageUpdateThread̐錾ł
    /// źԃgE­æðÁ½óµAÙê àÉsí
	/// </summary>
    public class MTPackageUpdateThread : MTUpdateThread
    {
        /// <summary>My current logging object.</summary>
        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.OptionManager);

        /// <summary>PackageTypê</summary>
        public enum PackageType
        {
            /// <summary>
            /// Only these two values are handled: the constructor maps the manager's group name
            /// "Software" or "Firmware" onto them, and getUpdateXMLURI and
            /// getNetUpdateXMLRootPackXPath throw ArgumentOutOfRangeException for any other value.
            /// </summary>
            Software,
            Firmware
        }

        //NXóp
        private const string cURIXML_FILE_NAME = @"olservice.dat";
        /// <summary>
        /// These are element names placed into cURIXML_URI_XPATH; for Software the lookup path
        /// becomes services/dss_service_info/software_update_info/url inside the service file.
        /// </summary>
        private const string cURIXML_SOFT_TAG_NAME = @"software_update_info";
        private const string cURIXML_FIRM_TAG_NANE = @"firmware_update_info";
        private const string cURIXML_URI_XPATH = @"services/dss_service_info/{0}/url";

        //XVpb`óp
        private const string cUPDXML_SOFT_ROOT_TAG_NAME = @"/software_update/package[@name='{0}']";
        /// <summary>
        /// Firmware lists are selected without a package name, so every package element under
        /// firmware_update is taken; the software path above is filled with the manager's package
        /// name.
        /// </summary>
        private const string cUPDXML_FIRM_ROOT_TAG_NAME = @"/firmware_update/package";
        /// <summary>
        /// This multiplies the configured package update interval, so an interval of 2 means 14
        /// days between automatic checks.
        /// </summary>
        private const int cAUTO_START_INTERVAL_UNIT = 7;	//XVÔ¬intervalðñÜ·

        /// <summary>
        /// Holds every instance made by the public constructor and is shared across instances; its
        /// count is the number of full checks needed before the last-update time is refreshed.
        /// </summary>
        private static List<MTPackageUpdateThread> _aryMainPkUpdater = new List<MTPackageUpdateThread>();
        /// <summary>
        /// Holds the instances that have finished a full check (no target package) in the current
        /// round; when its size reaches that of _aryMainPkUpdater it is cleared and the round ends.
        /// </summary>
        private static List<MTPackageUpdateThread> _aryAutoUpdateCounter = new List<MTPackageUpdateThread>();

        /// <summary>
        /// A running count is appended to the group name to form the thread name, so the first two
        /// updaters created get names such as Software0 and Firmware1.
        /// </summary>
        private static uint _uintCreatedCount = 0;

        /// <summary>fBZؼð¾·éÆÉgp·é(SV/FW)</summary>
        private PackageType _enumPackageType;
        /// <summary>²p·é\úð©Ç·épbP[WÖAüò</summary>
        private MTPackageManager _clsPackageMgr;
        /// <summary> _clsPackageMgrÌÙ</summary>
        public MTPackageManager clsPackageMgr
        {
            get { return _clsPackageMgr; }
        }

        /// <summary>
        /// Tracks downloads in progress, keyed by module, with at most one downloader per module;
        /// entries are added before a download starts and removed by the finish, cancel and error
        /// handlers. A description download and the module download that follows it reuse the same
        /// key.
        /// </summary>
        private Dictionary<MTModule, MTModuleDownloadThread> _hstDownloadThreadList = new Dictionary<MTModule, MTModuleDownloadThread>();
        /*-------------------------------------------------*/
        /* êJnÌàp                       */
        /*-------------------------------------------------*/
        /// <summary>
        /// ÇXgN^
        /// øüÈµÆÄÜWð¼½Ü·
        /// </summary>
        private MTPackageUpdateThread()
        {
        }

        /// <summary>
        /// ÇXgN^
        /// _shPackageMgrÍáê0ÌÄÔðÔ·Ì§
        /// XVÍíÈ¢(ðs³¹é êÅÍ appMainThread ðL)
        /// </summary>
        /// <param name="clsPackageMgr">p\yûÛÌüò</param>
        public MTPackageUpdateThread(MTPackageManager clsPackageMgr)
        {
            // Registers this instance in the shared list so checkUpdate can tell when all updaters
            // have completed a full check.
            _aryMainPkUpdater.Add(this);
            _clsPackageMgr = clsPackageMgr;
            _strThreadName = clsPackageMgr.strPackageGroupName + _uintCreatedCount.ToString();
            ++_uintCreatedCount;
            //pbP[W¼É±¶ÄFWðÏév³¹é
            switch (clsPackageMgr.strPackageGroupName)
            {
                // Matching is an exact, case-sensitive string comparison on the manager's group
                // name.
                case "Software":
                    _enumPackageType = PackageType.Software;
                    break;
                case "Firmware":
                    _enumPackageType = PackageType.Firmware;
                    break;
                default:	//Not Support PacgageType
                    throw new ArgumentOutOfRangeException("clsPackageMgr", "Not Support Type");
            }

            //ÝèÏX³ê½ç¿ÉãA©®_E[hÌÝèðÏX·é
            MTOptionConfiguration clsOptCnf = getOptionConfiguration();
            // Whenever the download settings change, evthndlModuleAutoDownloadSetting_Change calls
            // startAutoUpdate again, so the schedule follows the new settings.
            clsOptCnf.evtChangeDownloadSetting 
                += new MTOptionConfiguration.MTEventHandler(evthndlModuleAutoDownloadSetting_Change);

            // Scheduling starts only after the package type and the manager are set, because the
            // update methods read both.
            startAutoUpdate();
        }

        /*-------------------------------------------------*/
		/* {Ö¬Àp                            */
		/*-------------------------------------------------*/
		/// <summary>
		/// XVðmFµÄAXVªúÁÄ¢éÈçAüè¢be[Wð_E[h·é
		/// </summary>
		/// <returns>XVªúÉb`µ½ÛÉ true </returns>
        public override bool checkUpdate()
        {
			// Runs a full merge for all packages, honouring the auto-download setting. Its return
			// value is not used here, and any exception it throws, such as a failed list download,
			// propagates to the caller.
			this.checkUpdate(true, null);
			// After the merge, this returns true as soon as one package with automatic download
			// not disabled has a module that dlgSelectOpt_FailNonDownload selects, so the result
			// reflects pending work rather than whether the merge changed anything.
			foreach (MTPackage clsPackage in _clsPackageMgr.hstPackageList.Values)
			{
				if (clsPackage.intAutoDownload != (int)MTPackage.AutoDownload.downloadDisable)
				{
					MTModule clsRetModule = clsPackage.getModule(MTPackage.dlgSelectOpt_FailNonDownload);
					if (clsRetModule != null)
					{
						return true;
					}
				}
			}
			return false;
        }
		
		/// <summary>
		/// XVoÍÌf[^Ar»÷»Ì XVªúÁÄ¢éÈço^µÄÜ·
		/// </summary>
		/// <param name="blnUpdateChkEnableFlg">¯í»ÉeÉt®XVÝè·éÆÌmF©¢©¼Ì True Xe[^U False¨èÝè¯æðmF</param>
		/// <param name="clsTargetPack">Ce[WÅÈï êtÅÍ package ðíµAvbNÂµÜ·</param>
		/// <returns>XVª­¶µ½êbÌ XVÌ`FbN¯¶Ì True ÉàZbgÍóÉs¢A¤ÉXVð­oµÜ</returns>
		public bool checkUpdate(bool blnUpdateChkEnableFlg, MTPackage clsTargetPack)
		{
			MTPackageManager clsPackMgr = _clsPackageMgr;
			//XML_UPD_ROOTØèÖ¦Ù¢©µç[p³¹éàÌÉvC
			XmlDocument xmlUpdate = getNetUpdateXml(
				_enumPackageType, Proxy, intNetworkRetry, intNetworkTimeout);
			if (xmlUpdate == null)
			{
				throw new FileNotFoundException("NetUpdateXml not found");
			}

			// For software the XPath carries cPACKAGE_NAME from the manager, so only that
			// package's entries are read; for firmware all package elements are read.
			string xmlUpdateRootPkgXPath = getNetUpdateXMLRootPackXPath(_enumPackageType, clsPackMgr.cPACKAGE_NAME);
			XmlNodeList clsUpdateNodeList = xmlUpdate.SelectNodes(xmlUpdateRootPkgXPath);
			List<MTPackage> aryNetUpdataPack = new List<MTPackage>();
			foreach (XmlNode node in clsUpdateNodeList)
			{
				// One XML node may yield several PackageBase objects, and each is converted to an
				// MTPackage; the list gathers every server package before any of them is merged.
				List<PackageBase> netUD = this.clsPackageMgr.createPackageBase(node);
				foreach (PackageBase clsPkgBase in netUD)
				{
					MTPackage clsPackData = clsPackMgr.convPackage(clsPkgBase);
					aryNetUpdataPack.Add(clsPackData);
				}
			}

			//«lÍãż«É»f·é¹ÉµÜ·
			bool blnIsChange = false;

			// In the merge step, unknown package names are added whole, and known names get only
			// the module versions they lack.
			foreach (MTPackage clsNetPack in aryNetUpdataPack)
			{
				//pbP[WÝ¶³üÆ±ëxffÉÏX
				if (!clsPackMgr.hstPackageList.ContainsKey(clsNetPack.strName))
				{
					//ÇÁÌÝÉ¸sµ½àÌÍXL bvµÄí´é
					try
					{
						// A package that addPackage rejects is skipped without ending the loop; a
						// successful add marks the list as changed.
						_clsPackageMgr.addPackage(clsNetPack);
						blnIsChange = true;
					}catch(Exception)
					{
						continue;
					}
					// The newly added package already holds the server's modules, so the module
					// merge below is skipped for it.
					continue;
				}

				//VPackageÌ0Ô¡eAêÙÈÄÅ«é
				ManagerTool.Module.MTPackage clsTgtPack = (MTPackage)clsPackMgr.hstPackageList[clsNetPack.strName];
				// With a target package, every other package is skipped. The check compares
				// references, so a different object with the same name does not match.
				if (clsTargetPack != null && (object)clsTargetPack != (object)clsTgtPack)
				{
					continue;
				}
				//NWAbvf[gÂFÌ±Ù©çsí½ß
				if (blnUpdateChkEnableFlg && clsTgtPack.intAutoDownload == (int)MTPackage.AutoDownload.downloadDisable)
				{
					// When blnUpdateChkEnableFlg is true, packages whose automatic download is
					// disabled are not merged; passing false merges them regardless of that
					// setting.
					continue;
				}
				
				//4. pbP[Wî{îñª¶Ý·éêÍ_E[hoÊÝðX_E[h
				clsTgtPack.strBaseUrl = clsNetPack.strBaseUrl;
				
				//chíµÐÇÁ·éäÍ¨¢íêxÆè

				foreach (MTModule clsModElem in clsNetPack.hstModules.Values)
				{
					// getModule invokes this anonymous method while the current iteration runs, so
					// it compares each local module against the version of the current server
					// module.
					MTPackage.dlgSelectOpt enumChkFunc = delegate(MTModule n)
						{
							return MTPackage.dlgSelectOpt_Version_All(n, clsModElem.strVersion);
						};
					// A local module that already matches this version is left alone, so repeated
					// checks do not add duplicates.
					if (clsTgtPack.getModule(enumChkFunc) != null)
					{
						continue;
					}
					
					// A failed addModule skips only that module; each success marks the list as
					// changed so it is saved below.
					try 
                    {
                        clsTgtPack.addModule(clsModElem);
						blnIsChange = true;
                    }
					catch (Exception) 
                    {
						continue; 
                    }
				}
			}
			
			//XVªðððÍ_[hêÀsÉ·é
			if (blnIsChange)
			{
                //XVÉæêÉ¿Ü·
                _clsPackageMgr.outputUpdateXML();

                //|·èEh[hí
                if (clsTargetPack != null && clsTargetPack.intAutoDownload == (int)MTPackage.AutoDownload.downloadEnable)
                {
                    // This runs only for a single-package check on a package set to download
                    // automatically. Each module still in stateNonDownload is started as a manual
                    // download through startDownload, which throws ArgumentException if that
                    // module already has a downloader running.
                    foreach (MTModule clsModElem in clsTargetPack.hstModules.Values)
                    {
                        if (clsModElem.intState == (int)MTModule.State.stateNonDownload)
                        {
                            //gJnàsíÈ¢pbP[WÌ
                            startDownload(clsTargetPack, clsModElem);
                        }
                    }
                }
			}

            // Only full checks count toward the round, and each instance is counted once per round
            // even if it checks again before the others finish.
            if (clsTargetPack == null && _aryAutoUpdateCounter.Contains(this) == false)
            {
                _aryAutoUpdateCounter.Add(this);
                // For example, with one software updater and one firmware updater, the round
                // closes on the second distinct updater's full check, and the list is then emptied
                // for the next round.
                if (_aryAutoUpdateCounter.Count == _aryMainPkUpdater.Count)
                {
                    _aryAutoUpdateCounter.Clear();
                    MTOtherConfiguration clsOtherCnfg = getOtherConfiguration();
                    // When no last-update value exists yet, a new MTDTMClass is stored; otherwise
                    // the existing value is set to the current time. getNextInterval reads this
                    // value to plan the next automatic check.
                    if (clsOtherCnfg.dtmPackageLastUpdate == null)
                    {
                        clsOtherCnfg.dtmPackageLastUpdate = new MTDTMClass();
                    }
                    else
                    {
                        //XVüúÌXV
                        clsOtherCnfg.dtmPackageLastUpdate.setNowDTM();
                    }
                }
            }
			// Returns true only if a package or a module was added; copying the base URL alone
			// does not count as a change.
			return blnIsChange;
		}

        /// <summary>
        /// XVªúÁÄ¢ép[WððíÉÄAü»èðX^[gWÉ¨iðÜ·
        /// </summary>
        public override void updateAction()
        {
            //Åëp[Wð­¾
			ArrayList hstPackList = _clsPackageMgr.getPackageList(
				MTPackageManager.dlgSelectOpt_DownloadEnable);

            // Covers the packages selected by dlgSelectOpt_DownloadEnable and, within each
            // package, the modules selected by dlgSelectOpt_FailNonDownload.
            foreach (MTPackage clsPackElem in hstPackList)
            {
                Dictionary<string, MTModule> hstElem = clsPackElem.getModuleList(
					MTPackage.dlgSelectOpt_FailNonDownload);
                foreach (MTModule clsModElem in hstElem.Values)
                {

                    // Each module is started as an automatic download. If one already has a
                    // downloader running, startDownloadInnerProc throws, and the remaining modules
                    // are not started in this call.
                    startDownloadInnerProc(clsPackElem, clsModElem,
                            MTModuleDownloadThread.DownloadStartType.AutoStart);
                }
            } 
        }

        /// <summary>
        /// Åãü»éÔÌÆÄÔðÔµÜ·
        /// XVénÑÔð³¹Ä­¾³¢
        /// </summary>
        /// <returns>IZbgíÅÌ~ð¾­ÁÄ«½êmå0Ô</returns>
        override protected long getNextInterval()
        {
            // Returns the delay in milliseconds until the next automatic check, or 0 when a check
            // is due now or there is no last-update value.
            MTOptionConfiguration clsOptCnf = getOptionConfiguration();
            MTOtherConfiguration clsOtherCnf = getOtherConfiguration();
            if (clsOtherCnf.dtmPackageLastUpdate == null)
            {
                // With no recorded last update the result is 0, the same value as an overdue
                // check.
                return 0;
            }

            DateTime lastUpdRoundYMD, tmpNextUpd;
            lastUpdRoundYMD = clsOtherCnf.dtmPackageLastUpdate.dtmValue;
            // Drops the time of day, leaving midnight of the last update's date.
            lastUpdRoundYMD = lastUpdRoundYMD.Subtract(lastUpdRoundYMD.TimeOfDay);
            TimeSpan lastUpdTime = clsOptCnf.timPackageUpdateStartTime.tmsValue;
            // Sets the configured start time on that date, then adds the interval times 7 days.
            // For example, a last update at 15:40 on day D, a start time of 02:00 and an interval
            // of 1 give 02:00 on day D+7.
            lastUpdRoundYMD = lastUpdRoundYMD.Add(lastUpdTime);
            tmpNextUpd = lastUpdRoundYMD.AddDays(clsOptCnf.intPackageUpdateInterval * cAUTO_START_INTERVAL_UNIT);
            try
            {
                TimeSpan tmpTimeSpan = tmpNextUpd.Subtract(DateTime.Now);
                // A target time already in the past returns 0 instead of a negative delay.
                if (tmpTimeSpan.TotalMilliseconds < 0)
                {
                    return 0;
                }
                return (long)(tmpTimeSpan.TotalMilliseconds);
            }
            catch (ArgumentOutOfRangeException)
            {
                // An ArgumentOutOfRangeException caught here is also reported as 0.
                return 0;
            }
        }
        /// <summary>
        /// Åãü»éÔÎÌÆÄÔð^·
        /// XVénÑÔð³¹Ä­¾³¢
        /// </summary>
        /// <returns>XVê(~°C^xÌT)Ì~</returns>
        override protected long getTimerInterval()
        {
            DateTime baseTime = new DateTime();
            MTOptionConfiguration clsOptCnf = getOptionConfiguration();
            // The period is the configured interval multiplied by cAUTO_START_INTERVAL_UNIT days;
            // for example, an interval of 1 gives 7 days, or 604,800,000 ms.
            DateTime tmpNextUpd = baseTime.AddDays(clsOptCnf.intPackageUpdateInterval * cAUTO_START_INTERVAL_UNIT);
            TimeSpan uploadTime = clsOptCnf.timPackageUpdateStartTime.tmsValue;
            tmpNextUpd.Add(uploadTime);
            return (long)(tmpNextUpd.Subtract(baseTime).TotalMilliseconds);
        }

        /// <summary>
        /// ÆÉmRtZbgÉßèáèÜ·
        /// </summary>
        /// <param name="clsPackage">Û©íêÈ¢pbP[W</param>
        /// <param name="clsModule">Û©íÈ¢p[Wâp[W¯Ìüò</param>
        public void startDownload(MTPackage clsPackage, MTModule clsModule)
        {
            // This is the public entry for a user-started download. It goes through the same
            // checks and bookkeeping as startDownloadInnerProc, including the ArgumentException
            // when the module is already downloading.
            this.startDownloadInnerProc(clsPackage, clsModule,
                MTModuleDownloadThread.DownloadStartType.ManualStart);
        }

        /// <summary>
        /// àüqÌààÉßoÝ_E[hpX{giñÉûjíÉÄ
        /// TCXÎqÒ®×±ÆÈT®
        /// </summary>
        /// <param name="clsPackage">Û©íêÈ¢pbP[W</param>
        /// <param name="clsModule">Û©íÈ¢p[Wâp[W¯Ìüò</param>
        public void startDescriptionDownloadAndWaitForEnd(MTPackage clsPackage, MTModule clsModule)
        {
            // The three local handlers below write their outcome into these locals; after the
            // download call returns, a non-empty strDlPath is the only sign of success.
            string strDlPath = string.Empty;
            Exception clsThrowEx = null;
            DownloadEventArgs clsDlArgs = null;
            DownloadEventHandler handlDlFin = delegate(object sender, DownloadEventArgs args)
            {
                clsDlArgs = args;
                strDlPath = args.FilePath;
            };
            // Cancel and error both leave strDlPath empty; the error handler also keeps the
            // exception so it can be wrapped.
            DownloadEventHandler handlDlCancel = delegate(object sender, DownloadEventArgs args)
            {
                clsDlArgs = args;
            };
            DownloadEventHandler handlDlThrowError = delegate(object sender, DownloadEventArgs args)
            {
                clsDlArgs = args;
                clsThrowEx = args.Exception;
            };


            MTModuleDownloadThread.DownloaderState enumDlSt 
                = MTModuleDownloadThread.DownloaderState.DownloadDescriptionFile;
            MTModuleDownloadThread.DownloadStartType enumStType 
                = MTModuleDownloadThread.DownloadStartType.ManualStart;
            // This downloader is never entered in _hstDownloadThreadList, so it neither blocks nor
            // is blocked by a queued download of the same module, and cancelDownload cannot reach
            // it.
            MTModuleDownloadThread clsDlThreada = new MTModuleDownloadThread(clsPackage, clsModule, enumDlSt, enumStType);
            clsDlThreada.Retry = this.intNetworkRetry;
            clsDlThreada.Timeout = this.intNetworkTimeout;
            clsDlThreada.Proxy = this.Proxy;
            clsDlThreada.DownloadFinishedEvent += handlDlFin;
            clsDlThreada.DownloadCanseledEvent += handlDlCancel;
            clsDlThreada.DownloadErrorEvent += handlDlThrowError;
            try
            {
                // Once this call returns, the locals filled by the handlers decide between success
                // and failure.
                clsDlThreada.startDownloadAndWaitForEnd();
                if (string.IsNullOrEmpty(strDlPath))
                {
                    // A recorded error is wrapped together with the target URI and the downloader.
                    // With no recorded error, the download is treated as canceled and reported
                    // through a wrapped "Canceled" exception.
                    if (clsThrowEx != null)
                    {
                        clsThrowEx = new MTUpdaterDownloadException(clsThrowEx, clsDlArgs.TargetUri, clsDlThreada);
                    }
                    else
                    {
                        clsThrowEx = new MTUpdaterDownloadException(
                            new Exception("Canceled")
                            , clsDlArgs.TargetUri
                            , clsDlThreada);
                    }
                    throw clsThrowEx;
                }

                // On success, the temporary description file is handed to the package manager's
                // repository under this manager's group name.
                this._clsPackageMgr.clsRepository.addDescriptionFile(clsPackageMgr.strPackageGroupName,
                           clsDlThreada.Package, clsDlThreada.Module, clsDlThreada.TmpFileInfo);
            }catch(WebException ex)
            {
                // Only a WebException is wrapped here; the MTUpdaterDownloadException thrown above
                // passes through unchanged.
                throw new MTUpdaterDownloadException(ex, clsDlArgs.TargetUri, clsDlThreada);
            }finally
            {
                // The handlers are detached and the downloader is disposed on every path, whether
                // the download succeeded or failed.
                clsDlThreada.DownloadFinishedEvent -= handlDlFin;
                clsDlThreada.DownloadCanseledEvent -= handlDlCancel;
                clsDlThreada.DownloadErrorEvent -= handlDlThrowError;
                clsDlThreada.Dispose();
            }
        }

        /// <summary>
        /// ÆÉgpµÄîñ_E[hðLZ·é
        /// ¯ÉpbP[W­_E[hð¿·±Æ ÍÅ«Üº
        /// clsPackage XgÉÛ©µÄüêÈ¢p[XðÅÝèµÄpÉ·é
        /// clsModule Ú®p[WÌüò
        /// </summary>
        /// <param name="clsPackage">Û©íêÈ¢pbP[W</param>
        /// <param name="clsModule">Û©íÈ¢p[Wâp[W¯Ìüò</param>
        public void cancelDownload(MTPackage clsPackage, MTModule clsModule)
        {
            // The lookup uses the module alone; a module without a running downloader throws
            // ArgumentException.
            if (!_hstDownloadThreadList.ContainsKey(clsModule))
            {
                throw new ArgumentException("clsModule", "This module downloader is not runnning");
            }

            MTModuleDownloadThread clsDownloadThread = _hstDownloadThreadList[clsModule];
            // Cancel only requests the stop. The outcome arrives later through the canceled
            // handler, or through the finished handler when CancelCalled is set, and those
            // handlers remove the entry.
            clsDownloadThread.Cancel();
        }

        /// <summary>
        /// ©®_E[hÆÉgpÌÝèðso·éÜÌTu
        /// </summary>
        /// <param name="clsPackage">Û©íêÈ¢pbP[W</param>
        /// <param name="clsModule">Û©íÈ¢p[Wâp[W¯Ìüò</param>
        protected void startAutoDownload(MTPackage clsPackage, MTModule clsModule)
        {
            // Takes the same path as startDownload but is tagged AutoStart, which later maps to
            // AutoUpdate in the raised notifications.
            this.startDownloadInnerProc(clsPackage, clsModule, 
                MTModuleDownloadThread.DownloadStartType.AutoStart);
        }   

        /// <summary>
        /// ÆÉgpÌÛóXLbveø¨³¹é
        /// </summary>
        /// <param name="clsPackage">Û©íêÈ¢pbP[W</param>
        /// <param name="clsModule">Û©íÈ¢p[Wâp[W¯Ìüò</param>
        /// <param name="enumStrTyp">A_E[hÌSop[Xª©®©Ú®©</param>
        /// <exception cref="System.ArgumentException">­ÉNa_E[hÌÙê é±ÆÌÄÌïO</exception>
		protected virtual void startDownloadInnerProc(MTPackage clsPackage, MTModule clsModule, 
				MTModuleDownloadThread.DownloadStartType enumStrTyp)
        {
            // Enforces one downloader per module key; a second start for the same module throws
            // ArgumentException.
            if (_hstDownloadThreadList.ContainsKey(clsModule))
            {
                throw new ArgumentException("clsModule", "This module downloader is running now");
            }

            MTModuleDownloadThread.DownloaderState enumDownloadStartState;
            // Modules with a description start by fetching the description file, and
            // evthndlDownload_Finished then chains the module download. Modules with an empty or
            // null description go straight to the module.
            if (string.IsNullOrEmpty(clsModule.strDescription))
            {
                enumDownloadStartState = MTModuleDownloadThread.DownloaderState.DownloadModule;
            }
            else
            {
                enumDownloadStartState = MTModuleDownloadThread.DownloaderState.DownloadDescriptionFile;
            }
            MTModuleDownloadThread clsDownloadThread =
                new MTModuleDownloadThread(clsPackage, clsModule, enumDownloadStartState, enumStrTyp);

            // Retry, timeout and proxy come from this updater's network settings, the same ones
            // used to fetch the update list.
            clsDownloadThread.Retry = this.intNetworkRetry;
            clsDownloadThread.Timeout = this.intNetworkTimeout;

            // The handlers are attached before the download starts, so no event from the
            // downloader is missed.
            clsDownloadThread.DownloadInitEvent += 
                new DownloadEventHandler(evthndlDownload_Start);
            clsDownloadThread.DownloadFinishedEvent += 
                new DownloadEventHandler(evthndlDownload_Finished);
            clsDownloadThread.DownloadCanseledEvent +=
                new DownloadEventHandler(evthndlDownload_Canceled);
            clsDownloadThread.DownloadErrorEvent +=
                new DownloadEventHandler(evthndlDownload_ThrowError);

            clsDownloadThread.Proxy = this.Proxy;

            //@hstDownloadThreadList ÉoowéÆEh[hðJnµAüeÉÊmçèÜ·
            _hstDownloadThreadList.Add(clsModule, clsDownloadThread);
            // The entry is added before the download starts, so the handlers that remove it can
            // never run ahead of the insertion.
            clsDownloadThread.startDownload();

            // The start notification is raised after the download has been started, with the start
            // type mapped onto MTDownloadEventArgs values.
            MTDownloadEventArgs.DownloadStartType enumStTyp 
                = this.convDlThreadStartTyp2EvtArgStartTyp(enumStrTyp);
            OnStartDownload(enumStTyp, clsPackage, clsModule);
            return;
        }

        /*-------------------------------------------------*/
		/* static                                          */
		/*-------------------------------------------------*/
		/// <summary>
		/// XVpÌXML parámède­æð·é
		/// </summary>
		/// <param name="enumPackageType">»èp½gÜ½SP©FP</param>
		/// <returns>¬Ògpé URI</returns>
		internal static string getUpdateXMLURI(PackageType enumPackageType)
		{
			// Picks the service element name for the package type, then reads the URL for it from
			// the local service file cURIXML_FILE_NAME in the update service directory.
			string strTgtSrvType = null;
			PackageType enumType = enumPackageType;
			switch(enumType)
			{
				case PackageType.Software:
					strTgtSrvType = cURIXML_SOFT_TAG_NAME; //SV
					break;
				case PackageType.Firmware:
					strTgtSrvType = cURIXML_FIRM_TAG_NANE; //FW
					break;
				default:
					throw new ArgumentOutOfRangeException(
						string.Format("enumPackageType({0})", ((int)enumPackageType).ToString()));
			}
			

			string strDirName = MTConfiguration.getUpdateServiceDirPath();
			string strFilePath = Path.Combine(strDirName, cURIXML_FILE_NAME);
			
			string rtValue = null;
			try
			{
				Communication clsCommunication = new Communication();
				XmlDocument xmlDoc = new XmlDocument();
				// A null XmlResolver keeps XmlDocument from resolving external resources
				// referenced by the file.
				xmlDoc.XmlResolver = null;
				// Communication.ConfigLoad returns the file content as a string, which LoadXml
				// then parses.
				xmlDoc.LoadXml(clsCommunication.ConfigLoad(strFilePath));
				
				string strXPath = string.Format(cURIXML_URI_XPATH, strTgtSrvType);
                // If the URL element is missing, SelectSingleNode returns null, and the exception
                // that follows is wrapped like any other failure below.
                rtValue = xmlDoc.SelectSingleNode(strXPath).InnerText;
			}catch(Exception ex)
			{
				// Every failure in reading or parsing is reported as MTNetUpdateXMLURIGetException
				// carrying the file path; the type check above throws outside this wrapping.
				throw new MTNetUpdateXMLURIGetException(ex, strFilePath);
			}
			return rtValue;
		}
		
		/// <summary>
		/// ÝèÉâÁÄAlbgÌXML parámèÜ·
		/// </summary>
		/// <param name="enumPackageType">SP©FP</param>
		/// <param name="clsProxySetting">ûNgp·ég ðswitchµÄg¤½ßêv</param>
		/// <param name="intRetry">ä·çÈçPPPÆ©ó¸«ó</param>
		/// <param name="intTimeout">_E[hÌThð©·éÇiW</param>
		/// <returns>\ÉXìµ½çения XMLDocument/snull</returns>
		internal static XmlDocument getNetUpdateXml(PackageType enumPackageType, IWebProxy clsProxySetting, 
                        int intRetry, int intTimeout)
		{
            // Errors from getting the URI or checking its format are thrown before the try block
            // below, so they are not wrapped in MTNetUpdateXMLGetException.
            string strUpdataUri = getUpdateXMLURI(enumPackageType);
            int intDomainIdx = strUpdataUri.IndexOf(@"http://");
            if (intDomainIdx == 0)
            {
                //itq irl ÌêUri ÌùRI`FbN
                Uri clsUpdaterUri = new Uri(strUpdataUri);
                if (!clsUpdaterUri.IsWellFormedOriginalString())
                {
                    throw new System.UriFormatException(strUpdataUri);
                }
            }

			// Path.GetTempFileName creates an empty temporary file. The finally block deletes it
			// whether the download succeeds or not, and on success only after the document has
			// been loaded from it.
			FileInfo clsDwTempFile = new FileInfo(Path.GetTempFileName());
			
			Downloader clsDownloader = new Downloader();
			
			try
			{
                Exception clsDlErrException = null;
                // The downloader reports errors through this event, so the exception is captured
                // here and rethrown after Download returns.
                clsDownloader.DownloadErrorEvent += delegate(object sender, DownloadEventArgs evt)
                {
                    clsDlErrException = evt.Exception;
                };

				clsDownloader.Timeout = intTimeout;
				clsDownloader.Retry = intRetry;
				clsDownloader.Proxy = clsProxySetting; 
					
				clsDownloader.Download(strUpdataUri, clsDwTempFile.FullName);
                // A captured error is logged with the URI and the temporary path, then thrown so
                // that the catch below wraps it.
                if (clsDlErrException != null)
                {
                    string strDebug = string.Format("uri =[{0}] TmpPath=[{1}]."
                                                , strUpdataUri
                                                , clsDwTempFile.FullName);
                    logging.Error("MTPackageUpdateThread", 
                                  "getNetUpdateXml", 
                                  strDebug);
                    throw clsDlErrException;
                }

				//_E[hµ½SVpÌ XML½ÍãQÆ
				XmlDocument updateDoc = new XmlDocument();
				// As with the service file, external resources in the downloaded list are not
				// resolved.
				updateDoc.XmlResolver = null;
				updateDoc.Load(clsDwTempFile.FullName);
				return updateDoc;
			}catch(Exception ex)
			{
                // Every failure inside the try block is logged and rethrown as
                // MTNetUpdateXMLGetException with the URI. On success a document is returned, so
                // callers get either a document or an exception.
                logging.Error("MTPackageUpdateThread", 
                              "getNetUpdateXml",
                              "Caught Exception!",
                              ex);
                throw new MTNetUpdateXMLGetException(ex, strUpdataUri);
			}finally
			{
				clsDwTempFile.Delete();
			}
		}
        internal static string getNetUpdateXMLRootPackXPath(PackageType enumPackageType, string strPackageName)
        {
            string strTgtSrvType = null;
            PackageType enumType = enumPackageType;
            switch(enumType)
            {
                case PackageType.Software:
                    // A name is required only for software; a null name throws
                    // ArgumentNullException.
                    if(strPackageName == null)
                    {
                        throw new ArgumentNullException("getNetUpdateXMLRootPackXPath:strPackageName is null. ");
                    }
                    strTgtSrvType = string.Format(cUPDXML_SOFT_ROOT_TAG_NAME,
                        strPackageName);
                    break;
                case PackageType.Firmware:
                    strTgtSrvType = cUPDXML_FIRM_ROOT_TAG_NAME; //FW
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        string.Format("enumPackageType({0})", ((int)enumPackageType).ToString()));
            }
            return strTgtSrvType;
        }

        /// <summary>
        /// enumThreStrTypðenumStTypÉÏ·est«®¨·
        /// ¬Þ¨ÙáÆÄ¢é©¼
        /// </summary>
        /// <param name="enumThreStrTyp">Ï·³éÎÛÌÝèé¢©</param>
        /// <returns>Ï·³²st®à½PÆîñ</returns>
        private MTDownloadEventArgs.DownloadStartType convDlThreadStartTyp2EvtArgStartTyp(
                MTModuleDownloadThread.DownloadStartType enumThreStrTyp)
        {
            MTDownloadEventArgs.DownloadStartType enumStTyp;
            // AutoStart maps to AutoUpdate and ManualStart maps to ManualDownload; any other value
            // becomes Unknow rather than throwing.
            switch (enumThreStrTyp)
            {
                case MTModuleDownloadThread.DownloadStartType.AutoStart:
                    enumStTyp = MTDownloadEventArgs.DownloadStartType.AutoUpdate;
                    break;
                case MTModuleDownloadThread.DownloadStartType.ManualStart:
                    enumStTyp = MTDownloadEventArgs.DownloadStartType.ManualDownload;
                    break;
                default:
                    enumStTyp = MTDownloadEventArgs.DownloadStartType.Unknow;
                    break;
            }
            return enumStTyp;
        }

		/**************************************************************************/
		/** C xg¤¦¤¦ RpCÅExit·é **/
		/**************************************************************************/
        public void evthndlModuleAutoDownloadSetting_Change(object sender, EventArgs evt)
        {
            // Restarts the automatic update schedule whenever the option configuration raises its
            // download-setting change event.
            this.startAutoUpdate();
        }

        private void evthndlDownload_Start(object sender, DownloadEventArgs evt)
        {
            // Does nothing; it is attached and detached together with the other handlers.
            return;
        }
        private void evthndlDownload_Finished(object sender, DownloadEventArgs evt)
        {
            // The sender must be the MTModuleDownloadThread that finished; its State shows which
            // step, description or module, has just completed.
            MTModuleDownloadThread clsDlThread = (MTModuleDownloadThread)sender;
            MTModuleDownloadThread clsNextDlThread = null;
            MTDownloadEventArgs.DownloadStartType enumStTyp 
                = this.convDlThreadStartTyp2EvtArgStartTyp(clsDlThread.StartType);
            try
            {
              switch (clsDlThread.State)
              {
                  case MTModuleDownloadThread.DownloaderState.DownloadModule:
                      {
                          // A finished module step stores the temporary file in the repository as
                          // a package file and frees the module's slot, then reports cancel or end
                          // according to CancelCalled.
                          this._clsPackageMgr.clsRepository.addPackageFile(clsPackageMgr.strPackageGroupName,
                              clsDlThread.Package, clsDlThread.Module, clsDlThread.TmpFileInfo);
                          _hstDownloadThreadList.Remove(clsDlThread.Module);

                          if (clsDlThread.CancelCalled == true)
                          {
                              this.OnCancelDownload(enumStTyp, clsDlThread.Package, clsDlThread.Module);
                          }
                          else
                          {
                              this.OnEndDownload(enumStTyp, clsDlThread.Package, clsDlThread.Module);
                          }
                      }
                      break;
                  case MTModuleDownloadThread.DownloaderState.DownloadDescriptionFile:
                      {
                          // The handlers are detached using new delegate instances, which works
                          // because delegates compare equal when their target and method match.
                          clsDlThread.DownloadInitEvent -=
                          new DownloadEventHandler(evthndlDownload_Start);
                          clsDlThread.DownloadFinishedEvent -=
                              new DownloadEventHandler(evthndlDownload_Finished);
                          clsDlThread.DownloadCanseledEvent -=
                              new DownloadEventHandler(evthndlDownload_Canceled);
                          clsDlThread.DownloadErrorEvent -=
                              new DownloadEventHandler(evthndlDownload_ThrowError);

                          this._clsPackageMgr.clsRepository.addDescriptionFile(clsPackageMgr.strPackageGroupName,
                              clsDlThread.Package, clsDlThread.Module, clsDlThread.TmpFileInfo);
                          // The slot is freed before the follow-up downloader is added under the
                          // same module key, because Dictionary.Add would throw on a key that is
                          // still present.
                          _hstDownloadThreadList.Remove(clsDlThread.Module);

                          // A cancel requested during the description step stops the chain here,
                          // after the description file has already been stored.
                          if (clsDlThread.CancelCalled == true)
                          {
                              this.OnCancelDownload(enumStTyp, clsDlThread.Package, clsDlThread.Module);
                          }
                          else
                          {
                              // The module step reuses the package, module and start type of the
                              // description step, and gets the same network settings and handlers.
                              // No second start notification is raised for it.
                              clsNextDlThread = new MTModuleDownloadThread(
                                  clsDlThread.Package, clsDlThread.Module,
                                  MTModuleDownloadThread.DownloaderState.DownloadModule, clsDlThread.StartType);
                              clsNextDlThread.Retry = this.intNetworkRetry;
                              clsNextDlThread.Timeout = this.intNetworkTimeout;

                              clsNextDlThread.DownloadInitEvent +=
                                 new DownloadEventHandler(evthndlDownload_Start);
                              clsNextDlThread.DownloadFinishedEvent +=
                                  new DownloadEventHandler(evthndlDownload_Finished);
                              clsNextDlThread.DownloadCanseledEvent +=
                                  new DownloadEventHandler(evthndlDownload_Canceled);
                              clsNextDlThread.DownloadErrorEvent +=
                                  new DownloadEventHandler(evthndlDownload_ThrowError);
                              clsNextDlThread.Proxy = this.Proxy;

                              _hstDownloadThreadList.Add(clsDlThread.Module, clsNextDlThread);
                              clsNextDlThread.startDownload();
                          }
                      }
                      break;
                  default:
                      {
                          // Any other state is treated as an error and reported through the catch
                          // below.
                          throw new ArgumentOutOfRangeException(
                              "sender.State",
                              "Not Support State");
                      }
              }
            }
            catch (Exception ex)
            {
                // If storing the file or starting the next step fails, the module's slot is freed.
                // The failure is reported as a cancel when one was requested, and otherwise as an
                // error event carrying the wrapped exception.
                MTUpdaterDownloadException wrapperEx 
                    = new MTUpdaterDownloadException(ex, evt.TargetUri, clsDlThread);
                if (clsDlThread != null)
                {
                    _hstDownloadThreadList.Remove(clsDlThread.Module);
                    if (clsDlThread.CancelCalled == true)
                    {
                        this.OnCancelDownload(enumStTyp, clsDlThread.Package, clsDlThread.Module);
                    }
                    else
                    {
                       this.OnErrorDownload(new System.IO.ErrorEventArgs(wrapperEx));
                    }
                }
                else
                {
                     this.OnErrorDownload(new System.IO.ErrorEventArgs(wrapperEx));
                }
            }
            finally
            {
                // Only the downloader that has just finished is disposed; a chained module
                // downloader keeps running.
                clsDlThread.Dispose();
            }
        }

        private void evthndlDownload_Canceled(object sender, DownloadEventArgs evt)
        {
            MTModuleDownloadThread clsDlThread = (MTModuleDownloadThread)sender;
            MTDownloadEventArgs.DownloadStartType enumStTyp
                = this.convDlThreadStartTyp2EvtArgStartTyp(clsDlThread.StartType);
            // Reports the cancel, detaches all four handlers, disposes the downloader and frees
            // the module's slot, so the module can be downloaded again.
            this.OnCancelDownload(enumStTyp, clsDlThread.Package, clsDlThread.Module);
            clsDlThread.DownloadInitEvent -=
                new DownloadEventHandler(evthndlDownload_Start);
            clsDlThread.DownloadFinishedEvent -=
                new DownloadEventHandler(evthndlDownload_Finished);
            clsDlThread.DownloadCanseledEvent -=
                new DownloadEventHandler(evthndlDownload_Canceled);
            clsDlThread.DownloadErrorEvent -=
                new DownloadEventHandler(evthndlDownload_ThrowError);
            clsDlThread.Dispose();
            _hstDownloadThreadList.Remove(clsDlThread.Module);
            return;
        }
        private void evthndlDownload_ThrowError(object source, DownloadEventArgs evt)
        {
            // Disposes the downloader and frees the module's slot, then reports the error wrapped
            // together with the target URI and the downloader.
            MTModuleDownloadThread clsDlThread = (MTModuleDownloadThread)source;
            clsDlThread.Dispose();
            _hstDownloadThreadList.Remove(clsDlThread.Module);
            MTUpdaterDownloadException ex 
                = new MTUpdaterDownloadException(evt.Exception, evt.TargetUri, clsDlThread);
            this.OnErrorDownload(new System.IO.ErrorEventArgs(ex));
            return;
        }
    }
}
