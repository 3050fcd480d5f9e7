/*
 * Drives the program's main window and its task menus end to end under xUnit. Each test builds the
 * main form by reflection just as its constructor would after the licence check, runs its body on
 * a dedicated STA thread, and answers modal dialogs in order from a list of callbacks that a
 * Windows Forms timer feeds. Private fields and methods are reached through helpers that walk base
 * types, and expected texts come from the glossary by ID. UpdateSite serves a generated update
 * site over HttpListener, and WithAddedMsi builds a package with wixl. The configuration file and
 * singleton, the repository managers and the update threads are reset after every run, and the
 * tests share the ManagerTool collection, so xUnit does not run them in parallel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using GlossaryLibrary;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.ManagerToolXML;
using ManagerTool.ManagerToolGUI;
using ManagerTool.ManagerToolGUI.UpdateService;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Update;
using ManagerTool.User;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The System Configuration Program's task jobs, each started from just behind the licence check: the main form is
    /// built as its constructor builds it after licenseCheck (which stays in force and is never passed), on the folder
    /// repository and the Repository Service of ManagerToolFixture. Every test runs on a UI thread of its own; the modal
    /// dialogs it opens are answered in turn (an unexpected one is cancelled and fails the test), so none can hang.
    /// </summary>
    [Collection("ManagerTool")]
    public class ManagerToolTasksTests
    {
        /// <summary>
        /// Instance, static, public and non-public together, so one lookup reaches private members;
        /// Type.GetField with these flags still skips private fields declared on a base class,
        /// which is why Field walks the base types itself.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// The collection fixture shared by every test here; it supplies the repositories named
        /// "Folder" and "Service" and the Repository Service's port.
        /// </summary>
        readonly ManagerToolFixture fx;
        public ManagerToolTasksTests(ManagerToolFixture fixture) { fx = fixture; }

        // ---- reflection and glossary helpers ----
        static FieldInfo Field(Type t, string name)
        {
            // Starts at the runtime type and climbs to object, so the first declaration found
            // wins: a field redeclared in a derived class is taken from there, not from its base.
            for (; t != null; t = t.BaseType) { var f = t.GetField(name, Any); if (f != null) return f; }
            // A renamed or missing field fails the test at once with its name, rather than as a
            // null read later.
            throw new MissingFieldException(name);
        }
        /// <summary>
        /// The cast is unchecked until run time: asking for the wrong T throws InvalidCastException
        /// here.
        /// </summary>
        static T Get<T>(object o, string name) { return (T)Field(o.GetType(), name).GetValue(o); }
        static void Set(object o, string name, object value) { Field(o.GetType(), name).SetValue(o, value); }
        static object Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                // Matches by name and argument count only, not by parameter types, so of two
                // overloads with the same arity whichever GetMethods lists first is called; null
                // arguments therefore never get in the way of the match.
                var m = t.GetMethods(Any).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                // An exception thrown inside the target comes back wrapped in
                // TargetInvocationException, so callers catch the wrapper, not the original type.
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(name);
        }
        static string Gloss(int id)
        {
            // A new glossary object per lookup, created for the program's glossary in the "ENU"
            // language, so assertions compare against the same texts the program shows rather than
            // hard-coded strings.
            api gloss = new OlyDataEscCodeCnv();
            gloss.OlyCreateGlossInstance("ManagerTool", "ENU");
            return gloss.GetDataString(id);
        }

        /// <summary>
        /// The main form as MTMainForm() leaves it when licenseCheck lets it on: the same steps in the same order
        /// (InitializeComponent, the glossary texts, then everything after the check), with no licence check made.
        /// </summary>
        static MTMainForm BehindTheLicenceCheck()
        {
            // GetUninitializedObject runs no constructor and no field initialiser, so the licence
            // check in MTMainForm() never runs and every field starts null, zero or false until
            // set below.
            var form = (MTMainForm)FormatterServices.GetUninitializedObject(typeof(MTMainForm));
            // Runs Form's own parameterless constructor on that bare object, so the base control
            // state the form relies on exists before any MTMainForm member is touched.
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            // MTMainForm's field initialisers
            Set(form, "_hstManageTaskList", new Dictionary<string, IMTManagerTask>());
            Set(form, "_aryTaskMenuControls", new Dictionary<string, ToolStripMenuItem>());
            Set(form, "_blnDispMode", true);
            Set(form, "_sizeWindowsFormSize", new Size(800, 600));
            Set(form, "_hstRepoProgressValue", new Dictionary<string, int>());
            Set(form, "_stpProgressBar", new ToolStripProgressBar());
            Set(form, "_stpRepoProgressBar", new ToolStripProgressBar());
            Set(form, "_stpLabel", new ToolStripLabel());
            Set(form, "objRepoProgressLock", new object());
            // Every non-public instance string field then starts empty instead of null, whatever
            // its declared initialiser.
            foreach (var f in typeof(MTMainForm).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)))
                f.SetValue(form, string.Empty);
            // Creates the controls that the rest of this file fetches by field name (the menus,
            // the task bar, the status strip).
            Call(form, "InitializeComponent");
            Get<StatusStrip>(form, "stpStatus").ImageList = Get<ImageList>(form, "imlStatusAnime");
            Call(form, "initTextByGloss");
            // licenseCheck() stands here. After it: no application login is set up, which the constructor takes
            // as the administrator; the repositories were read by the fixture as the constructor reads them.
            Assert.False(new AppUserList(@"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}\ProgID").IsNeedAuth());
            Set(form, "_appLoginUser", "Admin");
            // The order of these calls follows the constructor; CreateHandle comes before the
            // tasks and the timer thread are set up, so the form has a window handle by the time
            // they start.
            Call(form, "getAccessRepository");
            Call(form, "initializeFormLayout");
            Call(form, "CreateHandle");
            Call(form, "initialManagementTask");
            Call(form, "initialTimerThread");
            Call(form, "reflectWindowConfiguration", MTConfiguration.getInstance().clsWindow);
            // The first argument is passed as null; only the option configuration from the
            // singleton is handed over.
            Call(form, "reflectConfiguration", null, MTConfiguration.getInstance().clsOption);
            // Called as an event handler, with the form itself as sender and empty event
            // arguments.
            Call(form, "initMDIChild", form, EventArgs.Empty);
            return form;
        }

        /// <summary>Closes the program as File / Exit does, then gives the repositories fresh threads for the next start.</summary>
        void Exit(MTMainForm form)
        {
            // A form the test has already closed (the tray exit, an update that ended the program)
            // is not clicked again; the wait below still confirms it is disposed.
            if (!form.IsDisposed) Get<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick();
            // while a repository check runs, the program waits for it and closes when it ends
            Assert.True(WaitFor(() => form.IsDisposed), "the program did not end");
            // what a new process would start without: the update threads left registered, the flag of an update started
            MTMainForm.blnUpdate = false;
            MTUpdateManager updates = MTUpdateManager.getInstance();
            // A snapshot with ToList, because RemoveUpdateThread changes the dictionary being
            // walked, which would otherwise throw during enumeration.
            foreach (var thread in updates.hstUpdateThreads.ToList())
            {
                try { thread.Value.stopAutoUpdate(); }
                catch (ObjectDisposedException) { }     // disposed by an exit while a download ran
                updates.RemoveUpdateThread(thread.Key);
            }
            // Each repository manager loses its watch thread and is initialised again, and
            // Repository Service managers also set up their service connection again, so the next
            // test's main form starts from the state the fixture first left.
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                repo.clsRepoWatchThread = null;
                repo.Initialize();
                if (repo.emRepositoryType == RepositoryType.ODMS_Service) repo.InitialRepositoryService(false);
            }
        }

        /// <summary>
        /// Runs body with a main form just behind the licence check on a UI thread of its own, then exits the program.
        /// Each dialog that opens meanwhile goes to the next answer; the texts of all dialogs are returned.
        /// </summary>
        List<string> WithMainForm(Action<MTMainForm> body, params Action<Form>[] answers)
        {
            // the program saves its configuration (a machine-wide file) when it ends: put it back afterwards
            string confFile = MTManagerToolXML.convAbsoluteFilePath("ManagerToolCommonConfig.xml");
            // The file's bytes are taken before the run, or null when it does not exist yet; the
            // finally block then either writes them back or deletes what the run created.
            byte[] conf = File.Exists(confFile) ? File.ReadAllBytes(confFile) : null;
            try { return WithMainFormOnUiThread(body, answers); }
            finally
            {
                if (conf != null) File.WriteAllBytes(confFile, conf); else File.Delete(confFile);
                // The configuration singleton's static field is cleared, so no in-memory
                // configuration from this run, such as an option a test changed, carries into the
                // next one.
                typeof(MTConfiguration).GetField("_clsConfiguration", Any).SetValue(null, null);
                // getInstance is called again right after the reset and the new instance's package
                // last-update value is set to a fresh MTDTMClass.
                MTConfiguration.getInstance().clsOther.dtmPackageLastUpdate = new ManagerTool.Common.MTDTMClass();
            }
        }

        List<string> WithMainFormOnUiThread(Action<MTMainForm> body, Action<Form>[] answers)
        {
            // Filled on the UI thread in the order dialogs appear and read here only after Join,
            // so the caller sees every entry the UI thread added.
            var texts = new List<string>();
            Exception error = null;
            var ui = new Thread(() =>
            {
                // A dialog can still be visible on the next tick after it was answered; this set
                // makes sure each one is recorded and answered only once.
                var handled = new HashSet<Form>();
                int next = 0;
                // A Windows Forms timer created on the UI thread ticks on that thread, also inside
                // the nested message loop of a ShowDialog call; that is how dialogs get answered
                // while the body is blocked in one.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    // Taken with ToList because answering closes forms and can open new ones,
                    // which changes Application.OpenForms.
                    foreach (Form dlg in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                    {
                        handled.Add(dlg);
                        // Recorded before answering: texts keeps one entry per dialog, in the
                        // order they opened, which tests compare against glossary strings.
                        texts.Add(DialogText(dlg));
                        // answered from the message loop, not from this tick: an answer may open a dialog of its own
                        Action<Form> answer = next < answers.Length ? answers[next++]
                            : d => { texts.Add("unexpected"); d.DialogResult = DialogResult.Cancel; };
                        dlg.BeginInvoke((MethodInvoker)(() => answer(dlg)));
                    }
                };
                // Errors are kept, not thrown, on this thread: the body's error wins, an error
                // during Exit is reported only when the body passed, and a failure while building
                // the form is caught by the outer catch.
                try
                {
                    // the thread's message queue first: Mono keeps a timer started without one until some window is
                    // activated, on whatever thread that is
                    Application.DoEvents();
                    // Started before the form is built, so dialogs raised during start-up are
                    // answered too.
                    timer.Start();
                    MTMainForm form = BehindTheLicenceCheck();
                    // the repository watch would race the test's own changes (and say so in a dialog): held off here
                    foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager()) repo.clsRepoWatchThread.stopAutoUpdate();
                    // The body runs inside a try block of its own, so Exit still closes the
                    // program and resets the repositories when an assertion fails.
                    try { body(form); }
                    catch (Exception e) { error = e; }
                    try { Exit(form); }
                    catch (Exception e) { if (error == null) error = e; }
                }
                catch (Exception e) { error = e; }
                finally { timer.Dispose(); }
            });
            // Windows Forms needs a single-threaded apartment for drag-and-drop, clipboard and
            // common dialogs.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Two minutes for the whole run: a body stuck outside any dialog fails here instead of
            // blocking the test run.
            Assert.True(ui.Join(120000), "the UI thread hangs");
            // The UI thread's exception is rethrown on the test thread with its full text, stack
            // trace included, in the message.
            if (error != null) throw new Exception("UI thread: " + error, error);
            // Any dialog beyond the given answers was cancelled and noted as "unexpected"; for
            // example, two answers and three dialogs leave that mark and fail the test.
            Assert.DoesNotContain("unexpected", texts);
            return texts;
        }

        static string DialogText(Form dlg)
        {
            // The message text is read when the form carries this field; any other form is
            // identified by its caption, so texts holds message text for message boxes and titles
            // for other dialogs.
            FieldInfo f = dlg.GetType().GetField("msgbox_text", Any);   // Mono's MessageBox form
            return f != null ? (string)f.GetValue(dlg) : dlg.Text;
        }

        /// <summary>
        /// Setting DialogResult on a form shown modally closes it and makes ShowDialog return that
        /// result.
        /// </summary>
        static Action<Form> Answer(DialogResult result) { return dlg => dlg.DialogResult = result; }

        /// <summary>Pumps messages until cond holds (or 20 s pass).</summary>
        static bool WaitFor(Func<bool> cond)
        {
            // At most 400 rounds of pumping messages and sleeping 50 ms, about 20 seconds; the
            // condition is checked once more on return, so a last-moment success still counts.
            for (int i = 0; i < 400 && !cond(); i++) { Application.DoEvents(); Thread.Sleep(50); }
            return cond();
        }

        static T Task<T>(MTMainForm form) where T : class
        {
            // Single also fails the test when no task, or more than one task, of type T is
            // registered in the task list.
            return Get<Dictionary<string, IMTManagerTask>>(form, "_hstManageTaskList").Values.OfType<T>().Single();
        }

        /// <summary>Switches to the task as its task bar button does and runs an action as the Action menu does.</summary>
        static void Activate(MTMainForm form, IMTManagerTask task)
        {
            // Task bar buttons are keyed by the task name, so the click goes to the same handler a
            // user's click would reach.
            Get<ToolStrip>(form, "stpTaskBar").Items[task.strTaskName].PerformClick();
            Application.DoEvents();
        }
        static void Action(MTMainForm form, int glossId)
        {
            // Action menu items are named by their glossary text, so the ID resolves to the item's
            // name.
            string name = Gloss(glossId);
            ToolStripItem item = Get<ToolStripMenuItem>(form, "actionToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Single(i => i.Name == name);
            // Checked first, so a disabled action fails with its name rather than later through a
            // missing effect.
            Assert.True(item.Enabled, name + " is not enabled");
            item.PerformClick();
            Application.DoEvents();
        }
        /// <summary>What the user form drags (MTDragDropItem: a list item under a tree node, or a tree node).</summary>
        static object Drag(params object[] args)
        {
            // The drag item type is not public: it is found by name in the program's assembly, and
            // the constructor chosen depends on the arguments, either a list item with its tree
            // node and profile or a tree node alone.
            return Activator.CreateInstance(typeof(MTUserForm).Assembly.GetType("ManagerTool.ManagerToolGUI.MTDragDropItem"), args);
        }
        static DragDropEffects Effect(object drag, TreeNode target)
        {
            // The program's static dropEffect decides what a drop of the item on that node would
            // do; it is called without any mouse event.
            return (DragDropEffects)typeof(MTUserForm).GetMethod("dropEffect", Any).Invoke(null, new[] { drag, target });
        }
        /// <summary>The user list's row of a logon ID (group rows have no further columns).</summary>
        static ListViewItem Row(ListView list, string login)
        {
            // Group rows have a single column, so only rows with a second column, the logon ID,
            // are compared; Single fails when the user is missing or listed twice.
            return list.Items.Cast<ListViewItem>().Single(i => i.SubItems.Count > 1 && i.SubItems[1].Text == login);
        }
        /// <summary>
        /// hstActionList is keyed by the action's glossary text; blnEnable reflects the action
        /// state for the current selection.
        /// </summary>
        static bool Enabled(IMTManagerTask task, int glossId) { return task.hstActionList[Gloss(glossId)].blnEnable; }

        static TreeNode Node(TreeView tree, params string[] path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            // Follows node Names level by level from the roots: for example ("Folder", authors,
            // group) takes the root named "Folder", then its authors child, then the group node
            // under it; Single fails if a level lacks the name or holds it twice.
            foreach (string name in path) { node = nodes.Cast<TreeNode>().Single(n => n.Name == name); nodes = node.Nodes; }
            return node;
        }

        /// <summary>Selects the module list's row of a version, as a click does.</summary>
        static MTModule Select(ListView list, string version)
        {
            // Versions are in the third column; DoEvents lets the selection handlers update the
            // enabled actions before anyone reads them.
            ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == version);
            row.Selected = true;
            Application.DoEvents();
            return (MTModule)row.Tag;
        }
        static bool Becomes(MTModule module, MTModule.State state) { return WaitFor(() => module.intState == (int)state); }

        /// <summary>
        /// Six hex characters of a new GUID, used as a suffix so group and user names do not
        /// collide with earlier runs in the shared repositories.
        /// </summary>
        string Run() { return Guid.NewGuid().ToString("N").Substring(0, 6); }

        static MTGroupProfile NewGroup(MTUserManager mgr, string name)
        {
            string p;
            // The default group profile from the manager; the path returned through p is not used
            // here.
            var op = mgr.getDefaultProfile(string.Empty, MTProfileClass.Type.Group, out p);
            op.GetCfgIdAuthorIdentifier();
            // The identifier is read into its object, the group name is changed there and written
            // back before Save, so the saved profile carries the name.
            op.clsR6._clsCfgIdAuthorIdentifier.strGroupName = name;
            op.SetCfgIdAuthorIdentifier();
            op.Save();
            // The saved profile is registered with the manager, which returns the group profile
            // object the tests then use.
            return mgr.addGroupProfile(op);
        }
        static MTUserProfile NewUser(MTUserManager mgr, string login)
        {
            string p;
            var op = mgr.getDefaultProfile(string.Empty, MTProfileClass.Type.User, out p);
            op.GetCfgIdAuthorIdentifier();
            // The first name is "F" plus the logon ID, which the drop test expects in its
            // confirmation text.
            op.SetUserProperty(new OptionDialog.UserProperty { UserName = login, FirstName = "F" + login }, ManagerTool.Common.Wrap.ProfileType.Author);
            return mgr.addUserProfile(op);
        }

        // ================= the start and the main window =================

        [Fact]
        public void LicenceCheckRefusesTheTrialAndAWellFormedKey()
        {
            // the check itself, with the licence library stand-in (which always refuses): no stored key, so the trial
            // functions are asked (trial over), then the serial number dialog refuses a key and Cancel leaves no licence
            object mode = null;
            // The answers go to three dialogs in turn: the first is confirmed, the serial number
            // dialog gets a key, and the third answers the refusal that the dialog's OK opens.
            var texts = WithMainForm(form => mode = Call(form, "licenseCheck"),
                Answer(DialogResult.OK),
                dlg =>
                {
                    Get<TextBox>(dlg, "txtInputLicense").Text = "RS2A-0001-2345-6789-ABCD";
                    // PerformClick blocks inside the nested refusal message box until the timer
                    // answers it with the third answer; only after that does the dialog get
                    // Cancel.
                    Get<Button>(dlg, "btnOK").PerformClick();
                    dlg.DialogResult = DialogResult.Cancel;
                }, Answer(DialogResult.OK));
            // Call returns the boxed enum value, compared by its name.
            Assert.Equal("InvalidLicense", mode.ToString());
            Assert.Equal(new[] { Gloss(1415), Gloss(1407), Gloss(1411) }, texts);
        }

        [Fact]
        public void TasksAreJoinedSwitchedAndTheViewsToggle()
        {
            WithMainForm(form =>
            {
                ToolStrip taskBar = Get<ToolStrip>(form, "stpTaskBar");
                // Buttons are named by glossary text; the expected order is the order in which the
                // tasks were set up.
                Assert.Equal(new[] { Gloss(1037), Gloss(1038), Gloss(1039) },
                    taskBar.Items.OfType<ToolStripButton>().Select(b => b.Name).ToArray());
                foreach (IMTManagerTask task in new IMTManagerTask[] { Task<MTSoftwareForm>(form), Task<MTFirmwareForm>(form), Task<MTUserForm>(form) })
                {
                    Activate(form, task);
                    Assert.True(((ToolStripButton)taskBar.Items[task.strTaskName]).Checked);
                    Assert.True(((Form)task).Visible);
                    // the Action menu holds the task's actions
                    var names = Get<ToolStripMenuItem>(form, "actionToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Name);
                    // The menu must list exactly the task's visible actions other than separators,
                    // in the same order as hstActionList holds them.
                    Assert.Equal(task.hstActionList.Values.Where(a => a.blnVisible && !a.isSeparate()).Select(a => a.strActionName), names);
                }
                // After the last task is activated the first task's form is hidden, so only the
                // active task is on view.
                Assert.False(((Form)Task<MTSoftwareForm>(form)).Visible);
                foreach (var pair in new[] { Tuple.Create("toolBarToolStripMenuItem", "stpActionBar"), Tuple.Create("statusBarToolStripMenuItem", "stpStatus"), Tuple.Create("taskBarToolStripMenuItem", "stpTaskBar") })
                {
                    // Each view menu item hides its bar on the first click and shows it again on
                    // the second.
                    Get<ToolStripMenuItem>(form, pair.Item1).PerformClick();
                    Assert.False(Get<Control>(form, pair.Item2).Visible);
                    Get<ToolStripMenuItem>(form, pair.Item1).PerformClick();
                    Assert.True(Get<Control>(form, pair.Item2).Visible);
                }
            });
        }

        [Fact]
        public void TrayKeepsTheProgramAndExitEndsIt()
        {
            // Set on the singleton before the form is built, so the tray icon is set up;
            // WithMainForm's cleanup drops this change when it resets the singleton.
            MTConfiguration.getInstance().clsOption.intBackgroundRun = MTOptionConfiguration.BackGround.On;
            WithMainForm(form =>
                {
                    Assert.True(Get<NotifyIcon>(form, "ntfyTaskIcon").Visible, "tray icon");
                    form.Close();                           // the window's close button: only hidden, into the tray
                    Assert.False(form.Visible, "hidden");
                    Assert.False(form.IsDisposed, "kept");
                    // The tray icon's double-click handler is called directly, with left button
                    // and two clicks in its arguments.
                    Call(form, "ntfyTaskIcon_MouseDoubleClick", form, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    Assert.True(form.Visible, "shown again");
                    // The tray menu's exit; Exit in WithMainForm then finds the form disposed and
                    // does not click again.
                    Get<ToolStripMenuItem>(form, "titmExitToolStripMenuItem").PerformClick();
                    Assert.True(WaitFor(() => form.IsDisposed), "ended");
                    // After a real exit no repository has a watch thread left, and no update
                    // thread whose key starts with "Firmware" or "Software" is still registered.
                    Assert.All(MTRepositoryManagers.GetAllRepositoryManager(), r => Assert.Null(r.clsRepoWatchThread));
                    Assert.Empty(MTUpdateManager.getInstance().hstUpdateThreads.Keys.Where(k => k.StartsWith("Firmware") || k.StartsWith("Software")));
                });
        }

        [Fact]
        public void HelpSecurityAndCheckForUpdatesOpenTheirDialogs()
        {
            var texts = WithMainForm(form =>
            {
                // Three menu items, but only two dialogs are expected and cancelled; the third
                // item must open no modal form, or it would be counted as unexpected.
                Get<ToolStripMenuItem>(form, "SecuritytoolStripMenuItem2").PerformClick();
                Get<ToolStripMenuItem>(form, "checkForUpdatesToolStripMenuItem").PerformClick();
                Get<ToolStripMenuItem>(form, "contentsToolStripMenuItem").PerformClick();
            }, Answer(DialogResult.Cancel), Answer(DialogResult.Cancel));
            Assert.Equal(new[] { Gloss(1434), Gloss(1249) }, texts);
        }

        static T Shown<T>(Control root) where T : Control
        {
            // Depth first, returning the first visible control of type T; a control of type T that
            // is hidden is returned by the as-cast and then rejected, so its children are never
            // searched.
            return root.Controls.Cast<Control>().Select(c => c as T ?? Shown<T>(c)).FirstOrDefault(c => c != null && c.Visible);
        }

        [Fact]
        public void CheckForUpdatesDownloadNowStartsTheNewerManagerToolsSetup()
        {
            // the cabinet is unpacked into <temp>/<program name>; its setup.exe (the stand-in's) notes its start there
            string log = Path.Combine(Path.GetTempPath(), "ManagerTool", "setup.log");
            // An older log is deleted first, so the wait below sees only this run's setup.
            File.Delete(log);
            string error = null;
            List<string> texts;
            using (new UpdateSite())
            {
                texts = WithMainForm(form =>
                {
                    // The program ends itself for the update, so the body waits for disposal, and
                    // Exit later skips its click.
                    Get<ToolStripMenuItem>(form, "checkForUpdatesToolStripMenuItem").PerformClick();
                    Assert.True(WaitFor(() => form.IsDisposed), "the program did not end for its update");
                    Assert.True(WaitFor(() => File.Exists(log)), "the setup did not run");
                },
                dlg =>
                {
                    // The update dialog swaps user controls in place; each step waits until the
                    // next one is visible before pressing its buttons.
                    WaitFor(() => Shown<MTUpdateConfirmUC>(dlg) != null);                // a newer version: Download Now
                    UiRun.Find<Button>(Shown<MTUpdateConfirmUC>(dlg), "btnYes").PerformClick();
                    WaitFor(() => Shown<MTLicenseAgreementUC>(dlg) != null);
                    UiRun.Find<RadioButton>(Shown<MTLicenseAgreementUC>(dlg), "rdoAgree").Checked = true;
                    UiRun.Find<Button>(Shown<MTLicenseAgreementUC>(dlg), "btnYes").PerformClick();
                    WaitFor(() => !dlg.Visible || Shown<MTUpdateServiceMsgUC>(dlg) != null);
                    // A dialog still visible after the licence page shows a message page: its text
                    // is kept for the assertion below and the dialog is cancelled so the run can
                    // end.
                    if (dlg.Visible) { error = Shown<MTUpdateServiceMsgUC>(dlg).DlgMessage; dlg.DialogResult = DialogResult.Cancel; }
                });
            }
            Assert.Null(error);
            Assert.Equal(new[] { Gloss(1249) }, texts);
            // The log line holds the arguments the setup was started with, so this checks both
            // that it ran and how it was called.
            Assert.Equal("ManagerTool_99.0.0 installer (update server stand-in) /vDSSRESTART=SCP\n", File.ReadAllText(log));
        }

        [Fact]
        public void AboutShowsTheProgramsVersion()
        {
            // VersionForm reads the entry assembly, which only the program has: Help > About runs in an application
            // domain whose entry assembly ManagerTool.exe became (its Main ends at once: another instance holds the mutex)
            var held = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            // A thread of its own takes the named mutex and keeps it until done is set; a mutex
            // must be released by the thread that owns it, so ReleaseMutex runs there too.
            var owner = new Thread(() => { using (var m = new Mutex(true, MTMainForm.cAPP_NAME)) { held.Set(); done.WaitOne(); m.ReleaseMutex(); } });
            owner.Start();
            held.WaitOne();
            // The new application domain uses the current setup information, so it loads
            // assemblies from the same folder.
            AppDomain domain = AppDomain.CreateDomain("About", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Running the executable makes it that domain's entry assembly; with the mutex
                // already held, its start returns at once.
                domain.ExecuteAssembly(typeof(MTMainForm).Assembly.Location);
                // DoCallBack runs the static About inside the new domain; its results come back
                // through the domain's data store, since only serialisable values cross the
                // boundary.
                domain.DoCallBack(About);
                Assert.Equal(new[] { Gloss(1000), "Version 1.0.0.0" },
                    (string[])domain.GetData("about"));
            }
            finally { AppDomain.Unload(domain); done.Set(); owner.Join(); }
        }

        static void About()
        {
            // The same timer technique as WithMainFormOnUiThread, inside the other domain: every
            // visible modal form has its two labels stored under "about" and is then closed.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    AppDomain.CurrentDomain.SetData("about", new[] { Get<Label>(f, "_plblModule").Text, Get<Label>(f, "_plblVersion").Text });
                    f.Close();
                }
            };
            timer.Start();
            // An uninitialised main form is enough here: the click handler is called directly,
            // with no constructor run.
            var form = (MTMainForm)FormatterServices.GetUninitializedObject(typeof(MTMainForm));
            Call(form, "aboutManagerToolToolStripMenuItem_Click", form, EventArgs.Empty);
            timer.Dispose();
        }

        // ================= User task =================

        [Theory]
        [InlineData("Folder")]
        [InlineData("Service")]
        public void UserTaskMovesAndDeletesUsers(string repoName)
        {
            // Runs once for each repository kind; the run suffix keeps the group and the user
            // unique in the shared repository.
            var repo = fx.Repo(repoName);
            string run = Run(), group = "G" + run, login = "u" + run;
            WithMainForm(form =>
            {
                var authors = repo.clsUserManagers[MTUserManagers.cAUTHORS_STR];
                NewGroup(authors, group);
                NewUser(authors, login);
                MTUserForm users = Task<MTUserForm>(form);
                Activate(form, users);
                TreeView tree = Get<TreeView>(users, "treeUser");
                ListView list = Get<ListView>(users, "listUser");
                // Selecting the authors node fills the list with its users, so the row can be
                // selected next.
                tree.SelectedNode = Node(tree, repoName, MTUserManagers.cAUTHORS_STR);
                Row(list, login).Selected = true;
                Application.DoEvents();
                // The move dialog is answered by the first callback, the two deletes by the two
                // Yes answers, in this order.
                Action(form, 1020);                                   // Move to Group...
                Assert.Equal(group, authors.getLoUserProfile(login).clsUserIdentifier.strGroup);

                // The user now sits in the group, so it is selected again there before Delete.
                tree.SelectedNode = Node(tree, repoName, MTUserManagers.cAUTHORS_STR, group);
                Row(list, login).Selected = true;
                Application.DoEvents();
                Action(form, 1021);                                   // Delete
                Assert.Null(authors.getLoUserProfile(login));
                // Gone from the list view too, not only from the manager.
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.SubItems.Count > 1 && i.SubItems[1].Text == login);
                tree.SelectedNode = Node(tree, repoName, MTUserManagers.cAUTHORS_STR, group);
                Application.DoEvents();
                Action(form, 1021);                                   // Delete the group
                Assert.Null(authors.getLoGroupProfile(group));
            },
            dlg =>
            {
                // The move dialog holds a single tree; the group is chosen among the children of
                // its first root node, and the dialog's first button is pressed.
                var move = dlg.Controls.OfType<TreeView>().Single();
                move.SelectedNode = move.Nodes[0].Nodes[group];
                dlg.Controls.OfType<Button>().First().PerformClick();
            }, Answer(DialogResult.Yes), Answer(DialogResult.Yes));
        }

        /// <summary>Fills the profile dialog (the OptionDialog stand-in) and presses its OK.</summary>
        static Action<Form> Profile(params string[] fields)
        {
            return dlg =>
            {
                var profile = (OptionDialog.OptionBaseForm)dlg;
                // Field values go by position; a null entry leaves that field as it is, as in the
                // Profile step below, which changes only the first name.
                for (int i = 0; i < fields.Length; i++) if (fields[i] != null) profile.Fields[i].Text = fields[i];
                // The dialog's own OK button is clicked, so the dialog decides whether it closes.
                Get<Button>(dlg, "_btnOK").PerformClick();
            };
        }

        [Theory]
        [InlineData("Folder")]
        [InlineData("Service")]
        public void UserTaskCreatesEditsAndCopiesProfilesThroughTheProfileDialog(string repoName)
        {
            // Distinct names per run for the new group, the user, its copy and the user added in a
            // batch.
            string run = Run(), group = "P" + run, login = "p" + run, copy = "c" + run, multi = "m" + run;
            var authors = fx.Repo(repoName).clsUserManagers;
            var texts = WithMainForm(form =>
            {
                MTUserForm users = Task<MTUserForm>(form);
                Activate(form, users);
                TreeView tree = Get<TreeView>(users, "treeUser");
                ListView list = Get<ListView>(users, "listUser");
                var mgr = fx.Repo(repoName).clsUserManagers[MTUserManagers.cAUTHORS_STR];
                tree.SelectedNode = Node(tree, repoName, MTUserManagers.cAUTHORS_STR);
                Action(form, 1019);                                   // New Group
                Assert.NotNull(mgr.getLoGroupProfile(group));
                tree.SelectedNode = Node(tree, repoName, MTUserManagers.cAUTHORS_STR, group);
                Action(form, 1018);                                   // New User, in the group
                Assert.Equal(group, mgr.getLoUserProfile(login).clsUserIdentifier.strGroup);
                // Answers, in order: the group dialog, the user dialog, this repeated user
                // (filled, its OK opens the refusal answered with OK, then cancelled), the profile
                // edit, the copy, the batch grid; so the refusal's text is texts[3].
                Action(form, 1018);                                   // the same logon ID again: refused, cancelled
                Row(list, login).Selected = true;
                Application.DoEvents();
                Action(form, 1022);                                   // Profile
                // The profile dialog's answer changed only the first name field.
                Assert.Equal("Changed", mgr.getLoUserProfile(login).clsUserIdentifier.strFirstName);
                Row(list, login).Selected = true;
                Application.DoEvents();
                Action(form, 1352);                                   // Copy
                // A copy made while the group is selected lands in that group.
                Assert.Equal(group, mgr.getLoUserProfile(copy).clsUserIdentifier.strGroup);
                Action(form, 1428);                                   // Add Multiple Users
                Assert.Equal(group, mgr.getLoUserProfile(multi).clsUserIdentifier.strGroup);
                // Everything created here is deleted, so later tests on the same repository start
                // without it.
                foreach (string u in new[] { login, copy, multi }) mgr.deleteProfile(mgr.getLoUserProfile(u));
                mgr.deleteProfile(mgr.getLoGroupProfile(group));
            },
            Profile(group, "notes"), Profile(login, "First"),
            dlg => { Profile(login)(dlg); dlg.DialogResult = DialogResult.Cancel; }, Answer(DialogResult.OK),
            Profile(null, "Changed"), Profile(copy),
            dlg => { ((OptionDialog.OptionBaseForm)dlg).UserGrid.Rows.Add(multi, "Multi"); Get<Button>(dlg, "_btnOK").PerformClick(); });
            // Index 3 is the message box the duplicate logon ID opened, after the group, user and
            // repeated-user dialogs.
            Assert.Equal("\"" + login + "\" is already used.", texts[3]);
        }

        [Fact]
        public void UserTaskNewUserOnTheFolderRepositoryIsFoundOnceAtRefresh()
        {
            // The working folder is created if missing, and its current files are listed, to show
            // that New User leaves nothing behind in it.
            string login = "r" + Run(), scp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SCPProfile")).FullName;
            string[] copies = Directory.GetFiles(scp);
            var repo = fx.Repo("Folder");
            WithMainForm(form =>
            {
                MTUserForm users = Task<MTUserForm>(form);
                Activate(form, users);
                TreeView tree = Get<TreeView>(users, "treeUser");
                ListView list = Get<ListView>(users, "listUser");
                tree.SelectedNode = Node(tree, "Folder", MTUserManagers.cAUTHORS_STR);
                Action(form, 1018);                                   // New User
                Assert.Equal(copies, Directory.GetFiles(scp));        // no working copy left behind
                Action(form, 1406);                                   // Refresh: no "found twice"
                // The row's profile names the repository's own file; deleting it makes the next
                // Refresh drop the user, and Row's Single has already shown the user is listed
                // once.
                File.Delete(((MTUserProfile)Row(list, login).Tag).strFileName);   // one entry, naming the repository's file
                Action(form, 1406);                                   // still re-read: the deleted file's user goes
                Assert.True(repo.blnAvailable);
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.SubItems.Count > 1 && i.SubItems[1].Text == login);
            }, Profile(login, "First"));
        }

        [Fact]
        public void UserTaskDropCopiesAUserToTheOtherRepository()
        {
            string login = "d" + Run();
            var texts = WithMainForm(form =>
            {
                NewUser(fx.Repo("Folder").clsUserManagers[MTUserManagers.cAUTHORS_STR], login);
                MTUserForm users = Task<MTUserForm>(form);
                Activate(form, users);
                TreeView tree = Get<TreeView>(users, "treeUser");
                ListView list = Get<ListView>(users, "listUser");
                tree.SelectedNode = Node(tree, "Folder", MTUserManagers.cAUTHORS_STR);
                ListViewItem item = Row(list, login);
                var drag = Drag(item, tree.SelectedNode, (MTUserProfile)item.Tag);
                // dropItem is given the drag item, the Service authors node and true; the single
                // Yes answer confirms the copy, and the method must report success.
                Assert.True((bool)Call(users, "dropItem", drag, Node(tree, "Service", MTUserManagers.cAUTHORS_STR), true));
                Assert.NotNull(fx.Repo("Service").clsUserManagers[MTUserManagers.cAUTHORS_STR].getLoUserProfile(login));
            }, Answer(DialogResult.Yes));
            // The confirmation text is the glossary format filled with the user's first name and a
            // second glossary string.
            Assert.Equal(string.Format(Gloss(1402), "F" + login, Gloss(1040)), texts.Single());
        }

        [Fact]
        public void UserTaskDropTargetsAndActionsFollowTheSelection()
        {
            string run = Run(), group = "T" + run, login = "t" + run, transcriptionist = "s" + run;
            WithMainForm(form =>
            {
                var authors = fx.Repo("Folder").clsUserManagers[MTUserManagers.cAUTHORS_STR];
                NewGroup(authors, group);
                NewUser(authors, login);
                MTUserForm users = Task<MTUserForm>(form);
                Activate(form, users);
                TreeView tree = Get<TreeView>(users, "treeUser");
                ListView list = Get<ListView>(users, "listUser");

                tree.SelectedNode = Node(tree, "Folder");
                // A repository node itself offers no new user; the authors node below it offers
                // new user and new group.
                Assert.False(Enabled(users, 1018));                   // no user on a repository node
                tree.SelectedNode = Node(tree, "Folder", MTUserManagers.cAUTHORS_STR);
                Assert.True(Enabled(users, 1018) && Enabled(users, 1019));
                Assert.False(Enabled(users, 1020) || Enabled(users, 1021) || Enabled(users, 1022));
                ListViewItem item = Row(list, login);
                item.Selected = true;
                Application.DoEvents();
                Assert.True(Enabled(users, 1020) && Enabled(users, 1021) && Enabled(users, 1022) && Enabled(users, 1352));
                list.Items.Cast<ListViewItem>().Single(i => i.Text == group).Selected = true;
                Application.DoEvents();
                // A group row selected along with a user turns off the move and profile actions.
                Assert.False(Enabled(users, 1020) || Enabled(users, 1022));   // a group among the selection: no move, no profile
                tree.SelectedNode = Node(tree, "Folder", MTUserManagers.cAUTHORS_STR, group);
                Assert.False(Enabled(users, 1019));                   // no group inside a group

                tree.SelectedNode = Node(tree, "Folder", MTUserManagers.cAUTHORS_STR);
                item = Row(list, login);
                var drag = Drag(item, tree.SelectedNode, (MTUserProfile)item.Tag);
                // Every drop target below is judged for the same dragged user row.
                Func<TreeNode, DragDropEffects> effect = n => Effect(drag, n);
                Assert.Equal(DragDropEffects.Move, effect(Node(tree, "Folder", MTUserManagers.cAUTHORS_STR, group)));
                Assert.Equal(DragDropEffects.Move, effect(Node(tree, "Service", MTUserManagers.cAUTHORS_STR)));
                Assert.Equal(DragDropEffects.None, effect(Node(tree, "Folder", MTUserManagers.cTRANSRS_STR)));   // other role
                Assert.Equal(DragDropEffects.None, effect(Node(tree, "Folder")));                                  // already ungrouped there
                Assert.Equal(DragDropEffects.None, effect(Node(tree, "Service")));                                 // a service repository node
                // groups: only a Repository Service's group is taken to another repository, never within its own
                var serviceAuthors = fx.Repo("Service").clsUserManagers[MTUserManagers.cAUTHORS_STR];
                // A group of the same name is made on the Repository Service and the tree is
                // refreshed so its node exists.
                NewGroup(serviceAuthors, group);
                Call(users, "refreshAll");
                var serviceGroup = Drag(Node(tree, "Service", MTUserManagers.cAUTHORS_STR, group));
                Assert.Equal(DragDropEffects.Move, Effect(serviceGroup, Node(tree, "Folder", MTUserManagers.cAUTHORS_STR)));
                Assert.Equal(DragDropEffects.None, Effect(serviceGroup, Node(tree, "Service", MTUserManagers.cAUTHORS_STR)));
                Assert.Equal(DragDropEffects.None, Effect(Drag(Node(tree, "Folder", MTUserManagers.cAUTHORS_STR, group)), Node(tree, "Service", MTUserManagers.cAUTHORS_STR)));
                serviceAuthors.deleteProfile(serviceAuthors.getLoGroupProfile(group));
                // The users and groups made here are removed from both repositories so other tests
                // do not find them.
                authors.deleteProfile(authors.getLoUserProfile(login));
                authors.deleteProfile(authors.getLoGroupProfile(group));
            });
        }

        // ================= Options =================

        [Fact]
        public void OptionsAreCheckedAndSaved()
        {
            // The same singleton that the program's options dialog writes to, read back after the
            // dialog closes.
            var conf = MTConfiguration.getInstance();
            var texts = WithMainForm(form =>
            {
                Get<ToolStripMenuItem>(form, "optionsToolStripMenuItem").PerformClick();
                // The values the last OK accepted, read from the configuration.
                Assert.Equal(new TimeSpan(4, 30, 0), conf.clsOption.timPackageUpdateStartTime.tmsValue);
                Assert.Equal(MTOptionConfiguration.NetworkProxy.UserSetting, conf.clsOption.intNetProxyType);
                Assert.Equal(8080, conf.clsOption.intNetPortNum);
            },
            dlg =>
            {
                Get<RadioButton>(dlg, "rdoProxyManual").Checked = true;
                Get<TextBox>(dlg, "txtProxyAddress").Text = "127.0.0.1";
                // 70000 is above the highest TCP port, 65535, so the first OK shows a refusal.
                Get<TextBox>(dlg, "txtProxyPort").Text = "70000";
                // 25:99 is no time of day; it is refused after the port has been corrected.
                Get<TextBox>(dlg, "txtDownloadStart").Text = "25:99";
                Button ok = Get<Button>(dlg, "btnOK");
                ok.PerformClick();                                                      // port refused
                Get<TextBox>(dlg, "txtProxyPort").Text = "8080";
                ok.PerformClick();                                                      // start time refused
                Get<TextBox>(dlg, "txtDownloadStart").Text = "4:30";
                ok.PerformClick();
            }, Answer(DialogResult.OK), Answer(DialogResult.OK));
            // The options dialog's own title, then the two refusals in the order the OK clicks
            // raised them.
            Assert.Equal(new[] { Gloss(1095), Gloss(1165), Gloss(1238) }, texts);
        }

        // ================= Firmware and Software tasks =================

        /// <summary>
        /// The update server stand-in (stubs/UpdateServer) served on a free port, and the olservice.dat that points the
        /// program at it in the UpdateService folder beside the program (its path taken for a folder of this test).
        /// </summary>
        sealed class UpdateSite : IDisposable
        {
            readonly HttpListener http = new HttpListener();
            readonly string dir = Path.Combine(Path.GetTempPath(), "mt-site-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The program's static executable path, which the constructor swaps and Dispose puts
            /// back.
            /// </summary>
            readonly FieldInfo exePath = typeof(MTConfiguration).GetField("_strCurExeFullPath", Any);
            readonly object oldExePath;
            /// <summary>
            /// Every request path in arrival order; it is locked on write because the listener
            /// thread adds to it.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>While set, module files are not answered (a download stays running).</summary>
            public volatile bool Hold;

            public UpdateSite()
            {
                // Climbs up from the test output folder until the folder holding the update site
                // script is found.
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "stubs/UpdateServer/make-update-site.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
                int port = ManagerToolFixture.FreePort();
                var make = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash",
                    "\"" + Path.Combine(root, "stubs/UpdateServer/make-update-site.sh") + "\" \"" + dir + "/site\" " + port + " \"" + dir + "/program\"")
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // Standard output is read to its end before WaitForExit, so the script cannot
                // block on a full pipe.
                make.StandardOutput.ReadToEnd();
                make.WaitForExit();
                Assert.Equal(0, make.ExitCode);
                oldExePath = exePath.GetValue(null);
                // The program now takes its own location to be in the generated program folder,
                // where the script put the service file naming this server.
                exePath.SetValue(null, Path.Combine(dir, "program", "ManagerTool.exe"));
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                new Thread(() =>
                {
                    while (http.IsListening)
                    {
                        try
                        {
                            HttpListenerContext ctx = http.GetContext(); lock (Requests) Requests.Add(ctx.Request.Url.AbsolutePath);
                            // The URL path is unescaped and mapped under the site folder; a file
                            // that is not there gets 404.
                            string file = Path.Combine(dir, "site", Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
                            if (File.Exists(file))
                            {
                                while (Hold && !file.EndsWith(".xml")) Thread.Sleep(50);
                                byte[] b = File.ReadAllBytes(file);
                                ctx.Response.ContentLength64 = b.Length;
                                // HEAD requests get the length only, with no body.
                                if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(b, 0, b.Length);
                            }
                            else ctx.Response.StatusCode = 404;
                            ctx.Response.Close();
                        }
                        catch (Exception) { }   // a client gone, or stopped
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // Stopping the listener ends the serving thread; the executable path is put back
                // before the folder is removed.
                http.Stop();
                exePath.SetValue(null, oldExePath);
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        /// <summary>Download (action downloadId) of a version the server holds back, then Cancel: the module is as before.</summary>
        static void DownloadAndCancel(MTMainForm form, UpdateSite site, ListView list, string version, int downloadId)
        {
            MTModule module = Select(list, version);
            // Set before the download starts, so the module reaches the downloading state and
            // stays there.
            site.Hold = true;
            Action(form, downloadId);
            Assert.True(Becomes(module, MTModule.State.stateDownloadNow));
            Select(list, version);
            // The row is selected again first, so Cancel Download applies to that module.
            Action(form, 1234);                                       // Cancel Download
            // After Cancel the module is back in its not-downloaded state, the state it had
            // before.
            Assert.True(Becomes(module, MTModule.State.stateNonDownload));
            site.Hold = false;
        }

        [Fact]
        public void FirmwareTaskChecksTheUpdateServer()
        {
            using (new UpdateSite())
            {
                WithMainForm(form =>
                {
                    MTFirmwareForm firmware = Task<MTFirmwareForm>(form);
                    Activate(form, firmware);
                    TreeView tree = Get<TreeView>(firmware, "treePackage");
                    ListView list = Get<ListView>(firmware, "listModule");
                    // on the Repository Service (the core tests check the folder repository's first download)
                    tree.SelectedNode = Node(tree, "Service", "DS-7000");
                    // Refresh brings in the server's module list; the node is selected again
                    // before the rows are read.
                    Action(form, 1030);                               // Refresh: the update server's list comes in
                    tree.SelectedNode = Node(tree, "Service", "DS-7000");
                    ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "2.1.0");
                    row.Selected = true;
                    Application.DoEvents();
                    MTModule module = (MTModule)row.Tag;
                    // Published on the server but not in the repository, so its state is not
                    // downloaded.
                    Assert.Equal((int)MTModule.State.stateNonDownload, module.intState);
                    Assert.True(Enabled(firmware, 1031));             // published, not downloaded: Download offered,
                    Assert.False(Enabled(firmware, 1029));            // nothing to remove
                });
            }
        }

        [Fact]
        public void SoftwareTaskChecksTheUpdateServerAndCancelsADownload()
        {
            using (var site = new UpdateSite())
            {
                WithMainForm(form =>
                {
                    MTSoftwareForm software = Task<MTSoftwareForm>(form);
                    Activate(form, software);
                    TreeView tree = Get<TreeView>(software, "treePackage");
                    ListView list = Get<ListView>(software, "listModule");
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    Action(form, 1025);                               // Refresh
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "6.9.0");
                    row.Selected = true;
                    Application.DoEvents();
                    Assert.True(Enabled(software, 1026));             // Download offered
                    // Before a download, neither removing nor customising the module is enabled.
                    Assert.False(Enabled(software, 1024) || Enabled(software, 1027));   // nothing to remove or customise yet
                    DownloadAndCancel(form, site, list, "6.9.0", 1026);
                });
            }
        }

        [Fact]
        public void FirmwareTaskDownloadsCancelsAndExitCancelsARunningDownload()
        {
            MTRepositoryManager repo = fx.Repo("Service");
            using (var site = new UpdateSite())
            {
                var texts = WithMainForm(form =>
                {
                    MTFirmwareForm firmware = Task<MTFirmwareForm>(form);
                    Activate(form, firmware);
                    TreeView tree = Get<TreeView>(firmware, "treePackage");
                    ListView list = Get<ListView>(firmware, "listModule");
                    tree.SelectedNode = Node(tree, "Service", "DS-3500");
                    Action(form, 1030);                               // Refresh
                    tree.SelectedNode = Node(tree, "Service", "DS-3500");
                    // A held download is cancelled first, then the same version is downloaded to
                    // the end.
                    DownloadAndCancel(form, site, list, "1.5.0", 1031);
                    MTModule module = Select(list, "1.5.0");
                    Action(form, 1031);                               // downloaded to the end
                    Assert.True(Becomes(module, MTModule.State.stateDownloadSuccessNonChoice));
                    // The finished download is in the repository's firmware folder.
                    Assert.True(File.Exists(Path.Combine(repo.strRepositoryPath, "Firmwares", "DS3500_1.5.0.exe")));
                    // still running when the program ends: Exit asks, then cancels it
                    tree.SelectedNode = Node(tree, "Service", "DS-7000");
                    module = Select(list, "2.1.0");
                    site.Hold = true;
                    Action(form, 1031);
                    // Left downloading while Hold is set; the program's exit then asks its
                    // question, which the single Yes answers.
                    Assert.True(Becomes(module, MTModule.State.stateDownloadNow));
                }, Answer(DialogResult.Yes));
                // Cleared only after the program has ended, so no module request stays waiting in
                // the listener thread.
                site.Hold = false;
                Assert.Equal(new[] { Gloss(1184) }, texts);
                // The exit cancelled the download, so the repository's package list shows the
                // module as not downloaded again.
                Assert.Equal((int)MTModule.State.stateNonDownload,
                    ((MTPackage)repo.clsMTFirmwareManager.hstPackageList["DS-7000"]).getModule(m => m.strVersion == "2.1.0").intState);
            }
        }

        /// <summary>
        /// Runs body with a tiny package LM_&lt;version&gt;.msi made with msitools' wixl (its AppPackageInfo as the software
        /// manager reads it; the ODMS product code, features and install folder as the custom installation wizard reads them),
        /// added with the Software task's Add... on the folder repository's License Manager.
        /// </summary>
        void WithAddedMsi(string version, Action<MTMainForm, MTSoftwareForm> body)
        {
            // A folder unique to this run holds the payload file, the source and the built
            // package.
            string dir = Path.Combine(Path.GetTempPath(), "mt-msi-" + Run()), msi = Path.Combine(dir, "LM_" + version + ".msi");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            // The source's properties include AppPackageInfo and the install folder, and the
            // nested features hold the component, as the summary describes.
            File.WriteAllText(Path.Combine(dir, "p.wxs"), "<Wix xmlns='http://schemas.microsoft.com/wix/2006/wi'>" +
                "<Product Id='B1DF7A1C-B1D5-48C5-9380-966B2D5B82AA' Name='LM' Language='1033' Version='" + version + "' Manufacturer='M' UpgradeCode='12345678-1234-1234-1234-123456789012'>" +
                "<Package InstallerVersion='200' Compressed='yes'/><Media Id='1' Cabinet='a.cab' EmbedCab='yes'/>" +
                "<Property Id='AppPackageInfo' Value='package=Dictation Management System R6,module=License Manager,filename=LM_" + version + ".msi,type=msi,pubuser=a'/>" +
                "<Property Id='DEFAULTINSTALLPATH' Value='C:\\LM'/>" +
                "<Directory Id='TARGETDIR' Name='SourceDir'><Component Id='C' Guid='12345678-1234-1234-1234-123456789013'><File Id='F' Source='a.txt'/></Component></Directory>" +
                "<Feature Id='DictationManagementSystem' Level='1'><Feature Id='DictationModule' Level='1'><ComponentRef Id='C'/></Feature>" +
                "<Feature Id='TranscriptionModule' Level='1'/></Feature></Product></Wix>");
            // wixl builds the source in that folder; a non-zero exit code fails the test before
            // the program starts.
            var wixl = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("wixl", "-o \"" + msi + "\" p.wxs") { WorkingDirectory = dir, UseShellExecute = false });
            wixl.WaitForExit();
            Assert.Equal(0, wixl.ExitCode);
            // Mono's file dialog opens in the folder it saved last (~/.mono/mwf_config) and hangs when that folder
            // is gone: it opens in the package's folder here, and keeps no folder after.
            Type config = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig");
            // Mono keeps its configuration in the class MWFConfig, which is not public; setting
            // the file dialog's last folder makes the dialog open in the package's folder.
            config.GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", dir });
            try
            {
                WithMainForm(form =>
                {
                    MTSoftwareForm software = Task<MTSoftwareForm>(form);
                    Activate(form, software);
                    TreeView tree = Get<TreeView>(software, "treePackage");
                    tree.SelectedNode = Node(tree, "Folder", "License Manager");
                    Action(form, 1023);                               // Add...
                    body(form, software);
                },
                dlg =>                                                // the file dialog: the file's name, then Open
                {
                    // All descendants of a control, depth first, so the file name box and the Open
                    // button are found however deeply they are nested.
                    Func<Control, IEnumerable<Control>> all = null;
                    all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
                    all(dlg).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = msi;
                    // The "&" of a keyboard mnemonic is removed before the Open caption is
                    // compared.
                    all(dlg).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                });
            }
            finally
            {
                // The last folder is removed and the configuration written back, so no later
                // dialog opens in the deleted folder.
                config.GetMethod("RemoveClassValue").Invoke(null, new object[] { "FileDialog", "LastFolder" });
                config.GetMethod("Flush").Invoke(null, null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SoftwareTaskAddsAnMsiPackage()
        {
            MTRepositoryManager repo = fx.Repo("Folder");
            WithAddedMsi("6.4.1", (form, software) =>
            {
                // A package added from a file counts as downloaded at once.
                Assert.Equal((int)MTModule.State.stateDownloadSuccessNonChoice, Select(Get<ListView>(software, "listModule"), "6.4.1").intState);
                Assert.True(File.Exists(Path.Combine(repo.strRepositoryPath, "Softwares", "LM_6.4.1.msi")));
            });
        }

        /// <summary>
        /// Custom Settings on the selected module: the custom installation wizard through every page (the clients on
        /// the Repository Service), to the transform saved beside the package.
        /// </summary>
        void CustomSettings(MTMainForm form)
        {
            Action(form, 1027);                                       // Custom Settings...
            Func<MTWizardBaseForm> page = () => UiRun.Open<MTWizardBaseForm>();
            // The expected pages in order; each is awaited by its Name, so a page skipped or
            // repeated fails with that page's name.
            foreach (string name in new[] { "MTWizardStart", "MTWizard1", "MTWizard2", "MTWizard3", "MTWizard4", "MTWizard5", "MTWizard6", "MTWizardRepository", "MTWizard7" })
            {
                Assert.True(WaitFor(() => page() != null && page().Name == name), name + " is not shown");
                // On this page the network radio button is chosen.
                if (name == "MTWizard6") UiRun.Find<RadioButton>(page(), "rdoNet").Checked = true;
                if (name == "MTWizardRepository")
                {
                    UiRun.Find<RadioButton>(page(), "rdoUseService").Checked = true;
                    UiRun.Find<TextBox>(page(), "txtAddress").Text = "127.0.0.1";
                    // The repository page is pointed at the fixture's Repository Service on
                    // 127.0.0.1.
                    UiRun.Find<TextBox>(page(), "txtPort").Text = fx.RsPort.ToString();
                }
                page().btnNex.PerformClick();
            }
            Assert.True(WaitFor(() => page() != null && page().Name == "MTWizardEnd"), "MTWizardEnd is not shown");
            // The last page confirms the save with glossary text 1331.
            Assert.Equal(Gloss(1331), UiRun.Find<Label>(page(), "lblExp2").Text);      // The settings file has been saved.
            page().btnNex.PerformClick();                             // Finish: the wizard ends
            // Pressing Next on the end page closes the wizard; no wizard form may stay open.
            Assert.True(WaitFor(() => page() == null), "the wizard stays open");
        }

        [Fact]
        public void SoftwareTaskCustomSettingsRunOnAnAddedMsiThenOnADownloadedPackage()
        {
            // The transform expected beside the package added from a file, and the one expected
            // beside the downloaded package.
            string added = Path.Combine(fx.Repo("Folder").strRepositoryPath, "Softwares", "LM_6.4.2", "LM_6.4.2.mst");
            string downloaded = Path.Combine(fx.Repo("Service").strRepositoryPath, "Softwares", "ODMS_R6_DMTM_6.9.0", "ODMS_R6_DMTM.mst");
            // the Service's software list (read again when the program ends) is put back, so the other tests find 6.9.0 not downloaded
            string list = Path.Combine(fx.Repo("Service").strRepositoryPath, "Softwares", "SoftwareList.xml");
            // The list's bytes are taken before the run, or null if it does not exist, and put
            // back in the finally block below.
            byte[] kept = File.Exists(list) ? File.ReadAllBytes(list) : null;
            using (new UpdateSite())
            {
                WithAddedMsi("6.4.2", (form, software) =>
                {
                    ListView modules = Get<ListView>(software, "listModule");
                    Select(modules, "6.4.2");
                    // First run of the wizard, on the package added from a file.
                    CustomSettings(form);
                    Assert.True(File.Exists(added));
                    TreeView tree = Get<TreeView>(software, "treePackage");
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    Action(form, 1025);                               // Refresh
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    MTModule module = Select(modules, "6.9.0");
                    try
                    {
                        Action(form, 1026);                           // Download
                        // The download must finish before the wizard can run on the downloaded
                        // package.
                        Assert.True(Becomes(module, MTModule.State.stateDownloadSuccessNonChoice));
                        Select(modules, "6.9.0");
                        CustomSettings(form);                         // again in the same session
                        Assert.True(File.Exists(downloaded));
                    }
                    finally { if (kept != null) File.WriteAllBytes(list, kept); else File.Delete(list); }
                });
            }
        }

        [Fact]
        public void SoftwareTaskPropertiesShowTheModulesDescription()
        {
            using (new UpdateSite())
            {
                string description = null;
                WithMainForm(form =>
                {
                    MTSoftwareForm software = Task<MTSoftwareForm>(form);
                    Activate(form, software);
                    TreeView tree = Get<TreeView>(software, "treePackage");
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    Action(form, 1025);                               // Refresh
                    tree.SelectedNode = Node(tree, "Service", "ODMS R6 DM/TM");
                    Select(Get<ListView>(software, "listModule"), "6.9.0");
                    Action(form, 1202);                               // Properties...
                },
                dlg => { description = string.Concat(dlg.Controls.Find("txtView", true).Select(c => c.Text)); dlg.DialogResult = DialogResult.OK; });
                // The description is the module's release notes as the update site serves them.
                Assert.Equal("Update server stand-in: release notes of ODMS_R6_DMTM_6.9.0.", description);
            }
        }
    }
}
