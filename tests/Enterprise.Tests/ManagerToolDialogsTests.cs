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
        readonly List<KeyValuePair<Func<bool>, Action>> steps = new List<KeyValuePair<Func<bool>, Action>>();
        readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        readonly Dictionary<Form, DialogResult> answered = new Dictionary<Form, DialogResult>();
        public readonly List<string> Boxes = new List<string>();
        Control pump;
        bool pending;

        public UiRun When(Func<bool> ready, Action act) { steps.Add(new KeyValuePair<Func<bool>, Action>(ready, act)); return this; }
        public UiRun Then(Action act) { return When(() => true, act); }
        public UiRun Answer(params DialogResult[] results) { foreach (var r in results) answers.Enqueue(r); return this; }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public void Run(Action body, int timeoutMs = 60000)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                pump = new Control();
                pump.CreateControl();
                var timer = new System.Windows.Forms.Timer { Interval = 40 };
                timer.Tick += (s, e) => Tick();
                timer.Start();
                try { body(); }
                catch (Exception e) { error = e; }
                finally { timer.Dispose(); pump.Dispose(); }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(timeoutMs), "the dialog hung; steps left: " + steps.Count + "; boxes: " + string.Join(" | ", Boxes));
            if (error != null) throw new Exception("UI thread failed", error);
            Assert.Empty(steps);
        }

        /// <summary>Lets non-modal windows live until every step has run.</summary>
        public void Pump()
        {
            for (int i = 0; i < 1500 && steps.Count > 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
        }

        void Tick()
        {
            List<Form> boxes = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList();
            foreach (Form box in boxes)
            {
                if (!answered.ContainsKey(box))
                {
                    Boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    var buttons = (Button[])box.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    DialogResult answer = answers.Count > 0 ? answers.Dequeue() : buttons.First(b => b != null).DialogResult;
                    answered[box] = answer;
                    buttons.First(b => b != null && b.DialogResult == answer).PerformClick();
                }
            }
            // A step runs from the message loop, not inside this tick: Mono fires no tick of a timer whose
            // tick runs, so a modal window the step opens would get no answers.
            // Nor while a message box is still open: the code that showed it goes on when it closes.
            if (!pending && boxes.Count == 0 && steps.Count > 0 && steps[0].Key())
            {
                Action act = steps[0].Value;
                steps.RemoveAt(0);
                pending = true;
                pump.BeginInvoke((MethodInvoker)delegate { pending = false; act(); });
            }
        }
    }

    [Collection("ManagerTool")]
    public class ManagerToolDialogsTests
    {
        const string UsersKey = @"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}";
        readonly ManagerToolFixture fx;
        public ManagerToolDialogsTests(ManagerToolFixture fixture) { fx = fixture; }

        static void Type(Control root, string name, string text) { UiRun.Find<Control>(root, name).Text = text; }
        static void Click(Control root, string name) { UiRun.Find<Button>(root, name).PerformClick(); }

        /// <summary>The application users as the main form's start reads them: Admin with a password, alice.</summary>
        static AppUserList SeedUsers()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            var list = new AppUserList(UsersKey + @"\ProgID");
            var admin = new AppUserInfo();
            admin.Set("Admin", "adm1n");
            Assert.True(list.Update("Admin", admin));
            var alice = new AppUserInfo();
            alice.Set("alice", "pass1");
            Assert.True(list.Add(alice));
            return new AppUserList(UsersKey + @"\ProgID");
        }

        // ---- login ----

        [Fact]
        public void Login_EmptyPasswordCannotBeSent_WrongOneIsRefused_RightOneLogsIn()
        {
            AppUserList users = SeedUsers();
            Assert.True(users.IsNeedAuth());
            bool enabledEmpty = true;
            DialogResult result = DialogResult.None;
            string who = null;
            var ui = new UiRun()
                .When(() => UiRun.Open<AppLoginDialog>() != null, () =>
                {
                    var d = UiRun.Open<AppLoginDialog>();
                    Type(d, "loginIDText", "alice");
                    enabledEmpty = UiRun.Find<Button>(d, "LoginButton").Enabled;
                    Type(d, "newPasswordText", "wrong");
                    Click(d, "LoginButton");
                })
                .Then(() =>
                {
                    var d = UiRun.Open<AppLoginDialog>();
                    Type(d, "newPasswordText", "pass1");
                    Click(d, "LoginButton");
                });
            ui.Run(() =>
            {
                using (var dlg = new AppLoginDialog(users))
                {
                    result = dlg.ShowDialog();
                    who = dlg.UserInfo.UserName;
                }
            });
            Assert.False(enabledEmpty);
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
                if (d.DialogResult == DialogResult.None) Click(d, "cancelButton");
            });
            ui.Run(() =>
            {
                using (var dlg = new AppLoginDialog(users))
                    if (dlg.ShowDialog() == DialogResult.OK) who = dlg.UserInfo.UserName;
            });
            Assert.Equal(loggedIn, who);
            Assert.Equal(message == null ? new string[0] : new[] { message }, ui.Boxes);
        }

        // ---- application users: Security > AppUserSettingDialog > LoginPasswordSettingDialog ----

        [Fact]
        public void AppUsers_AddedChangedAndRemoved()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(UsersKey, false);
            string loginAfter = null;
            Func<bool> passwordDialog = () => UiRun.Open<LoginPasswordSettingDialog>() != null;
            Action<string, string> enter = (id, pw) =>
            {
                var d = UiRun.Open<LoginPasswordSettingDialog>();
                if (id != null) Type(d, "loginIDText", id);
                Type(d, "newPasswordText", pw);
                Type(d, "confirmPasswordText", pw);
                Click(d, "OKButton");
            };
            Func<AppUserSettingDialog> main = () => UiRun.Open<AppUserSettingDialog>();
            Action<string> select = name => UiRun.Find<ListBox>(main(), "lstUsers").SelectedItem = name;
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
                    loginAfter = dlg.LoginUser;
                }
            });
            Assert.Equal(new[] { "Please set up the password.", "Are you sure you want to delete this user?" }, ui.Boxes);
            Assert.Equal("Admin", loginAfter);
            var users = new AppUserList(UsersKey + @"\ProgID");
            Assert.Equal(new[] { "Admin", "robert" }, users.QueryAllUsers().OrderBy(u => u));
            Assert.True(users.IsNeedAuth());
            Assert.True(users.LogonAuth("robert", "robpw"));
            Assert.True(users.LogonAuth("Admin", "adm1n"));
            Assert.False(users.LogonAuth("bob", "bobpw"));
        }

        // ---- CustomMessageBox ----

        [Fact]
        public void CustomMessageBox_ShowsItsTextsAndAnswersNo()
        {
            string[] texts = null;
            DialogResult result = DialogResult.None;
            var ui = new UiRun().When(() => UiRun.Open<CustomMessageBox>() != null, () =>
            {
                var box = UiRun.Open<CustomMessageBox>();
                texts = new[] { box.Text, UiRun.Find<Label>(box, "_lblMainMsg").Text, UiRun.Find<Label>(box, "_lblSubMsg").Text,
                    UiRun.Find<Button>(box, "_btnYes").Text, UiRun.Find<Button>(box, "_btnNo").Text };
                Click(box, "_btnNo");
            });
            ui.Run(() => result = CustomMessageBox.Show("Delete the user?", "alice", "Users"));
            Assert.Equal(new[] { "Users", "Delete the user?", "alice", "Yes", "No" }, texts);
            Assert.Equal(DialogResult.No, result);
        }
    }
}
