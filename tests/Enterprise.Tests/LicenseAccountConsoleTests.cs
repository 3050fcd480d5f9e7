extern alias LAC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LAC::LicenseAccountConsole;
using LAC::LicenseAccountConsole.Configuration;
using LAC::LicenseAccountConsole.Configuration.XML;
using LAC::ManagerTool.ManagerToolGUI;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    // Alone: Exit closes every open form of the process, and the tests share the HKCR users key.
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection { }

    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor and Dispose wrap every single
    /// test, not the class as a whole.
    /// </summary>
    [Collection("Console")]
    public class LicenseAccountConsoleTests : IDisposable
    {
        /// <summary>
        /// Registry path under HKEY_CLASSES_ROOT that every AppUserList in these tests is opened
        /// on, so the console's users land in this key.
        /// </summary>
        const string UsersKey = "CLSID\\{400D9B32-3300-41AD-9521-6D4CF055464B}\\ProgID";
        /// <summary>
        /// Snapshot of the key tree. Each entry maps a relative subkey path to its values as name,
        /// data and kind: "" is the key itself and "\\child" a child. Dispose can then rewrite the
        /// values with their original kinds.
        /// </summary>
        readonly Dictionary<string, List<Tuple<string, object, RegistryValueKind>>> _users = new Dictionary<string, List<Tuple<string, object, RegistryValueKind>>>();
        /// <summary>
        /// Absolute path of the config file that the option dialog writes, resolved the same way
        /// the console resolves it.
        /// </summary>
        readonly string _conf = LMLicenseManagerXML.convAbsoluteFilePath("LMConfig.xml");
        /// <summary>
        /// Bytes of the config file before the test, or null when it did not exist; null makes
        /// Dispose delete a file the test created.
        /// </summary>
        readonly byte[] _confSaved;
        /// <summary>
        /// Started in a field initializer, so its port is known before the constructor and any test
        /// body run.
        /// </summary>
        readonly FakeLA _la = new FakeLA();

        /// <summary>
        /// Saves the key before deleting it; the reverse order would lose the users that Dispose
        /// restores.
        /// </summary>
        public LicenseAccountConsoleTests()
        {
            // Snapshots only when the key exists; otherwise _users stays empty and Dispose leaves
            // no key behind.
            using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(UsersKey)) { if (k != null) Save(k, ""); }
            // Passing false makes a missing key no error.
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            _confSaved = File.Exists(_conf) ? File.ReadAllBytes(_conf) : null;
        }

        /// <summary>
        /// Stops the fake service, drops whatever the test wrote under the key, then recreates
        /// every saved subkey with its values.
        /// </summary>
        public void Dispose()
        {
            _la.Dispose();
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            // For the "" entry, CreateSubKey(UsersKey) recreates the key itself. A saved key with
            // no values still has an entry and comes back empty.
            foreach (var e in _users)
                using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(UsersKey + e.Key))
                    foreach (var v in e.Value) k.SetValue(v.Item1, v.Item2, v.Item3);
            // Restores the config file byte for byte, or removes it if there was none before.
            if (_confSaved == null) File.Delete(_conf); else File.WriteAllBytes(_conf, _confSaved);
        }

        /// <summary>
        /// Depth-first walk. It records k's values under sub, then recurses into each child with
        /// sub + "\\" + name. A child "Admin" is stored as "\\Admin" and restored at UsersKey +
        /// "\\Admin".
        /// </summary>
        void Save(RegistryKey k, string sub)
        {
            _users[sub] = k.GetValueNames().Select(n => Tuple.Create(n, k.GetValue(n), k.GetValueKind(n))).ToList();
            foreach (string n in k.GetSubKeyNames()) using (RegistryKey c = k.OpenSubKey(n)) Save(c, sub + "\\" + n);
        }

        // ---- jobs, through LAFrmMain / LAFrmConsole as Program joins them ----

        [Fact]
        public void Start_SerialDialogShows_CancelOpensRestrictedConsole()
        {
            // The serial step is queued before Main, so Main adds no cancel step of its own and
            // this step sees the dialog.
            Ui.Run(ui =>
            {
                bool serialShown = false;
                // Cancelling the serial dialog is what leaves the console in its restricted mode.
                ui.On<LAFrmInputSerial>(f => { serialShown = true; f.DialogResult = DialogResult.Cancel; });
                LAFrmMain main = ui.Main(_la.Port);
                Assert.True(serialShown);
                // All three start-up flags are set even though no serial was entered.
                Assert.True(main.GlossaryInitFlg && main.LicenseKeyFlg && main.PasswordFlg);
                LAFrmConsole con = Assert.IsType<LAFrmConsole>(Assert.Single(main.MdiChildren));
                Assert.True(con.Visible);
                // Restricted: no licences listed, the two trial rows and the "trial over" status.
                Assert.Equal(new[] { main.clsCombase.DispFreeTrial, main.clsCombase.DispFreeTrial },
                    con.lvwLicense.Items.Cast<ListViewItem>().Select(i => i.Text));
                // The first trial row's second column shows the expired text.
                Assert.Equal(main.clsCombase.DispExpired, con.lvwLicense.Items[0].SubItems[1].Text);
                Assert.Equal(main.clsCombase.DispStatusTrialOver, main.Statuslbl.Text);
                // In this mode the tree's root node has exactly one child.
                Assert.Single(Tree(con).Nodes[0].Nodes);
                // Either mode is accepted; which one applies is decided inside CheckOperatingMode.
                Assert.Contains(main.CheckOperatingMode(), new[] { LAFrmMain.enumOperatingMode.TrialPeriodOver, LAFrmMain.enumOperatingMode.InvalidLicense });
            });
        }

        /// <summary>
        /// Account list filters, back/forward navigation, a second console window and the cascade
        /// layout, all through the main window's menu and toolbar items.
        /// </summary>
        [Fact]
        public void ConsoleViews_AccountList_Filters_BackForward_NewWindow_Layout()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                LAFrmConsole con = main.clsCon;
                // Selects the account node, which fills lvwAccount from the fake's
                // get_all_accounts reply.
                ShowAccounts(con);
                Assert.True(con.lvwAccount.Visible);
                Assert.Equal(new[] { "alice", "bob", "carol" }, Names(con));
                // Only alice is sent with status 01; bob and carol come with 10, so the online
                // filter leaves alice alone.
                main.ViewOnlineUsers.PerformClick();
                Assert.Equal(new[] { "alice" }, Names(con));
                main.ViewOfflineUsers.PerformClick();
                Assert.Equal(new[] { "bob", "carol" }, Names(con));
                main.ViewAllUsers.PerformClick();
                Assert.Equal(3, con.lvwAccount.Items.Count);
                // Menu items are found by field name; ViewList switches the account list to List
                // view.
                Menu(main, "ViewList").PerformClick();
                Assert.Equal(View.List, con.lvwAccount.View);
                // Back returns to the licence list shown by the first selection in ShowAccounts,
                // and Forward returns to the accounts.
                main.TSbtnBack.PerformClick();
                Assert.True(con.lvwLicense.Visible);
                main.TSbtnForward.PerformClick();
                Assert.True(con.lvwAccount.Visible);
                // A new window adds a second console child to the MDI parent; cascading then gives
                // the two windows different locations.
                Menu(main, "WindowNewWindow").PerformClick();
                Assert.Equal(2, main.MdiChildren.Length);
                Menu(main, "WindowCascade").PerformClick();
                Assert.NotEqual(main.MdiChildren[0].Location, main.MdiChildren[1].Location);
            });
        }

        /// <summary>
        /// Refresh runs off the UI thread, and its completion is posted back through UiContext.
        /// </summary>
        [Fact]
        public void Refresh_QueriesAllAccountsBehindProgress_ThenShowsServiceAccounts()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                ShowAccounts(main.clsCon);
                // dave is added after the first load, so a fourth row can only come from the
                // refresh.
                _la.Accounts.Add(new[] { "dave", "PC-D", "127.0.0.5", "Transcription Module R6", "01", "20261204T090000" });
                // Cleared so that only the refresh's own requests are counted.
                _la.Requests.Clear();
                Menu(main, "ActionRefresh").PerformClick();
                // Pumps messages until two requests have arrived. On failure it reports the
                // request names and each open form, marked + when visible and - when hidden.
                Ui.WaitFor(() => _la.Names().Length == 2, () => string.Join(";", _la.Names()) + " forms: " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Visible ? "+" : "-"))));
                Assert.Equal(new[] { "query_all_accounts", "get_all_accounts" }, _la.Names());
                // The list is reloaded after the reply, hence the second wait.
                Ui.WaitFor(() => main.clsCon.lvwAccount.Items.Count == 4);
                Assert.Contains("dave", Names(main.clsCon));
            });
        }

        /// <summary>
        /// Calls the delete handler directly on a focused row; the handler acts on the focused
        /// item.
        /// </summary>
        [Fact]
        public void DeleteAccount_SendsDelRegAccount_AndRefreshesList()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                ShowAccounts(main.clsCon);
                ListViewItem bob = main.clsCon.lvwAccount.Items.Cast<ListViewItem>().First(i => i.Text == "bob");
                bob.Focused = true;
                main.ActionDelAccount_Click(main, EventArgs.Empty);
                // Exactly one del_reg_account request must have been sent. Its data carries bob's
                // name, PC, IP, port 0, module and status 10.
                string req = _la.Requests.Single(r => r.Contains("del_reg_account"));
                Assert.Contains("<name>bob</name><pc>PC-B</pc><ip_address>127.0.0.3</ip_address><port>0</port>"
                    + "<module>Transcription Module R6</module><status>10</status>", req);
                // The fake removes bob from its accounts when it gets the request, so the reloaded
                // list no longer has him.
                Assert.Equal(new[] { "alice", "carol" }, Names(main.clsCon));
            });
        }

        /// <summary>
        /// CSV export of the filtered account list.
        /// </summary>
        [Fact]
        public void ExportCsv_WritesHeadingsAndTheListedRows()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                ShowAccounts(main.clsCon);
                // Filters to online users first, so the single data row is alice's.
                main.ViewOnlineUsers.PerformClick();
                string path = Path.GetTempFileName();
                main.clsCon.WriteCSV(path);
                string[] lines = File.ReadAllLines(path);
                File.Delete(path);
                LAComBase t = main.clsCombase;
                Assert.Equal("License Manager," + Dns.GetHostName(), lines[0]);
                Assert.Equal(t.treeAccount, lines[2]);
                Assert.Equal(string.Join(",", t.ListAccountName, t.ListPCName, t.ListState, t.ListAccessDate, t.ListModuleName), lines[4]);
                // The PC column joins PC name and IP in parentheses. The date is written in the
                // current culture, as concatenating a DateTime does. The module column uses the
                // console's dictation module text for the fake's "Dictation Module R6".
                Assert.Equal("alice,PC-A (127.0.0.2)," + t.DispConnect + "," + new DateTime(2026, 12, 1, 9, 0, 0) + "," + t.ModuleNameDictation, lines[5]);
                Assert.Equal(6, lines.Length);
            });
        }

        /// <summary>
        /// The language chosen in the option dialog is written to LMConfig.xml.
        /// </summary>
        [Fact]
        public void Option_LanguageChosenIsSavedToLMConfig()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                LMOptionConfiguration conf = LMOptionConfiguration.getInstance();
                // The language the glossary starts with; it decides languageChangedFlag below.
                string lang = main.clsCombase.GlossaryLibApi.GetInitLanguage();
                // A dummy language is saved first, so any value read back afterwards proves the
                // dialog saved.
                conf.strLanguage = "XXX";
                conf.saveConfiguration();
                ui.On<LAOptionForm>(f =>
                {
                    ComboBox cmb = F<ComboBox>(f, "cmbLanguage");
                    // Picks the last language. The assertion fails if the combo box is empty,
                    // because Count - 1 would then be -1.
                    Assert.NotEqual(-1, cmb.SelectedIndex = cmb.Items.Count - 1);
                    f.DialogResult = DialogResult.OK;
                });
                Menu(main, "FileOption").PerformClick();
                XmlDocument doc = new XmlDocument();
                doc.Load(_conf);
                // The saved file's Language node matches the in-memory configuration.
                Assert.Equal(conf.strLanguage, doc.SelectSingleNode("/LicenseManagerConfigurations/Option/General/Language").InnerText);
                Assert.NotEqual("XXX", conf.strLanguage);
                // The changed flag is set exactly when the chosen language differs from the
                // start-up language.
                Assert.Equal(conf.strLanguage != lang, conf.languageChangedFlag);
            });
        }

        /// <summary>
        /// The security dialog stays open while the password dialogs it opens come and go. Its
        /// steps therefore alternate with the password steps, and each one runs only when a dialog
        /// of its type is visible.
        /// </summary>
        [Fact]
        public void Security_AddChangeRemoveUsers_NextStartAsksForLogin()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                // First round: change Admin's password. A null id leaves the login id box as the
                // dialog filled it.
                ui.On<AppUserSettingDialog>(d => { Select(d, "Admin"); F<Button>(d, "btnModify").PerformClick(); });
                ui.On<LoginPasswordSettingDialog>(d => FillPassword(d, null, "adm1n"));
                ui.On<AppUserSettingDialog>(d => F<Button>(d, "btnAdd").PerformClick());
                ui.On<LoginPasswordSettingDialog>(d => FillPassword(d, "eve", "eve12"));
                ui.On<AppUserSettingDialog>(d => F<Button>(d, "btnAdd").PerformClick());
                ui.On<LoginPasswordSettingDialog>(d => FillPassword(d, "ann", "ann12"));
                // Removing ann raises a confirmation box; the Yes answer given here is the one
                // Tick uses for the message boxes that follow.
                ui.On<AppUserSettingDialog>(d => { Select(d, "ann"); F<Button>(d, "btnRemove").PerformClick(); }, DialogResult.Yes);
                // Modifying eve with the id "eva" renames her as well as changing her password.
                ui.On<AppUserSettingDialog>(d => { Select(d, "eve"); F<Button>(d, "btnModify").PerformClick(); });
                ui.On<LoginPasswordSettingDialog>(d => FillPassword(d, "eva", "eva12"));
                // The final state: Admin and eva are left, and launching with a password is
                // checked. Cancel closes the dialog.
                ui.On<AppUserSettingDialog>(d => { Assert.Equal(new[] { "Admin", "eva" }, F<ListBox>(d, "lstUsers").Items.Cast<string>());
                    Assert.True(F<CheckBox>(d, "chkLaunchWithPassword").Checked); d.DialogResult = DialogResult.Cancel; });
                Menu(main, "SecuritytoolStripMenuItem").PerformClick();
                // Zero pending steps proves every dialog the steps expected actually appeared.
                Assert.Equal(0, ui.Pending);
                // A fresh AppUserList reads the registry, so the checks below see what the dialogs
                // saved. Logging on as "EVA" shows that names match regardless of case.
                AppUserList list = new AppUserList(UsersKey);
                Assert.True(list.IsNeedAuth() && list.LogonAuth("EVA", "eva12") && list.LogonAuth("Admin", "adm1n"));
                Assert.Null(list.QueryUserInfo("ann"));
                bool asked = false;
                ui.On<AppLoginDialog>(d => { asked = true; d.DialogResult = DialogResult.Cancel; });
                // A second start is not shown. With users stored it asks for a login; cancelling
                // it leaves PasswordFlg false.
                LAFrmMain next = ui.Main(_la.Port, false);
                Assert.True(asked);
                Assert.False(next.PasswordFlg);
            });
        }

        [Fact]
        public void Login_WrongPasswordRefused_RightPasswordOpensConsole()
        {
            // Stores Admin with a password before the console starts, so start-up asks for a
            // login.
            AppUserList list = new AppUserList(UsersKey);
            AppUserInfo admin = new AppUserInfo();
            admin.Set("Admin", "s3cret");
            Assert.True(list.Update("Admin", admin));
            Ui.Run(ui =>
            {
                // The wrong password raises a message box, which Tick records and answers.
                ui.On<AppLoginDialog>(d => Login(d, "admin", "wrong"));
                // After a refusal the same login dialog is still visible for the next try.
                ui.On<AppLoginDialog>(d => Assert.True(d.Visible));
                ui.On<AppLoginDialog>(d => Login(d, "admin", "s3cret"));
                LAFrmMain main = ui.Main(_la.Port);
                // The stored message text holds literal "\n" sequences, which the box shows as
                // newlines.
                Assert.Equal(main.clsCombase.strPasswordIncorrect.Replace("\\n", "\n"), ui.Messages.Last());
                Assert.True(main.PasswordFlg);
                // The private field keeps the login id as typed, in lower case, and not the stored
                // "Admin".
                Assert.Equal("admin", F<string>(main, "_appLoginUser"));
                Assert.Single(main.MdiChildren);
            });
        }

        /// <summary>
        /// The About menu item opens the version dialog, whose caption is read and then closed.
        /// </summary>
        [Fact]
        public void About_ShowsVersionInfo()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                string title = null;
                ui.On<LAFrmVersionInfo>(f => { title = f.Text; f.Close(); });
                Menu(main, "HelpAboutLicense").PerformClick();
                Assert.Equal(main.clsCombase.strVerlblTitle, title);
            });
        }

        [Fact]
        public void Exit_EndsTheApplicationLoop()
        {
            // Main is not shown here, so that Application.Run shows it; the queued step clicks
            // Exit once the window is visible, and the loop ends.
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port, false);
                ui.On<LAFrmMain>(f => Menu(f, "FileExit").PerformClick());
                Application.Run(main);
                Assert.False(main.Visible);
            });
        }

        // Licence registration and Input Serial sit behind the licence mode: from just behind it.
        [Fact]
        public void Registration_SendsSetAllLicenses_AndReportsSuccess()
        {
            // The registration dialog is opened directly on an already started main window.
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                _la.Requests.Clear();
                // The dashed key goes in the first dictation box; the transcription box is left
                // empty.
                ui.On<LAFrmRegistration>(f => { F<TextBox>(f, "txtInputLicenseDM1").Text = "RD5A-0014-0000-0001-AAAA"; F<Button>(f, "btnOK").PerformClick(); });
                new LAFrmRegistration(main).ShowDialog();
                // Dashes are removed from the key, and the registration time has the form of eight
                // digits, T, six digits. The empty transcription box still sends an empty lid.
                Assert.Matches("<request name=\"set_all_licenses\"/><data><lid><license>RD5A001400000001AAAA</license><regtime>\\d{8}T\\d{6}</regtime></lid><lid></lid></data>",
                    _la.Requests.Single(r => r.Contains("set_all_licenses")));
                // The success message is the only message box shown.
                Assert.Equal(main.clsCombase.SYSMessageRegistration, ui.Messages.Single());
            });
        }

        /// <summary>
        /// Result "0000" counts as success. Any other code, here 1221, fails and raises two message
        /// boxes.
        /// </summary>
        [Theory]
        [InlineData("0000", true)]
        [InlineData("1221", false)]
        public void InputSerial_SendsSetLmLicenses_AndFollowsTheReply(string result, bool ok)
        {
            // RegisterSerialID is private, so it is called by reflection on a dialog that is never
            // shown.
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                // Only the reply to set_lm_licenses carries the chosen result; other requests
                // still get "0000".
                _la.Results["set_lm_licenses"] = result;
                using (LAFrmInputSerial dlg = new LAFrmInputSerial(main))
                    Assert.Equal(ok, (bool)typeof(LAFrmInputSerial).GetMethod("RegisterSerialID", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { "RL2X00010000000100AA" }));
                // Whatever the outcome, the last request sent carries the serial as given.
                Assert.Contains("<request name=\"set_lm_licenses\"/><data><lid><license>RL2X00010000000100AA</license>", _la.Requests.Last());
                Assert.Equal(ok ? 0 : 2, ui.Messages.Count);
            });
        }

        [Fact]
        public void InputSerial_KeyRefusedByTheLicenceCheck_NothingSent()
        {
            // The serial is entered through the Help menu. Refused locally, the dialog stays open,
            // so a second step cancels it.
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                _la.Requests.Clear();
                ui.On<LAFrmInputSerial>(f => { F<TextBox>(f, "txtInputSerialID").Text = "RL2X00010000000100AA"; F<Button>(f, "btnOK").PerformClick(); });
                ui.On<LAFrmInputSerial>(f => f.DialogResult = DialogResult.Cancel);
                Menu(main, "HelpInputSerial").PerformClick();
                // Exactly one message, InputSerialErr02, and no request at all: the check happens
                // before the service is asked.
                Assert.Equal(new[] { main.clsCombase.InputSerialErr02 }, ui.Messages);
                Assert.Empty(_la.Requests);
            });
        }

        // ---- rules ----

        [Theory]
        [InlineData("RD5A00140000", "", "dm")]
        [InlineData("", "RT5A00140000", "tm")]
        [InlineData("RD5A00140000", "RT5A0014", "both")]
        [InlineData("", "", "none")]
        [InlineData("RX5A001400000001AAAA", "", "dmprefix")]
        [InlineData("", "RD5A001400000001AAAA", "tmprefix")]
        [InlineData("RD6A001400000001AAAA", "", "r6")]
        public void Registration_KeyFormatChecksRunBeforeTheServiceIsAsked(string dm, string tm, string expect)
        {
            // Each case enters a dictation and/or transcription key. Too short a key gives that
            // module's name plus the licence warning, and no keys gives the non-input message. A
            // wrong prefix for the box gives that module's name with SYSERRL02, and the case
            // labelled r6 gives SYSERRL08.
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                LAComBase t = main.clsCombase;
                _la.Requests.Clear();
                ui.On<LAFrmRegistration>(f =>
                {
                    F<TextBox>(f, "txtInputLicenseDM1").Text = dm;
                    F<TextBox>(f, "txtInputLicenseTM1").Text = tm;
                    F<Button>(f, "btnOK").PerformClick();
                });
                // After a refusal the registration dialog stays open, so a second step closes it.
                ui.On<LAFrmRegistration>(f => f.Close());
                new LAFrmRegistration(main).ShowDialog();
                // Maps the case label to the one message expected from it.
                string msg = new Dictionary<string, string> {
                    { "dm", t.ModuleNameDictation + "\r\n" + t.SYSmessageLicenseWarning },
                    { "tm", t.ModuleNameTranscription + "\r\n" + t.SYSmessageLicenseWarning },
                    { "both", t.ModuleNameBoth + "\r\n" + t.SYSmessageLicenseWarning },
                    { "none", t.SYSmessageLicenseNonInput },
                    { "dmprefix", t.ModuleNameDictation + " " + t.SYSERRL02 },
                    { "tmprefix", t.ModuleNameTranscription + " " + t.SYSERRL02 },
                    { "r6", t.SYSERRL08 } }[expect];
                // Exactly that one message is shown, and nothing reaches the fake service.
                Assert.Equal(new[] { msg }, ui.Messages);
                Assert.Empty(_la.Requests);
            });
        }

        [Theory]
        [InlineData("[MINOZA_DICTATION_MANAGEMENT_SYSTEM]|[VERSION]|2|[TYPE]|MULTI|[LICENSEKEY]|1D-AAAA-BBBB|xT-CCCC", "Succsess", "1DAAAABBBB", "xTCCCC")]
        [InlineData("[MINOZA_DSSPLAYER]|[VERSION]|1|[TYPE]|BUNDLE|[LICENSEID]|RT5-0000-1111-2222-3333-4444", "Succsess", "", "RT500001111222233334")]
        [InlineData("[MINOZA_DICTATION_MANAGEMENT_SYSTEM]|[VERSION]|3|[TYPE]|MULTI|[LICENSEKEY]|1D-AAAA", "ErrInvalidFormat", "", "")]
        [InlineData("[MINOZA_DICTATION_MANAGEMENT_SYSTEM]|[VERSION]|2|[TYPE]|SINGLE|[LICENSEKEY]|1D-AAAA", "ErrInvalidFormat", "", "")]
        [InlineData("[VERSION]|2|[TYPE]|MULTI|[LICENSEKEY]|1D-AAAA", "ErrInvalidFormat", "", "")]
        [InlineData(null, "ErrInternal", "", "")]
        public void LicenseDat_Parsing(string content, string result, string d, string t)
        {
            // Each "|" becomes CRLF, so every token sits on its own line of the file. Dashes are
            // stripped from keys. "RT5-0000-1111-2222-3333-4444" strips to 23 characters and comes
            // back as its first 20, "RT500001111222233334". Version 3, type SINGLE and a missing
            // first header line each give ErrInvalidFormat. With no file written, the call gives
            // ErrInternal.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            if (content != null) File.WriteAllText(path, content.Replace("|", "\r\n"));
            // Made without running the constructor, so ReadLicenseDat runs with no window,
            // registry or service set up.
            var main = (LAFrmMain)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LAFrmMain));
            string dk, tk;
            Assert.Equal(result, main.ReadLicenseDat(path, out dk, out tk).ToString());
            Assert.Equal(new[] { d, t }, new[] { dk, tk });
            // An empty path gives ErrFileOpen rather than ErrInternal.
            if (content == null) Assert.Equal(LAFrmMain.enumLicenseDatResult.ErrFileOpen, main.ReadLicenseDat("", out dk, out tk));
            File.Delete(path);
        }

        /// <summary>
        /// The filters compare against the language's status texts, and a second click on the same
        /// column reverses the sort.
        /// </summary>
        [Fact]
        public void AccountFilter_UsesTheStatusTextsOfTheLanguage_AndColumnSortFlips()
        {
            Ui.Run(ui =>
            {
                LAFrmMain main = ui.Main(_la.Port);
                // The status texts are replaced before the list loads, so the filters below must
                // follow the new texts.
                main.clsCombase.DispConnect = "Verbunden";
                main.clsCombase.DispDisconnect = "Getrennt";
                ShowAccounts(main.clsCon);
                main.OutAccountType = LAFrmMain.enumOutListStatus.OnlineUsers;
                main.clsCon.RefreshList();
                Assert.Equal(new[] { "alice" }, Names(main.clsCon));
                main.OutAccountType = LAFrmMain.enumOutListStatus.OfflineUsers;
                main.clsCon.RefreshList();
                Assert.Equal(new[] { "bob", "carol" }, Names(main.clsCon));
                main.ViewAllUsers.PerformClick();
                // Column 3 is the access time: alice is earliest, then carol, then bob. Clicking
                // it again gives the reverse order.
                ColumnClick(main.clsCon, 3);
                Assert.Equal(new[] { "alice", "carol", "bob" }, Names(main.clsCon));
                ColumnClick(main.clsCon, 3);
                Assert.Equal(new[] { "bob", "carol", "alice" }, Names(main.clsCon));
                // Column 1 is the PC name, so PC-A, PC-B and PC-C give alice, bob, carol.
                ColumnClick(main.clsCon, 1);
                Assert.Equal(new[] { "alice", "bob", "carol" }, Names(main.clsCon));
            });
        }

        [Fact]
        public void AppUsers_NeedAuth_AdminOnly_WrongPassword_EmptyName()
        {
            // On an empty key nobody needs to log on.
            AppUserList list = new AppUserList(UsersKey);
            Assert.False(list.IsNeedAuth());
            Assert.True(list.IsAdminOnlyNotAuth());
            AppUserInfo info = new AppUserInfo();
            // An empty name is refused. Empty and three-character passwords are refused, while
            // five-character ones are accepted.
            Assert.Equal(AppUserInfo.SetResult.SetErrUsernameEmpty, info.Set("", "abcd"));
            Assert.Equal(AppUserInfo.SetResult.SetErrPasswordIncorrect, info.Set("bob", ""));
            Assert.Equal(AppUserInfo.SetResult.SetErrPasswordIncorrect, info.Set("bob", "abc"));
            info.Set("Admin", "pass1");
            list.Update("Admin", info);
            // Each reload reads the registry again, so the checks see only what Update and Add
            // saved.
            list = new AppUserList(UsersKey);
            Assert.True(list.IsNeedAuth() && list.IsAdminAuthOnly());
            AppUserInfo bob = new AppUserInfo();
            // The name is given with spaces and then used as "BOB" to log on.
            bob.Set(" bob ", "bobpw");
            Assert.True(list.Add(bob));
            list = new AppUserList(UsersKey);
            Assert.False(list.IsAdminAuthOnly());
            Assert.True(list.LogonAuth("BOB", "bobpw"));
            Assert.False(list.LogonAuth("bob", "bobpx"));
            // Both a wrong password and an unknown user fail.
            Assert.False(list.LogonAuth("nobody", "bobpw"));
            // The Admin user cannot be deleted.
            Assert.False(list.Delete("Admin"));
        }

        // ---- helpers ----

        static void ShowAccounts(LAFrmConsole con)
        {
            // Picks the first, then the second grandchild of the root. The second shows the
            // account list; the first leaves the licence view in the back history.
            TreeView tree = Tree(con);
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[1];
        }

        /// <summary>
        /// The console's tree is a private field, read by name.
        /// </summary>
        static TreeView Tree(LAFrmConsole con) { return F<TreeView>(con, "treeView"); }

        /// <summary>
        /// Row texts in display order, as the filters and sorts leave them.
        /// </summary>
        static string[] Names(LAFrmConsole con) { return con.lvwAccount.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }

        /// <summary>
        /// Menu items and toolbar buttons are fields of the main window, looked up by name.
        /// </summary>
        static ToolStripItem Menu(LAFrmMain main, string name) { return F<ToolStripItem>(main, name); }

        static void ColumnClick(LAFrmConsole con, int col)
        {
            // Calls the private handler as a header click on column col would.
            typeof(LAFrmConsole).GetMethod("lvwAccount_ColumnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(con, new object[] { con.lvwAccount, new ColumnClickEventArgs(col) });
        }

        /// <summary>
        /// Selects the user by item value; nothing happens when the name is not listed.
        /// </summary>
        static void Select(Form d, string user) { F<ListBox>(d, "lstUsers").SelectedItem = user; }

        /// <summary>
        /// A null id leaves the id box as the dialog filled it. The same password goes into both
        /// boxes so that they match.
        /// </summary>
        static void FillPassword(Form d, string id, string pw)
        {
            if (id != null) F<TextBox>(d, "loginIDText").Text = id;
            F<TextBox>(d, "newPasswordText").Text = pw;
            F<TextBox>(d, "confirmPasswordText").Text = pw;
            F<Button>(d, "OKButton").PerformClick();
        }

        static void Login(Form d, string id, string pw)
        {
            F<TextBox>(d, "loginIDText").Text = id;
            F<TextBox>(d, "passwordText").Text = pw;
            F<Button>(d, "LoginButton").PerformClick();
        }

        /// <summary>
        /// Walks up the base types, because GetField does not return private fields declared in a
        /// base class. It throws MissingFieldException with the name when no type has the field.
        /// </summary>
        static T F<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Runs a test body on its own STA thread with a timer that answers the modal dialogs the
        /// body opens: queued steps (On) run in order on the dialog of their type; message boxes
        /// are recorded and answered.
        /// </summary>
        sealed class Ui
        {
            /// <summary>
            /// Each step holds the form type it waits for, the action, and the answer for the
            /// message boxes that follow it.
            /// </summary>
            readonly Queue<Tuple<Type, Action<Form>, DialogResult>> _steps = new Queue<Tuple<Type, Action<Form>, DialogResult>>();
            /// <summary>
            /// Main windows made by Main; Run closes and disposes them when the body ends.
            /// </summary>
            readonly List<Form> _forms = new List<Form>();
            /// <summary>
            /// Message boxes already recorded, so a box still visible on the next tick is not
            /// recorded or answered twice.
            /// </summary>
            readonly HashSet<Form> _answered = new HashSet<Form>();
            /// <summary>
            /// Starts as OK and is replaced by each step's answer when that step is taken.
            /// </summary>
            DialogResult _answer = DialogResult.OK;
            /// <summary>
            /// Only the first failure is kept; Run rethrows it after the thread ends.
            /// </summary>
            Exception _error;
            public readonly List<string> Messages = new List<string>();
            public int Pending { get { return _steps.Count; } }

            public void On<T>(Action<T> step, DialogResult answer = DialogResult.OK) where T : Form
            {
                // Wraps the typed action so steps for different form types share one queue.
                _steps.Enqueue(Tuple.Create(typeof(T), (Action<Form>)(f => step((T)f)), answer));
            }

            /// <summary>
            /// LAFrmMain as Program makes it; the serial dialog of the licence check is cancelled
            /// unless a step for it is queued. Shown as Application.Run would, unless show is false.
            /// </summary>
            public LAFrmMain Main(int port, bool show = true)
            {
                // Tick only ever runs the head step. A cancel step for the serial dialog is
                // therefore put at the front, rebuilding the queue because Queue has no
                // push-front.
                if (!_steps.Any(s => s.Item1 == typeof(LAFrmInputSerial)))
                {
                    var rest = _steps.ToArray();
                    _steps.Clear();
                    On<LAFrmInputSerial>(f => f.DialogResult = DialogResult.Cancel);
                    foreach (var s in rest) _steps.Enqueue(s);
                }
                // Clears earlier messages, so Messages holds only what this start and what follows
                // raise.
                Messages.Clear();
                LAFrmMain main = new LAFrmMain(port);
                _forms.Add(main);
                // Shown only after a successful start; a refused login leaves the window hidden.
                if (show && main.PasswordFlg) main.Show();
                return main;
            }

            void Tick()
            {
                // Message boxes come first: a visible form with a msgbox_text field is one. While
                // one is open the tick returns, so no step runs over it.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Forms of other threads and hidden forms are skipped.
                    if (f.InvokeRequired || !f.Visible) continue;
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        if (_answered.Add(f)) { Messages.Add((string)text.GetValue(f)); f.DialogResult = _answer; }
                        return;
                    }
                }
                // The head step waits until a visible form of its type exists; the last such form
                // in OpenForms is used.
                if (_steps.Count == 0) return;
                var step = _steps.Peek();
                Form target = Application.OpenForms.Cast<Form>().LastOrDefault(f => !f.InvokeRequired && f.Visible && step.Item1.IsInstanceOfType(f));
                if (target == null) return;
                // Dequeued before running, so a later tick never runs the same step twice.
                _steps.Dequeue();
                _answer = step.Item3;
                // BeginInvoke runs the step after the tick returns. A step that opens a modal
                // dialog then leaves the timer free to answer it. The first exception is kept.
                target.BeginInvoke((MethodInvoker)(() => { try { step.Item2(target); } catch (Exception e) { _error = _error ?? e; } }));
            }

            /// <summary>
            /// DoEvents lets posted completions and timer ticks run while waiting, for up to 20
            /// seconds. The failure text is built only when the final check fails.
            /// </summary>
            public static void WaitFor(Func<bool> cond, Func<string> what = null)
            {
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!cond() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
                Assert.True(cond(), what == null ? null : what());
            }

            public static void Run(Action<Ui> body)
            {
                Ui ui = new Ui();
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                // With AutoInstall off, creating a control does not replace the UiContext set on
                // the thread; the old setting is restored after the join.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                Thread th = new Thread(() =>
                {
                    // As on the program's one UI thread: completions of background work come back here
                    // (Mono's WindowsFormsSynchronizationContext posts to the first UI thread only).
                    SynchronizationContext.SetSynchronizationContext(new UiContext());
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (s, e) => ui.Tick();
                    timer.Start();
                    // An exception from the body is kept only when no step has failed first.
                    try { body(ui); } catch (Exception e) { ui._error = ui._error ?? e; }
                    timer.Stop();
                    // Disposed through Component so the windows made by Main release their
                    // resources on the thread that created them.
                    foreach (Form f in ui._forms) { f.Close(); ((System.ComponentModel.Component)f).Dispose(); }
                });
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
                // A body that has not ended after 90 seconds fails the test as hung.
                bool ended = th.Join(TimeSpan.FromSeconds(90));
                WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                Assert.True(ended, "UI test hung");
                // Rethrown wrapped, keeping the original as the inner exception.
                if (ui._error != null) throw new Exception(ui._error.Message, ui._error);
            }
        }

        /// <summary>
        /// Posts run on the thread that constructed this context, through a hidden control's
        /// BeginInvoke or Invoke.
        /// </summary>
        sealed class UiContext : SynchronizationContext
        {
            readonly Control _control = new Control();
            /// <summary>
            /// Forces the handle to be created now, on this thread, so later invokes from other
            /// threads have a target.
            /// </summary>
            public UiContext() { _control.CreateControl(); }
            public override void Post(SendOrPostCallback d, object state) { _control.BeginInvoke(d, state); }
            public override void Send(SendOrPostCallback d, object state) { _control.Invoke(d, state); }
            /// <summary>
            /// Copies are this same instance, so they still post to the UI thread.
            /// </summary>
            public override SynchronizationContext CreateCopy() { return this; }
        }

        /// <summary>
        /// Stands for the LA service on a free loopback port: answers the console's XML requests
        /// from a few licences and accounts, one line per reply, and keeps what it was asked.
        /// </summary>
        sealed class FakeLA : IDisposable
        {
            /// <summary>
            /// Serves the console's HTTP requests on localhost.
            /// </summary>
            readonly HttpListener _http = new HttpListener();
            public readonly int Port;
            public readonly List<string> Requests = new List<string>();
            public readonly Dictionary<string, string> Results = new Dictionary<string, string>();
            public readonly List<string[]> Accounts = new List<string[]>
            {
                new[] { "alice", "PC-A", "127.0.0.2", "Dictation Module R6", "01", "20261201T090000" },
                new[] { "bob", "PC-B", "127.0.0.3", "Transcription Module R6", "10", "20261203T090000" },
                new[] { "carol", "PC-C", "127.0.0.4", "Dictation Module R6", "10", "20261202T090000" },
            };

            public FakeLA()
            {
                // Binds port 0 so the system picks a free loopback port, then releases it for the
                // HttpListener.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _http.Prefixes.Add("http://localhost:" + Port + "/");
                _http.Start();
                // A background thread, so a listener still waiting cannot keep the process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string[] Names()
            {
                // Request names in arrival order. The lock is held because the serving thread adds
                // while tests read.
                lock (Requests) return Requests.Select(r => XDoc(r).SelectSingleNode("/dss_service/request/@name").Value).ToArray();
            }

            static XmlDocument XDoc(string s) { XmlDocument d = new XmlDocument(); d.LoadXml(s); return d; }

            /// <summary>
            /// Handles one request at a time until the listener is closed. GetContext then throws,
            /// and the loop ends.
            /// </summary>
            void Serve()
            {
                while (_http.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _http.GetContext(); } catch (Exception) { return; }
                    // The body is recorded before it is parsed, so every request is kept even if
                    // it fails to parse.
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (Requests) Requests.Add(body);
                    XmlDocument req = XDoc(body);
                    string name = req.SelectSingleNode("/dss_service/request/@name").Value;
                    StringBuilder data = new StringBuilder();
                    lock (Accounts)
                    {
                        // Each account array fills the format placeholders in order: name, PC, IP,
                        // module, status, access time. The port is always 5000.
                        if (name == "get_all_accounts")
                            foreach (string[] a in Accounts)
                                data.AppendFormat("<acc><name>{0}</name><pc>{1}</pc><ip_address>{2}</ip_address><port>5000</port><module>{3}</module><status>{4}</status><access_time>{5}</access_time></acc>", a);
                        else if (name == "get_all_licenses")
                            data.Append("<lid><license>RD6A001400000001AAAA</license><regtime>20261201T090000</regtime></lid>");
                        else if (name == "del_reg_account")
                            Accounts.RemoveAll(a => a[0] == req.SelectSingleNode("//acc/name").InnerText);
                    }
                    string result;
                    // Every request name succeeds with "0000" unless a test sets its result in
                    // Results.
                    if (!Results.TryGetValue(name, out result)) result = "0000";
                    // The response echoes the request name and wraps the result code and data.
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><dss_service revision=\"0001\"><response name=\""
                        + name + "\"/><result>" + result + "</result><data>" + data + "</data></dss_service>");
                    ctx.Response.ContentType = "text/xml";
                    ctx.Response.ContentLength64 = reply.Length;
                    // Sets the length and closes the connection, so each request arrives on its
                    // own connection.
                    ctx.Response.KeepAlive = false;
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            }

            /// <summary>
            /// Closing the listener makes the blocked GetContext throw, which ends Serve.
            /// </summary>
            public void Dispose() { _http.Close(); }
        }
    }
}
