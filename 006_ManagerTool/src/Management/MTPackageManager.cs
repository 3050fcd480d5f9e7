/*
 * Keeps a table of package objects and applies publish-group edits, module additions and removals,
 * and list rewrites across them. Package-group-specific work (checking and converting files,
 * building packages from XML, writing update XML) is left to subclasses through the abstract
 * members. changePackageData and appendPackageData choose a Software or Firmware writer from
 * strPackageGroupName and pass it the shared repository. Success raises evtChangeData or
 * evtAppendData, and failure raises evtAccessError. Subclasses must assign _clsRepository before
 * removeModule or the write methods run, because nothing in this class sets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ManagerTool.ManagerToolXML;
using ManagerTool.Module;

namespace ManagerTool.Management
{
	public abstract class MTPackageManager
	{
		public const string cPACKAGE_TAG = "package";
		public const string cMODULE_TAG = "module";
		public const string cFILENAME_TAG = "filename";
		public const string cREGTIME_TAG = "regtime";
		public const string cTYPE_TAG = "type";
		public const string cEXTNAME_TAG = "extname";
		public const string cPUBUSER_TAG = "pubuser";
		public const string cNAME_TAG = "name";
		public const string cVERSION_TAG = "version";
		public const string cURL_TAG = "base_url";

		/// <summary>
		/// Values are cast to MTPackage everywhere; removeModule looks entries up by strName, so
		/// keys are expected to be package names.
		/// </summary>
		protected Hashtable _hstPackageList = new Hashtable();

		public Hashtable hstPackageList
		{
			get
			{
                return _hstPackageList;
			}
		}

		protected string _strPackageGroupName = string.Empty;
		public string strPackageGroupName
		{
			get
			{
                return _strPackageGroupName;
			}
			set
			{
				_strPackageGroupName = value;
			}
		}

		protected string _strAddFileType = string.Empty;
		public string strAddFileType
		{
			get
			{
				return _strAddFileType;
			}
		}

		/// <summary>
		/// Read by removeModule and both write methods; nothing here assigns it.
		/// </summary>
		protected ManagerTool.Repository.MTRepositoryManager _clsRepository;
		public ManagerTool.Repository.MTRepositoryManager clsRepository
		{
			get { return _clsRepository; }
		}

		protected string _PACKAGE_NAME;
		public string cPACKAGE_NAME
		{
			get
			{
				return _PACKAGE_NAME;
			}
		}

		/// <summary>
		/// Result codes of the add checks; addPossible is 0 and each following member counts up by
		/// one, so addFileNameTheSame is 11.
		/// </summary>
		public enum CheckAddRetrun
		{
			addPossible = 0,
			addNonPackage,
			addInvalid,
			addDuplex,
			addNewPackage,
			addNotSupport,
			addUnmanaged,
			addNeedSelectRepository,
			addNeedNewRepository,
			addNeedOldRepository,
			addAnotherPatch,
			addFileNameTheSame,
		}

		public abstract CheckAddRetrun checkAddFile(FileInfo objFile, string strPackageName, MTModule clsModule, out MTPackage clsNewPackage);
		public abstract MTModule makeModuleInstFromFile(FileInfo objFile, out string strPackageName, out CheckAddRetrun iErrorCode);
		public abstract List<PackageBase> createPackageBase(XmlNode clsXmlData);
		public abstract MTPackage convPackage(PackageBase clsPackage);

		/// <summary>
		/// Visits every package without stopping at the first hit, so each one gets its
		/// removePublish call; returns true if any of them reported a change.
		/// </summary>
		public bool deletePublishGroup(string strPublishTopGroup, string strPublish)
		{
			bool isChange = false;

			IDictionaryEnumerator idePackageEnum = this._hstPackageList.GetEnumerator();
			while (idePackageEnum.MoveNext())
			{
				MTPackage tmpPackage = (MTPackage)(idePackageEnum.Value);
				if (tmpPackage.removePublish(strPublishTopGroup, strPublish))
				{
					isChange = true;
				}
			}

			return isChange;
		}

		/// <summary>
		/// Same whole-table pass as deletePublishGroup: every package gets addPublish, and the
		/// result is true if at least one returned true.
		/// </summary>
		public bool addPublishGroup(string strPublishTopGroup, string group, string strPublish)
		{
			bool isChange = false;

			IDictionaryEnumerator idePackageEnum = this._hstPackageList.GetEnumerator();
			while (idePackageEnum.MoveNext())
			{
				MTPackage tmpPackage = (MTPackage)(idePackageEnum.Value);
				if (tmpPackage.addPublish(strPublishTopGroup, group, strPublish))
				{
					isChange = true;
				}
			}

			return isChange;
		}

		/// <summary>
		/// Adds the module to every stored package whose compareTo against objPackage returns true,
		/// which may be more than one.
		/// </summary>
		public void addModule(MTPackage objPackage, MTModule objModule)
		{
			ArrayList lPackageList;
			lPackageList = getPackageList(delegate(MTPackage n)
				{
					return n.compareTo(objPackage);
				}
			);

			// No matching package means the caller passed a package that is not in the table, so
			// nothing is added and ArgumentException is thrown.
			if (lPackageList.Count == 0)
			{
				throw new System.ArgumentException();
			}

			foreach (MTPackage tmpPackage0 in lPackageList)
			{
				tmpPackage0.addModule(objModule);
			}
		}

		/// <summary>
		/// Marks the module as removed rather than deleting it from hstModules, then asks the
		/// repository to rebuild group update XML for each publish it was listed under.
		/// </summary>
		public void removeModule(MTPackage objPackage, MTModule objModule)
		{
			if (this._hstPackageList.ContainsKey(objPackage.strName))
			{
				MTPackage hitPackage = (MTPackage)this._hstPackageList[objPackage.strName];

				if (hitPackage.hstModules.ContainsKey(objModule.strVersion))
				{
					MTModule hitModule = (MTModule)(hitPackage.hstModules[objModule.strVersion]);

					// Removing an already removed module throws InvalidOperationException, so a
					// second call cannot trigger the XML updates again.
					if (hitModule.intState != (int)MTModule.State.stateRemove)
					{
						hitModule.intState = (int)MTModule.State.stateRemove;

						IDictionaryEnumerator idePublishEnum = hitModule.hstPublishInfo.GetEnumerator();
						while (idePublishEnum.MoveNext())
						{
							PublishElement tmpPublishElement = (PublishElement)(idePublishEnum.Value);

							// Each key of hstPublishInfo is a top group name, and each string in
							// its hstPublish produces one createGroupXUpdateXML call with this
							// manager.
							foreach (string strPublish in tmpPublishElement.hstPublish)
							{
								clsRepository.createGroupXUpdateXML((string)idePublishEnum.Key, strPublish, this);
							}
						}
					}
					else
					{
						throw new System.InvalidOperationException();
					}
				}
				else
				{
					throw new System.FieldAccessException();
				}
			}
			else
			{
				throw new System.FieldAccessException();
			}
		}

		public void updatePublishName(string strPublishTopGroup, string strOldPublish, string strNewPublish)
		{
			IDictionaryEnumerator idePackageEnum = this._hstPackageList.GetEnumerator();
			while (idePackageEnum.MoveNext())
			{
				MTPackage tmpPackage = (MTPackage)(idePackageEnum.Value);
				tmpPackage.updatePublish(strPublishTopGroup, strOldPublish, strNewPublish);
			}
		}

		public delegate bool dlgSelectOpt(MTPackage n);
		/// <summary>
		/// Returns matches in Hashtable enumeration order, which is not the insertion order; an
		/// empty list means nothing matched.
		/// </summary>
		public ArrayList getPackageList(dlgSelectOpt dlgSelectOption)
		{
			ArrayList lPackageList;
			lPackageList = new ArrayList();

			IDictionaryEnumerator idePackageEnum = hstPackageList.GetEnumerator();

			while (idePackageEnum.MoveNext())
			{
				MTPackage tmpPackage = (MTPackage)(idePackageEnum.Value);

				if (dlgSelectOption(tmpPackage) == true)
				{
					lPackageList.Add(tmpPackage);
				}
			}

			return lPackageList;
		}

		public delegate void ChangeEventHandler(object sender, EventArgs e);
		public event ChangeEventHandler evtChangeData;

		public delegate void AccessErrorEventHandler(object sender, EventArgs e);
		public event AccessErrorEventHandler evtAccessError;

		public delegate void AppendEventHandler(object sender, EventArgs e);
		public event AppendEventHandler evtAppendData;

		/// <summary>
		/// Filter for getPackageList that keeps only packages whose intAutoDownload equals
		/// downloadEnable.
		/// </summary>
		public static bool dlgSelectOpt_DownloadEnable(MTPackage n)
		{
			return (n.intAutoDownload == (int)MTPackage.AutoDownload.downloadEnable);
		}

		/// <summary>
		/// Expects sender to be an UpdateModule and writes its upPackage. Any group name other than
		/// exactly "Software" or "Firmware" reports an access error and returns false without
		/// writing.
		/// </summary>
		public bool changePackageData(object sender, EventArgs e)
		{
			try
			{
				UpdateModule m_RecvPackage;
				ManagerToolXML.MTManagerToolXML objXMLWorker;

				m_RecvPackage = (UpdateModule)sender;
				objXMLWorker = MTManagerToolXML.getInstance();

				if (_strPackageGroupName == "Software")
				{
					objXMLWorker.writeSoftwareListData(m_RecvPackage.upPackage, clsRepository);
				}
				else if (_strPackageGroupName == "Firmware")
				{
					objXMLWorker.writeFirmwareListData(m_RecvPackage.upPackage, clsRepository);
				}
				else
				{
					OnAccessError();
					return false;
				}

				// Raised only after the write returned, so listeners never hear of a change that
				// failed to save.
				OnChangeData(m_RecvPackage);

				return true;
			}
			catch (NullReferenceException)
			{
				// Null references, missing files and XML errors all turn into evtAccessError and a
				// false result; other exception types pass to the caller.
				OnAccessError();
				return false;
			}
			catch (System.IO.FileNotFoundException)
			{
				OnAccessError();
				return false;
			}
			catch (XmlException)
			{
				OnAccessError();
				return false;
			}
		}

		/// <summary>
		/// Same flow as changePackageData, but sender is the MTPackage itself, and success raises
		/// evtAppendData.
		/// </summary>
		public bool appendPackageData(object sender, EventArgs e)
		{
			try
			{
				ManagerToolXML.MTManagerToolXML objXMLWorker = MTManagerToolXML.getInstance();

				if (_strPackageGroupName == "Software")
				{
					objXMLWorker.writeSoftwareListData((MTPackage)sender, clsRepository);
				}
				else if (_strPackageGroupName == "Firmware")
				{
					objXMLWorker.writeFirmwareListData((MTPackage)sender, clsRepository);
				}
				else
				{
					OnAccessError();
					return false;
				}

				OnAppendData();

				return true;
			}
			catch (NullReferenceException)
			{
				OnAccessError();
				return false;
			}
			catch (System.IO.FileNotFoundException)
			{
				OnAccessError();
				return false;
			}
			catch (XmlException)
			{
				OnAccessError();
				return false;
			}
		}

		/// <summary>
		/// Passes the received UpdateModule as the event sender, while the other two raisers pass
		/// this manager.
		/// </summary>
		protected virtual void OnChangeData(UpdateModule recvPackage)
		{
			if (evtChangeData != null)
			{
				evtChangeData(recvPackage, EventArgs.Empty);
			}
		}

		protected virtual void OnAccessError()
		{
			if (evtAccessError != null)
			{
				evtAccessError(this, EventArgs.Empty);
			}
		}

		protected virtual void OnAppendData()
		{
			if (evtAppendData != null)
			{
				evtAppendData(this, EventArgs.Empty);
			}
		}

		public abstract CheckAddRetrun CheckSupportPackage(string strPackageName);
		public abstract void outputUpdateXML();

		/// <summary>
		/// Returns the entries of lstPublish1 that do not appear in lstPublish2, in their original
		/// order and keeping repeats. For example, {A,B,A,C} against {B} gives {A,A,C}.
		/// </summary>
		protected List<string> compPublish(List<string> lstPublish1, List<string> lstPublish2)
		{
			List<string> lstNewPublish = new List<string>();

			if (lstPublish1 == null || lstPublish1.Count == 0)
			{
				// 何もしない
				return lstNewPublish;
			}

			// With nothing to subtract, the result is a copy of lstPublish1, so changes to it
			// leave the input untouched.
			if (lstPublish2 == null || lstPublish2.Count == 0)
			{
				foreach (string tmpPublish in lstPublish1)
				{
					lstNewPublish.Add(tmpPublish);
				}

				return lstNewPublish;
			}

			bool isExistSame;
			foreach (string tmpPublish1 in lstPublish1)
			{
				isExistSame = false;
				foreach (string tmpPublish2 in lstPublish2)
				{
					if (tmpPublish1 == tmpPublish2)
					{
						isExistSame = true;
						break;
					}
				}
				if (!isExistSame)
				{
					lstNewPublish.Add(tmpPublish1);
				}
			}

			return lstNewPublish;
		}

		public abstract bool addPackage(MTPackage clsPackage);
		public abstract MTPackageManager renewInstance();

		/// <summary>
		/// One static logger shared by every manager instance and subclass.
		/// </summary>
		protected static DSS.DSSLogger.IDssLog logging = DSS.DSSLogger.LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.ManagerTool);
	}
}
