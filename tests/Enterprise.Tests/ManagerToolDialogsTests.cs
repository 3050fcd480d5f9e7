/*
 * Drives the tool's WinForms dialogs end to end under xUnit, each on its own STA thread. A test
 * queues condition/action steps on a UiRun and then runs code that shows a dialog. A timer on that
 * thread answers message boxes and starts each step once its condition holds, so the dialog's own
 * code runs as it would for a user. Assertions check the recorded message-box texts, dialog
 * results, and what the dialogs left in the registry, repository folders or files. Dispose resets
 * the application users and the stored serial after every test, so each test starts from the same
 * registry state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ManagerTool.Configuration;
using ManagerTool.ManagerToolGUI;
using ManagerTool.ManagerToolGUI.UpdateService;
using ManagerTool.Repository;
using ManagerTool.Update;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Drives a dialog on a UI thread of its own (Xvfb): steps run from a timer inside the dialog's
    /// message loop, each once its condition holds; message boxes that open meanwhile are answered
    /// (the given answers in order, else their first button) and their texts kept. A hung dialog
    /// fails the test instead of hanging it.
    /// </summary>
    internal sealed class UiRun
    {
        /// <summary>
        /// Only the head step's condition is ever tested, so steps run strictly in order, and a
        /// later step waits even if its condition already holds. A step leaves the list when it is
        /// scheduled, so the count left at the end is the number of steps that never started.
        /// </summary>
        readonly List<KeyValuePair<Func<bool>, Action>> steps = new List<KeyValuePair<Func<bool>, Action>>();
        /// <summary>
        /// One answer is taken per newly seen message box, in the order the boxes appear; once the
        /// queue is empty, a box gets the result of its first non-null button.
        /// </summary>
        readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        /// <summary>
        /// A clicked box can still be listed and visible on a later tick. Remembering it keeps its
        /// text from being recorded twice and keeps it from taking a second answer.
        /// </summary>
        readonly Dictionary<Form, DialogResult> answered = new Dictionary<Form, DialogResult>();
        /// <summary>
        /// Texts of the message boxes in the order they opened; tests compare the whole list, so an
        /// unexpected extra box fails them.
        /// </summary>
        public readonly List<string> Boxes = new List<string>();
        /// <summary>
        /// Hidden control created on the UI thread; its BeginInvoke posts each step into that
        /// thread's message loop, whichever modal loop is running at the time.
        /// </summary>
        Control pump;
        /// <summary>
        /// True from the moment a step is posted until it starts. It keeps a second step from being
        /// posted meanwhile and keeps Pump looping.
        /// </summary>
        bool pending;

        /// <summary>
        /// When appends a step and returns the run, so steps can be chained; Then below is a step
        /// whose condition is always true, so it waits only for the previous step to have started
        /// and for any open box to close.
        /// </summary>
        public UiRun When(Func<bool> ready, Action act) { steps.Add(new KeyValuePair<Func<bool>, Action>(ready, act)); return this; }
        public UiRun Then(Action act) { return When(() => true, act); }
        /// <summary>
        /// Answers are queued in the given order and shared by all boxes of the run, not bound to a
        /// particular box.
        /// </summary>
        public UiRun Answer(params DialogResult[] results) { foreach (var r in results) answers.Enqueue(r); return this; }

        /// <summary>A visible window of the type on this (the test's UI) thread.</summary>
        public static T Open<T>() where T : Form
        {
            // Forms of other threads are skipped through InvokeRequired, so windows left over from
            // an earlier run are never picked. When several match, the first in OpenForms wins;
            // when none does, the result is null, which is what the When conditions test for.
            return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !f.InvokeRequired);
        }

        /// <summary>
        /// Searches all descendants of root by control name.
        /// </summary>
        public static T Find<T>(Control root, string name) where T : Control
        {
            // Single throws when the name is missing or used twice; inside a step that exception
            // goes to Fail and ends the run.
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// timeoutMs bounds the whole UI thread, body and every step together.
        /// </summary>
        public void Run(Action body, int timeoutMs = 60000)
        {
            // Everything the dialog needs is made on the new thread, so the timer ticks in the
            // same message loop that the body's ShowDialog runs.
            var thread = new Thread(() =>
            {
                pump = new Control();
                // Forces the handle to exist now; BeginInvoke on a control without a handle would
                // throw.
                pump.CreateControl();
                // Every 40 ms the open boxes are answered and the head step is checked.
                var timer = new System.Windows.Forms.Timer { Interval = 40 };
                timer.Tick += (s, e) => Tick();
                // Only exceptions raised on this run's thread fail it; the handler is static, so a
                // run also hears exceptions raised on other threads.
                ThreadExceptionEventHandler failed = (s, e) => { if (!pump.InvokeRequired) Fail(e.Exception); };
                Application.ThreadException += failed;
                timer.Start();
                // A failure of body itself is kept only if no step failed first, so the first
                // cause is reported.
                try { body(); }
                catch (Exception e) { error = error ?? e; }
                finally { timer.Dispose(); pump.Dispose(); Application.ThreadException -= failed; }
            }) { IsBackground = true };
            // WinForms dialogs and their message loops require a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join returns false after timeoutMs, for example when a modal dialog waits on a step
            // whose condition never holds.
            if (!thread.Join(timeoutMs))
            {
                // The thread is aborted before the assertion, so its dialog does not go on running
                // into the next test.
                thread.Abort();
                Assert.True(false, "the dialog hung; steps left: " + steps.Count + "; boxes: " + string.Join(" | ", Boxes));
            }
            // After Join the thread has ended, so error holds its final value; it is rethrown as
            // the inner exception.
            if (error != null) throw new Exception("UI thread failed", error);
            // Every step must have started. A dialog that closed before a step's condition held
            // leaves that step behind and fails here.
            Assert.True(steps.Count == 0, "steps left: " + steps.Count + "; boxes: " + string.Join(" | ", Boxes));
        }

        /// <summary>
        /// First failure from the UI thread, whether from a step, the thread's exception handler or
        /// body; later ones are dropped.
        /// </summary>
        Exception error;

        /// <summary>A step failed: keep its exception and close this thread's windows, so that the run ends.</summary>
        void Fail(Exception e)
        {
            // Keeps the first error; a later error caused by closing the windows does not replace
            // it.
            error = error ?? e;
            // Clearing the steps makes Run's last assertion pass, so the stored error is what the
            // test reports.
            steps.Clear();
            // ToList takes a snapshot, because closing or hiding windows changes
            // Application.OpenForms during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
            {
                // Setting DialogResult on a modal form ends its ShowDialog loop, and the code that
                // showed it then returns. Non-modal forms are only hidden, and Pump stops once no
                // step is left.
                if (f.Modal) f.DialogResult = DialogResult.Abort; else f.Hide();
            }
        }

        /// <summary>Lets non-modal windows live until every step has run.</summary>
        public void Pump()
        {
            // At most 1500 passes of 20 ms each, about 30 s. DoEvents lets timer ticks and posted
            // steps run while body has shown only non-modal windows. The loop ends as soon as no
            // step is left and none is in flight.
            for (int i = 0; i < 1500 && (steps.Count > 0 || pending); i++) { Application.DoEvents(); Thread.Sleep(20); }
        }

        void Tick()
        {
            // Message boxes are recognised by the name of their form type, and only the visible
            // ones on this thread are taken; their text and buttons are private fields read
            // through reflection.
            List<Form> boxes = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && !f.InvokeRequired).ToList();
            foreach (Form box in boxes)
            {
                if (!answered.ContainsKey(box))
                {
                    // The box's text is recorded before it is answered, so Boxes keeps the order
                    // in which boxes opened.
                    Boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    // The button array can hold empty slots, hence the null checks in both
                    // lookups.
                    var buttons = (Button[])box.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    // For example, after Answer(No) two boxes that open one after the other get No
                    // and then their own first button's result.
                    DialogResult answer = answers.Count > 0 ? answers.Dequeue() : buttons.First(b => b != null).DialogResult;
                    answered[box] = answer;
                    // The button whose result equals the answer is clicked; First throws if the
                    // box has no such button.
                    buttons.First(b => b != null && b.DialogResult == answer).PerformClick();
                }
            }
            // A step runs from the message loop, not inside this tick: Mono fires no tick of a timer whose
            // tick runs, so a modal window the step opens would get no answers.
            // Nor while a message box is still open: the code that showed it goes on when it closes.
            if (!pending && boxes.Count == 0 && steps.Count > 0 && steps[0].Key())
            {
                // The step is removed before it runs, so it runs once even if a tick comes while
                // it is still running.
                Action act = steps[0].Value;
                steps.RemoveAt(0);
                // pending is set before posting, so the next tick cannot post the following step
                // before this one has started.
                pending = true;
                pump.BeginInvoke((MethodInvoker)delegate
                {
                    // Cleared before act runs, not after. If act opens a modal dialog or message
                    // box, the ticks inside that dialog's loop can still answer boxes and post
                    // later steps.
                    pending = false;
                    // A throwing step goes to Fail, which closes this thread's windows so the run
                    // ends instead of timing out.
                    try { act(); }
                    catch (Exception e) { Fail(e); }
                });
            }
        }
    }

    /// <summary>
    /// The fixture is handed in through the "ManagerTool" collection, and tests in one collection
    /// do not run in parallel. This matters because they share the registry and the fixture's
    /// repositories.
    /// </summary>
    [Collection("ManagerTool")]
    public class ManagerToolDialogsTests : IDisposable
    {
        /// <summary>
        /// Registry key under HKEY_CLASSES_ROOT that AppUserList reads; every list here is opened
        /// on its ProgID subkey.
        /// </summary>
        const string UsersKey = @"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}";
        readonly ManagerToolFixture fx;
        /// <summary>
        /// fx provides the working root, the fixture's folder and service repositories, and the
        /// service's port.
        /// </summary>
        public ManagerToolDialogsTests(ManagerToolFixture fixture) { fx = fixture; }

        /// <summary>The application users and the serial a test set up go again: the program starts without them.</summary>
        public void Dispose()
        {
            // through the list itself (Mono's registry keeps what it cached of a deleted key): Admin alone, no password
            var users = new AppUserList(UsersKey + @"\ProgID");
            // A null result is treated as an empty set, so a key with no users does not throw.
            foreach (string user in users.QueryAllUsers() ?? new HashSet<string>())
                if (!AppUserList.IsAdmin(user)) users.Delete(user);
            // The admin entry is written back with an empty password, the state the other tests
            // and a fresh program start expect.
            var admin = new AppUserInfo();
            admin.Set("Admin", "");
            users.Update("Admin", admin);
            // The stored serial value is removed; false means no exception is thrown when it is
            // already absent.
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Install")) k.DeleteValue("LicenseKey", false);
        }

        /// <summary>
        /// Setting Text directly raises TextChanged, which is what the dialogs react to, without
        /// sending key presses.
        /// </summary>
        static void Type(Control root, string name, string text) { UiRun.Find<Control>(root, name).Text = text; }
        /// <summary>
        /// PerformClick runs the button's Click handlers as a user's click would.
        /// </summary>
        static void Click(Control root, string name) { UiRun.Find<Button>(root, name).PerformClick(); }

        /// <summary>The application users as the main form's start reads them: Admin with a password, alice.</summary>
        static AppUserList SeedUsers()
        {
            // false means no exception if the key is missing, so the list always starts from
            // nothing.
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            var list = new AppUserList(UsersKey + @"\ProgID");
            var admin = new AppUserInfo();
            admin.Set("Admin", "adm1n");
            // Admin is written with Update, alice with Add, and both results must be true.
            Assert.True(list.Update("Admin", admin));
            var alice = new AppUserInfo();
            alice.Set("alice", "pass1");
            Assert.True(list.Add(alice));
            // A new list reads what was actually stored, rather than the instance that wrote it.
            return new AppUserList(UsersKey + @"\ProgID");
        }

        // ---- login ----

        [Fact]
        public void Login_EmptyPasswordCannotBeSent_WrongOneIsRefused_RightOneLogsIn()
        {
            // The dialog under test gets the seeded list; the assertion below shows it demands a
            // login once Admin has a password.
            AppUserList users = SeedUsers();
            Assert.True(users.IsNeedAuth());
            // Starts as true, so the assertion can pass only if the step really read a disabled
            // button.
            bool enabledEmpty = true;
            DialogResult result = DialogResult.None;
            string who = null;
            var ui = new UiRun()
                .When(() => UiRun.Open<AppLoginDialog>() != null, () =>
                {
                    var d = UiRun.Open<AppLoginDialog>();
                    Type(d, "loginIDText", "alice");
                    // The state is read while the ID is filled in and the password is still empty.
                    enabledEmpty = UiRun.Find<Button>(d, "LoginButton").Enabled;
                    Type(d, "newPasswordText", "wrong");
                    // The wrong password opens a box. The next step waits until that box is
                    // answered and then finds the dialog still open.
                    Click(d, "LoginButton");
                })
                .Then(() =>
                {
                    var d = UiRun.Open<AppLoginDialog>();
                    Type(d, "newPasswordText", "pass1");
                    Click(d, "LoginButton");
                });
            // ShowDialog blocks inside the UI thread's message loop, and the steps run within that
            // loop.
            ui.Run(() =>
            {
                using (var dlg = new AppLoginDialog(users))
                {
                    result = dlg.ShowDialog();
                    // UserInfo is read inside the using block, before the dialog is disposed.
                    who = dlg.UserInfo.UserName;
                }
            });
            Assert.False(enabledEmpty);
            // Exactly one box: the correct password logs in without a message.
            Assert.Equal(new[] { "The password is incorrect.\nPlease enter it again." }, ui.Boxes);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("alice", who);
        }

        // The checks behind the login button: the ID is needed, its case does not matter, the password's does.
        [Theory]
        [InlineData("", "pass1", null, "Please enter the login ID.")]
        [InlineData("ALICE", "pass1", "ALICE", null)]
        [InlineData("alice", "PASS1", null, "The password is incorrect.\nPlease enter it again.")]
        [InlineData("bob", "pass1", null, "The password is incorrect.\nPlease enter it again.")]
        [InlineData("Admin", "adm1n", "Admin", null)]
        public void Login_Checks(string login, string password, string loggedIn, string message)
        {
            AppUserList users = SeedUsers();
            string who = null;
            var ui = new UiRun().When(() => UiRun.Open<AppLoginDialog>() != null, () =>
            {
                var d = UiRun.Open<AppLoginDialog>();
                Type(d, "loginIDText", login);
                Type(d, "newPasswordText", password);
                Click(d, "LoginButton");
                // A refused login leaves DialogResult at None and the dialog open, so Cancel
                // closes it; otherwise ShowDialog would never return and the run would time out.
                if (d.DialogResult == DialogResult.None) Click(d, "cancelButton");
            });
            ui.Run(() =>
            {
                using (var dlg = new AppLoginDialog(users))
                    if (dlg.ShowDialog() == DialogResult.OK) who = dlg.UserInfo.UserName;
            });
            Assert.Equal(loggedIn, who);
            // A null message means no box at all; otherwise exactly that one text is expected.
            Assert.Equal(message == null ? new string[0] : new[] { message }, ui.Boxes);
        }

        // ---- application users: Security > AppUserSettingDialog > LoginPasswordSettingDialog ----

        [Fact]
        public void AppUsers_AddedChangedAndRemoved()
        {
            // With the key gone the dialog starts from the admin entry without a password, as a
            // fresh install does.
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            string loginAfter = null;
            // Used both ways: true to wait for the password dialog to open, negated to wait for it
            // to have closed before the main dialog is used again.
            Func<bool> passwordDialog = () => UiRun.Open<LoginPasswordSettingDialog>() != null;
            // A null id leaves the ID field as the dialog filled it, which is how the admin's own
            // entry is edited; the password goes into both password fields.
            Action<string, string> enter = (id, pw) =>
            {
                var d = UiRun.Open<LoginPasswordSettingDialog>();
                if (id != null) Type(d, "loginIDText", id);
                Type(d, "newPasswordText", pw);
                Type(d, "confirmPasswordText", pw);
                Click(d, "OKButton");
            };
            Func<AppUserSettingDialog> main = () => UiRun.Open<AppUserSettingDialog>();
            // The item is selected by assigning the user name itself, since the list box holds the
            // names.
            Action<string> select = name => UiRun.Find<ListBox>(main(), "lstUsers").SelectedItem = name;
            // Trace: the first Add opens the box asking for a password. Admin is then given
            // "adm1n", bob is added and renamed to robert through Modify, and carol is added and
            // removed. No Answer is queued, so the delete question is answered with its first
            // button, and carol's absence below shows that this confirms the delete.
            var ui = new UiRun()
                // Admin alone, without a password: users can't be added until Admin has one
                .When(() => main() != null, () => Click(main(), "btnAdd"))
                .Then(() => { select("Admin"); Click(main(), "btnModify"); })
                .When(passwordDialog, () => enter(null, "adm1n"))
                .When(() => !passwordDialog(), () => Click(main(), "btnAdd"))
                .When(passwordDialog, () => enter("bob", "bobpw"))
                .When(() => !passwordDialog(), () => { select("bob"); Click(main(), "btnModify"); })
                .When(passwordDialog, () => enter("robert", "robpw"))
                .When(() => !passwordDialog(), () => Click(main(), "btnAdd"))
                .When(passwordDialog, () => enter("carol", "carpw"))
                .When(() => !passwordDialog(), () => { select("carol"); Click(main(), "btnRemove"); })
                .Then(() => Click(main(), "btnClose"));
            ui.Run(() =>
            {
                using (var dlg = new AppUserSettingDialog("Admin"))
                {
                    dlg.ShowDialog();
                    // LoginUser is read after the dialog closes; it stays "Admin", since only
                    // other users were edited.
                    loginAfter = dlg.LoginUser;
                }
            });
            Assert.Equal(new[] { "Please set up the password.", "Are you sure you want to delete this user?" }, ui.Boxes);
            Assert.Equal("Admin", loginAfter);
            var users = new AppUserList(UsersKey + @"\ProgID");
            // Sorted before comparing, because the order of the returned set is not defined.
            Assert.Equal(new[] { "Admin", "robert" }, users.QueryAllUsers().OrderBy(u => u));
            Assert.True(users.IsNeedAuth());
            Assert.True(users.LogonAuth("robert", "robpw"));
            Assert.True(users.LogonAuth("Admin", "adm1n"));
            // bob's name was replaced by robert, so bob's old credentials no longer log in.
            Assert.False(users.LogonAuth("bob", "bobpw"));
        }

        // ---- CustomMessageBox ----

        [Fact]
        public void CustomMessageBox_ShowsItsTextsAndAnswersNo()
        {
            string[] texts = null;
            DialogResult result = DialogResult.None;
            // CustomMessageBox is not the form type that Tick answers, so it is handled as an
            // ordinary step.
            var ui = new UiRun().When(() => UiRun.Open<CustomMessageBox>() != null, () =>
            {
                var box = UiRun.Open<CustomMessageBox>();
                // Collected in this order: caption, main message, sub message, Yes text and No
                // text.
                texts = new[] { box.Text, UiRun.Find<Label>(box, "_lblMainMsg").Text, UiRun.Find<Label>(box, "_lblSubMsg").Text,
                    UiRun.Find<Button>(box, "_btnYes").Text, UiRun.Find<Button>(box, "_btnNo").Text };
                Click(box, "_btnNo");
            });
            // Show blocks until the step clicks No, and its result is kept for the assertion.
            ui.Run(() => result = CustomMessageBox.Show("Delete the user?", "alice", "Users"));
            Assert.Equal(new[] { "Users", "Delete the user?", "alice", "Yes", "No" }, texts);
            Assert.Equal(DialogResult.No, result);
        }
            /// <summary>Calls the handler a button of the form calls.</summary>
        static void Handler(object form, string method)
        {
            // Calls a private instance handler by name with the form as sender and empty event
            // arguments, without going through any button. A wrong name makes GetMethod return
            // null, and Invoke then throws.
            form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        /// <summary>
        /// Reads a private instance field by name and casts it to T.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static T Shown<T>(Control root) where T : Control
        {
            // A null root yields null, so conditions can be evaluated before the dialog variable
            // is assigned. The first visible match in depth-first order is returned.
            return root == null ? null : All(root).OfType<T>().FirstOrDefault(c => c.Visible);
        }

        static IEnumerable<Control> All(Control root)
        {
            // Pre-order walk: each child is yielded before its own descendants.
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        // ---- serial number (Help > Input serial): the main form's check stands behind OK ----

        [Fact]
        public void SerialNumber_IsRefused()
        {
            const string InstallKey = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Install";
            // The serial value is cleared first, so the form opens without a stored key and
            // GetLicenseKey starts empty.
            using (var k = Registry.LocalMachine.CreateSubKey(InstallKey)) k.DeleteValue("LicenseKey", false);
            string typed = null;
            bool okEnabled = false;
            DialogResult result = DialogResult.None;
            var ui = new UiRun()
                .When(() => UiRun.Open<MTLKeyInputForm>() != null, () =>
                {
                    var f = UiRun.Open<MTLKeyInputForm>();
                    // OK is enabled even while the box is empty; the empty-input message comes
                    // from the click itself.
                    okEnabled = UiRun.Find<Button>(f, "btnOK").Enabled;
                    Click(f, "btnOK");
                })
                .Then(() =>
                {
                    var f = UiRun.Open<MTLKeyInputForm>();
                    // Twenty characters typed without separators come back as five groups of four:
                    // "RS2ABCDEFGH12345678X" becomes "RS2A-BCDE-FGH1-2345-678X".
                    Type(f, "txtInputLicense", "RS2ABCDEFGH12345678X");
                    typed = UiRun.Find<TextBox>(f, "txtInputLicense").Text;
                    Click(f, "btnOK");
                })
                .Then(() => Click(UiRun.Open<MTLKeyInputForm>(), "btnCancel"));
            ui.Run(() =>
            {
                using (var f = new MTLKeyInputForm("ENU"))
                {
                    // The main form's static key check is attached as the form's check, the same
                    // one that decides what OK accepts.
                    f.CheckLicense += MTMainForm.CheckLicenseKey;
                    result = f.ShowDialog();
                }
            });
            Assert.True(okEnabled);
            Assert.Equal("RS2A-BCDE-FGH1-2345-678X", typed);
            Assert.Equal(new[] { "Please enter the serial number.", "The serial number is not valid." }, ui.Boxes);
            Assert.NotEqual(DialogResult.OK, result);
            // A refused serial stores nothing, so the stored key is still empty.
            Assert.Equal(string.Empty, MTLKeyInputForm.GetLicenseKey());
        }

        // ---- Help > Check for updates, against the update server stand-in ----

        sealed class UpdateSite : IDisposable
        {
            /// <summary>
            /// A new temporary folder for each instance, so sites of different tests never share
            /// files.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "mt-site-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The UpdateService folder beside the test binaries is deleted together with the site
            /// when this instance is disposed.
            /// </summary>
            readonly string serviceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateService");
            readonly System.Net.HttpListener http = new System.Net.HttpListener();

            public UpdateSite()
            {
                // The free port goes both to the script and to the listener, so the generated site
                // and the server agree.
                int port = ManagerToolFixture.FreePort();
                string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/UpdateServer/make-update-site.sh");
                // Runs the site-building script with bash, passing the site folder, the port and
                // the test binaries folder. The script path is resolved five levels above the
                // binaries folder.
                var run = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" \"" + Dir + "\" " + port + " \"" + AppDomain.CurrentDomain.BaseDirectory + "\"") { UseShellExecute = false });
                run.WaitForExit();
                // The site must have been generated without error before any request is served.
                Assert.Equal(0, run.ExitCode);
                // HttpListener prefixes must end with '/'; only the loopback address is served.
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Each request is answered in turn on this thread. A URL path maps to
                            // the file of the same relative path under Dir.
                            var ctx = http.GetContext();
                            string file = Path.Combine(Dir, ctx.Request.Url.AbsolutePath.TrimStart('/'));
                            if (File.Exists(file))
                            {
                                byte[] b = File.ReadAllBytes(file);
                                ctx.Response.ContentLength64 = b.Length;
                                ctx.Response.OutputStream.Write(b, 0, b.Length);
                            }
                            else ctx.Response.StatusCode = 404;
                            // Close sends the response and frees the context before the next
                            // GetContext.
                            ctx.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                http.Stop();
                Directory.Delete(Dir, true);
                Directory.Delete(serviceDir, true);
            }
        }

        [Fact]
        public void UpdateCheck_NewVersion_LicenceAgreed_Confirmed_Downloaded_CabinetExtracted()
        {
            // The extracted setup file's path: the temp folder, then the current program path's
            // file name without extension, then setup.exe. It is deleted first, so the final read
            // proves this run extracted it.
            string extracted = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(MTConfiguration.getCurrentPath()), "setup.exe");
            if (File.Exists(extracted)) File.Delete(extracted);
            // The update thread the dialog works with; it is stopped after the site is gone.
            var thread = new MTManagerToolUpdateThread("MTUpdateServiceDialogTest");
            string info = null, size = null;
            using (new UpdateSite())
            {
                MTUpdateServiceDialog dlg = null;
                // The confirmation page is expected before the licence page. dlg is assigned only
                // inside the body, and Shown returns null until then.
                var ui = new UiRun()
                    .When(() => Shown<MTUpdateConfirmUC>(dlg) != null, () =>
                    {
                        var uc = Shown<MTUpdateConfirmUC>(dlg);
                        info = UiRun.Find<TextBox>(uc, "txtView").Text;
                        // FileSize holds the question text with the size in it, as the assertion
                        // below shows.
                        size = uc.FileSize;
                        Click(uc, "btnYes");
                    })
                    .When(() => Shown<MTLicenseAgreementUC>(dlg) != null, () =>
                    {
                        var uc = Shown<MTLicenseAgreementUC>(dlg);
                        UiRun.Find<RadioButton>(uc, "rdoAgree").Checked = true;
                        Click(uc, "btnYes");
                    });
                // the installer started, the dialog closes itself (it may do so before a further step could look)
                ui.Run(() =>
                {
                    // No owner window is passed; the dialog shows itself modally on the UI thread.
                    using (dlg = new MTUpdateServiceDialog(thread)) dlg.ShowDialog(null);
                });
            }
            thread.stopAutoUpdate();
            Assert.Equal("Update server stand-in: release notes of ManagerTool_99.0.0.", info);
            Assert.Equal("Do you want to download the update (1 MB)?", size);
            // Only the start of the extracted file is compared, and the file must exist for
            // ReadAllText to succeed.
            Assert.StartsWith("#!/bin/sh\necho \"ManagerTool_99.0.0 installer (update server stand-in) $*\"", File.ReadAllText(extracted));
        }

        [Fact]
        public void UpdateCheck_NoNewVersion()
        {
            var thread = new MTManagerToolUpdateThread("MTUpdateServiceDialogTest");
            DialogResult result = DialogResult.Abort;
            string message = null;
            using (var site = new UpdateSite())
            {
                string list = Path.Combine(site.Dir, "software_update.xml");
                // the server's Manager Tool is the running one's version
                string running = string.Join(".", Application.ProductVersion.Split('.').Take(3));
                // The server's list now names the running version instead of 99.0.0, so there is
                // no newer version.
                File.WriteAllText(list, File.ReadAllText(list).Replace("version=\"99.0.0\"", "version=\"" + running + "\""));
                MTUpdateServiceDialog dlg = null;
                // the answer is shown (the dialog's Esc button set) once the check has ended
                var ui = new UiRun().When(() => dlg != null && dlg.CancelButton != null, () =>
                {
                    var uc = Shown<MTUpdateServiceMsgUC>(dlg);
                    message = uc.DlgMessage;
                    // The step clicks whichever of OK or Close the message control offers.
                    Click(uc, uc.Buttons == MTUpdateServiceMsgUC.UpdtSvcMsgFormButtons.OK ? "btnOK" : "btnClose");
                });
                ui.Run(() =>
                {
                    using (dlg = new MTUpdateServiceDialog(thread)) result = dlg.ShowDialog(null);
                });
            }
            thread.stopAutoUpdate();
            Assert.Equal("You have the latest version.\nThere is no newer version to update to.", message);
            // The result of ShowDialog is asserted to be None.
            Assert.Equal(DialogResult.None, result);
        }

        // ---- a module's Properties: its description (the update server stand-in's XML) ----

        [Fact]
        public void ModuleProperties_ShowTheModulesDescription()
        {
            var doc = new XmlDocument();
            // The module description is an XML document stored with a .txt extension in the site's
            // source folder.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/UpdateServer/site/software/ODMS_R6_DMTM_6.9.0.txt"));
            string[] texts = null;
            var ui = new UiRun().When(() => UiRun.Open<MTModulePropertyDialogForm>() != null, () =>
            {
                var d = UiRun.Open<MTModulePropertyDialogForm>();
                // Collected in this order: caption, name, version, size and description.
                texts = new[] { d.Text, UiRun.Find<Label>(d, "lblTxtName").Text, UiRun.Find<Label>(d, "lblTxtVersion").Text,
                    UiRun.Find<Label>(d, "lblTxtSize").Text, UiRun.Find<TextBox>(d, "txtView").Text };
                Click(d, "btnOK");
            });
            ui.Run(() =>
            {
                using (var dlg = new MTModulePropertyDialogForm(doc, "ENU"))
                {
                    // The shown values are set between construction and ShowDialog, and the labels
                    // display them as given.
                    dlg.strName = "ODMS R6 DM/TM";
                    dlg.strVersion = "6.9.0";
                    dlg.strSize = "12345";
                    dlg.ShowDialog();
                }
            });
            // The size is shown as the given string, without any formatting.
            Assert.Equal(new[] { "Properties", "ODMS R6 DM/TM", "6.9.0", "12345", "Update server stand-in: release notes of ODMS_R6_DMTM_6.9.0." }, texts);
        }

        // ---- Options > repositories > Add: MTRepositoryConfigForm ----

        /// <summary>The option dialog's Add with the given entries; the repositories it then lists and the messages shown.</summary>
        List<MTRepositorySetting> AddRepository(UiRun ui, int type, string name, string address, string port)
        {
            // Steps are appended to the caller's run, so the caller can read that run's Boxes
            // afterwards.
            List<MTRepositorySetting> listed = null;
            MTOptionForm options = null;
            MTRepositoryConfigForm config = null;
            // The assignments inside the conditions keep the forms found for the actions. The Add
            // handler is invoked directly on the option form.
            ui.When(() => (options = UiRun.Open<MTOptionForm>()) != null, () => Handler(options, "btnRepoAdd_Click"))
              .When(() => (config = UiRun.Open<MTRepositoryConfigForm>()) != null, () =>
              {
                  var f = config;
                  UiRun.Find<ComboBox>(f, "cboType").SelectedIndex = type;
                  Type(f, "txtName", name);
                  Type(f, "txtAddress", address);
                  Type(f, "txtPort", port);
                  Click(f, "btnOK");
                  // IsClickedOK stays false when OK refuses the input; Cancel then closes the form
                  // so the Add handler can continue.
                  if (!f.IsClickedOK) Click(f, "btnCancel");
              })
              // the Add handler has gone on past the form it disposes
              .When(() => config.IsDisposed, () =>
              {
                  listed = options.aryRepositories.Select(r => r.clsRepoSetting).ToList();
                  // The list is captured first, and setting DialogResult then ends the option
                  // form's loop so that show returns.
                  options.DialogResult = DialogResult.Cancel;
              });
            ui.Run(() =>
            {
                // The option form is given the configuration's current option object.
                using (var form = new MTOptionForm(null)) form.show(null, MTConfiguration.getInstance().clsOption, false);
            });
            return listed;
        }
            [Fact]
        public void RepositoryConfig_AddsAFolderAndAServiceRepository()
        {
            // The new folder is created under the fixture root, because the folder type is refused
            // for a path that does not exist.
            string folder = Path.Combine(fx.Root, "added-folder");
            Directory.CreateDirectory(folder);
            var ui = new UiRun();
            // Index 1 of the type list is the folder type, and an empty port is passed for it.
            var listed = AddRepository(ui, 1, "Added folder", folder, "");
            Assert.Empty(ui.Boxes);
            var added = listed.Single(r => r.strName == "Added folder");
            Assert.Equal(RepositoryType.ODMS, added.Type);
            Assert.Equal(folder, added.strFolder);
            // 600 is the interval the new folder entry gets, since the form sets none.
            Assert.Equal(600, added.Interval);

            ui = new UiRun();
            // Index 0 is the service type, pointed at the fixture's running service so the
            // server-response check succeeds.
            listed = AddRepository(ui, 0, "Added service", "127.0.0.1", fx.RsPort.ToString());
            Assert.Empty(ui.Boxes);
            added = listed.Single(r => r.strName == "Added service");
            Assert.Equal(RepositoryType.ODMS_Service, added.Type);
            Assert.Equal("127.0.0.1", added.strAddress);
            Assert.Equal(fx.RsPort, added.PortNumber);
            // New entries come after the fixture's "Folder" and "Service".
            Assert.Equal(new[] { "Folder", "Service", "Added service" }, listed.Select(r => r.strName));
        }

        // What OK refuses, each with its message; the list stays as it was.
        [Theory]
        [InlineData(0, "", "127.0.0.1", "port", "Please enter a repository name.")]
        [InlineData(0, "folder", "127.0.0.1", "port", "Repository name already exists.")]
        [InlineData(0, "New", "127.0.0.1", "80a", "Invalid port number.")]
        [InlineData(0, "New", "127.0.0.1", "", "Please enter a port number.")]
        [InlineData(0, "New", "127.0.0.1", "free", "Server does not respond.")]
        [InlineData(1, "New", "repo", "", "Repository path already exists.")]
        [InlineData(1, "New", "relative/path", "", "Cannot use a relative path.\nPlease enter a full path.")]
        [InlineData(1, "New", "missing", "", "Folder does not exist.")]
        public void RepositoryConfig_Checks(int type, string name, string address, string port, string message)
        {
            // Tokens in the data stand for values known only at run time: "port" is the fixture's
            // service port, "free" an unused port with nothing behind it, "repo" the fixture's
            // existing folder and "missing" a folder that does not exist.
            if (port == "port") port = fx.RsPort.ToString();
            if (port == "free") port = ManagerToolFixture.FreePort().ToString();
            if (address == "repo") address = fx.FolderRepo;
            if (address == "missing") address = Path.Combine(fx.Root, "missing");
            var ui = new UiRun();
            var listed = AddRepository(ui, type, name, address, port);
            Assert.Equal(new[] { message }, ui.Boxes.Select(b => b.Replace("\n", "\\n")).Select(b => b.Replace("\\n", "\n")));
            // A refused entry leaves only the fixture's two repositories listed.
            Assert.Equal(new[] { "Folder", "Service" }, listed.Select(r => r.strName));
        }

        // ---- a user's Properties (User task): the profile dialog through OptionDialogWrap.OptionBaseForm ----

        [Fact]
        public void ProfileDialog_EditsAUsersProperties()
        {
            // The fixture's folder repository and its authors' user manager are used.
            var repo = fx.Repo("Folder");
            var authors = repo.clsUserManagers[ManagerTool.Management.MTUserManagers.cAUTHORS_STR];
            // A random six-character login, plus a second login that is the same with "x"
            // appended; the second one is given to another user.
            string login = "pd" + Guid.NewGuid().ToString("N").Substring(0, 6), taken = login + "x";
            string profileName;
            // A default author profile is filled in with the second login and stored, so that
            // login is already taken.
            var other = authors.getDefaultProfile(string.Empty, ManagerTool.User.MTProfileClass.Type.User, out profileName);
            other.GetCfgIdAuthorIdentifier();
            other.SetUserProperty(new OptionDialog.UserProperty { UserName = taken }, ManagerTool.Common.Wrap.ProfileType.Author);
            authors.addUserProfile(other);

            // Builds the wrapper as the User task does: author profile type, the given state, the
            // repository's login-ID check and an access check that passes when
            // CheckRepositoryAccess returns 0.
            Func<ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm.ProfileState, ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm> wrap = state =>
            {
                // as the User task sets it up
                var w = new ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm();
                w.Set_Profile(ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm.ProfileType.Author);
                w.Set_ProfileState(state);
                w.SetEvent_CheckPropertyID((id, old, t, st) => MTUserForm.checkPropertyID(repo.clsUserManagers, authors.strTopGroupName, id, old, t));
                w.SetEvent_CheckRepositoryAccess(() => repo.CheckRepositoryAccess(repo.strRepositoryPath) == 0);
                return w;
            };
            // Fields[0] is the login ID and Fields[1] the first name; OK is then clicked.
            Action<string, string> enter = (id, first) =>
            {
                var f = UiRun.Open<OptionDialog.OptionBaseForm>();
                f.Fields[0].Text = id;
                f.Fields[1].Text = first;
                Click(f, "btnOK");
            };
            // New user: a login ID another user has is refused
            var op = authors.getDefaultProfile(string.Empty, ManagerTool.User.MTProfileClass.Type.User, out profileName);
            // The taken ID is refused with a box and the dialog stays open, so the Then step
            // retries with the free login.
            var ui = new UiRun()
                .When(() => UiRun.Open<OptionDialog.OptionBaseForm>() != null, () => enter(taken, "Dora"))
                .Then(() => enter(login, "Dora"));
            DialogResult result = DialogResult.None;
            // ShowDialog edits the profile it is given, and addUserProfile then stores that
            // profile.
            ui.Run(() => result = wrap(ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm.ProfileState.NewUser).ShowDialog(op, "ENU"));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(new[] { "\"" + taken + "\" is already used." }, ui.Boxes);
            var user = authors.addUserProfile(op);

            // Properties of that user: the first name changes
            op = authors.getProfile(user, true);
            string shownId = null;
            ui = new UiRun().When(() => UiRun.Open<OptionDialog.OptionBaseForm>() != null, () =>
            {
                shownId = UiRun.Open<OptionDialog.OptionBaseForm>().Fields[0].Text;
                enter(login, "Dorothy");
            });
            ui.Run(() => result = wrap(ManagerTool.Common.Wrap.OptionDialogWrap.OptionBaseForm.ProfileState.Profile).ShowDialog(op, "ENU"));
            // In the Profile state the dialog shows the existing login ID.
            Assert.Equal(login, shownId);
            authors.updateProfile(user, op);
            // The author profile is read back from the repository and matched by its login key, so
            // the check covers what was stored.
            var stored = repo.getProfileList(typeof(ManagerTool.User.MTUserProfile), ManagerTool.Management.MTUserManager.ManagerType.Authors,
                new List<ManagerTool.User.MTProfileClass>()).Single(p => p.getKeyStr() == login);
            Assert.Equal("Dorothy", ((ManagerTool.User.MTUserProfile)stored).clsUserIdentifier.strFirstName);
            // Both profiles are deleted, so the fixture repository is left as it was found.
            authors.deleteProfile(authors.getLoUserProfile(login));
            authors.deleteProfile(authors.getLoUserProfile(taken));
        }

        // ---- the progress dialog while a repository's folder is copied (Options: repository moved with its data) ----

        [Fact]
        public void ProgressDialog_CopiesARepository()
        {
            string from = Path.Combine(fx.Root, "copy-from"), to = Path.Combine(fx.Root, "copy-to");
            // A folder repository named "Copy" whose folder is copy-from.
            var repo = new MTRepositoryManager(new MTRepositorySetting { Type = RepositoryType.ODMS, strName = "Copy", strFolder = from });
            // Creates the repository's folder tree, which includes the Softwares folder written to
            // below.
            repo.createFolderTree2(from);
            File.WriteAllText(Path.Combine(from, "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine(from, "Softwares", "b.cab"), "b");
            // The number of files is the progress maximum, and the handler's count must reach it
            // exactly.
            int files = MTDirectory.GetFilesMostDeep(from).Length;
            int copied = 0;
            var shown = new List<string>();
            DialogResult result = DialogResult.None;
            // A run with no steps: the progress dialog closes by itself once its background work
            // ends.
            var ui = new UiRun();
            ui.Run(() =>
            {
                using (var frmProgress = new MTProgressDialog())
                {
                    frmProgress.TitleText = "System Configuration Program";
                    frmProgress.MaxValue = files;
                    EventHandler copyEvt = delegate
                    {
                        // Events raised on any thread other than the dialog's background thread
                        // are ignored, so only this move is counted.
                        if (frmProgress.BackGroundThread == Thread.CurrentThread)
                        {
                            frmProgress.NowValue = ++copied;
                            // For example, with three files the messages run from "Copying... 1 /
                            // 3" to "Copying... 3 / 3".
                            frmProgress.DlgMessage = string.Format("Copying... {0} / {1}", copied, frmProgress.MaxValue);
                            shown.Add(frmProgress.DlgMessage);
                        }
                    };
                    // FileCopyEvent is static, so the handler is removed in finally even if the
                    // dialog throws.
                    MTRepositoryManager.FileCopyEvent += copyEvt;
                    try
                    {
                        // The background work moves the repository from one path to the other,
                        // passing true for copying its data.
                        frmProgress.BackGroundAction = delegate { repo.changeRepositoryPath(from, to, true); };
                        result = frmProgress.ShowDialog();
                    }
                    finally { MTRepositoryManager.FileCopyEvent -= copyEvt; }
                }
            });
            Assert.Equal(DialogResult.Yes, result);
            Assert.Equal(files, copied);
            // The last message shows the full count over the maximum.
            Assert.Equal("Copying... " + files + " / " + files, shown.Last());
            Assert.Equal("<a/>", File.ReadAllText(Path.Combine(to, "a.xml")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(to, "Softwares", "b.cab")));
        }
            // ---- Software task > Custom: the MST customization wizard on a small MSI of an R6 folder repository ----

        static MTWizardBaseForm Page()
        {
            // Null until a wizard page is visible on this thread.
            return UiRun.Open<MTWizardBaseForm>();
        }

        [Fact]
        public void Wizard_RunsFromStartToEnd_PagesInOrder_HandingOnTheirValues()
        {
            var repo = fx.Repo("Folder");
            // the module's folder as the wizard names it (MONO_IOMAP takes its backslashes; wixl is given slashes)
            string dir = repo.strRepositoryPath + repo.GetWizardPaht("Software", null) + "ODMS_R6_WIZ" + "\\";
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(fx.Root, "a.txt"), "a");
            // A minimal package with two properties, one component with one file, and a parent
            // feature holding two child features.
            File.WriteAllText(Path.Combine(fx.Root, "p.wxs"),
                "<?xml version='1.0' encoding='utf-8'?><Wix xmlns='http://schemas.microsoft.com/wix/2006/wi'>" +
                "<Product Id='B1DF7A1C-B1D5-48C5-9380-966B2D5B82AA' Name='ODMS' Language='1033' Version='6.9.0' Manufacturer='M' UpgradeCode='12345678-1234-1234-1234-123456789012'>" +
                "<Package InstallerVersion='200' Compressed='yes'/><Media Id='1' Cabinet='a.cab' EmbedCab='yes'/>" +
                "<Property Id='DEFAULTINSTALLPATH' Value='C:\\ODMS'/><Property Id='DM' Value='INST'/>" +
                "<Directory Id='TARGETDIR' Name='SourceDir'><Directory Id='D' Name='T'>" +
                "<Component Id='C' Guid='12345678-1234-1234-1234-123456789013'><File Id='F' Source='a.txt'/></Component>" +
                "</Directory></Directory>" +
                "<Feature Id='DictationManagementSystem' Title='Dictation Management System' Level='1' Display='1'>" +
                "<Feature Id='DictationModule' Title='Dictation Module' Level='1' Display='2'><ComponentRef Id='C'/></Feature>" +
                "<Feature Id='TranscriptionModule' Title='Transcription Module' Level='1' Display='3'/></Feature></Product></Wix>");
            // wixl builds p.msi from the source in the fixture root, and is given the output path
            // with forward slashes.
            var wixl = Process.Start(new ProcessStartInfo("wixl", "-o \"" + (dir + "p.msi").Replace('\\', '/') + "\" p.wxs") { WorkingDirectory = fx.Root, UseShellExecute = false });
            wixl.WaitForExit();
            Assert.Equal(0, wixl.ExitCode);
            // Registered owner and organisation values, which the user-information page shows as
            // its defaults.
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                k.SetValue("RegisteredOwner", "Owner");
                k.SetValue("RegisteredOrganization", "Org");
            }

            var order = new List<string>();
            var values = new Dictionary<string, object>();
            // Condition factory: true while the visible page has the given form name.
            Func<string, Func<bool>> at = name => () => Page() != null && Page().Name == name;
            // Records the page's name, then moves on with its Next button.
            Action next = () => { order.Add(Page().Name); Page().btnNex.PerformClick(); };
            var ui = new UiRun()
                .When(at("MTWizardStart"), next)
                .When(at("MTWizard1"), next)
                .When(at("MTWizard2"), () => { values["mst"] = ((MTWizard2)Page()).MstFilePath; next(); })
                .When(at("MTWizard3"), () =>
                {
                    var w = (MTWizard3)Page();
                    // Defaults are read before the fields are overwritten.
                    values["defaults"] = new[] { w.UserName, w.Organization, w.Port };
                    values["labels"] = new[] { "lblTopname", "lblExp2", "lblExp3", "lblExp5", "lblExp6" }.Select(n => UiRun.Find<Label>(w, n).Text.Trim()).ToArray();
                    Type(w, "txtInp1", "Ann");
                    Type(w, "txtInp2", "Acme");
                    Type(w, "txtInp3", "lm.example");
                    Type(w, "txtInp4", "7000");
                    next();
                })
                .When(at("MTWizard4"), () =>
                {
                    var w = (MTWizard4)Page();
                    // Each feature as key=ImageIndex, sorted by key so the comparison does not
                    // depend on the collection's order.
                    values["features"] = w.NodeCol.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + ((TreeNode)w.NodeCol[k]).ImageIndex).ToArray();
                    next();
                })
                .When(at("MTWizard5"), () =>
                {
                    // an empty installation folder is refused with the folder message, and the page stays
                    var w = (MTWizard5)Page();
                    // The default path is kept, and Next is clicked directly so this refused try
                    // is not recorded. The message box opens inside this step and is answered by a
                    // tick, and the path is then restored.
                    values["path"] = w.Path;
                    Type(w, "txtInp1", "");
                    w.btnNex.PerformClick();
                    Type(w, "txtInp1", (string)values["path"]);
                    next();
                })
                // local profiles: the repository page is passed over, and Back from the last page comes back here
                .When(at("MTWizard6"), () => { UiRun.Find<RadioButton>(Page(), "rdoLocal").Checked = true; next(); })
                .When(at("MTWizard7"), () => { order.Add(Page().Name); Page().btnBak.PerformClick(); })
                .When(at("MTWizard6"), () => { UiRun.Find<RadioButton>(Page(), "rdoNet").Checked = true; next(); })
                .When(at("MTWizardRepository"), () =>
                {
                    // The repository page's own values are read before the service is chosen.
                    var w = (MTWizardRepository)Page();
                    values["repository"] = new[] { w.IsUseFolder.ToString(), w.RepositoryPath };
                    // the clients are to use the Repository Service
                    UiRun.Find<RadioButton>(w, "rdoUseService").Checked = true;
                    Type(w, "txtAddress", "127.0.0.1");
                    Type(w, "txtPort", fx.RsPort.ToString());
                    next();
                })
                .When(at("MTWizard7"), next)
                .When(at("MTWizardEnd"), () =>
                {
                    order.Add(Page().Name);
                    values["end"] = UiRun.Find<Label>(Page(), "lblExp2").Text;
                    // Earlier pages are still open on this thread, so the values handed on can be
                    // read from them; Single throws if any page exists twice.
                    var w3 = Application.OpenForms.OfType<MTWizard3>().Single();
                    values["handed"] = new[] { w3.UserName, w3.Organization, w3.LMAdress, w3.Port };
                    values["local"] = Application.OpenForms.OfType<MTWizard6>().Single().LocalNet;
                    var wr = Application.OpenForms.OfType<MTWizardRepository>().Single();
                    values["service"] = new[] { wr.IsUseFolder.ToString(), wr.RepositoryPath, wr.PortNumber };
                });
            var pages = new List<Form>();
            ui.Run(() =>
            {
                // StartWizard returns while its pages are non-modal, so Pump keeps the message
                // loop running until every step has run.
                var wizard = new MTCustomControl(repo);
                wizard.Package = null;
                wizard.Module = new ManagerTool.Module.MTMSIPackage { strFilename = "ODMS_R6_WIZ.cab" };
                wizard.RepositoryPath = repo.strRepositoryPath;
                wizard.Language = "ENU";
                wizard.StartWizard();
                ui.Pump();
                // Pages of this thread only, disposed here because nothing closes them otherwise.
                pages.AddRange(Application.OpenForms.OfType<MTWizardBaseForm>().Where(f => !f.InvokeRequired));
                foreach (Form f in pages) f.Dispose();
            });
            Assert.Equal(new[] { "MTWizardStart", "MTWizard1", "MTWizard2", "MTWizard3", "MTWizard4", "MTWizard5", "MTWizard6", "MTWizard7",
                "MTWizard6", "MTWizardRepository", "MTWizard7", "MTWizardEnd" }, order);
            // Ten distinct pages: Start, MTWizard1 to MTWizard7, the repository page and End;
            // MTWizard6 and MTWizard7 were each visited twice.
            Assert.Equal(10, pages.Count);
            Assert.Equal(dir + "p.mst", values["mst"]);
            // User name and organisation come from the registry values written above; the port
            // default is 6000.
            Assert.Equal(new[] { "Owner", "Org", "6000" }, values["defaults"]);
            Assert.Equal(new[] { "DictationManagementSystem=0", "DictationModule=0", "TranscriptionModule=1" }, values["features"]);
            Assert.Equal("C:\\ODMS", values["path"]);
            Assert.Equal(new[] { "User Information", "User name:", "Organization:", "Address:", "Port:" }, values["labels"]);
            // The empty installation folder is the only refusal in the whole run.
            Assert.Equal(new[] { "Please enter an installation folder." }, ui.Boxes);
            Assert.Equal(new[] { "True", repo.strRepositoryPath }, values["repository"]);
            Assert.Equal(new[] { "Ann", "Acme", "lm.example", "7000" }, values["handed"]);
            // LocalNet is false because network profiles were chosen on the second visit.
            Assert.Equal(false, values["local"]);
            Assert.Equal(new[] { "False", "127.0.0.1", fx.RsPort.ToString() }, values["service"]);
            // Finish on MTWizard7 saves the transform beside the package.
            Assert.Equal("The settings file has been saved.", values["end"]);
            // The transform file must exist beside the package.
            Assert.True(File.Exists(dir + "p.mst"));
        }
    }
}
