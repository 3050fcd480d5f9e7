using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ManagerTool.Repository;
using ManagerTool.Properties;

namespace ManagerTool.ManagerToolGUI
{
    public partial class MTRepositoryConfigForm : Form
    {



        /// <summary>
        /// Returns true for UNC paths and for drive letters mapped to network shares.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool PathIsNetworkPath([MarshalAs(UnmanagedType.LPTStr)] string pszPath);
        [DllImport("mpr.dll", CharSet = CharSet.Auto)]
        private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        private string rGLS_DLG_ERR_CREATE_REPO_DIR = string.Empty;
        private string rGLS_DLG_CREATE_REPO_DIR = string.Empty;
        private string rGLS_DLG_ERR_REPO_PATH_NOT_ROOT = string.Empty;
        private string rGLS_DLG_ERR_REPOSITORY_ACCESS = string.Empty;
        private string rGLS_DLG_ERR_SHARE_FOLDER = string.Empty;

        private string rGLS_DLG_REPO_SELECT_DIALOG = string.Empty;

        private string rGLS_DLG_REPO_TYPE_SERVICE = "";
        private string rGLS_DLG_REPO_TYPE_FOLDER = "";
        private string rGLS_DLG_REPO_TYPE_R5 = "";

        private string rGLS_DLG_ERR_ADDRESS_EMPTY = "";
        private string rGLS_DLG_ERR_PORT_EMPTY = "";
        private string rGLS_DLG_ERR_PORT_INVALID = "";
        private string rGLS_DLG_ERR_NAME_EMPTY = "";
        private string rGLS_DLG_ERR_NAME_EXIST = "";
        private string rGLS_DLG_ERR_FOLDER_NOT_FOUND = "";
        private string rGLS_DLG_ERR_SAME_PATH_EXIST = "";
        private string rGLS_DLG_NO_INPUT_REPO_PATH = "";
        private string rGLS_DLG_ERR_REPO_PATH_INV_CHAR = "";
        private string rGLS_DLG_ERR_ADDRESS_INVALID = "";
        private string rGLS_DLG_ERR_ADDRESS_OFFLINE = "";

        private string rGLS_DIALOG_ERR_INVALID_FOLDER = string.Empty;

        private bool _bModeIsModify = false;

        private MTOptionForm frmOption = null;

        private MTRepositorySetting _clsRepositorySetting = null;

        private bool _bClickedOK = false;

        private GlossaryLibrary.api glossary;

        #region 속성
        /// <summary>
        /// 현재 설정된 Repository에 대한 값을 돌려준다.
        /// </summary>
        public MTRepositorySetting clsRepositorySetting
        {
            get
            {
                return (_clsRepositorySetting);
            }
        }


        // OK 버튼을 클릭해서 창이 닫혔는지 취소해서 창이 닫혔는지 구분하기 위함
        /// <summary>
        /// OK button을 클릭했는지 여부
        /// </summary>
        public bool IsClickedOK
        {
            get
            {
                return (_bClickedOK);
            }
        }
        #endregion

        /// <param name="strLanguage"></param>
        public MTRepositoryConfigForm(string strLanguage)
        {
            InitializeComponent();
            // Glossary texts can only be assigned after InitializeComponent has created the
            // controls.
            initTextByGloss(strLanguage);
        }

