/*
 * Gives each piece of interface text in the manager tool a fixed integer key, held as public const
 * int fields of ManagerToolIDS. The class keeps no text and no state; it only supplies numbers,
 * and because C# makes every const implicitly static, callers reach them through the type name
 * without an instance. The keys run from 1000 to 1458 with no gap and no value used twice, 459 in
 * all. They are grouped by the menu, tab or dialog that shows them. The numbers follow the order
 * they were handed out, not the topic, so later keys for one screen can sit far from its first
 * block.
 */
using System;
using System.Windows.Forms;
using DateTime = System.DateTime;
using Diagnostics = System.Diagnostics;

// Option Manager決め打ちをなくす場合に利用
using OptionDialog;
// Option Manager決め打ち対応版を利用
using OptionDialogR5;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// String resource IDs used by the application.
	/// </summary>
	public class ManagerToolIDS
	{
		#region Constant value string ID defined to string resource.
		// アプリケーション名称
		public const int IDS_APPLI_NAME = 1000;

		// ボタン名称
		public const int IDS_BUTTON_OK = 1001;
		/// <summary>
		/// The four button captions fill 1001 to 1004, directly after the application name at 1000.
		/// There is no free number beside them, so the close and download-now captions sit at 1244
		/// and 1245 instead.
		/// </summary>
		public const int IDS_BUTTON_CANCEL = 1002;
		public const int IDS_BUTTON_YES = 1003;
		public const int IDS_BUTTON_NO = 1004;

		// メニューバー文字列ID（大分類）
		public const int IDS_MENUBAR_FILE = 1005;
		// ファイルメニュー
		public const int IDS_MENUBAR_FILE_OPTIONS = 1006;
		/// <summary>
		/// These are const fields, so the compiler copies the number into every assembly that reads
		/// it. A changed value here reaches another assembly only after that assembly is rebuilt.
		/// </summary>
		public const int IDS_MENUBAR_FILE_EXIT = 1007;

		// 表示メニュー
		public const int IDS_MENUBAR_VIEW = 1008;
		/// <summary>
		/// The View menu title is 1008 and its three toggles take 1009 to 1011. Each menu block
		/// from 1005 to 1036 has this layout: the menu title first, then its entries in order.
		/// </summary>
		public const int IDS_MENUBAR_VIEW_TOOL_BAR = 1009;
		public const int IDS_MENUBAR_VIEW_STATUS_BAR = 1010;
		public const int IDS_MENUBAR_VIEW_TASK_BAR = 1011;

		// タスクメニュー
		public const int IDS_MENUBAR_TASK = 1012;
		/// <summary>
		/// The Task menu entries 1013 to 1016 follow their title at 1012. The last three mirror the
		/// three management areas that the task bar keys 1037 to 1039 name.
		/// </summary>
		public const int IDS_MENUBAR_TASK_CTRL = 1013;
		public const int IDS_MENUBAR_TASK_USER_MANAGE = 1014;
		public const int IDS_MENUBAR_TASK_SOFT_MANAGE = 1015;
		public const int IDS_MENUBAR_TASK_FIRM_MANAGE = 1016;

		// アクションメニュー
		public const int IDS_MENUBAR_ACTION = 1017;
		/// <summary>
		/// The Action menu keeps user, software and firmware actions in one run from 1018 to 1031.
		/// Further user actions sit elsewhere: copy at 1352, refresh at 1406, and the add/copy
		/// variants at 1427 to 1429.
		/// </summary>
		public const int IDS_MENUBAR_ACTION_USER_NEW_USER = 1018;
		public const int IDS_MENUBAR_ACTION_USER_NEW_GROUP = 1019;
		public const int IDS_MENUBAR_ACTION_USER_MOVE_GROUP = 1020;
		public const int IDS_MENUBAR_ACTION_USER_DELETE = 1021;
		public const int IDS_MENUBAR_ACTION_USER_PROFILE = 1022;
		/// <summary>
		/// Software actions take five keys, 1023 to 1027, and firmware actions take four, 1028 to
		/// 1031, because firmware has no custom entry. So the same action is not at a fixed
		/// distance in both sets: remove is 1024 for software and 1029 for firmware.
		/// </summary>
		public const int IDS_MENUBAR_ACTION_SOFT_ADD = 1023;
		public const int IDS_MENUBAR_ACTION_SOFT_REMOVE = 1024;
		public const int IDS_MENUBAR_ACTION_SOFT_REFRESH = 1025;
		public const int IDS_MENUBAR_ACTION_SOFT_DOWNLOAD = 1026;
		public const int IDS_MENUBAR_ACTION_SOFT_CUSTOM = 1027;
		public const int IDS_MENUBAR_ACTION_FIRM_ADD = 1028;
		public const int IDS_MENUBAR_ACTION_FIRM_REMOVE = 1029;
		public const int IDS_MENUBAR_ACTION_FIRM_REFRESH = 1030;
		public const int IDS_MENUBAR_ACTION_FIRM_DOWNLOAD = 1031;

		// ヘルプメニュー
		public const int IDS_MENUBAR_HELP = 1032;
		/// <summary>
		/// The Help menu runs from 1032 to 1036. The serial-number entry for the same menu is at
		/// 1413, far from these.
		/// </summary>
		public const int IDS_MENUBAR_HELP_CONTENTS = 1033;
		public const int IDS_MENUBAR_HELP_CONTENTS_SHORTCUT = 1034;
		public const int IDS_MENUBAR_HELP_CHECK_UPDATE = 1035;
		public const int IDS_MENUBAR_HELP_ABOUT_MT = 1036;

		// タスクバー文字列ID
		public const int IDS_TASKBAR_USER = 1037;
		/// <summary>
		/// One key per management area: user 1037, software 1038, firmware 1039. The order matches
		/// the Task menu entries 1014 to 1016.
		/// </summary>
		public const int IDS_TASKBAR_SOFTWARE = 1038;
		public const int IDS_TASKBAR_FIRMWARE = 1039;

		// ｢ユーザ管理｣タブのユーザツリー文字列ID
		public const int IDS_USER_TREE_AUTHORS = 1040; // デフォルト Author group 名称
		public const int IDS_USER_TREE_TRANSCRIPTIONISTS = 1041; // デフォルト Transcriptionists group 名称

		// ｢ユーザ管理｣タブの右渕ユーザリスト文字列ID
		public const int IDS_USER_LIST_TITLE_NAME = 1042;
		/// <summary>
		/// The user list column headings start here at 1042 to 1046. More columns are at 1199,
		/// 1200, 1250, 1361 and 1362, so anyone changing the column set must look in all of these
		/// places.
		/// </summary>
		public const int IDS_USER_LIST_TITLE_LOGON_ID = 1043;
		public const int IDS_USER_LIST_TITLE_EMAIL_ADDRESS = 1044;
		public const int IDS_USER_LIST_TITLE_PHONE_NUMBER = 1045;
		public const int IDS_USER_LIST_TITLE_DEPARTMENT = 1046;

		// ｢ユーザ管理｣タブの右渕ユーザリスト文字列ID
		public const int IDS_DETAIL_PAIN_ITEM = 1047;
		/// <summary>
		/// The detail pane uses two header keys, 1047 for the item column and 1048 for the value
		/// column. Ten field labels follow, 1049 to 1058, one per user or group property.
		/// </summary>
		public const int IDS_DETAIL_PAIN_VALUE = 1048;
		public const int IDS_DETAIL_PAIN_GROUP_NAME = 1049;
		public const int IDS_DETAIL_PAIN_USER_NAME = 1050;
		public const int IDS_DETAIL_PAIN_FIRST_NAME = 1051;
		public const int IDS_DETAIL_PAIN_LAST_NAME = 1052;
		public const int IDS_DETAIL_PAIN_FULL_NAME = 1053;
		public const int IDS_DETAIL_PAIN_TEL_NUMBER = 1054;
		public const int IDS_DETAIL_PAIN_EMAIL = 1055;
		public const int IDS_DETAIL_PAIN_NET_ENV = 1056;
		public const int IDS_DETAIL_PAIN_DEPARTMENT = 1057;
		public const int IDS_DETAIL_PAIN_NOTES = 1058;

		// ユーザ管理 ユーザ移動ダイアログ
		public const int IDS_USER_MOVE_USER_TITLE = 1059;
		/// <summary>
		/// The user move dialog needs three keys, 1059 to 1061: title, instructions and the action
		/// button. The matching error keys are 1147 and 1148.
		/// </summary>
		public const int IDS_USER_MOVE_USER_HOW_TO_USE = 1060;
		public const int IDS_USER_MOVE_USER_MOVE_BUTTON = 1061;
		
		// ｢ユーザ管理｣ステータスバー
		public const int IDS_USER_STATUS_BAR_SELECT_BUILTIN = 1062;
		/// <summary>
		/// The user status bar has two messages, one for a built-in selection and one for a group
		/// selection. The repository check message used in the status bar is at 1405.
		/// </summary>
		public const int IDS_USER_STATUS_BAR_SELECT_GROUP = 1063;

		// ｢ソフトウェア管理｣タブのソフトウェアツリー文字列ID
		public const int IDS_SOFT_CATEVIEW_MODULES = 1064;
		/// <summary>
		/// The software tree has its root at 1064 and module nodes at 1065 to 1068. Other nodes are
		/// at 1201, 1236 and 1422, so the tree's full set of labels spans four places in the list.
		/// </summary>
		public const int IDS_SOFT_CATEVIEW_MODULES_DSSPLAYER = 1065;
		public const int IDS_SOFT_CATEVIEW_MODULES_ODMS = 1066;
		public const int IDS_SOFT_CATEVIEW_MODULES_CITRIX = 1067;
		public const int IDS_SOFT_CATEVIEW_MODULES_LICENSE = 1068;

		// 「ソフトウェア管理」タブのパッケージリスト文字列ID
		public const int IDS_SOFT_PACKLIST_TITLE = 1069;
		/// <summary>
		/// The package list keeps title, three column headings and four buttons in 1069 to 1076.
		/// The property button is at 1202 and the note shown above the list at 1420.
		/// </summary>
		public const int IDS_SOFT_PACKLIST_TITLE_NAME = 1070;
		public const int IDS_SOFT_PACKLIST_TITLE_VERSION = 1071;
		public const int IDS_SOFT_PACKLIST_FILE_SIZE = 1072;
		public const int IDS_SOFT_PACKLIST_BUTTON_REFRESH = 1073;
		public const int IDS_SOFT_PACKLIST_BUTTON_DOWNLOAD = 1074;
		public const int IDS_SOFT_PACKLIST_BUTTON_ADD = 1075;
		public const int IDS_SOFT_PACKLIST_BUTTON_REMOVE = 1076;

		// 「ソフトウェア管理」タブの配布オプション文字列ID
		public const int IDS_SOFT_PUBLOPT_TITLE = 1077;
		/// <summary>
		/// The software download options fill 1077 to 1080. The firmware copy of the same block is
		/// 1090 to 1093, exactly 13 higher: 1080 pairs with 1093. Nothing in the code links the
		/// two, so each must be named directly.
		/// </summary>
		public const int IDS_SOFT_DOWNOPT_CHK_AUTO_DOWNLOAD = 1078;
		public const int IDS_SOFT_DOWNOPT_INTERVAL_LABEL_1 = 1079;
		public const int IDS_SOFT_DOWNOPT_INTERVAL_LABEL_2 = 1080;

		// ｢ソフトウェア管理｣ステータスバー
		public const int IDS_SOFT_STATUS_BAR = 1081;

		// ｢ファームウェア管理｣タブのファームウェアツリー文字列ID
		public const int IDS_FIRM_DEVICEVIEW_MODULES = 1082;

		// 「ファームウェア管理」タブのモジュールリスト文字列ID
		public const int IDS_FIRM_MODULELIST_TITLE = 1083;
		/// <summary>
		/// The firmware module list mirrors the software package list but has no file-size column,
		/// so the offset between the lists shifts. Title, name and version are 14 apart (1069 and
		/// 1083). From refresh onward the gap is 13 (1073 and 1086).
		/// </summary>
		public const int IDS_FIRM_MODULELIST_TITLE_NAME = 1084;
		public const int IDS_FIRM_MODULELIST_TITLE_VERSION = 1085;
		public const int IDS_FIRM_MODULELIST_BUTTON_REFRESH = 1086;
		public const int IDS_FIRM_MODULELIST_BUTTON_DOWNLOAD = 1087;
		public const int IDS_FIRM_MODULELIST_BUTTON_ADD = 1088;
		public const int IDS_FIRM_MODULELIST_BUTTON_REMOVE = 1089;

		// 「ファームウェア管理」タブの配布オプション文字列ID
		public const int IDS_FIRM_PUBLOPT_TITLE = 1090;
		public const int IDS_FIRM_DOWNOPT_CHK_AUTO_DOWNLOAD = 1091;
		public const int IDS_FIRM_DOWNOPT_INTERVAL_LABEL_1 = 1092;
		public const int IDS_FIRM_DOWNOPT_INTERVAL_LABEL_2 = 1093;

		// ｢ファームウェア管理｣ステータスバー
		public const int IDS_FIRM_STATUS_BAR = 1094;

		// ｢オプション設定画面｣関連文字列ID
		public const int IDS_OPTIONS_TITLE = 1095;
		/// <summary>
		/// The options dialog tabs take 1096 to 1098. The download tab added for multiple languages
		/// is at 1209, so its tab captions are not contiguous.
		/// </summary>
		public const int IDS_OPTIONS_TAB_GENERAL = 1096;
		public const int IDS_OPTIONS_TAB_NETWORK = 1097;
		public const int IDS_OPTIONS_TAB_UPDATE = 1098;
		
		/// <summary>
		/// The repository section of the options dialog has a title, two labels and the caption for
		/// the folder selection dialog. The related input checks are at 1162, 1229 and 1333.
		/// </summary>
		public const int IDS_OPTIONS_REPO_TITLE = 1099;
		public const int IDS_OPTIONS_REPO_LABEL_1 = 1100;
		public const int IDS_OPTIONS_REPO_LABEL_2 = 1101;
		public const int IDS_OPTIONS_REPO_SELECT_DIALOG = 1102;

		/// <summary>
		/// The task tray options have a section title and two check boxes, start at logon and run
		/// in background. Autostart errors are at 1185 and 1187.
		/// </summary>
		public const int IDS_OPTIONS_TASKTRAY_TITLE = 1103;
		public const int IDS_OPTIONS_TASKTRAY_CHK_STARTUP = 1104;
		public const int IDS_OPTIONS_TASKTRAY_CHK_BACKGROUND = 1105;

		/// <summary>
		/// Three repository type names sit at 1106 to 1108. Two interval strings follow at 1109 and
		/// 1110; the first is named as a format and the second as the off state.
		/// </summary>
		public const int IDS_REPO_LIST_TYPE_SERVICE = 1106;
		public const int IDS_REPO_LIST_TYPE_FOLDER = 1107;
		public const int IDS_REPO_LIST_TYPE_R5 = 1108;
		public const int IDS_REPO_LIST_INTERVAL_FORMAT = 1109;
		public const int IDS_REPO_LIST_INTERVAL_OFF = 1110;

		// オプション設定ダイアログにおけるタブに表示する文字列ID
		public const int IDS_REPO_TAB_MESSAGE = 1111; // レポジトリ一覧に表示する文字列
		public const int IDS_REPO_TAB_NAME = 1112; // ウィンドウのタイトルバーにedit・addを表示するときに使用する文字列

		/// <summary>
		/// The repository list column headings take 1113 to 1116, in the order name, type, address,
		/// interval.
		/// </summary>
		public const int IDS_REPO_LIST_NAME = 1113;
		public const int IDS_REPO_LIST_TYPE = 1114;
		public const int IDS_REPO_LIST_ADDRESS = 1115;
		public const int IDS_REPO_LIST_INTERVAL = 1116;

		/// <summary>
		/// The repository list buttons are modify, add and remove, at 1117 to 1119. The remove
		/// confirmation is at 1121.
		/// </summary>
		public const int IDS_REPO_TAB_MODIFY = 1117;
		public const int IDS_REPO_TAB_ADD = 1118;
		public const int IDS_REPO_TAB_REMOVE = 1119;

		// ｢レポジトリ設定｣ダイアログ
		public const int IDS_DIALOG_ERR_NO_REPOSITORY = 1120;
		/// <summary>
		/// This is the confirmation shown before a repository is removed. It pairs with the error
		/// at 1120 for having no repository.
		/// </summary>
		public const int IDS_DIALOG_CONF_REMOVE_REPO = 1121;

		// ｢プロキシ設定｣関連文字列ID
		public const int IDS_OPTIONS_PROXY_TITLE = 1122;
		/// <summary>
		/// The proxy section has a title and an information line, then three mutually named choices
		/// at 1124 to 1126 (IE, none, manual). The address and port labels for the manual choice
		/// are 1127 and 1128.
		/// </summary>
		public const int IDS_OPTIONS_PROXY_INFORMATION = 1123;
		public const int IDS_OPTIONS_PROXY_USE_IE = 1124;
		public const int IDS_OPTIONS_PROXY_USE_NO = 1125;
		public const int IDS_OPTIONS_PROXY_USE_MANUAL = 1126;
		public const int IDS_OPTIONS_PROXY_ADDRESS = 1127;
		public const int IDS_OPTIONS_PROXY_PORT = 1128;

		// ｢更新設定｣関連文字列ID
		public const int IDS_OPTIONS_UPDATE_TITLE = 1129;
		/// <summary>
		/// The self-update options run from 1129 to 1133. The check-now button for this area is at
		/// 1224 and the update confirmation at 1253.
		/// </summary>
		public const int IDS_OPTIONS_UPDATE_AUTO_CHECK = 1130;
		public const int IDS_OPTIONS_UPDATE_INTERVAL_INFO = 1131;
		public const int IDS_OPTIONS_UPDATE_INTERVAL_LABEL_1 = 1132;
		public const int IDS_OPTIONS_UPDATE_INTERVAL_LABEL_2 = 1133;

		// タスクトレイアイコンのコンテキストメニュー
		public const int IDS_TASK_ICON_MENU_SHOW = 1134;
		/// <summary>
		/// The tray icon menu has show at 1134 and exit at 1135. The tray download messages are at
		/// 1227 and 1243.
		/// </summary>
		public const int IDS_TASK_ICON_MENU_EXIT = 1135;

		// 終了確認ダイアログ
		public const int IDS_DIALOG_EXIT = 1136;

		// 自己更新チェック
		public const int IDS_DIALOG_MT_NOT_UPDATE = 1137; // 自己更新の必要ないメッセージ
		public const int IDS_DIALOG_MT_UPDATE = 1138; 	// 自己更新を促すメッセージ
		/// <summary>
		/// This key sits between the update prompt and the two update errors. Reordering this block
		/// would shift every later number, so new update strings go at the end of the list instead.
		/// </summary>
		public const int IDS_DIALOG_MT_UPDATE_FILESIZE = 1139;
		public const int IDS_DIALOG_MT_ERR_CHECK_UPDATE = 1140;		// 自己更新チェックエラー
		public const int IDS_DIALOG_MT_ERR_DOWNLOAD_UPDATER = 1141; 	// 自己更新チェックエラー

		// ユーザ管理ボタンにおけるエラー・確認ダイアログ
		public const int IDS_DIALOG_USER_NOINPUT_LOGON_ID = 1142; // ユーザーログインIDが入力されていない
		public const int IDS_DIALOG_USER_DUPLICATION_LOGON_ID = 1143; // 入力したユーザーログインIDは既に使われている
		public const int IDS_DIALOG_GROUP_NOINPUT_NAME = 1144; // グループ名が入力されていない
		public const int IDS_DIALOG_GROUP_BUILT_DUPLICATION_NAME = 1145; // 入力したグループ名は組込みグループで使われている
		public const int IDS_DIALOG_GROUP_DUPLICATION_NAME = 1146; // 入力したグループ名は既に使われている
		public const int IDS_DIALOG_USER_MOVE_GROUP_DUPLICATION = 1147; // 入力したグループ名は既に使われている
		public const int IDS_DIALOG_USER_MOVE_NO_TARGET_GROUP = 1148; // 移動先ダイアログのツリー要素が選択されていない
		public const int IDS_DIALOG_USER_DELETE = 1149; // ユーザ削除時の確認ダイアログ
		public const int IDS_DIALOG_GROUP_DELETE = 1150; // グループ削除時の確認ダイアログ

		// ソフトウェア管理ボタンにおけるエラー・確認ダイアログ
		public const int IDS_DIALOG_SOFT_ADD_NO_SUPPORT_FILE = 1151; // 対応しているファイルでない
		public const int IDS_DIALOG_SOFT_ADD_DUPLICATION_FILE = 1152; // レポジトリ内に同じファイルが存在する
		public const int IDS_DIALOG_ERR_INVALID_MSI_FILE = 1153; // optconf が ntv と決め打ち
		public const int IDS_DIALOG_ERR_NO_REPO_FOR_MSI = 1154; // リポジトリが開いていないのに追加処理

		// ファームウェア管理ボタンにおけるエラー・確認ダイアログ
		public const int IDS_DIALOG_FIRM_ADD_NO_SUPPORT_FILE = 1155; // 対応しているファイルでない
		public const int IDS_DIALOG_FIRM_ADD_DUPLICATION_FILE = 1156;// レポジトリ内に同じファイルが存在する
		public const int IDS_DIALOG_ERR_INVALID_EXE_FILE = 1157; // optconf が ntv と決め打ち
		public const int IDS_DIALOG_ERR_NO_REPO_FOR_FIRM = 1158; // リポジトリが開いていないのに追加処理

		// レポジトリ選択ダイアログ
		public const int IDS_DLG_REPO_SELECT_TITLE = 1159;
		/// <summary>
		/// The repository selection dialog has a title and an information line.
		/// </summary>
		public const int IDS_DLG_REPO_SELECT_INFO = 1160;

		// オプション設定にてフォルダ移動の問い合わせ
		public const int IDS_DIALOG_OPT_MOVE_REPOSITORY = 1161;
		// オプション設定の入力チェック
		public const int IDS_DIALOG_OPT_NO_INPUT_REPOSITORY = 1162;
		/// <summary>
		/// These options input checks cover no repository (1162), no proxy address, no proxy port,
		/// and a bad port value. More checks of the same kind are at 1229, 1333, 1334, 1237 and
		/// 1238.
		/// </summary>
		public const int IDS_DIALOG_OPT_NO_INPUT_PROXY_ADDR = 1163;
		public const int IDS_DIALOG_OPT_NO_INPUT_PROXY_PORT = 1164;
		public const int IDS_DIALOG_OPT_ERR_PROXY_PORT = 1165;

		// レポジトリアクセスエラー
		public const int IDS_DIALOG_ERR_NO_ACCESS_REPOSITORY = 1166;
		// 自己更新チェック時のダウンロードエラー
		public const int IDS_DIALOG_ERR_CHECK_UPDATE = 1167;
		// モジュールのダウンロードエラー
		public const int IDS_DIALOG_ERR_DOWNLOAD_MODULE = 1168;
		// リポジトリのコントロールファイル関連
		public const int IDS_DIALOG_ERR_NOT_FOUND_CTRL_FILE = 1169;
		/// <summary>
		/// The control file errors run not found, no access, bad data. The configuration file
		/// errors at 1172 to 1174 use the same order, three higher.
		/// </summary>
		public const int IDS_DIALOG_ERR_NO_ACCESS_CTRL_FILE = 1170;
		public const int IDS_DIALOG_ERR_CTRL_FILE_DATA = 1171;
		// ユーザーリポジトリのコンフィグレーションファイル関連
		public const int IDS_DIALOG_ERR_NOT_FOUND_CONF_FILE = 1172;
		public const int IDS_DIALOG_ERR_NO_ACCESS_CONF_FILE = 1173;
		public const int IDS_DIALOG_ERR_CONF_FILE_DATA = 1174;

		// サーバエラー
		public const int IDS_DIALOG_ERR_CANT_GET_REPO_INFO = 1175;

		// ソフトウェア管理＞ファイル選択 関連文字列ID
		public const int IDS_SOFT_OPENFILEDIALOG_TITLE = 1176;
		/// <summary>
		/// The software file-selection keys at 1176 to 1179 and the firmware ones at 1180 to 1183
		/// follow the same order: title, selection error, version error, access error. Each
		/// firmware key is 4 above its software counterpart.
		/// </summary>
		public const int IDS_SOFT_ERR_SELECT = 1177;
		public const int IDS_SOFT_ERR_GET_VERSION = 1178;
		public const int IDS_SOFT_ERR_FILEACCESS = 1179;

		// ファームウェア管理>ファイル選択 関連文字列ID
		public const int IDS_FIRM_OPENFILEDIALOG_TITLE = 1180;
		public const int IDS_FIRM_ERR_SELECT = 1181;
		public const int IDS_FIRM_ERR_GET_VERSION = 1182;
		public const int IDS_FIRM_ERR_FILEACCESS = 1183;

		/// <summary>
		/// These keys cover exit while a download runs, then three startup registration messages.
		/// The add error is 1185 and the remove error is 1187, with the information message at 1186
		/// between them.
		/// </summary>
		public const int IDS_DIALOG_EXIT_DOWNLOADING = 1184;
		public const int IDS_DIALOG_ERR_AUTOSTRT_ADD = 1185;
		public const int IDS_DIALOG_INFO_CANT_MAKE_STARTUP = 1186;
		public const int IDS_DIALOG_ERR_AUTOSTRT_REMOVE = 1187;

		public const int IDS_DIALOG_ERR_NO_ACCESS_NEWREPOSITORY = 1188;
		
		public const int IDS_DIALOG_USER_NO_SELECT = 1189;
		
		/// <summary>
		/// The repository format error, the profile creation error, the built-in name clash for
		/// users, and deleting a group that still has users.
		/// </summary>
		public const int IDS_DIALOG_ERR_REPOSITORY_FILE_FORMAT = 1190;
		public const int IDS_DIALOG_USER_ERR_CRET_OPTMGR = 1191;
		public const int IDS_DIALOG_USER_BUILT_DUPLICATION_NAME = 1192;
		public const int IDS_DIALOG_GROUP_DELETE_HAS_USER = 1193;
		
		// ソフトウェア管理>ファイル追加 関連文字列ID
		public const int IDS_SOFT_ERR_FILEAPPEND = 1194;
		/// <summary>
		/// The software/firmware pairs from here on put software on the even key and firmware on
		/// the next odd one: 1194/1195 for append and 1196/1197 for the security check.
		/// </summary>
		public const int IDS_FIRM_ERR_FILEAPPEND = 1195;

		// ソフトウェア管理及びファームウェア管理>ファイル追加時のセキュリティ検査V5.4.3より
		public const int IDS_SOFT_ERR_FILESECURITY = 1196;
		public const int IDS_FIRM_ERR_FILESECURITY = 1197;

		public const int IDS_DIALOG_ERR_OPTION_DIALOG = 1198;

		/// <summary>
		/// Ten keys, 1199 to 1208, mix two user list columns, a software tree node and the module
		/// property dialog.
		/// </summary>
		public const int IDS_USER_LIST_TITLE_NETWORK_ENV = 1199; // V5.4.7-2
		public const int IDS_USER_LIST_TITLE_NOTES = 1200; // V5.4.7-2
		public const int IDS_SOFT_CATEVIEW_MODULES_TERMINAL_SRV = 1201; // V5.4.7-2
		public const int IDS_SOFT_PACKLIST_BUTTON_PROPERTY = 1202; // V5.4.7-2
		public const int IDS_SOFT_PROPERTY_TITLE = 1203; // V5.4.7-2
		public const int IDS_SOFT_PROPERTY_LABEL_NAME = 1204; // V5.4.7-2
		/// <summary>
		/// The size and MB units sit between the name and version labels of the property dialog.
		/// They follow the numbering order, not the order on screen.
		/// </summary>
		public const int IDS_MOD_PROP_DLG_SIZE = 1205; // V5.4.7-2
		public const int IDS_MOD_PROP_DLG_MB = 1206; // V5.4.7-2
		public const int IDS_SOFT_PROPERTY_LABEL_VERSION = 1207; // V5.4.7-2
		public const int IDS_SOFT_PROPERTY_LABEL_DESCRIPTION = 1208; // V5.4.7-2

		// マルチ言語対応
		public const int IDS_OPTIONS_TAB_DOWNLOAD = 1209;
		/// <summary>
		/// The language block holds the download tab, title, information line and combo label. It
		/// then has six language names at 1213 to 1218. A seventh name would need 1459, because
		/// 1219 is taken.
		/// </summary>
		public const int IDS_OPTIONS_LANGUAGE_TITLE = 1210;
		public const int IDS_OPTIONS_LANGUAGE_INFORMATION = 1211;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_LABEL = 1212;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_ENU = 1213;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_DEU = 1214;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_FRA = 1215;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_ITA = 1216;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_ESP = 1217;
		public const int IDS_OPTIONS_LANGUAGE_COMBO_RUS = 1218;
		/// <summary>
		/// The schedule settings take 1219 to 1223. The start-time input checks at 1237 and 1238
		/// belong with them.
		/// </summary>
		public const int IDS_OPTIONS_SCHEDULE_TITLE = 1219;
		public const int IDS_OPTIONS_SCHEDULE_INFORMATION = 1220;
		public const int IDS_OPTIONS_SCHEDULE_INTERVAL_LABEL_1 = 1221;
		public const int IDS_OPTIONS_SCHEDULE_INTERVAL_LABEL_2 = 1222;
		public const int IDS_OPTIONS_SCHEDULE_START_TIME_LABEL = 1223;
		public const int IDS_OPTIONS_UPDATE_BTN_CHECK_NOW = 1224;
		
		/// <summary>
		/// These are mixed messages, 1225 to 1235: a language-change notice, repository folder
		/// creation and its errors, download and refresh failures, and software/firmware context
		/// menu entries.
		/// </summary>
		public const int IDS_DIALOG_OPT_LANGUAGE_CHANGE_MSG = 1225;
		public const int IDS_DIALOG_OPT_CREATE_NEW_REPOSITORY_DIR = 1226;
		public const int IDS_TASK_ICON_MSG_DOWNLOAD_COMPLETE = 1227;
		public const int IDS_DIALOG_OPT_CREATE_DIR_ERROR = 1228;
		public const int IDS_DIALOG_OPT_REPO_PATH_NOT_ROOTED = 1229;
		public const int IDS_SOFT_FIRM_FAIL_DOWNLOAD = 1230;
		public const int IDS_SOFT_FIRM_FAIL_REFRESH = 1231;
		public const int IDS_SOFT_FIRM_FAIL_GET_UPDATE_SERVER_INFO = 1232;
		public const int IDS_SOFT_FIRM_MENU_PROPERTY = 1233;
		public const int IDS_SOFT_FIRM_MENU_DOWNLOAD_CANCEL = 1234;
		public const int IDS_SOFT_MENU_CUSTOM = 1235;

		// 2009/10/21 ソフト管理 TERMINAL SERVICE V5.7-5
		public const int IDS_SOFT_TREE_TERMINAL_SERVICE = 1236;

		// V5.7-12
		public const int IDS_DIALOG_OPT_NO_INPUT_SCHEDULE_STRTIME = 1237;
		/// <summary>
		/// These checks cover an empty start time and a start time in the wrong format. They pair
		/// with the start-time label at 1223.
		/// </summary>
		public const int IDS_DIALOG_OPT_FORMAT_ERR_SCHEDULE_STRTIME = 1238;

		// V5.5.0
		public const int IDS_DIALOG_CONNECT_OLDS_GET_INDEX_XML = 1239;
		/// <summary>
		/// The connection and download messages take 1239 to 1243. The last one is the tray title
		/// paired with the tray message at 1227.
		/// </summary>
		public const int IDS_DIALOG_CONNECT_ERR_CONNECTING = 1240;
		public const int IDS_DIALOG_CONNECT_ERR_RETURN_ERR_NO = 1241;
		public const int IDS_DIALOG_DOWNLOAD_INFO = 1242;
		public const int IDS_TASK_ICON_TITLE_DOWNLOAD_COMPLETE = 1243;

		// 共通化に伴い追加
		public const int IDS_BUTTON_CLOSE = 1244;
		/// <summary>
		/// These keys are shared across screens: download now, the two license radio buttons, the
		/// license header and the update dialog title.
		/// </summary>
		public const int IDS_BUTTON_DOWNLOAD_NOW = 1245;
		public const int IDS_MT_UPDT_DLG_LICENSE_RBT_AGREE = 1246;
		public const int IDS_MT_UPDT_DLG_LICENSE_RBT_NOT_AGREE = 1247;
		public const int IDS_MT_UPDT_DLG_LICENSE_HEADER = 1248;
		public const int IDS_MT_UPDT_DLG_TITLE = 1249;

		// MR1
		// ユーザ情報 フルネームのリストタイトル
		public const int IDS_USER_LIST_TITLE_FULL_NAME = 1250;
		// ユーザー編集ダイアログ内のネットワーク環境タイトル
		public const int IDS_USER_LIST_COL_NET_LOCAL = 1251;
		/// <summary>
		/// The network environment column has two values, local at 1251 and remote at 1252. The
		/// heading for that column is 1199.
		/// </summary>
		public const int IDS_USER_LIST_COL_NET_REMOTE = 1252;
		public const int IDS_DIALOG_OPT_DO_UPDT_CHK_CONF_MSG = 1253;

		/// <summary>
		/// The wizard strings start here and run, with some other keys between them, to 1335. The
		/// first five are the form title and the back, next, cancel and finish buttons.
		/// </summary>
		public const int IDS_WIZARD_FORM_TITLE						= 1254;
		public const int IDS_WIZARD_BTN_BACK						= 1255;
		public const int IDS_WIZARD_BTN_NEXT						= 1256;
		public const int IDS_WIZARD_BTN_CANCEL						= 1257;
		public const int IDS_WIZARD_BTN_FINISH						= 1258;
		public const int IDS_WIZARD_START_LBL_EXP1					= 1259;
		public const int IDS_WIZARD_START_LBL_EXP2					= 1260;
		/// <summary>
		/// The _ODMS keys are variants of the plain keys beside them. Both members of each pair
		/// exist, so any code choosing between them needs both entries present.
		/// </summary>
		public const int IDS_WIZARD_START_LBL_EXP1_ODMS				= 1261;
		public const int IDS_WIZARD_START_LBL_EXP2_ODMS				= 1262;
		public const int IDS_WIZARD_START_LBL_EXP3					= 1263;
		public const int IDS_WIZARD_FORM1_LBL_FORMTITLE				= 1264;
		public const int IDS_WIZARD_FORM1_LBL_EXP1					= 1265;
		public const int IDS_WIZARD_FORM1_RBT_NEW					= 1266;
		public const int IDS_WIZARD_FORM1_RBT_EDIT					= 1267;
		public const int IDS_WIZARD_FORM1_LBL_EXP2					= 1268;
		public const int IDS_WIZARD_FORM1_BTN_BROWSE				= 1269;
		/// <summary>
		/// This key is named as a file dialog filter. The second page's filter is at 1276 and the
		/// first page's dialog title is at 1271.
		/// </summary>
		public const int IDS_WIZARD_FORM1_DLG_FILTER				= 1270;
		
		public const int IDS_WIZARD_FORM1_DLG_FORMTITLE				= 1271;
		public const int IDS_WIZARD_FORM2_LBL_FORMTITLE				= 1272;
		public const int IDS_WIZARD_FORM2_LBL_EXP1					= 1273;
		public const int IDS_WIZARD_FORM2_LBL_EXP2					= 1274;
		public const int IDS_WIZARD_FORM2_BTN_BROWSE				= 1275;
		public const int IDS_WIZARD_FORM2_DLG_FILTER				= 1276;
		public const int IDS_WIZARD_FORM3_LBL_FORMTITLE				= 1277;
		public const int IDS_WIZARD_FORM3_LBL_EXP1					= 1278;
		/// <summary>
		/// This FORM4 key is numbered 1279, between FORM3 keys. The other FORM4 keys are at 1285 to
		/// 1292. The list follows the numbers, not the names, so search by name rather than by
		/// position.
		/// </summary>
		public const int IDS_WIZARD_FORM4_LBL_EXP1_ODMS				= 1279;
		public const int IDS_WIZARD_FORM3_LBL_EXP2					= 1280;
		public const int IDS_WIZARD_FORM3_LBL_EXP3					= 1281;
		public const int IDS_WIZARD_FORM3_LBL_EXP4					= 1282;
		public const int IDS_WIZARD_FORM3_LBL_EXP5					= 1283;
		public const int IDS_WIZARD_FORM3_LBL_EXP6					= 1284;
		public const int IDS_WIZARD_FORM4_LBL_FORMTITLE				= 1285;
		public const int IDS_WIZARD_FORM4_LBL_EXP1					= 1286;
		public const int IDS_WIZARD_FORM4_GRP_EXP1					= 1287;
		public const int IDS_WIZARD_FORM4_GRP_EXP2					= 1288;
		public const int IDS_WIZARD_FORM4_LBL_EXP2					= 1289;
		public const int IDS_WIZARD_FORM4_LBL_EXP3					= 1290;
		/// <summary>
		/// Two menu entries on the fourth wizard page, install and uninstall.
		/// </summary>
		public const int IDS_WIZARD_FORM4_MNU_INST					= 1291;
		public const int IDS_WIZARD_FORM4_MNU_UNINST				= 1292;
		public const int IDS_WIZARD_FORM5_LBL_FORMTITLE				= 1293;
		public const int IDS_WIZARD_FORM5_LBL_EXP1					= 1294;
		public const int IDS_WIZARD_FORM5_LBL_EXP2					= 1295;
		public const int IDS_WIZARD_FORM6_LBL_FORMTITLE				= 1296;
		public const int IDS_WIZARD_FORM6_LBL_EXP1					= 1297;
		/// <summary>
		/// The sixth wizard page has local choices at 1298, 1300 and 1301 and a network choice at
		/// 1302. Its explanation labels are between and after them, up to the ODMS variant at 1305.
		/// </summary>
		public const int IDS_WIZARD_FORM6_RBT_LOCAL					= 1298;
		public const int IDS_WIZARD_FORM6_LBL_EXP2					= 1299;
		public const int IDS_WIZARD_FORM6_RBT_LOCAL1				= 1300;
		public const int IDS_WIZARD_FORM6_RBT_LOCAL2				= 1301;
		public const int IDS_WIZARD_FORM6_RBT_NET					= 1302;
		public const int IDS_WIZARD_FORM6_LBL_EXP3					= 1303;

		public const int IDS_WIZARD_FORM6_LBL_EXP4					= 1304;
		public const int IDS_WIZARD_FORM6_LBL_EXP4_ODMS				= 1305;
		/// <summary>
		/// The wizard repository page has a title, two explanations, a folder choice and a service
		/// choice, then address and port labels at 1311 and 1312.
		/// </summary>
		public const int IDS_WIZARD_REPO_TITLE						= 1306;
		public const int IDS_WIZARD_REPO_LBL_EXP1					= 1307;
		public const int IDS_WIZARD_REPO_RDO_FOLDER					= 1308;
		public const int IDS_WIZARD_REPO_LBL_EXP2					= 1309;
		public const int IDS_WIZARD_REPO_RDO_SERVICE				= 1310;
		public const int IDS_WIZARD_REPO_LBL_ADDRESS				= 1311;
		public const int IDS_WIZARD_REPO_LBL_PORT					= 1312;
		public const int IDS_WIZARD_FORM7_LBL_FORMTITLE				= 1313;
		public const int IDS_WIZARD_FORM7_LBL_EXP1					= 1314;
		public const int IDS_WIZARD_END_LBL_EXP1					= 1315;
		public const int IDS_WIZARD_END_LBL_EXP2					= 1316;
		/// <summary>
		/// The wizard custom messages are split: 1317 and 1318 are here and the third is at 1343.
		/// </summary>
		public const int IDS_WIZARD_CUSTOM_MESSEGE1					= 1317;
		public const int IDS_WIZARD_CUSTOM_MESSEGE2					= 1318;

		/// <summary>
		/// This is a connection error for the software and firmware areas, placed ahead of a run of
		/// wizard messages at 1320 to 1328.
		/// </summary>
		public const int IDS_SOFT_FIRM_CONNECT_ERROR				= 1319;
		public const int IDS_WIZARD_FORM12_MESSEGE1					= 1320;
		public const int IDS_WIZARD_FORM12_MESSEGE2					= 1321;
		public const int IDS_WIZARD_FORM1_MESSEGE3					= 1322;
		/// <summary>
		/// The name is used exactly as declared.
		/// </summary>
		public const int IDS_WIZARD_FORM1234567B_MESSEGE4			= 1323;
		public const int IDS_WIZARD_FORM2_MESSEGE1					= 1324;
		public const int IDS_WIZARD_FORM5_MESSEGE1					= 1325;
		public const int IDS_WIZARD_FORM5_MESSEGE2					= 1326;
		public const int IDS_WIZARD_FORM6_MESSEGE1					= 1327;
		public const int IDS_WIZARD_FORM6_MESSEGE2					= 1328;

		public const int IDS_FIRM_ADD_PACKAGE_INFO					= 1329;

		/// <summary>
		/// The second page's dialog title, two more end-page labels, two options input format
		/// errors and one more wizard message. Keys from many screens are packed together in
		/// numeric order.
		/// </summary>
		public const int IDS_WIZARD_FORM2_DLG_FORMTITLE				= 1330;
		public const int IDS_WIZARD_END_LBL_EXP3					= 1331;
		public const int IDS_WIZARD_END_LBL_EXP4					= 1332;
		public const int IDS_DIALOG_OPT_REPO_PATH_IN_INV_CHR		= 1333;
		public const int IDS_DIALOG_OPT_PROXY_ADDR_FRMT_ERR			= 1334;
		public const int IDS_WIZARD_MESSEGE1						= 1335;

		/// <summary>
		/// This is shown while a software or firmware download is being cancelled. It pairs with
		/// the cancel menu entry at 1234.
		/// </summary>
		public const int IDS_SOFT_FIRM_CANCELING					= 1336;

		public const int IDS_MAIN_HELP_LINK_NAME					= 1337;

		/// <summary>
		/// This error is for a repository that cannot be reached at startup. The general repository
		/// access error is at 1166.
		/// </summary>
		public const int IDS_DIALOG_ERR_STARTUP_REPO_ACCESS			= 1338;

		// データ脱落対応 MT 部位追加
		public const int IDS_DIALOG_ERR_MODULE_DATA_NO_ADJUSTMENT	= 1339;
		/// <summary>
		/// These keys take 1339 to 1343: a module data error, two software/firmware notices, a
		/// repository copy format and the third wizard custom message.
		/// </summary>
		public const int IDS_SOFT_FIRM_INFO_GROUP_CHECK				= 1340;
		public const int IDS_SOFT_FIRM_INFO_DELETE					= 1341;
		public const int IDS_DIALOG_REPO_COPY_MSG_FORMAT			= 1342;
		public const int IDS_WIZARD_CUSTOM_MESSEGE3					= 1343;

		// マルチ言語修正のコピーしているかメッセージで使用
		public const int IDS_DIALOG_MSG_CANNOT_CMD_ACTION			= 1344;
		/// <summary>
		/// These access and transport errors take 1344 to 1358. The balloon text at 1358 is a
		/// separate key from 1346 even though both speak of repository access.
		/// </summary>
		public const int IDS_NOT_SHARE_FOLDER						= 1345;
		public const int IDS_NOT_REPOSITORY_ACCESS					= 1346;
		public const int IDS_REPOSITORY_READONLY					= 1347;
		public const int IDS_DIALOG_MSG_ERR_RECV					= 1348;
		public const int IDS_DIALOG_MSG_ERR_SVR						= 1349;
		public const int IDS_DIALOG_MSG_ERR_COM						= 1350;
		public const int IDS_DIALOG_MSG_ERR_OTHER					= 1351;
		public const int IDS_MENUBAR_ACTION_USER_COPY				= 1352;
		public const int IDS_DIALOG_USER_ERR_COPY_OPTMGR			= 1353;
		public const int IDS_DIALOG_ERR_NETWORK_RECONNECTION		= 1354;
		public const int IDS_DIALOG_ERR_SERVER_NO_RESPONSE			= 1355;
		public const int IDS_DIALOG_ERR_NOT_ACCESS_RIGHT			= 1356;
		public const int IDS_DIALOG_ERR_NO_ACCESS_FOLDER			= 1357;
		public const int IDS_NOT_REPOSITORY_ACCESS_BALLOON			= 1358;

		// V6.0.0 ユーザ、グループ情報アップデート確認
		public const int IDS_RELEASE505_UPDATE_USER					= 1359; // ユーザー編集でUpdateという文字列 
		public const int IDS_RELEASE505_UPDATE_GROUP				= 1360; // グループ編集でUpdateという文字列 
		/// <summary>
		/// The two extra user list columns, module version and last start time, are at 1361 and
		/// 1362. The other headings are at 1042 to 1046, 1199, 1200 and 1250.
		/// </summary>
		public const int IDS_USER_LIST_MODULE_VERSION				= 1361;
		public const int IDS_USER_LIST_LAST_STARTED_DATETIME		= 1362;
		public const int IDS_DIALOG_SETTING_REFLECT					= 1363;
		public const int IDS_RELEASE505_UPDATE_USER2				= 1364;
		public const int IDS_RELEASE505_UPDATE_GROUP2				= 1365;
		public const int IDS_DIALOG_REPRACE_GROUP_TO_USER			= 1366;

		/// <summary>
		/// There are two update labels for user and group editing at 1367 and 1368. The
		/// release-named pairs at 1359, 1360, 1364 and 1365 are separate keys.
		/// </summary>
		public const int IDS_UPDATE_USER							= 1367;
		public const int IDS_UPDATE_GROUP							= 1368;

		// プレフィックスファイル無く対応
		public const int IDS_NOT_SUPPORT_PACKAGE						= 1369;

		// ユーザリスト読み込み時のメッセージ
		public const int IDS_WAIT_DLG_MESSAGE						= 1370;

		// V6.1対応用
		public const int IDS_GLOSSARY_DEF_LANG_INIT_ERROR_FOR_SCP	= 1371;
		/// <summary>
		/// There are two glossary initialisation errors, for the default and added language. A
		/// generic error label and an auto-update message follow.
		/// </summary>
		public const int IDS_GLOSSARY_ADD_LANG_INIT_ERROR_FOR_SCP	= 1372;
		public const int IDS_ERROR									= 1373;
		public const int IDS_MESSAGE_AUTOUPDATE					= 1374;

		// プロファイル重複削除
		public const int IDS_DIALOG_ERR_FIND_ILLEGAL_PROFILE		= 1375;
		public const int IDS_DIALOG_ERR_DELETE_ILLEGAL_PROFILE		= 1376;
		// アプリケーションの再起動が必要
		public const int IDS_OPTIONS_REPO_REQUIRE_ADMIN				= 1377;

		// モジュール転送
		public const int IDS_DIALOG_REPO_TITLE						= 1378;
		/// <summary>
		/// The module transfer block takes 1378 to 1401: dialog labels, input errors, then move
		/// confirmations and warnings. Its address and type labels are at 1418 and 1419.
		/// </summary>
		public const int IDS_DIALOG_REPO_NAME						= 1379;
		public const int IDS_DIALOG_REPO_PORT						= 1380;
		public const int IDS_DIALOG_REPO_REFRESH_LABEL				= 1381;
		public const int IDS_DIALOG_REPO_REFRESH_CHK				= 1382;
		public const int IDS_DIALOG_REPO_MINUTE_LABEL				= 1383;
		public const int IDS_DIALOG_ERR_SERVICE_CANT_CONNECT		= 1384;
		public const int IDS_DIALOG_ERR_NAME_EXIST					= 1385;
		public const int IDS_DIALOG_ERR_SERVICE_EMPTY				= 1386;
		public const int IDS_DIALOG_ERR_PORT_EMPTY					= 1387;
		public const int IDS_DIALOG_ERR_PORT_INVALID				= 1388;
		public const int IDS_DIALOG_ERR_NAME_EMPTY					= 1389;
		public const int IDS_DIALOG_REPO_FOLDER_NOT_FOUND			= 1390;
		public const int IDS_DIALOG_CONF_MOVE_R6_FROM_R5			= 1391;
		public const int IDS_DIALOG_ERR_ADDRESS_INVALID				= 1392;
		public const int IDS_DIALOG_ERR_REPO_PATH_EMPTY				= 1393;
		public const int IDS_DIALOG_ERR_USED_PATH_FOUND				= 1394;
		public const int IDS_DIALOG_CONF_MOVE_R6_FROM_R5G			= 1395;
		/// <summary>
		/// Same-name conflicts come as confirm/warn pairs. For example, the user confirm is 1396
		/// and the user warn is 1399, so each warn key is 3 above its confirm key. The exception is
		/// the group pair, 1397 and 1401.
		/// </summary>
		public const int IDS_DIALOG_CONF_R6_HAS_SAME_USER			= 1396;
		public const int IDS_DIALOG_CONF_R6_HAS_SAME_GROUP			= 1397;
		public const int IDS_DIALOG_CONF_R6_HAS_SAME_USER_AT_MOVE_G	= 1398;
		public const int IDS_DIALOG_WARN_R6_HAS_SAME_USER			= 1399;
		public const int IDS_DIALOG_WARN_R6_HAS_SAME_USER_AT_MOVE_G	= 1400;
		public const int IDS_DIALOG_WARN_R6_HAS_SAME_GROUP			= 1401;
		
		/// <summary>
		/// The drop messages are copy at 1402 and move at 1403, with create at 1423. The group
		/// apply format is also in this block.
		/// </summary>
		public const int IDS_DLG_DROPPED_COPY_MSG_FORMAT			= 1402;
		public const int IDS_DLG_DROPPED_MOVE_MSG_FORMAT			= 1403;
		public const int IDS_DLG_GROUP_APPLY_MSG_FORMAT				= 1404;
		public const int IDS_STATUS_BAR_CHECKING_REPO				= 1405;
		public const int IDS_MENUBAR_ACTION_USER_REFRESH			= 1406;

		// シリアル番号入力および試用期間日数表示
		public const int IDS_DLG_INPUT_SERIAL_TITLE					= 1407;
		/// <summary>
		/// The serial number block runs from the dialog title through success, three input errors
		/// and remaining days to the expired error at 1415. The Help menu entry for it is 1413,
		/// inside the block.
		/// </summary>
		public const int IDS_DLG_INPUT_SERIAL_LABEL					= 1408;
		public const int IDS_DLG_INPUT_SERIAL_MSG_SUCCESS			= 1409;
		public const int IDS_DLG_INPUT_SERIAL_ERR_EMPTY				= 1410;
		public const int IDS_DLG_INPUT_SERIAL_ERR_INVALID			= 1411;
		public const int IDS_DLG_INPUT_SERIAL_ERR_FAILED_WRITE		= 1412;
		public const int IDS_MENUBAR_HELP_INPUT_SERIAL				= 1413;
		public const int IDS_DLG_INPUT_SERIAL_MSG_REMAIN_DAYS		= 1414;
		public const int IDS_DLG_INPUT_SERIAL_ERR_EXPIRED			= 1415;

		// V6.1
		public const int IDS_USER_ERR_R6PROF_IN_R5					= 1416;
		/// <summary>
		/// The user and group profile errors use adjacent keys, 1416 and 1417.
		/// </summary>
		public const int IDS_GROUP_ERR_R6PROF_IN_R5					= 1417;

		// モジュール転送
		public const int IDS_DIALOG_REPO_ADDRESS					= 1418;
		public const int IDS_DIALOG_REPO_TYPE						= 1419;

		// アプリケーション,ファームウェア一覧に上に注釈表示
		public const int IDS_SOFT_PACKLIST_NOTE						= 1420;
		// V6.1 フォルダ名に"EPTRANS"のチェック。
		public const int IDS_DLG_ERR_INVALID_FOLDER					= 1421;
		
		// 新しいフォルダー表示対応
		// MT画面左側の「ソフトウェア」ツリーに「リポジトリ」
		// 例) [ソフトウェア] -> [リポジトリ（TEST_R6）] のようにツリーに表示
		public const int IDS_SOFT_CATEVIEW_MODULES_REPOSITORY		= 1422;

		/// <summary>
		/// This create drop message is the third of the drop formats, after 1402 and 1403.
		/// </summary>
		public const int IDS_DLG_DROPPED_CREATE_MSG_FORMAT			= 1423;
		public const int IDS_DIALOG_ERR_DETAIL						= 1424;


		public const int IDS_DIALOG_ERR_MENU_COPY					= 1425;
		public const int IDS_DIALOG_ERR_LABEL						= 1426;
		/// <summary>
		/// The user add and copy menu variants take 1427 to 1429. They sit between an error label
		/// and a repository access check error.
		/// </summary>
		public const int IDS_MENUBAR_ACTION_USER_ADD_NEW_USER		= 1427;
		public const int IDS_MENUBAR_ACTION_USER_ADD_MULTIPLE_USERS	= 1428;
		public const int IDS_MENUBAR_ACTION_USER_COPY_MULTIPLE_USERS= 1429;
		public const int IDS_DIALOG_ERR_CHECK_REPO_ACCESS			= 1430;
		
		public const int IDS_ERROR_DISK_FREE_SPACE = 1431;

		// セキュリティ設定
		public const int IDS_SCP_SECURITY							= 1432;
		/// <summary>
		/// The security block takes 1432 to 1449: permission notice, user and password setup, login
		/// and its errors, then the legal, trademark and third-party labels.
		/// </summary>
		public const int IDS_SCP_MUST_HAVE_ADMIN_PRIV				= 1433;
		public const int IDS_SCP_APP_USER_SETTING					= 1434;
		public const int IDS_SCP_LOGIN_ID							= 1435;
		public const int IDS_SCP_SURE_DELETE_USER					= 1436;
		public const int IDS_SCP_PASSWORD_INCORRECT					= 1437;
		public const int IDS_SCP_APP_PASSWORD_SETTING				= 1438;
		public const int IDS_SCP_PLEASE_SETUP_THE_PASSWORD			= 1439;
		public const int IDS_SCP_LAUNCH_WITH_PASSWORD				= 1440;
		public const int IDS_SCP_CONFIRM_NOT_AUTH					= 1441;
		public const int IDS_SCP_LOGIN								= 1442;
		public const int IDS_SCP_USER_DUPLICATION_LOGIN_ID			= 1443;
		public const int IDS_SCP_USER_NOINPUT_LOGIN_ID				= 1444;
		public const int IDS_SCP_PASSWORD							= 1445;
		public const int IDS_SCP_CONFIRM_PASSWORD					= 1446;
		public const int IDS_SCP_LEGAL_NOTICES						= 1447;
		public const int IDS_SCP_TRADEMARKS							= 1448;
		public const int IDS_SCP_THIRD_PARTY_SOFTWARE				= 1449;
		
		/// <summary>
		/// The patch keys take 1450 to 1458, including patch file dialog title, invalid file,
		/// existing patch, uninstall and removal. The trial expiry message at 1454 sits among them.
		/// </summary>
		public const int IDS_PATCH_OPENFILEDIALOG_TITLE				= 1450;
		public const int IDS_DIALOG_ERR_INVALID_PATCH_FILE			= 1451;
		public const int IDS_DIALOG_CONF_EXIST_PATCH				= 1452;

		public const int IDS_PATCH_CONF_UNINSTALL					= 1453;
		public const int IDS_DIALOG_TRIAL_PERIOD_IS_OVER			= 1454;
		public const int IDS_ACTION_SOFT_REMOVE_UNINSTALL			= 1455;
		public const int IDS_DIALOG_ERR_SAME_PATCH_EXIST			= 1456;
		public const int IDS_DIALOG_INFO_SAME_PATCH_EXIST			= 1457;

		/// <summary>
		/// This is the highest key. The compiler accepts two const fields with the same value, so
		/// it will not catch a duplicate. Giving new keys the next free number, 1459 and up, keeps
		/// every value unique.
		/// </summary>
		public const int IDS_SOFT_INFO_PATCH_DELETE					= 1458;

		#endregion
	}
}
