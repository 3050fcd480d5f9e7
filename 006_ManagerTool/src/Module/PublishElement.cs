namespace ManagerTool.Module
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	using ManagerTool.Configuration;

	/// <summary>
	/// FpbP[Wt@CÍÌPublishg̶¬·é©
	/// </summary>
	public class PublishElement
	{
		/// <summary>
		/// Publish²Ì^Cv
		/// </summary>
		public enum Group
		{
			/// <summary>
			/// TranscriptionistðßéLgös
			/// </summary>
			groupAuthor = 1,
			/// <summary>
			/// TranscriptionistðßéLAXVÔjП^C
			/// </summary>
			groupTranscriptionist = 2
		};
		
		//gûÌ~}
		/// <summary>
		/// Publish^O«é
		/// </summary>
		private const string cPUBLISH_TAG = "Publish";
		/// <summary>
		/// Anch®atëÅ\ÈTu`s
		/// </summary>
		private const string cTYPE_NAME = "type";
		/// <summary>
		/// ÅlhprnXg^O«é
		/// </summary>
		private const string cGRUOP_TAG = "Group";
		/// <summary>
		/// AVÍßéLXg
		/// </summary>
		private const string cAUTHOR = "Authors";
		/// <summary>
		/// TranscriptionistßéLXg
		/// </summary>
		private const string cTRANSCRIPT = "Transcriptionists";

		/// <summary>
		/// Holds cAUTHOR or cTRANSCRIPT once a group is set or read from XML; before that it
		/// matches neither value.
		/// </summary>
		private string _strPublishGroup = string.Empty;//ßéLRÉmèµà¬óÉ·é
		/// <summary>
		/// Anch®atëÌTu`sÌüò
		/// </summary>
		public Group strPublishGroup 
		{
			get
			{
				// Any stored text other than cAUTHOR reads as groupTranscriptionist, including
				// before the first assignment.
				if(_strPublishGroup == cAUTHOR)
				{
					return Group.groupAuthor;
				}
				else
				{
					return Group.groupTranscriptionist;
				}
			}
			set
			{
				if(value == Group.groupAuthor)
				{
					_strPublishGroup = cAUTHOR;
				}
				else
				{
					_strPublishGroup = cTRANSCRIPT;
				}
			}
		}
		
		/// <summary>
		/// Tu`stÌêðError·éßÌ List
		/// </summary>
		private List<string> _hstPublish = new List<string>();
		/// <summary>
		/// _hstPublishÌLÔΩ·
		/// </summary>
		public List<string> hstPublish
		{
			get { return _hstPublish; }
		}

		/// <summary>
		/// ÇXgN^
		/// NGjbgÍKvALérpÌpïÈErINþðIB
		/// </summary>
		public PublishElement()
		{
		}

		/// <summary>
		/// Tu`sÌìÇÁ·é
		/// gÍÁ½XCÆÅ·éÆ RÆv½IEæ¤ÉÂü·é
		/// XÝÅÖ°½çÁüZbgµ Åüæð®ßéÈ¡Ì©[E¨p®p·é¨
		/// ܸ or Wbh ¨ 恡åîñ
		/// </summary>
		/// <param name="strPublish">Tu`sÌð¾½¢</param>
		public void addPublish(string strPublish)
		{
			// Duplicate names are ignored, so the list keeps distinct names in the order they were
			// first added.
			if(_hstPublish.Contains(strPublish) == false)
			{
				_hstPublish.Add(strPublish);
			}
		}
		
		/// <summary>
		/// Tu`sðílµ½íµ³¹éÌæÈ»Æ¾´¤©çQXgÌvðè·é(å·)
		/// </summary>
		/// <param name="strPublish">íµ³¹¢ÌÍstrPublish[h</param>
		/// <returns>³í°ì¦l(</returns>
		public bool removePublish(string strPublish)
		{
			try
			{
				if(_hstPublish.Contains(strPublish) == false)
				{
					// An unknown name returns false and leaves the list untouched; only the two
					// caught exceptions are logged.
					return false;
				}
				_hstPublish.Remove(strPublish);
			}catch(ArgumentNullException ex)
			{
				MTConfiguration.outErrorLog(ex, strPublish);
				return false;
			}catch(NotSupportedException ae)
			{
				MTConfiguration.outErrorLog(ae, strPublish);
				return false;
			}
			return true;
		}

		/// <summary>
		/// XML parámèÜ·
		/// </summary>
		/// <returns>ê¦ Publishx Áê c¢©çíêsÝA p¨ yÈªnull±½çAê ÉPublish±ÆÈí¯È¢Ì§²</returns>
		public XmlNode toXml()
		{
			XmlDocument xmlSetting = new XmlDocument();
			// An empty list yields null rather than an empty Publish element, so callers must
			// handle null.
			if(hstPublish.Count == 0)
			{
				return null;
			}
			
			// The element belongs to xmlSetting, so it must be imported before being appended to
			// another document.
			XmlElement groupElem = xmlSetting.CreateElement(cPUBLISH_TAG);
			// The type attribute stores the enum's integer value: "1" for authors, "2" for
			// transcriptionists.
			groupElem.SetAttribute(cTYPE_NAME,((int)strPublishGroup).ToString());
			xmlSetting.AppendChild(groupElem);
			foreach(string strGroupName in hstPublish)
			{
				XmlElement clsTag = xmlSetting.CreateElement(cGRUOP_TAG);
				clsTag.InnerText = strGroupName;
				groupElem.AppendChild(clsTag);
			}
			return groupElem;
		}

		/// <summary>
		/// XMLÝè
		/// </summary>
		/// <param name="clsData">setting^¨ßîñÜÔâpbP[WøituĪ«</param>
		public void setProperty(XmlNode clsData)
		{
			// A missing type attribute makes xmlPublishType null, and the next line then throws.
			XmlNode xmlPublishType =  clsData.Attributes.GetNamedItem(cTYPE_NAME);
			// Any value other than "1", including unknown ones, is read as the transcriptionist
			// group.
			if(xmlPublishType.Value == ((int)PublishElement.Group.groupAuthor).ToString())
			{
				_strPublishGroup = cAUTHOR;
			}
			else
			{
				_strPublishGroup = cTRANSCRIPT;
			}
			
			// The list is cleared before the check below, so a FormatException leaves it empty
			// while the group is already updated.
			_hstPublish.Clear();
			XmlNodeList lstGroup =  clsData.ChildNodes;
			// A node with no children is rejected. Children that are not Group elements are
			// skipped, so the list can still end up empty.
			if(lstGroup.Count == 0)
			{
				throw new FormatException();
			}
			foreach(XmlNode tag in lstGroup)
			{
				if(String.Compare(tag.Name,cGRUOP_TAG)==0)
				{
					_hstPublish.Add(tag.InnerText);
				}
			}
		}
	}
}