        /// <summary>
        /// modal로 보여준다.
        /// </summary>
        /// <param name="bModify">추가시 false, 편집시 true</param>
        public void Show(IWin32Window owner, MTRepositorySetting clsRepoSetting, bool bModify)
        {
            _clsRepositorySetting = clsRepoSetting;
            _bModeIsModify = bModify;

            txtName.Text = _clsRepositorySetting.strName;

            cboType.Items.Clear();

            if (_clsRepositorySetting.Type == RepositoryType.ODMS_Service)
            {
                if (_bModeIsModify)
                {
                    // A service is reached by host and port, so there is no folder to browse for.
                    btnBrowse.Visible = false;
                    txtAddress.Text = _clsRepositorySetting.strAddress;
                    txtPort.Text = _clsRepositorySetting.PortNumber.ToString();
                    cboType.Items.Add(rGLS_DLG_REPO_TYPE_SERVICE);
                    cboType.SelectedIndex = 0;
                    cboType.Enabled = false;
                }
                else
                {
                    cboType.Items.Add(rGLS_DLG_REPO_TYPE_R5);
                    cboType.SelectedIndex = 0;

                    lblPort.Visible = false;
                    txtPort.Visible = false;
                }
            }
            else if (_clsRepositorySetting.Type == RepositoryType.ODMS)
            {
                lblPort.Visible = false;
                txtPort.Visible = false;

                if (_bModeIsModify)
                {
                    txtAddress.Text = _clsRepositorySetting.strFolder;
                    cboType.Items.Add(rGLS_DLG_REPO_TYPE_FOLDER);
                    cboType.SelectedIndex = 0;
                    cboType.Enabled = false;
                }
                else
                {
                    cboType.Items.Add(rGLS_DLG_REPO_TYPE_R5);
                    cboType.SelectedIndex = 0;
                }
            }
            else if (_clsRepositorySetting.Type == RepositoryType.R5)
            {
                if (_bModeIsModify)
                {
                    lblPort.Visible = false;
                    txtPort.Visible = false;

                    txtAddress.Text = _clsRepositorySetting.strFolder;
                    cboType.Items.Add(rGLS_DLG_REPO_TYPE_R5);
                    cboType.SelectedIndex = 0;
                    cboType.Enabled = false;
                }
                else
                {
                    List<string> arrTypes = new List<string>();
                    arrTypes.Add(rGLS_DLG_REPO_TYPE_SERVICE);
                    arrTypes.Add(rGLS_DLG_REPO_TYPE_FOLDER);
                    cboType.Items.AddRange(arrTypes.ToArray());
                    cboType.SelectedIndex = 0;
                    btnBrowse.Visible = false;
                    // A new service repository starts with port 8000.
                    txtPort.Text = 8000.ToString();
                }
            }
            else
            {
                List<string> arrTypes = new List<string>();
                arrTypes.Add(rGLS_DLG_REPO_TYPE_SERVICE);
                arrTypes.Add(rGLS_DLG_REPO_TYPE_FOLDER);
                arrTypes.Add(rGLS_DLG_REPO_TYPE_R5);
                cboType.Items.AddRange(arrTypes.ToArray());
                cboType.SelectedIndex = 0;
                btnBrowse.Visible = false;
                // A new service repository starts with port 8000.
                txtPort.Text = 8000.ToString();
            }

            if (_clsRepositorySetting.Interval == 0)
            {
                chkRefresh.Checked = false;
                // Resets the spinner to the default of 10 minutes, so ticking the box later starts
                // from the default instead of an old value.
                nupdnInterval.Value = 10;   // 기본 설정으로 돌림
                nupdnInterval.Enabled = false;
                lblMinute.Enabled = false;
            }
            else
            {
                // The stored Interval is in seconds and the spinner shows minutes, using integer
                // division. For example, 600 seconds shows as 10. The spinner only accepts 1 to
                // 99, so Interval must lie between 60 and 5999 seconds here, or setting Value
                // throws ArgumentOutOfRangeException.
                nupdnInterval.Value = (_clsRepositorySetting.Interval / 60);
                chkRefresh.Checked = true;
            }

            // The owner must be an MTOptionForm or this cast throws InvalidCastException. The name
            // and path duplicate checks read frmOption.aryRepositories, so frmOption must be set
            // before OK can be clicked.
            frmOption = (MTOptionForm)owner;

            // 컨트롤을 모달 형식으로 화면에 표시함
            ShowDialog(owner);
        }

