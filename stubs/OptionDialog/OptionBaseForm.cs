// Stand-in for the maker's profile property dialog OptionDialog.OptionBaseForm (and OptionDialogR5's, the
// same source built with R5 defined). Written from its caller, 006's Common/Wrap/OptionDialogWrap/
// OptionBaseForm.cs: a plain form that edits the identification of one profile (a user's login ID,
// names, phone, e-mail, department, network environment and notes, or a group's name and notes) through
// the profile library, and in the multiple-users states collects a list of new users.
// OK checks the entry (an ID is required; CheckRepositoryAccess must allow; CheckPropertyID /
// CheckPropertyIDForNewUser answering true means the ID is already used), then writes the profile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
#if R5
using OptionManagementR5;
#else
using OptionManagement;
#endif

#if R5
namespace OptionDialogR5
#else
namespace OptionDialog
#endif
{
    /// <summary>Asks whether an ID is already used by another profile (true: used).</summary>
    public delegate bool CheckPropertyIDEventHandler(string strID, string strOldID, OptionBaseForm.ProfileType enumProfileType, OptionBaseForm.ProfileState enumProfileState);

    /// <summary>Asks whether the ID of a new user of a list is already used (true: used).</summary>
    public delegate bool CheckPropertyIDForNewUserEventHandler(string strID, OptionBaseForm.ProfileType enumProfileType);

    /// <summary>Asks whether the repository can be written now (true: it can).</summary>
    public delegate bool CheckEventHandler();

    public class OptionBaseForm : Form
    {
        public enum ProfileType
        {
            Author,
            AuthorGroup,
            Transcriptionist,
            TranscriptionistGroup
        }

        public enum ProfileState
        {
            NewUser,
            NewGroup,
            Profile,
            CopyUser,
            CopyGroup,
            AddMultipleUsers,
            CopyMultipleUsers
        }

        // user fields: label, CfgIdIdentifier field
        private static readonly string[] UserLabels =
            { "Login ID", "First name", "Last name", "Full name", "Phone number", "E-mail address", "Department", "Network environment", "Notes" };
        private static readonly string[] GroupLabels = { "Group name", "Notes" };

        private readonly OptionManager _clsOptionManager;
        private readonly List<TextBox> _txtFields = new List<TextBox>();
        private readonly DataGridView _grdUsers = new DataGridView { Name = "grdUsers" };
        private readonly Button _btnOK = new Button { Name = "btnOK" };
        private readonly Button _btnCancel = new Button { Name = "btnCancel" };
        private readonly Hashtable _hstGroupApply = new Hashtable();
        private List<UserProperty> _lstUsers = new List<UserProperty>();
        private CfgIdIdentifier _clsIdentifier;
        private string _strOldID = string.Empty;

        public event CheckPropertyIDEventHandler CheckPropertyID;
        public event CheckPropertyIDForNewUserEventHandler CheckPropertyIDForNewUser;
        public event CheckEventHandler CheckRepositoryAccess;

        public OptionBaseForm(OptionManager clsOptionManager, string strLanguage)
        {
            _clsOptionManager = clsOptionManager;
            Text = "Profile Properties";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            _btnOK.Text = "OK";
            _btnCancel.Text = "Cancel";
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnOK.Click += btnOK_Click;
            AcceptButton = _btnOK;
            CancelButton = _btnCancel;
            Load += OptionBaseForm_Load;
        }

        /// <summary>The kind of profile edited.</summary>
        public ProfileType Profile { get; set; }

        /// <summary>What the dialog is opened for.</summary>
        public ProfileState ProfState { get; set; }

        /// <summary>True once group settings were applied to the members (this dialog applies none).</summary>
        public bool IsApplied { get; private set; }

        public Hashtable GetGroupApply()
        {
            return _hstGroupApply;
        }

        /// <summary>The users entered in the multiple-users states (empty otherwise).</summary>
        public List<UserProperty> GetUserList()
        {
            return _lstUsers;
        }

        /// <summary>The field boxes in the order of the labels (login ID first, or group name first).</summary>
        public IList<TextBox> Fields
        {
            get { return _txtFields; }
        }

        /// <summary>The list of new users in the multiple-users states.</summary>
        public DataGridView UserGrid
        {
            get { return _grdUsers; }
        }

        private bool IsGroup
        {
            get { return Profile == ProfileType.AuthorGroup || Profile == ProfileType.TranscriptionistGroup; }
        }

        private bool IsMultiple
        {
            get { return ProfState == ProfileState.AddMultipleUsers || ProfState == ProfileState.CopyMultipleUsers; }
        }

        private void OptionBaseForm_Load(object sender, EventArgs e)
        {
            int y = 12;
            if (IsMultiple)
            {
                _grdUsers.Location = new Point(12, y);
                _grdUsers.Size = new Size(620, 240);
                _grdUsers.AllowUserToAddRows = true;
                foreach (string label in UserLabels)
                {
                    _grdUsers.Columns.Add(label.Replace(" ", ""), label);
                }
                Controls.Add(_grdUsers);
                y += 252;
            }
            else
            {
                _clsIdentifier = ReadIdentifier();
                string[] labels = IsGroup ? GroupLabels : UserLabels;
                string[] values = IsGroup
                    ? new[] { _clsIdentifier.strGroupName, _clsIdentifier.strGroupNotes }
                    : new[] { _clsIdentifier.strLoginID, _clsIdentifier.strFirstName, _clsIdentifier.strLastName, _clsIdentifier.strFullName,
                              _clsIdentifier.strPhoneNumber, _clsIdentifier.strEmailAddress, _clsIdentifier.strDepartment,
                              _clsIdentifier.strNetworkEnvironment, _clsIdentifier.strUserNotes };
                _strOldID = values[0] ?? string.Empty;
                for (int i = 0; i < labels.Length; i++)
                {
                    Label lbl = new Label { Text = labels[i], Location = new Point(12, y + 3), Size = new Size(150, 20) };
                    TextBox txt = new TextBox { Text = values[i], Location = new Point(170, y), Size = new Size(300, 22) };
                    Controls.Add(lbl);
                    Controls.Add(txt);
                    _txtFields.Add(txt);
                    y += 28;
                }
            }
            _btnOK.Location = new Point(IsMultiple ? 452 : 290, y + 8);
            _btnCancel.Location = new Point(IsMultiple ? 545 : 383, y + 8);
            _btnOK.Size = _btnCancel.Size = new Size(87, 26);
            Controls.Add(_btnOK);
            Controls.Add(_btnCancel);
            ClientSize = new Size(IsMultiple ? 644 : 482, y + 46);
        }

        private CfgIdIdentifier ReadIdentifier()
        {
            IOptionManager clsManager = _clsOptionManager;
            if (Profile == ProfileType.Author || Profile == ProfileType.AuthorGroup)
            {
                CfgIdAuthorIdentifier clsAuthor;
                clsManager.GetCfgIdAuthorIdentifier(out clsAuthor);
                return clsAuthor ?? new CfgIdAuthorIdentifier();
            }
            CfgIdTranscriptionistIdentifier clsTrans;
            clsManager.GetCfgIdTranscriptionistIdentifier(out clsTrans);
            return clsTrans ?? new CfgIdTranscriptionistIdentifier();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (CheckRepositoryAccess != null && !CheckRepositoryAccess())
            {
                MessageBox.Show(this, "The repository cannot be accessed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (IsMultiple ? !AcceptUserList() : !AcceptProfile())
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private bool AcceptProfile()
        {
            string strID = _txtFields[0].Text.Trim();
            if (strID.Length == 0)
            {
                MessageBox.Show(this, (IsGroup ? "Enter the group name." : "Enter the login ID."), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (CheckPropertyID != null && CheckPropertyID(strID, _strOldID, Profile, ProfState))
            {
                MessageBox.Show(this, "\"" + strID + "\" is already used.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (IsGroup)
            {
                _clsIdentifier.strGroupName = strID;
                _clsIdentifier.strGroupNotes = _txtFields[1].Text;
            }
            else
            {
                _clsIdentifier.strLoginID = strID;
                _clsIdentifier.strFirstName = _txtFields[1].Text;
                _clsIdentifier.strLastName = _txtFields[2].Text;
                _clsIdentifier.strFullName = _txtFields[3].Text;
                _clsIdentifier.strPhoneNumber = _txtFields[4].Text;
                _clsIdentifier.strEmailAddress = _txtFields[5].Text;
                _clsIdentifier.strDepartment = _txtFields[6].Text;
                _clsIdentifier.strNetworkEnvironment = _txtFields[7].Text;
                _clsIdentifier.strUserNotes = _txtFields[8].Text;
            }
            Return emResult = (_clsIdentifier is CfgIdAuthorIdentifier)
                ? _clsOptionManager.SetCfgIdAuthorIdentifier((CfgIdAuthorIdentifier)_clsIdentifier)
                : _clsOptionManager.SetCfgIdTranscriptionistIdentifier((CfgIdTranscriptionistIdentifier)_clsIdentifier);
            if (emResult != Return.retSuccess || !_clsOptionManager.Save())
            {
                MessageBox.Show(this, "The profile could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool AcceptUserList()
        {
            List<UserProperty> lstUsers = new List<UserProperty>();
            List<string> lstIDs = new List<string>();
            foreach (DataGridViewRow row in _grdUsers.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
                string[] cells = new string[UserLabels.Length];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = Convert.ToString(row.Cells[i].Value).Trim();
                }
                if (cells[0].Length == 0)
                {
                    continue;
                }
                if (lstIDs.Contains(cells[0].ToUpperInvariant())
                    || (CheckPropertyIDForNewUser != null && CheckPropertyIDForNewUser(cells[0], Profile)))
                {
                    MessageBox.Show(this, "\"" + cells[0] + "\" is already used.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                lstIDs.Add(cells[0].ToUpperInvariant());
                lstUsers.Add(new UserProperty
                {
                    UserName = cells[0], FirstName = cells[1], LastName = cells[2], FullName = cells[3], TelephoneNumber = cells[4],
                    EmailAddress = cells[5], Department = cells[6], NetworkEnvironment = cells[7], Notes = cells[8]
                });
            }
            if (lstUsers.Count == 0)
            {
                MessageBox.Show(this, "Enter the login ID.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            _lstUsers = lstUsers;
            return true;
        }
    }
}
