/*
 * Holds a module's state, note, number and publish entries grouped by kind, and converts them to
 * and from a "module" XML element layered on ModuleBase. Publish entries sit in a Hashtable whose
 * values are PublishElement objects, one per group key; addPublish and removePublish first consult
 * havePublish, so duplicates are skipped and missing items are refused. Setting the state and
 * adding a publish entry raise evtChangeData through OnChangeData. setProperty clears and rebuilds
 * the publish table from child elements, and toXml writes number, State, Note and then every
 * group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;

using ManagerTool.Configuration;

namespace ManagerTool.Module
{
	public class MTModule : ModuleBase
	{
		private const string cMODULE_TAG = "module";
		private const string cSTATE_TAG = "State";
		private const string cPUBLISH_TAG = "Publish";
		private const string cSTATE_XPATH = "module/State";
		private const string cNOTE_TAG = "Note";
		private const string cNUMBER_TAG = "number";
		public const string cDESCRIPT_INSTALL = "1";
		public const string cDESCRIPT_UNINSTALL = "2";

		/// <summary>
		/// The handler's bool result becomes OnChangeData's return value, which removePublish can
		/// pass back to its caller.
		/// </summary>
		public delegate bool ChangeEventHandler(object sender, EventArgs e);
		public event ChangeEventHandler evtChangeData;

		/// <summary>
		/// Keys are group names: addPublish uses the caller's string, while setProperty uses
		/// "Authors" or "Transcriptionists".
		/// </summary>
		private Hashtable _hstPublishInfo = new Hashtable();
		/// <summary>
		/// Until intState is set this holds 0, which is not a defined State, so toXml would write
		/// "0" and setProperty would then reject it.
		/// </summary>
		private State _intState;
		private string _strNote;
		private string _strNumber;

		#region 設定プロパティ

		/// <summary>
		/// プロパティ：状態[get/set]
		/// </summary>
		public int intState
		{
			set
			{
				// Only 1 through 7 pass; for example 0 or 8 throws before the field changes.
				if (!Enum.IsDefined(typeof(State), value))
				{
					throw new ArgumentOutOfRangeException(value.ToString(), "intState");
				}

				_intState = (State)value;
				// Fires even when the value is unchanged, and also during setProperty loading.
				OnChangeData();
			}
			get
			{
				return (int)_intState;
			}
		}

		/// <summary>
		/// プロパティ：発行先情報[get/set]
		/// </summary>
		public Hashtable hstPublishInfo
		{
			set
			{
				// Replaces the whole table by reference without raising a change notification.
				_hstPublishInfo = value;
			}
			get
			{
				return _hstPublishInfo;
			}
		}

		/// <summary>
		/// プロパティ：留意事項[get/set]
		/// </summary>
		public string strNote
		{
			set
			{
				_strNote = value;
			}
			get
			{
				return _strNote;
			}
		}

		/// <summary>
		/// プロパティ：番号[get/set]
		/// </summary>
		public string strNumber
		{
			set
			{
				_strNumber = value;
			}
			get
			{
				return _strNumber;
			}
		}

		#endregion

		#region パブリック メソッド

		/// <summary>
		/// 発行先情報のArrayListに追加する。
		/// </summary>
		/// <param name="strPublishGroup">発行先の種類</param>
		/// <param name="strPublish">追加する発行情報</param>
		/// <remarks>
		/// 発行情報に指定した項目がすでに存在する時は、追加しない。
		/// </remarks>
		public void addPublish(string strPublishGroup, string strPublish)
		{
			if (!havePublish(strPublishGroup, strPublish))
			{
				PublishElement clsPublishElement = (PublishElement)_hstPublishInfo[strPublishGroup];

				if(clsPublishElement != null)
				{
					clsPublishElement.addPublish(strPublish);
				}
				else
				{
					PublishElement clsPublishElement2 = new PublishElement();

					// The comparison is exact and case-sensitive, so any key other than "Authors",
					// such as "authors", yields the transcriptionist group while still being
					// stored under the caller's key.
					clsPublishElement2.strPublishGroup = strPublishGroup == "Authors" ? PublishElement.Group.groupAuthor : PublishElement.Group.groupTranscriptionist;
					clsPublishElement2.addPublish(strPublish);
					// The lookup returned null, so a key that was never stored can be added here.
					_hstPublishInfo.Add(strPublishGroup, clsPublishElement2);
				}

				// A notification is raised only when an entry was actually added.
				OnChangeData();
			}
		}

		/// <summary>
		/// 発行先情報のArrayListから削除する。
		/// </summary>
		/// <param name="strPublishGroup">発行先の種類</param>
		/// <param name="strPublish">削除する発行情報</param>
		/// <returns>成功：true / 失敗：false</returns>
		public bool removePublish(string strPublishGroup, string strPublish, bool bEvent)
		{
			// A null group key makes the Hashtable lookup in havePublish throw
			// ArgumentNullException, which is caught here and reported as false.
			try
			{
				//リストに存在するかチェックする。
				if(!havePublish(strPublishGroup, strPublish)) return false;
				// havePublish returned true, so this group entry is present and non-null.
				PublishElement clsPublishElement = (PublishElement)_hstPublishInfo[strPublishGroup];
				if (!clsPublishElement.removePublish(strPublish)) return false;

				//データ変更通知処理を実行する。
				if (bEvent) return OnChangeData();

				return true; 
			}
			catch (ArgumentNullException e)
			{
				MTConfiguration.outErrorLog(e, strPublish);
				return false;
			}
			catch (NotSupportedException e)
			{
				MTConfiguration.outErrorLog(e, strPublish); 
				return false;
			}
		}

		/// <summary>
		/// 発行先の種類を指定して、発行情報のリストを取得する。
		/// </summary>
		/// <param name="strPublishGroup">発行先の種類</param>
		/// <returns>成功：発行先情報のリスト / 失敗：空のリスト</returns>
		public List<string> getPublishList(string strPublishGroup)
		{
			// A group that was never added gives a null lookup, and the resulting
			// NullReferenceException is turned into an empty list.
			try
			{
				PublishElement clsPublishElement = (PublishElement)_hstPublishInfo[strPublishGroup];
				return clsPublishElement.hstPublish;
			}
			catch (ArgumentNullException e)
			{
				MTConfiguration.outErrorLog(e, strPublishGroup);
				return new List<string>();
			}
			catch (NotSupportedException e)
			{
				MTConfiguration.outErrorLog(e, strPublishGroup);
				return new List<string>();
			}
			catch (NullReferenceException e)
			{
				MTConfiguration.outErrorLog(e, strPublishGroup);
				return new List<string>();
			}
		}

		/// <summary>
		/// 該当する発行先項目を持っているかチェックする。
		/// </summary>
		/// <param name="strPublishGroup">発行先の種類</param>
		/// <param name="strPublish">発行先</param>
		public bool havePublish(string strPublishGroup, string strPublish)
		{
			PublishElement clsPublishElement = (PublishElement)_hstPublishInfo[strPublishGroup];

			// A missing group counts as not having the entry; a null key is not caught here and
			// throws.
			if (clsPublishElement == null) return false;

			return clsPublishElement.hstPublish.Contains(strPublish);
		}


		/// <summary>
		/// XmlNode形式への変換処理を行う。
		/// </summary>
		public XmlNode toXml()
		{
			XmlElement xmlElement;
			XmlDocument xmlDocument = new XmlDocument();
			XmlNode xmlNode = base.toXml();

			// Elements must be created by the node's own document, or AppendChild would reject
			// them; the document created on the line above is discarded.
			xmlDocument = xmlNode.OwnerDocument;

			//モジュール番号を追加する。
			if (strNumber != null)
			{
				XmlElement xmlElementNumber = xmlDocument.CreateElement(cNUMBER_TAG);
				xmlElementNumber.InnerText = strNumber;

				xmlNode.AppendChild(xmlElementNumber);
			}

			//状態を追加する。
			xmlElement = xmlDocument.CreateElement(cSTATE_TAG);
			// The state is written as its number, for example stateDownloadNow becomes "2", which
			// setProperty parses back.
			xmlElement.InnerText = intState.ToString();

			xmlNode.AppendChild(xmlElement);

			//留意事項を追加する。
			if (strNote != null)
			{
				XmlElement xmlElementNote = xmlDocument.CreateElement(cNOTE_TAG);
				xmlElementNote.InnerText = strNote;

				xmlNode.AppendChild(xmlElementNote);
			}
			
			//発行先情報を追加する。
			IDictionaryEnumerator dicEnumerator = hstPublishInfo.GetEnumerator();
			PublishElement clsPublishElement;
			while (dicEnumerator.MoveNext())
			{
				clsPublishElement = (PublishElement)dicEnumerator.Value;
				XmlNode xmlNodePublish = clsPublishElement.toXml();
				if (xmlNodePublish != null)
				{
					// ImportNode deep-copies the group node into this document so that it can be
					// appended.
					xmlNode.AppendChild(xmlDocument.ImportNode(xmlNodePublish, true));
				}
			}

			
			return xmlNode;
		}

		/// <summary>
		/// XmlNodeからModuleクラスへ変換を行う。
		/// </summary>
		/// <param name="clsData">XmlNode形式の情報</param>
		public void setProperty(XmlNode clsData)
		{
			bool bExist = false;

			// Any node not named exactly "module" is ignored without an error, and nothing is
			// changed.
			if (string.Compare(clsData.Name, cMODULE_TAG) == 0)
			{
				//親クラスのプロパティを設定
				base.setProperty(clsData);

				//発行先情報の初期化
				_hstPublishInfo.Clear();

				//子要素を取得
				foreach (XmlNode clsChildNode in clsData.ChildNodes)
				{
					//状態の場合、
					if (string.Compare(clsChildNode.Name, cSTATE_TAG) == 0)
					{
						// int.Parse throws on non-numeric text, the setter throws on undefined
						// values, and a valid value raises a change notification.
						intState = int.Parse(clsChildNode.InnerText);
						bExist = true;
					}

					//発行先情報の場合、
					if (string.Compare(clsChildNode.Name, cPUBLISH_TAG) == 0)
					{
						PublishElement clsPublishElement = new PublishElement();
						clsPublishElement.setProperty(clsChildNode);
						// The key depends only on the group, so a second Publish element of the
						// same group makes Hashtable.Add throw.
						_hstPublishInfo.Add(clsPublishElement.strPublishGroup == PublishElement.Group.groupAuthor ? "Authors" : "Transcriptionists", clsPublishElement);
					}

					//留意事項の場合、
					if (string.Compare(clsChildNode.Name, cNOTE_TAG) == 0)
					{
						// Note and number are not cleared beforehand, so if either element is
						// absent the previous value stays.
						strNote = clsChildNode.InnerText;
					}
					
					//番号事項の場合、
					if (string.Compare(clsChildNode.Name, cNUMBER_TAG) == 0)
					{
						strNumber = clsChildNode.InnerText;
					}
				}

				//状態が存在しない場合は、エラー
				if (!bExist)
				{
					// By this point the base properties and the publish table have already been
					// replaced, so the object is left partly updated.
					throw new FormatException();
				}
			}
		}

		#endregion

		#region プロテクト メソッド

		/// <summary>
		/// Returns true when there are no subscribers; with several subscribers, the result comes
		/// from the last handler invoked.
		/// </summary>
		protected virtual bool OnChangeData()
		{ 
			//データ変更通知イベントを実行する。
			return (evtChangeData == null || evtChangeData(this, EventArgs.Empty));
		}


		#endregion
		#region モジュール状態

		/// <summary>
		/// モジュールの状態を示します。
		/// </summary>
		public enum State
		{
			/// <summary>
			/// 未ダウンロード状態を示します。
			/// </summary>
			stateNonDownload = 1,

			/// <summary>
			/// ダウンロード中であることを示します。
			/// </summary>
			stateDownloadNow = 2,

			/// <summary>
			/// ダウンロード済みかつイントール選択が未処理であることを示します。
			/// </summary>
			stateDownloadSuccessNonChoice = 3,

			/// <summary>
			/// ダウンロード済みかつイントール選択が処理済みであることを示します。
			/// </summary>
			stateDownloadSuccessChoice = 4,

			/// <summary>
			/// モジュールのダウンロードに失敗したことを示します。
			/// </summary>
			stateDownloadFailure = 5,

			/// <summary>
			/// モジュールが更新対象にないことを示します。
			/// </summary>
			stateRemove = 6,

			/// <summary>
			/// モジュールは更新中であることを内部的にし示します。
			/// </summary>
			stateUninstall = 7,
		}

		#endregion
	}
}