        #region Component Initialize
        /// <summary>
        ///     glossary를 이용하여 label의 텍스트를 초기화한다.
        /// </summary>
        /// <param name="strSystemLanguage">system language</param>
        private void initTextByGloss(string strSystemLanguage)
        {
            // Glossary 인스턴스 생성
            glossary = new GlossaryLibrary.OlyDataEscCodeCnv();
            // The glossary instance must be created before any GetDataString call below.
            glossary.OlyCreateGlossInstance(global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, strSystemLanguage);

            // value init.
            this.Text = glossary.GetDataString(1378);                               // 1378: Repository Configuration
            lblName.Text = glossary.GetDataString(1379);                            // 1379: Repository Name
            lblType.Text = glossary.GetDataString(1419);                            // 1419: Type
            lblAddress.Text = glossary.GetDataString(1418);                         // 1418: Address
            lblPort.Text = glossary.GetDataString(1380);                            // 1380: Port
            lblRefresh.Text = glossary.GetDataString(1381);                         // 1381: Refresh Interval
            chkRefresh.Text = glossary.GetDataString(1382);                         // 1382: Refresh profile lists every
            lblMinute.Text = glossary.GetDataString(1383);                          // 1383: Minute(s)
            btnOK.Text = glossary.GetDataString(1001);                              // 1001: OK
            btnCancel.Text = glossary.GetDataString(1002);                          // 1002: Cancel

            rGLS_DLG_ERR_CREATE_REPO_DIR = glossary.GetDataString(1228);            // 1228: Unable to create repository folder.
            rGLS_DLG_CREATE_REPO_DIR = glossary.GetDataString(1226);                // 1226: Create the folder for the repository.
            rGLS_DLG_ERR_REPO_PATH_NOT_ROOT = glossary.GetDataString(1229);         //  1229: Cannot use relative path.
            rGLS_DLG_ERR_REPOSITORY_ACCESS = glossary.GetDataString(1338);          //  1338: Remote folder can not be accessed.
            rGLS_DLG_ERR_SHARE_FOLDER = glossary.GetDataString(1345);                    // 1345: Please make sure the share share folder.

            rGLS_DLG_REPO_SELECT_DIALOG = glossary.GetDataString(1102);             // 1102: Select a Repository folder

            rGLS_DLG_REPO_TYPE_SERVICE = glossary.GetDataString(1106);              // 1106: SC Service
            rGLS_DLG_REPO_TYPE_FOLDER = glossary.GetDataString(1107);               // 1107: File System
            rGLS_DLG_REPO_TYPE_R5 = glossary.GetDataString(1108);                   // 1108: Legacy ODMS (R5)

            rGLS_DLG_ERR_ADDRESS_EMPTY = glossary.GetDataString(1386);              // 1386: Please enter a server address.
            rGLS_DLG_ERR_PORT_EMPTY = glossary.GetDataString(1387);                 // 1387: Please enter a port number.
            rGLS_DLG_ERR_PORT_INVALID = glossary.GetDataString(1388);               // 1388: Invalid port number.
            rGLS_DLG_ERR_NAME_EMPTY = glossary.GetDataString(1389);                 // 1389: Please enter a repository name.
            rGLS_DLG_ERR_NAME_EXIST = glossary.GetDataString(1385);                 // 1385: Repository name already exists.
            rGLS_DLG_ERR_FOLDER_NOT_FOUND = glossary.GetDataString(1390);           // 1390: Folder does not exist.
            rGLS_DLG_ERR_SAME_PATH_EXIST = glossary.GetDataString(1394);            // 1394: Repository path already exists.
            rGLS_DLG_NO_INPUT_REPO_PATH = glossary.GetDataString(1393);             // 1393: Please enter a repository path.
            rGLS_DLG_ERR_REPO_PATH_INV_CHAR = glossary.GetDataString(1392);         // 1392: Invalid character in the path.
            // The address error reuses glossary entry 1392, the invalid path character message.
            rGLS_DLG_ERR_ADDRESS_INVALID = glossary.GetDataString(1392);            // 1392: Invalid character in the path.
            rGLS_DLG_ERR_ADDRESS_OFFLINE = glossary.GetDataString(1384);            // 1384: Server does not respond.
            rGLS_DIALOG_ERR_INVALID_FOLDER = glossary.GetDataString(1421);          // 1421: Invalid folder
        }
        #endregion

        #region Check Func

