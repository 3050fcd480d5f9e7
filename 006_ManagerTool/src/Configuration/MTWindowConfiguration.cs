/*
 * Holds the manager tool's main window layout (position, overall size, pane sizes on the user,
 * software and firmware pages), bar visibility flags, the selected task and the sort settings, and
 * converts them to and from an XML element tree. Every value starts at a default constant and
 * changes through the public properties; the enum-typed properties reject numbers their enum
 * doesn't define. toXml writes the groups Position, Size, View, Task and Sort under a Window
 * element, and setProperty reads the same names back. Its bR6Setting flag decides whether the pane
 * sizes and the Property flag are read, and whether a read failure is logged and rethrown.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using SOLLATRA.SOLLATRALogger;

namespace ManagerTool.Configuration
{
	/// <summary>
	/// MTWindowConfigurationクラスは、Windows関連パラメータを管理します。
	/// </summary>
	public class MTWindowConfiguration
	{
		#region メンバー変数
		/// <summary>
		/// ログ出力クラスです。
		/// </summary>
		private ISollatraLog logging = LogManager.GetFileLogger(ComponentType.ManagerTool);
		#endregion

		#region 設定値定義
		/// <summary>
		/// 設定名を定義します。
		/// </summary>
		public const string cCONF_NAME = "Window";

		/// <summary>
		/// Window解析用のXML要素名を定義(ルート要素名)
		/// </summary>
		static string cXML_ELEM_ROOT = "Window";

		/// <summary>
		/// Window解析用のXML要素名を定義(位置)
		/// </summary>
		static string cXML_ELEM_POSI = "Position";

		/// <summary>
		/// Window解析用のXML要素名を定義(位置:X座標)
		/// </summary>
		static string cXML_ELEM_POSI_X = "X";

		/// <summary>
		/// Window解析用のXML要素名を定義(位置:Y座標)
		/// </summary>
		static string cXML_ELEM_POSI_Y = "Y";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ)
		/// </summary>
		static string cXML_ELEM_SIZE = "Size";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:幅)
		/// </summary>
		static string cXML_ELEM_SIZE_WIDTH = "Width";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:高さ)
		/// </summary>
		static string cXML_ELEM_SIZE_HEIGHT = "Height";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ユーザー管理ページ/ツリーペイン幅)
		/// </summary>
		static string cXML_ELEM_SIZE_USER_TREE_WIDTH = "UserTreeWidth";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ユーザー管理ページ/プロパティ高さ)
		/// </summary>
		static string cXML_ELEM_SIZE_USER_PROF_HEIGHT = "UserProfHeight";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ユーザー管理ページ/詳細パネル高さ)
		/// </summary>
		static string cXML_ELEM_SIZE_USER_DETAIL_HEIGHT = "UserDetailHeight";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ユーザー管理ページ/詳細パネル/項目幅)
		/// </summary>
		static string cXML_ELEM_SIZE_USER_DETAIL_ITEM = "UserDetailItem";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ユーザー管理ページ/詳細パネル/値幅)
		/// </summary>
		static string cXML_ELEM_SIZE_USER_DETAIL_VALUE = "UserDetailValue";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ソフトウェア管理ページ/ツリーペイン幅)
		/// </summary>
		static string cXML_ELEM_SIZE_SOFT_TREE_WIDTH = "SoftTreeWidth";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ソフトウェア管理ページ/パッケージペイン高さ)
		/// </summary>
		static string cXML_ELEM_SIZE_SOFT_PACK_HEIGHT = "SoftPackHeight";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ファームウェア管理ページ/ツリーペイン幅)
		/// </summary>
		static string cXML_ELEM_SIZE_FIRM_TREE_WIDTH = "FirmTreeWidth";

		/// <summary>
		/// Window解析用のXML要素名を定義(サイズ:ファームウェア管理ページ/モジュールペイン高さ)
		/// </summary>
		static string cXML_ELEM_SIZE_FIRM_MOD_HEIGHT = "FirmModHeight";

		/// <summary>
		/// Window解析用のXML要素名を定義(表示)
		/// </summary>
		static string cXML_ELEM_VIEW = "View";

		/// <summary>
		/// Window解析用のXML要素名を定義(表示:ツールバー)
		/// </summary>
		static string cXML_ELEM_VIEW_TOOL = "ToolBar";

		/// <summary>
		/// Window解析用のXML要素名を定義(表示:ステータスバー)
		/// </summary>
		static string cXML_ELEM_VIEW_STATUS = "StatusBar";

		/// <summary>
		/// Window解析用のXML要素名を定義(表示:タスクバー)
		/// </summary>
		static string cXML_ELEM_VIEW_TASK = "TaskBar";

		/// <summary>
		/// Names the Property element inside View. toXml always writes it, but setProperty reads it
		/// only when bR6Setting is true.
		/// </summary>
		static string cXML_ELEM_VIEW_PROPERTY = "Property";

		/// <summary>
		/// Window解析用のXML要素名を定義(タスク)
		/// </summary>
		static string cXML_ELEM_TASK = "Task";

		/// <summary>
		/// Window解析用のXML要素名を定義(ソート)
		/// </summary>
		static string cXML_ELEM_SORT = "Sort";

		/// <summary>
		/// Window解析用のXML要素名を定義(ソート:項目)
		/// </summary>
		static string cXML_ELEM_SORT_ITEM = "Item";

		/// <summary>
		/// Window解析用のXML要素名を定義(ソート:順序)
		/// </summary>
		static string cXML_ELEM_SORT_ORDER = "Order";
		#endregion

		#region 構造体定義
		/// <summary>
		/// 表示/非表示用の型を定義します。
		/// </summary>
		public enum BarView
		{
			/// <summary>
			/// Written to XML as 0 or 1 through the int cast in toXml. The BarView setters reject
			/// any other number.
			/// </summary>
			hide = 0,
			show = 1
		}

		/// <summary>
		/// タスクの型を定義します。
		/// </summary>
		public enum Task
		{
			/// <summary>
			/// Numbering starts at 1, so 0 is not a defined Task, and intSelectedTask refuses it.
			/// The numbers are what the Task element holds, so changing them changes how saved
			/// settings load.
			/// </summary>
			User = 1,
			Software = 2,
			Firmware = 3
		}

		/// <summary>
		/// ソート項目用の型を定義します。
		/// </summary>
		public enum SortItem
		{
			/// <summary>
			/// These numbers are stored in the Sort/Item element. For example, Note is written as
			/// "9" and read back as Note, while "10" is refused by intSortItem.
			/// </summary>
			Name = 1,
			LoginID = 2,
			EmailAddress = 3,
			PhoneNumber = 4,
			Department = 5,
			NetworkEnvironment = 6,
			ModuleVersion = 7,
			LastStartedDateTime = 8,
			Note = 9
		}

		/// <summary>
		/// ソート順用の型を定義します。
		/// </summary>
		public enum SortOrder
		{
			/// <summary>
			/// Stored as 1 or 2 in Sort/Order; 0 and other numbers are refused by intSortOrder.
			/// </summary>
			Ascending = 1,
			Descending = 2
		}

		/// <summary>
		/// 各種項目で変更しても他のWindowに影響しないパラメータの変更時に
		/// 発生するイベントのデリゲートです。
		/// </summary>
		public delegate void MTEventHandler(object sender, EventArgs e);
		#endregion

		#region 設定値
		/// <summary>
		/// デフォルトX座標を定義します。
		/// </summary>
		private const int cDEF_POSITION_X = 100;
		/// <summary>
		/// デフォルトY座標を定義します。
		/// </summary>
		private const int cDEF_POSITION_Y = 100;
		/// <summary>
		/// デフォルト幅を定義します。
		/// </summary>
		private const int cDEF_SIZE_WIDTH = 680;
		/// <summary>
		/// デフォルト高さを定義します。
		/// </summary>
		private const int cDEF_SIZE_HEIGHT = 570;
		/// <summary>
		/// ユーザー管理ページのデフォルトツリーペイン幅を定義します。
		/// </summary>
		private const int cDEF_SIZE_USER_TREE_WIDTH = 180;
		/// <summary>
		/// ユーザー管理ページのデフォルトプロパティ高さを定義します。
		/// </summary>
		private const int cDEF_SIZE_USER_PROF_HEIGHT = 160;
		/// <summary>
		/// ユーザー管理ページのデフォルト詳細パネル高さを定義します。
		/// </summary>
		private const int cDEF_SIZE_USER_DETAIL_HEIGHT = 180;
		/// <summary>
		/// ユーザー管理ページのデフォルト詳細パネル項目を定義します。
		/// </summary>
		private const int cDEF_SIZE_USER_DETAIL_ITEM = 160;
		/// <summary>
		/// ユーザー管理ページのデフォルト詳細パネル値を定義します。
		/// </summary>
		private const int cDEF_SIZE_USER_DETAIL_VALUE = 235;
		/// <summary>
		/// ソフトウェア管理ページのデフォルトツリーペイン幅を定義します。
		/// </summary>
		private const int cDEF_SIZE_SOFT_TREE_WIDTH = 265;
		/// <summary>
		/// ソフトウェア管理ページのデフォルトパッケージペイン高さを定義します。
		/// </summary>
		private const int cDEF_SIZE_SOFT_PACK_HEIGHT = 185;
		/// <summary>
		/// ファームウェア管理ページのデフォルトツリーペイン幅を定義します。
		/// </summary>
		private const int cDEF_SIZE_FIRM_TREE_WIDTH = 132;
		/// <summary>
		/// ファームウェア管理ページのデフォルトモジュールペイン高さを定義します。
		/// </summary>
		private const int cDEF_SIZE_FIRM_MOD_HEIGHT = 120;
		/// <summary>
		/// デフォルトのツールバー表示状態を定義します。（1：表示状態、0：非表示状態）
		/// </summary>
		private const int cDEF_TOOL_BAR_VISIBLE = 1;
		/// <summary>
		/// デフォルトのステータスバー表示状態を定義します。（1：表示状態、0：非表示状態）
		/// </summary>
		private const int cDEF_STATUS_BAR_VISIBLE = 1;
		/// <summary>
		/// デフォルトのタスクバー表示状態を定義します。（1：表示状態、0：非表示状態）
		/// </summary>
		private const int cDEF_TASK_BAR_VISIBLE = 1;
		/// <summary>
		/// デフォルトのプロパティ表示状態を定義します。（1：表示状態、0：非表示状態）
		/// </summary>
		private const int cDEF_PROPERTY_VISIBLE = 0;
		/// <summary>
		/// デフォルトのタスクを定義します。
		/// </summary>
		private const int cDEF_SELECT_TASK = (int)Task.User;
		/// <summary>
		/// デフォルトのソート項目を定義します。
		/// </summary>
		private const int cDEF_SORT_ITEM_IDX = (int)SortItem.Name;
		/// <summary>
		/// デフォルトのソート順を定義します。
		/// </summary>
		private const int cDEF_SORT_ORDER = (int)SortOrder.Ascending;



		/// <summary>
		/// X座標を保持します。
		/// </summary>
		private int _intPositionX = cDEF_POSITION_X;
		/// <summary>
		/// Y座標を保持します。
		/// </summary>
		private int _intPositionY = cDEF_POSITION_Y;
		/// <summary>
		/// 幅を保持します。
		/// </summary>
		private int _intSizeWidth = cDEF_SIZE_WIDTH;
		/// <summary>
		/// 高さを保持します。
		/// </summary>
		private int _intSizeHeight = cDEF_SIZE_HEIGHT;
		/// <summary>
		/// ユーザー管理ページのツリーペイン幅を保持します。
		/// </summary>
		private int _intUserTreeWidth = cDEF_SIZE_USER_TREE_WIDTH;
		/// <summary>
		/// ユーザー管理ページのプロパティ高さを保持します。
		/// </summary>
		private int _intUserProfHeight = cDEF_SIZE_USER_PROF_HEIGHT;
		/// <summary>
		/// ユーザー管理ページの詳細パネル高さを保持します。
		/// </summary>
		private int _intUserDetailHeight = cDEF_SIZE_USER_DETAIL_HEIGHT;
		/// <summary>
		/// ユーザー管理ページの詳細パネル項目幅を保持します。
		/// </summary>
		private int _intUserDetailItem = cDEF_SIZE_USER_DETAIL_ITEM;
		/// <summary>
		/// ユーザー管理ページの詳細パネル値を保持します。
		/// </summary>
		private int _intUserDetailValue = cDEF_SIZE_USER_DETAIL_VALUE;
		/// <summary>
		/// ソフトウェア管理ページのツリーペイン幅を保持します。
		/// </summary>
		private int _intSoftTreeWidth = cDEF_SIZE_SOFT_TREE_WIDTH;
		/// <summary>
		/// ソフトウェア管理ページのパッケージペイン高さを保持します。
		/// </summary>
		private int _intSoftPackHeight = cDEF_SIZE_SOFT_PACK_HEIGHT;
		/// <summary>
		/// ファームウェア管理ページのツリーペイン幅を保持します。
		/// </summary>
		private int _intFirmTreeWidth = cDEF_SIZE_FIRM_TREE_WIDTH;
		/// <summary>
		/// ファームウェア管理ページのモジュールペイン高さを保持します。
		/// </summary>
		private int _intFirmModHeight = cDEF_SIZE_FIRM_MOD_HEIGHT;
		/// <summary>
		/// ツールバーの表示状態を保持します。
		/// </summary>
		private int _intViewToolBar = cDEF_TOOL_BAR_VISIBLE;

		/// <summary>
		/// ステータスバーの表示状態を保持します。
		/// </summary>
		private int _intViewStatusBar = cDEF_STATUS_BAR_VISIBLE;

		/// <summary>
		/// タスクバーの表示状態を保持します。
		/// </summary>
		private int _intViewTaskBar = cDEF_TASK_BAR_VISIBLE;

		/// <summary>
		/// プロパティの表示状態を保持します。
		/// </summary>
		private int _intViewProperty = cDEF_PROPERTY_VISIBLE;

		/// <summary>
		/// 選択タスクを保持します。
		/// </summary>
		private int _intSelectedTask = cDEF_SELECT_TASK;

		/// <summary>
		/// ソート項目を保持します。
		/// </summary>
		private int _intSortItem = cDEF_SORT_ITEM_IDX;

		/// <summary>
		/// ソート順を保持します。
		/// </summary>
		private int _intSortOrder = cDEF_SORT_ORDER;
		#endregion

		#region プロパティ
		#region サイズ・位置
		/// <summary>
		/// X座標を取得及び設定します。
		/// </summary>
		public int intPositionX
		{
			// The position and size properties store any int without a range check, so zero or
			// negative values pass straight through to XML and back.
			get
			{
				return (_intPositionX);
			}

			set
			{
				_intPositionX = value;
			}
		}
		/// <summary>
		/// Y座標を取得及び設定します。
		/// </summary>
		public int intPositionY
		{
			get
			{
				return (_intPositionY);
			}
			set
			{
				_intPositionY = value;
			}
		}

		/// <summary>
		/// 幅を取得及び設定します。
		/// </summary>
		public int intSizeWidth
		{
			get
			{
				return (_intSizeWidth);
			}

			set
			{
				_intSizeWidth = value;
			}
		}

		/// <summary>
		/// 高さを取得及び設定します。
		/// </summary>
		public int intSizeHeight
		{
			get
			{
				return (_intSizeHeight);
			}

			set
			{
				_intSizeHeight = value;
			}
		}

		/// <summary>
		/// ユーザー管理ページのツリーペイン幅を取得及び設定します。
		/// </summary>
		public int intUserTreeWidth
		{
			get
			{
				return (_intUserTreeWidth);
			}

			set
			{
				_intUserTreeWidth = value;
			}
		}

		/// <summary>
		/// 高さを取得及び設定します。
		/// </summary>
		public int intUserProfHeight
		{
			get
			{
				return (_intUserProfHeight);
			}

			set
			{
				_intUserProfHeight = value;
			}
		}

		/// <summary>
		/// 高さを取得及び設定します。
		/// </summary>
		public int intUserDetailHeight
		{
			get
			{
				return (_intUserDetailHeight);
			}

			set
			{
				_intUserDetailHeight = value;
			}
		}

		/// <summary>
		/// ユーザー管理ページの詳細パネル項目幅を取得及び設定します。
		/// </summary>
		public int intUserDetailItem
		{
			get
			{
				return (_intUserDetailItem);
			}

			set
			{
				_intUserDetailItem = value;
			}
		}

		/// <summary>
		/// ユーザー管理ページの詳細パネル値幅を取得及び設定します。
		/// </summary>
		public int intUserDetailValue
		{
			get
			{
				return (_intUserDetailValue);
			}

			set
			{
				_intUserDetailValue = value;
			}
		}

		/// <summary>
		/// ソフトウェア管理ページのツリーペイン幅を取得及び設定します。
		/// </summary>
		public int intSoftTreeWidth
		{
			get
			{
				return (_intSoftTreeWidth);
			}

			set
			{
				_intSoftTreeWidth = value;
			}
		}

		/// <summary>
		/// 高さを取得及び設定します。
		/// </summary>
		public int intSoftPackHeight
		{
			get
			{
				return (_intSoftPackHeight);
			}

			set
			{
				_intSoftPackHeight = value;
			}
		}

		/// <summary>
		/// ファームウェア管理ページのツリーペイン幅を取得及び設定します。
		/// </summary>
		public int intFirmTreeWidth
		{
			get
			{
				return (_intFirmTreeWidth);
			}

			set
			{
				_intFirmTreeWidth = value;
			}
		}

		/// <summary>
		/// 高さを取得及び設定します。
		/// </summary>
		public int intFirmModHeight
		{
			get
			{
				return (_intFirmModHeight);
			}

			set
			{
				_intFirmModHeight = value;
			}
		}

		/// <summary>
		/// ツールバーのの表示ビットを取得及び設定します。
		/// </summary>
		public BarView intViewToolBar
		{
			get
			{
				// The cast always gives a defined value, because _intViewToolBar is set only by
				// its default and by the checked setter below.
				return ((BarView)_intViewToolBar);
			}

			set
			{
				// Enum.IsDefined compares the exact number. For example, (BarView)2 fails and
				// throws ArgumentOutOfRangeException, with the text "2" as its parameter name.
				// setProperty relies on this being an ArgumentException so that it can catch it.
				if (!Enum.IsDefined(typeof(BarView), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(((int)value).ToString(),
						"ArgumentOutOfRange");
				}
				_intViewToolBar = (int)value;
			}
		}

		/// <summary>
		/// ステータスバーのの表示ビットを取得及び設定します。
		/// </summary>
		public BarView intViewStatusBar
		{
			get
			{
				return ((BarView)_intViewStatusBar);
			}

			set
			{
				if (!Enum.IsDefined(typeof(BarView), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(((int)value).ToString(),
						"ArgumentOutOfRange");
				}
				_intViewStatusBar = (int)value;
			}
		}

		/// <summary>
		/// タスクバーのの表示ビットを取得及び設定します。
		/// </summary>
		public BarView intViewTaskBar
		{
			get
			{
				return ((BarView)_intViewTaskBar);
			}

			set
			{
				if (!Enum.IsDefined(typeof(BarView), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(((int)value).ToString(),
						"ArgumentOutOfRange");
				}
				_intViewTaskBar = (int)value;
			}
		}

		/// <summary>
		/// プロパティの表示ビットを取得及び設定します。
		/// </summary>
		public bool blnViewProperty
		{
			get
			{
				// Any nonzero value counts as shown. setProperty can store any parsed integer in
				// _intViewProperty directly; a stored 5 reads as true, and toXml writes it back as
				// "5".
				if (_intViewProperty == 0)
				{
					return (false);
				}
				else
				{
					return (true);
				}
			}

			set
			{
				// Setting through this property always leaves the field at exactly 0 or 1.
				if (value)
				{
					_intViewProperty = 1;
				}
				else
				{
					_intViewProperty = 0;
				}
			}
		}

		/// <summary>
		/// 選択タスクを取得及び設定します。
		/// </summary>
		public Task intSelectedTask
		{
			get
			{
				return ((Task)_intSelectedTask);
			}

			set
			{
				// A Task of 0 or 4 fails here, so _intSelectedTask keeps a value from 1 to 3.
				if (!Enum.IsDefined(typeof(Task), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(((int)value).ToString(),
						"ArgumentOutOfRange");
				}
				_intSelectedTask = (int) value;
			}
		}

		/// <summary>
		/// ソート項目を取得及び設定します。
		/// </summary>
		public SortItem intSortItem
		{
			get
			{
				return ((SortItem)_intSortItem);
			}

			set
			{
				// value.ToString() gives the member name for a defined value and the number text
				// for an undefined one, such as "12".
				if (!Enum.IsDefined(typeof(SortItem), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(value.ToString(),
						"ArgumentOutOfRange");
				}
				_intSortItem = (int) value;
			}
		}

		/// <summary>
		/// ソート順を取得及び設定します。
		/// </summary>
		public SortOrder intSortOrder
		{
			get
			{
				return ((SortOrder)_intSortOrder);
			}

			set
			{
				if (!Enum.IsDefined(typeof(SortOrder), value))
				{
					// 範囲外
					throw new ArgumentOutOfRangeException(((int)value).ToString(),
						"ArgumentOutOfRange");
				}
				_intSortOrder = (int) value;
			}
		}
		#endregion
		#endregion

		#region パブリック メソッド
		/// <summary>
		/// Window情報をXMLにシリアライズします。
		/// </summary>
		/// <returns>Window情報</returns>
		public XmlNode toXml()
		{
			// Builds a fresh detached element tree from the current property values. Each group
			// element is filled with its children before it is appended to root.
			XmlDocument doc = new XmlDocument();
			XmlNode root = doc.CreateElement(cXML_ELEM_ROOT);	// <Window>
			XmlNode parent;
			XmlNode node;

			// <Position>
			parent = doc.CreateElement(cXML_ELEM_POSI);
			{
				// <X>value</X>
				node = doc.CreateElement(cXML_ELEM_POSI_X);
				// ToString gives plain decimal text, which int.Parse in setProperty turns back
				// into the same number.
				node.InnerText = intPositionX.ToString();
				parent.AppendChild(node);
				// <Y>value</Y>
				node = doc.CreateElement(cXML_ELEM_POSI_Y);
				node.InnerText = intPositionY.ToString();
				parent.AppendChild(node);
			}
			root.AppendChild(parent);								// </Position>

			// <Size>
			parent = doc.CreateElement(cXML_ELEM_SIZE);
			{
				// <Width>value</Width>
				node = doc.CreateElement(cXML_ELEM_SIZE_WIDTH);
				node.InnerText = intSizeWidth.ToString();
				parent.AppendChild(node);
				// <Height>value</Height>
				node = doc.CreateElement(cXML_ELEM_SIZE_HEIGHT);
				node.InnerText = intSizeHeight.ToString();
				parent.AppendChild(node);
				// <UserTreeWidth>value</UserTreeWidth>
				node = doc.CreateElement(cXML_ELEM_SIZE_USER_TREE_WIDTH);
				node.InnerText = intUserTreeWidth.ToString();
				parent.AppendChild(node);
				// <UserProfHeight>value</UserProfHeight>
				node = doc.CreateElement(cXML_ELEM_SIZE_USER_PROF_HEIGHT);
				node.InnerText = intUserProfHeight.ToString();
				parent.AppendChild(node);
				// <UserDetailHeight>value</UserDetailHeight>
				node = doc.CreateElement(cXML_ELEM_SIZE_USER_DETAIL_HEIGHT);
				node.InnerText = intUserDetailHeight.ToString();
				parent.AppendChild(node);
				// <UserDetailItem>value</UserDetailItem>
				node = doc.CreateElement(cXML_ELEM_SIZE_USER_DETAIL_ITEM);
				node.InnerText = intUserDetailItem.ToString();
				parent.AppendChild(node);
				// <UserDetailValue>value</UserDetailValue>
				node = doc.CreateElement(cXML_ELEM_SIZE_USER_DETAIL_VALUE);
				node.InnerText = intUserDetailValue.ToString();
				parent.AppendChild(node);
				// <SoftTreeWidth>value</SoftTreeWidth>
				node = doc.CreateElement(cXML_ELEM_SIZE_SOFT_TREE_WIDTH);
				node.InnerText = intSoftTreeWidth.ToString();
				parent.AppendChild(node);
				// <SoftPackHeight>value</SoftPackHeight>
				node = doc.CreateElement(cXML_ELEM_SIZE_SOFT_PACK_HEIGHT);
				node.InnerText = intSoftPackHeight.ToString();
				parent.AppendChild(node);
				// <FirmTreeWidth>value</FirmTreeWidth>
				node = doc.CreateElement(cXML_ELEM_SIZE_FIRM_TREE_WIDTH);
				node.InnerText = intFirmTreeWidth.ToString();
				parent.AppendChild(node);
				// <FirmModHeight>value</FirmModHeight>
				node = doc.CreateElement(cXML_ELEM_SIZE_FIRM_MOD_HEIGHT);
				node.InnerText = intFirmModHeight.ToString();
				parent.AppendChild(node);
			}
			root.AppendChild(parent);								// </Size>

			// <View>
			parent = doc.CreateElement(cXML_ELEM_VIEW);
			{
				// <ToolBar>value</ToolBar>
				node = doc.CreateElement(cXML_ELEM_VIEW_TOOL);
				// The int cast puts numbers rather than member names into the XML. Enum.Parse in
				// setProperty accepts either form, so both still load.
				node.InnerText = ((int)intViewToolBar).ToString();
				parent.AppendChild(node);
				// <StatusBar>value</StatusBar>
				node = doc.CreateElement(cXML_ELEM_VIEW_STATUS);
				node.InnerText = ((int)intViewStatusBar).ToString();
				parent.AppendChild(node);
				// <TaskBar>value</TaskBar>
				node = doc.CreateElement(cXML_ELEM_VIEW_TASK);
				node.InnerText = ((int)intViewTaskBar).ToString();
				parent.AppendChild(node);
				// <Property>value</Property>
				node = doc.CreateElement(cXML_ELEM_VIEW_PROPERTY);
				// The raw field is written rather than blnViewProperty, so a nonzero value other
				// than 1 is kept exactly as it was stored.
				node.InnerText = _intViewProperty.ToString();
				parent.AppendChild(node);
			}
			root.AppendChild(parent);								// </View>

			// <Task>value</Task>
			node = doc.CreateElement(cXML_ELEM_TASK);
			// Task sits directly under Window rather than inside a group, and setProperty looks it
			// up on clsData itself to match.
			node.InnerText = ((int)intSelectedTask).ToString();
			root.AppendChild(node);									// <Task>

			// <Sort>
			parent = doc.CreateElement(cXML_ELEM_SORT);
			{
				// <Item>value</Item>
				node = doc.CreateElement(cXML_ELEM_SORT_ITEM);
				node.InnerText = ((int)intSortItem).ToString();
				parent.AppendChild(node);
				// <Order>value</Order>
				node = doc.CreateElement(cXML_ELEM_SORT_ORDER);
				node.InnerText = ((int)intSortOrder).ToString();
				parent.AppendChild(node);
			}
			root.AppendChild(parent);								// </Sort>

			// The returned element belongs to the temporary XmlDocument created above but is not
			// attached to it. Before placing it in another XmlDocument, a caller must import it
			// there.
			return (root);
		}

		/// <summary>
		/// Window情報を設定します。
		/// </summary>
		/// <param name="clsData">Window情報</param>
		/// <param name="bR6Setting">R6形式の設定かどうか</param>
		public void setProperty(XmlNode clsData, bool bR6Setting)
		{
			// posi holds the current group element (Position, Size, View or Sort) and is
			// reassigned for each group. If a group is missing, SelectSingleNode returns null, and
			// every read inside that group fails.
			XmlNode posi;
			XmlNode clsNode;
			// Each catch overwrites this, so only the last caught failure is kept for the check at
			// the end of the method.
			Exception testExcep = null;

				// 互換性 Windowセレクタ ＞ Position
				posi = clsData.SelectSingleNode(cXML_ELEM_POSI);
				// Each value has its own try, so a missing or bad element skips just that value.
				// Values read earlier or later are still assigned, and a skipped value keeps its
				// current setting (its default on a new instance).
				try
				{
					// 位置（X座標）
					clsNode = posi.SelectSingleNode(cXML_ELEM_POSI_X);
					// A missing Position or X element surfaces as NullReferenceException and is
					// recorded. Non-numeric text makes int.Parse throw FormatException, which none
					// of these catch clauses match, so it leaves the method at once and nothing
					// after this point is read.
					intPositionX = int.Parse(clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				try
				{
					// 位置（Y座標）
					clsNode = posi.SelectSingleNode(cXML_ELEM_POSI_Y);
					intPositionY = int.Parse(clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}

				// 互換性 Windowセレクタ ＞ Size
				posi = clsData.SelectSingleNode(cXML_ELEM_SIZE);
				try
				{
					// サイズ（幅）
					clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_WIDTH);
					intSizeWidth = int.Parse(clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				try
				{
					// サイズ（高さ）
					clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_HEIGHT);
					intSizeHeight = int.Parse(clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				// Without bR6Setting, the page pane sizes are not read at all and keep their
				// current values, even when the XML contains them.
				if (bR6Setting)
				{
					try
					{
						// ユーザー管理ページのツリーペイン幅
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_USER_TREE_WIDTH);
						intUserTreeWidth = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ユーザー管理ページのプロパティ高さ
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_USER_PROF_HEIGHT);
						intUserProfHeight = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ユーザー管理ページの詳細パネル高さ
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_USER_DETAIL_HEIGHT);
						intUserDetailHeight = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ユーザー管理ページの詳細パネル項目幅
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_USER_DETAIL_ITEM);
						intUserDetailItem = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ユーザー管理ページの詳細パネル値幅
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_USER_DETAIL_VALUE);
						intUserDetailValue = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ソフトウェア管理ページのツリーペイン幅
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_SOFT_TREE_WIDTH);
						intSoftTreeWidth = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ソフトウェア管理ページのパッケージペイン高さ
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_SOFT_PACK_HEIGHT);
						intSoftPackHeight = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ファームウェア管理ページのツリーペイン幅
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_FIRM_TREE_WIDTH);
						intFirmTreeWidth = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
					try
					{
						// ファームウェア管理ページのモジュールペイン高さ
						clsNode = posi.SelectSingleNode(cXML_ELEM_SIZE_FIRM_MOD_HEIGHT);
						intFirmModHeight = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
				}

				// 互換性 Windowセレクタ ＞ View
				posi = clsData.SelectSingleNode(cXML_ELEM_VIEW);
				try
				{
					// ツールバー表示状態
					clsNode = posi.SelectSingleNode(cXML_ELEM_VIEW_TOOL);
					// Enum.Parse accepts "1" or "show". Text such as "3" parses but is then
					// refused by the setter with ArgumentOutOfRangeException, which is caught as
					// an ArgumentException, so the old visibility stays. Text that is neither a
					// number nor a member name raises ArgumentException, which is caught the same
					// way.
					intViewToolBar = (BarView)Enum.Parse(typeof(BarView), clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				try
				{
					// ステータスバー表示状態
					clsNode = posi.SelectSingleNode(cXML_ELEM_VIEW_STATUS);
					intViewStatusBar = (BarView)Enum.Parse(typeof(BarView), clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				try
				{
					// タスクバー表示状態
					clsNode = posi.SelectSingleNode(cXML_ELEM_VIEW_TASK);
					intViewTaskBar = (BarView)Enum.Parse(typeof(BarView), clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				if (bR6Setting)
				{
					try
					{
						// プロパティ表示状態
						clsNode = posi.SelectSingleNode(cXML_ELEM_VIEW_PROPERTY);
						// This value goes straight into the field, bypassing blnViewProperty, so
						// any integer is kept. For example, "2" is stored as 2 and later reads as
						// true.
						_intViewProperty = int.Parse(clsNode.InnerText);
					}
					catch (NullReferenceException excep)
					{
						testExcep = excep;
					}
					catch (ArgumentException excep)
					{
						testExcep = excep;
					}
					catch (System.Xml.XPath.XPathException excep)
					{
						testExcep = excep;
					}
				}

			// This block reads from clsData rather than from a group node, because toXml puts Task
			// directly under Window.
			try
			{
				// 互換性 Windowセレクタ ＞ Task
				clsNode =  clsData.SelectSingleNode(cXML_ELEM_TASK);
				intSelectedTask = (Task)Enum.Parse(typeof(Task),clsNode.InnerText);
			}
			catch (NullReferenceException excep)
			{
				testExcep = excep;
			}
			catch (ArgumentException excep)
			{
				testExcep = excep;
			}
			catch (System.Xml.XPath.XPathException excep)
			{
				testExcep = excep;
			}

				// 互換性 Windowセレクタ ＞ Sort
				posi = clsData.SelectSingleNode(cXML_ELEM_SORT);
				try
				{
					// ソート項目
					clsNode = posi.SelectSingleNode(cXML_ELEM_SORT_ITEM);
					// For example, "3" becomes EmailAddress. "0" parses but is refused by the
					// setter, and that rejection is caught as an ArgumentException.
					intSortItem = (SortItem)Enum.Parse(typeof(SortItem), clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}
				try
				{
					// ソート順
					clsNode = posi.SelectSingleNode(cXML_ELEM_SORT_ORDER);
					// The last read. Every value before this point has already been assigned or
					// skipped independently, whatever happened to the others.
					intSortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), clsNode.InnerText);
				}
				catch (NullReferenceException excep)
				{
					testExcep = excep;
				}
				catch (ArgumentException excep)
				{
					testExcep = excep;
				}
				catch (System.Xml.XPath.XPathException excep)
				{
					testExcep = excep;
				}

			// Failures reach the caller only for R6 settings. Without bR6Setting they are silently
			// dropped, and the values that did parse stay applied.
			if (null != testExcep )
			{
				if (bR6Setting)
				{
					// The last recorded exception is logged and then rethrown. Values assigned
					// earlier in this call are not undone, so the object is left partly updated.
					logging.Error("MTWindowConfiguration", "setProperty", "setProperty threw an Exception.", testExcep);
					throw (testExcep);
				}
			}
		}
		#endregion
	}
}