        #region Repository Name
        /// <summary>
        /// Rejects an empty name or a name already used by another repository, ignoring case. It
        /// moves focus to the name box on failure.
        /// </summary>
        private bool CheckRepositoryName(string strRepositoryName)
        {
            if (string.IsNullOrEmpty(strRepositoryName))
            {
                MessageBox.Show(rGLS_DLG_ERR_NAME_EMPTY, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning); // 1389: Please enter a repository name.	
                txtName.Focus();
                return false;
            }

            // Modify 여부 확인하고 repository name까지도 동일한지 확인하는 로직 추가
            if (_bModeIsModify && (clsRepositorySetting.strName.Equals(strRepositoryName, StringComparison.CurrentCultureIgnoreCase)))
            {
                return (true);
            }

            // Repository name 중복 체크
            foreach (MTRepositoryManager repository in frmOption.aryRepositories)
            {
                // Names that differ only in case count as duplicates.
                if (repository.Name.Equals(strRepositoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show(rGLS_DLG_ERR_NAME_EXIST, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning);   // 1385 : Repository Name already exists.	
                    txtName.Focus();
                    txtName.SelectAll();
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Repository Address
        /// <summary>
        /// check address
        /// </summary>
        private bool CheckRepositoryAddress(string strAddress)
        {
            if (string.IsNullOrEmpty(strAddress))
            {
                MessageBox.Show(rGLS_DLG_ERR_ADDRESS_EMPTY, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning); // 1386: Please enter a server address.	
                txtAddress.Focus();
                txtAddress.SelectAll();
                return (false);
            }

            // 서버 주소 체크.
            if (Uri.CheckHostName(strAddress) == UriHostNameType.Unknown)
            {
                MessageBox.Show(rGLS_DLG_ERR_ADDRESS_INVALID, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);   // 1392: Invalid character in the path.	
                txtAddress.Focus();
                txtAddress.SelectAll();
                return (false);
            }

            return (true);
        }
        #endregion

        #region String to Int
        /// <summary>
        ///     Port number 체크
        /// </summary>
        private bool CheckStringToInt(string strSource, out int intDest)
        {
            // intDest is 0 whenever parsing fails. A null source throws ArgumentNullException,
            // which is caught as ArgumentException.
            intDest = 0;
            try
            {
                intDest = Int32.Parse(strSource);
            }
            catch (ArgumentException)
            {
                return (false);
            }
            catch (FormatException)
            {
                return (false);
            }
            catch (OverflowException)
            {
                return (false);
            }

            return (true);
        }
        #endregion

        #region Repository Path
        /// <summary>
        /// file system일 경우 경로를 체크한다.
        /// </summary>
        /// <param name="strRepoPath"></param>
        private bool CheckRepositoryPath(string strRepoPath)
        {
            // system configuration 백업 과정과는 다른 체크로직을 가진다.
            if (string.IsNullOrEmpty(strRepoPath))
            {
                MessageBox.Show(rGLS_DLG_NO_INPUT_REPO_PATH, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning); // 1393: Please enter a repository path.	
                txtAddress.Focus();
                txtAddress.SelectAll();
                return false;
            }

            // validity check for the path name
            try
            {
                // Constructed only for its exception. An invalid path character makes
                // DirectoryInfo throw ArgumentException.
                new DirectoryInfo(strRepoPath);
            }
            catch (ArgumentException)
            {
                MessageBox.Show(rGLS_DLG_ERR_REPO_PATH_INV_CHAR, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);  // 1392: Invalid character in the path
                txtAddress.Focus();
                txtAddress.SelectAll();
                return false;
            }

            // check whether this is an absolute path
            if (Path.IsPathRooted(strRepoPath) == false)
            {
                MessageBox.Show(rGLS_DLG_ERR_REPO_PATH_NOT_ROOT, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning); // 1229: Can not support relative path at the repository path.	
                txtAddress.Focus();
                txtAddress.SelectAll();
                return false;
            }

            // check if exist the path
            if (Directory.Exists(strRepoPath) == false)
            {
                // Unlike the other checks, this one does not move focus to the address box.
                MessageBox.Show(rGLS_DLG_ERR_FOLDER_NOT_FOUND, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);    // 1390: Folder does not exist.	
                return false;
            }

            // check network access
            int nResult = MTRepositoryManager.CheckNetworkAccess(strRepoPath, this.Handle);
            // A result of 1 is treated as "not accessible" and 2 as cancelled by the user, which
            // returns without a message. Any other value continues.
            if (nResult == 1)
            {
                MessageBox.Show(rGLS_DLG_ERR_REPOSITORY_ACCESS, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning); // 1338: Remote folder can not be accessed
                txtAddress.Focus();
                txtAddress.SelectAll();
                return (false);
            }
            else if (nResult == 2)  // Cancel
            {
                return (false);
            }

            // 같은 경로를 가진 Repository가 있는지 체크
            foreach (MTRepositoryManager repo in frmOption.aryRepositories)
            {
                if (repo.strRepositoryPath.Equals(strRepoPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    // A matching path is rejected unless we are editing and the path equals this
                    // entry's own current folder. That lets an unchanged path be saved again.
                    if (!_bModeIsModify || (!clsRepositorySetting.strFolder.Equals(strRepoPath, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        MessageBox.Show(rGLS_DLG_ERR_SAME_PATH_EXIST, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning);    // 1394: Same path repository exists	
                        txtAddress.Focus();
                        txtAddress.SelectAll();
                        return (false);
                    }
                }
            }

            // 서버 주소가 공유폴더가 아닐 경우 클라이언트 에러 메시지를 보낸다.
            if (!MTRepositoryManager.CheckShareFolder(strRepoPath))
            {
                MessageBox.Show(rGLS_DLG_ERR_SHARE_FOLDER, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning);    // 1345: Please make sure the share share folder.	
            }

            return (true);
        }
        #endregion
        #endregion

        #region Ext Method
        private void ControlVisibleAtChangeTypeCombo(string strTypeText)
        {
            // Compares the localized display text, so the three type strings from the glossary
            // must differ. If two were equal, the first matching branch would win. btnOK_Click
            // maps types the same way.
            if (strTypeText.Equals(rGLS_DLG_REPO_TYPE_SERVICE))
            {
                btnBrowse.Visible = false;
                txtPort.Visible = true;
                lblPort.Visible = true;
            }
            else if (strTypeText.Equals(rGLS_DLG_REPO_TYPE_FOLDER) || strTypeText.Equals(rGLS_DLG_REPO_TYPE_R5))
            {
                btnBrowse.Visible = true;
                txtPort.Visible = false;
                lblPort.Visible = false;
            }
        }

        /// <summary>
        /// Converting File Path To UNC Path
        /// </summary>
        private string GetUncPath(string strPath)
        {
            string strUncPath = strPath;

            try
            {
                // 로컬에서 네트워크 드라이브로 마운트 된 경우를 대비해서 UNC Path 부터 구함
                if (PathIsNetworkPath(strUncPath) == true)
                {
                    // Takes the drive part, for example "Z:", to ask which share it is mapped to.
                    string strTemp = strPath.Substring(0, 2);

                    // 라이브로리가 string의 ref를 받지 못하므로 string builder로 변환해서 보냄
                    StringBuilder sb = new StringBuilder(1024);
                    // The length is in characters and must match the buffer capacity above.
                    int length = 1024;

                    // 현재 경로가 mounted 된 Network 드라이브라면 UNC Path가 넘어옴
                    WNetGetConnection(strTemp, sb, ref length);

                    // UNC Path가 있으면 UNC Path를 사용함
                    if (sb.Length != 0)
                    {
                        sb.Append(Path.DirectorySeparatorChar);
                        // Drops "Z:\" and appends the rest to the share path. For example,
                        // "Z:\docs\a" mapped to "\\srv\share" becomes "\\srv\share\docs\a".
                        sb.Append(strPath.Remove(0, 3));
                        strUncPath = sb.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception above also falls through to here, returning the path as given.
            return (strUncPath);
        }
        #endregion

        #region Event
        private void txtPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace (0x08) can be typed. Pasted text is not filtered, which is
            // why the port is still parsed with CheckStringToInt.
            if ((e.KeyChar < '0') || (e.KeyChar > '9'))
            {
                if (e.KeyChar != 0x08)
                {
                    e.Handled = true;
                }
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlgBrowse = new FolderBrowserDialog())
            {
                dlgBrowse.Description = rGLS_DLG_REPO_SELECT_DIALOG;

                // Opens the browser at the current path when one has been entered.
                if (txtAddress.Text.Length != 0)
                {
                    dlgBrowse.SelectedPath = txtAddress.Text;
                }

                if (dlgBrowse.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        txtAddress.Text = dlgBrowse.SelectedPath;
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(rGLS_DIALOG_ERR_INVALID_FOLDER, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);    // 1421: Invalid folder
                        return;
                    }
                }
            }
        }

        private void chkRefresh_CheckedChanged(object sender, EventArgs e)
        {
            if (chkRefresh.Checked)
            {
                nupdnInterval.Enabled = true;
                lblMinute.Enabled = true;
            }
            else
            {
                nupdnInterval.Enabled = false;
                lblMinute.Enabled = false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Edits a copy so the caller's setting is changed only by SetData after every check
            // passes. Cancel or a failed check leaves it untouched.
            MTRepositorySetting temp_rs = new MTRepositorySetting(_clsRepositorySetting);

            // type
            if (cboType.SelectedItem == null)
            {
                return;
            }

            string strType = cboType.SelectedItem.ToString();

            // The type is picked by matching the displayed text against the glossary strings
            // loaded at startup.
            if (strType.CompareTo(rGLS_DLG_REPO_TYPE_SERVICE) == 0)
            {
                temp_rs.Type = ManagerTool.Repository.RepositoryType.ODMS_Service;
            }
            else if (strType.CompareTo(rGLS_DLG_REPO_TYPE_FOLDER) == 0)
            {
                temp_rs.Type = ManagerTool.Repository.RepositoryType.ODMS;
            }
            else if (strType.CompareTo(rGLS_DLG_REPO_TYPE_R5) == 0)
            {
                temp_rs.Type = ManagerTool.Repository.RepositoryType.R5;
            }
            else
            {
                // An item that matches none of the three labels closes nothing and shows no
                // message.
                return;
            }

            // name
            if (CheckRepositoryName(txtName.Text) == false)
            {
                return;
            }

            temp_rs.strName = txtName.Text;

            // port range check
            if (temp_rs.Type == RepositoryType.ODMS_Service)
            {
                // port range check
                if (string.IsNullOrEmpty(txtPort.Text))
                {
                    MessageBox.Show(rGLS_DLG_ERR_PORT_EMPTY, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Warning);    // 1387: Please enter a port number.
                    txtPort.Focus();
                    return;
                }

                int nPort = 0;
                if (CheckStringToInt(txtPort.Text, out nPort) == false)
                {
                    MessageBox.Show(rGLS_DLG_ERR_PORT_INVALID, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error); // 1388: Invalid port number.
                    txtPort.Focus();
                    txtPort.SelectAll();
                    return;
                }

                temp_rs.PortNumber = nPort;

                if (CheckRepositoryAddress(txtAddress.Text) == false)
                {
                    return;
                }

                temp_rs.strAddress = txtAddress.Text;

                // The save is refused when the service does not answer at this address and port.
                if (!MTRepositoryManager.CheckRepositoryServiceAvailable(temp_rs.strAddress, temp_rs.PortNumber))
                {
                    MessageBox.Show(rGLS_DLG_ERR_ADDRESS_OFFLINE, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);    // 1384: Server does not respond.	
                    return;
                }
            }
            else
            {
                if (CheckRepositoryPath(txtAddress.Text) == false)
                {
                    return;
                }
                temp_rs.strFolder = txtAddress.Text;
            }

            // refresh interval
            if (chkRefresh.Checked)
            {
                // The spinner's minutes are saved as seconds. For example, 10 minutes is saved as
                // 600. Show treats an Interval of 0 as "no refresh", which is why an unchecked box
                // saves 0.
                temp_rs.Interval = (int)nupdnInterval.Value;
                temp_rs.Interval *= 60;
            }
            else
            {
                temp_rs.Interval = 0;
            }

            // SetData runs before _bClickedOK is set. A caller that sees IsClickedOK true can rely
            // on clsRepositorySetting holding the new values. Cancel leaves the flag false.
            _clsRepositorySetting.SetData(temp_rs);

            _bClickedOK = true;

            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cboType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Shows the port or the browse button to match the newly committed type.
            ControlVisibleAtChangeTypeCombo(this.cboType.Text);
        }

        private void cboType_DropDownClosed(object sender, EventArgs e)
        {
            // Applies the same visibility again from the combo's current text once the list
            // closes.
            ControlVisibleAtChangeTypeCombo(this.cboType.Text);
        }

        private void nupdnInterval_Leave(object sender, EventArgs e)
        {
            // Reading Value commits any typed text, clamped to 1 to 99. Writing it back makes the
            // box show the number that will be saved.
            if (sender is NumericUpDown)
            {
                ((Control)sender).Text = ((NumericUpDown)sender).Value.ToString();
            }
        }
        #endregion
    }
}
