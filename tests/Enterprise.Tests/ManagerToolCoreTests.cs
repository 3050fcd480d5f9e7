/*
 * xUnit tests that drive the manager tool's repository, profile, configuration and update code
 * against registry keys, a temporary folder repository and a repository service running in the
 * same process. ManagerToolFixture builds all of that once: registry values first, then the
 * service, then the repository settings read back through MTRepositoryManagers. The "ManagerTool"
 * collection shares that one fixture with its test classes and runs them one at a time, because
 * they all share the MTConfiguration and MTRepositoryManagers singletons and the same registry
 * keys. Several tests swap or reset those singletons through reflection and put them back in
 * finally blocks. The helpers repeat the steps the program's dialogs and forms take, so each test
 * can call the same methods in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using ManagerTool.Common;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.ManagerToolXML;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Update;
using ManagerTool.User;
using Microsoft.Win32;
using Minoza.DSS.RepositoryService.Core;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// A private Mono registry seeded with two repositories as the ManagerTool reads them: 1 a folder
    /// repository (ODMS), 2 a Repository Service (started in-process on a free port), and a quiet
    /// configuration (package update done just now, so the update threads wait).
    /// </summary>
    public sealed class ManagerToolFixture : IDisposable
    {
        /// <summary>
        /// Each numbered subkey under this key holds one repository slot; the number is the order
        /// the manager tool reads it in.
        /// </summary>
        public const string RepoKey = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository";
        const string RsKey = @"Software\Minoza\ODMSR6\Repository Service";
        /// <summary>
        /// The repository service host, started in the constructor and stopped in Dispose.
        /// </summary>
        readonly RepositoryServiceCore core = new RepositoryServiceCore();
        /// <summary>
        /// A new GUID per fixture keeps repeated or concurrent runs from sharing a folder; Dispose
        /// deletes the whole tree.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "mt-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string FolderRepo, RsProfiles, RsUpdater, ConfDir;
        public readonly int RsPort;
        /// <summary>
        /// True when the configuration folder already held files before the fixture ran, so Dispose
        /// leaves that folder in place.
        /// </summary>
        readonly bool confDirExisted;

        public ManagerToolFixture()
        {
            FolderRepo = Path.Combine(Root, "repo");
            RsProfiles = Path.Combine(Root, "rsprofiles");
            RsUpdater = Path.Combine(Root, "rsupdater");
            foreach (string d in new[] { FolderRepo, RsProfiles, RsUpdater }) Directory.CreateDirectory(d);

            // The port is written to the service's registry key before the service starts, so the
            // service and the tests agree on it.
            RsPort = FreePort();
            using (var k = Registry.LocalMachine.CreateSubKey(RsKey)) k.SetValue("Port", RsPort);
            // Both service sections point at the same two temporary folders, so everything the
            // service stores ends up under Root.
            foreach (var sub in new[] { "Repository", "DCMRepository" })
                using (var k = Registry.LocalMachine.CreateSubKey(RsKey + "\\" + sub))
                {
                    k.SetValue("ProfileRepositoryPath", RsProfiles);
                    k.SetValue("UpdaterRepositoryPath", RsUpdater);
                }
            // Initialize comes before StartService; both run after the registry values above
            // exist, which the service reads.
            core.Initialize();
            core.StartService();
            // Polls for up to 200 × 50 ms = 10 seconds until the service answers. It does not fail
            // if the service never answers; the first test that needs it fails instead.
            for (int i = 0; i < 200 && !MTRepositoryManager.CheckRepositoryServiceAvailable("127.0.0.1", RsPort); i++) Thread.Sleep(50);

            // Slot 1 is a folder repository (path, no address); slot 2 is the service (address and
            // port, no path). Slot order decides the order GetAllRepositoryManagerSortByOrder
            // returns.
            SeedRepository(1, RepositoryType.ODMS, "Folder", FolderRepo, "", 0);
            SeedRepository(2, RepositoryType.ODMS_Service, "Service", "", "127.0.0.1", RsPort);

            // The native stand-in (libkernel32.so) lies beside ManagerTool.dll as a run has it, also where the
            // test runner's shadow copy of ManagerTool.dll (with its .config) was made.
            Assembly mt = typeof(MTRepositoryManager).Assembly;
            // CodeBase gives the build output folder and Location the folder the assembly was
            // actually loaded from. When the test runner shadow-copies the assembly, these differ,
            // and each missing native .so file is copied next to the loaded copy.
            string bin = Path.GetDirectoryName(new Uri(mt.CodeBase).LocalPath), shadow = Path.GetDirectoryName(mt.Location);
            foreach (string so in Directory.GetFiles(bin, "*.so"))
                if (!File.Exists(Path.Combine(shadow, Path.GetFileName(so)))) File.Copy(so, Path.Combine(shadow, Path.GetFileName(so)));

            // The folder of a configuration file path resolved for any name ("x" here) is the
            // configuration folder.
            ConfDir = Path.GetDirectoryName(MTManagerToolXML.convAbsoluteFilePath("x"));
            // Measured before anything writes configuration, so Dispose can tell whether the tests
            // created this folder.
            confDirExisted = Directory.GetFiles(ConfDir).Length > 0;
            // Set before the repository settings are read, which starts the per-repository update
            // threads.
            MTConfiguration.getInstance().clsOther.dtmPackageLastUpdate = new MTDTMClass();
            // Builds a manager for each registry slot; every later Repo(name) lookup depends on
            // this call.
            MTRepositoryManagers.getInstance().ReadRepositorySetting();
            // as the main form's start does for a folder repository
            Repo("Folder").DeleteRedirectFile(FolderRepo);
            Repo("Folder").createFolderTree2(FolderRepo);
        }

        /// <summary>One Repository Service command, answered result code.</summary>
        public int RsCommand(string command, params string[] data)
        {
            // Data comes in name/value pairs; for example ("target", "w1") becomes
            // <target>w1</target>. Values are XML-escaped, names are not. An odd count throws
            // IndexOutOfRangeException at data[i + 1].
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i += 2)
                sb.Append("<" + data[i] + ">" + System.Security.SecurityElement.Escape(data[i + 1]) + "</" + data[i] + ">");
            // The whole request is one repo_service document with a command attribute and the data
            // elements; its UTF-8 byte count is needed for Content-Length.
            byte[] b = System.Text.Encoding.UTF8.GetBytes("<repo_service><request command=\"" + command + "\" version=\"1\"/><data>" + sb + "</data></repo_service>");
            using (var client = new TcpClient("127.0.0.1", RsPort))
            {
                var stream = client.GetStream();
                // A raw HTTP/1.1 POST written directly to the socket. Content-Length uses the byte
                // length of the UTF-8 body, not its character count.
                byte[] h = System.Text.Encoding.ASCII.GetBytes("POST /RepositoryService/ HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: " + b.Length + "\r\n\r\n");
                stream.Write(h, 0, h.Length);
                stream.Write(b, 0, b.Length);
                // ReadToEnd returns only when the service closes the connection, so the whole
                // reply (headers and body) is in reply.
                string reply = new StreamReader(stream).ReadToEnd();
                // Only the first <result> number is used. If there is none, the group value is
                // empty and int.Parse throws FormatException.
                return int.Parse(System.Text.RegularExpressions.Regex.Match(reply, "<result>(\\d+)</result>").Groups[1].Value);
            }
        }

        /// <summary>
        /// Creates or overwrites slot order; the static form lets a test rewrite a slot, for
        /// example to an empty one, and restore it later. Type and ports are stored as DWORDs.
        /// </summary>
        public static void SeedRepository(int order, RepositoryType type, string name, string path, string address, int port)
        {
            using (var k = Registry.LocalMachine.CreateSubKey(RepoKey + "\\" + order))
            {
                k.SetValue("Type", (int)type, RegistryValueKind.DWord);
                k.SetValue("Name", name);
                k.SetValue("Path", path);
                k.SetValue("Address", address);
                k.SetValue("Port", port, RegistryValueKind.DWord);
                k.SetValue("Interval", 600, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Port 0 makes the OS pick a free loopback port; the listener is stopped right away, so
        /// the port is only free at the moment it is read.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Looks a manager up by its Name registry value ("Folder" or "Service").
        /// </summary>
        public MTRepositoryManager Repo(string name) { return MTRepositoryManagers.GetRepositoryManager(name); }

        /// <summary>
        /// Teardown runs in reverse: stop the update threads and clear the service's local profile
        /// folders while the service still runs, then stop it, then remove the registry keys and
        /// folders.
        /// </summary>
        public void Dispose()
        {
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                if (repo.clsMTFirmwareUpdateThread != null) repo.clsMTFirmwareUpdateThread.stopAutoUpdate();
                if (repo.emRepositoryType == RepositoryType.ODMS_Service) repo.DeleteProfileFolderForRS();
            }
            core.StopService();
            // The false argument keeps DeleteSubKeyTree from throwing when a key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(RsKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(RepoKey, false);
            // An IOException from a file still held open is ignored, so teardown carries on to the
            // configuration folder.
            try { Directory.Delete(Root, true); } catch (IOException) { }
            if (!confDirExisted) try { Directory.Delete(ConfDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other collections as
    /// well, since the singletons and registry keys here are process-wide.
    /// </summary>
    [CollectionDefinition("ManagerTool", DisableParallelization = true)]
    public class ManagerToolCollection : ICollectionFixture<ManagerToolFixture> { }

    [Collection("ManagerTool")]
    public class ManagerToolCoreTests
    {
        readonly ManagerToolFixture fx;
        /// <summary>
        /// xUnit passes in the single fixture of the collection, so every test sees the same
        /// repositories and whatever earlier tests left behind.
        /// </summary>
        public ManagerToolCoreTests(ManagerToolFixture fixture) { fx = fixture; }

        // ---- helpers: what the profile dialog does to a new or opened profile ----
        static void NewUser(OptionManager op, string login, string first)
        {
            // Loads the author identifier before SetUserProperty fills in the login and first name
            // for the new profile.
            op.GetCfgIdAuthorIdentifier();
            op.SetUserProperty(new OptionDialog.UserProperty { UserName = login, FirstName = first }, ProfileType.Author);
        }

        static void SetUser(OptionManager op, string login, string first)
        {
            // Get, change, Set, Save: the identifier object is filled from the profile first, so
            // only the login and first name are changed before it is written back and saved.
            op.GetCfgIdAuthorIdentifier();
            op.clsR6._clsCfgIdAuthorIdentifier.strLoginID = login;
            op.clsR6._clsCfgIdAuthorIdentifier.strFirstName = first;
            op.SetCfgIdAuthorIdentifier();
            op.Save();
        }

        static void SetGroup(OptionManager op, string name, string notes)
        {
            // Same Get/change/Set/Save order as SetUser, for a group's name and notes.
            op.GetCfgIdAuthorIdentifier();
            op.clsR6._clsCfgIdAuthorIdentifier.strGroupName = name;
            op.clsR6._clsCfgIdAuthorIdentifier.strGroupNotes = notes;
            op.SetCfgIdAuthorIdentifier();
            op.Save();
        }

        static List<MTProfileClass> RepoList(MTRepositoryManager repo, Type type)
        {
            // A service repository is listed through the service; a folder repository is read from
            // disk with an empty list to start from.
            return repo.emRepositoryType == RepositoryType.ODMS_Service
                ? repo.getProfileListFromRS(type, MTUserManager.ManagerType.Authors)
                : repo.getProfileList(type, MTUserManager.ManagerType.Authors, new List<MTProfileClass>());
        }

        static MTProfileClass InRepo(MTRepositoryManager repo, Type type, string key)
        {
            // Returns null when no profile in the repository has this key, which the tests use to
            // check deletes and renames.
            return RepoList(repo, type).FirstOrDefault(p => p.getKeyStr() == key);
        }

        [Fact]
        public void RepositoriesAreReadFromTheRegistry()
        {
            // Expects the two seeded slots in registry order, with names taken from the Name
            // values.
            var all = MTRepositoryManagers.GetAllRepositoryManagerSortByOrder();
            Assert.Equal(new[] { "Folder", "Service" }, all.Select(r => r.Name).ToArray());
            Assert.Equal(fx.FolderRepo, fx.Repo("Folder").strRepositoryPath);
            Assert.Equal(0, fx.Repo("Folder").CheckRepositoryAccess(fx.FolderRepo));
            // For the service repository the path is the updater folder the fixture registered
            // with the service.
            Assert.Equal(fx.RsUpdater, fx.Repo("Service").strRepositoryPath);
            Assert.True(fx.Repo("Service").CheckRepositoryServiceAvailable());
            Assert.NotNull(fx.Repo("Service").clsUserManagers);
            Assert.NotNull(fx.Repo("Folder").clsMTFirmwareUpdateThread);
        }

        [Theory]
        [InlineData("Folder")]
        [InlineData("Service")]
        public void UsersAndGroupsAreManaged(string name)
        {
            var repo = fx.Repo(name);
            var authors = repo.clsUserManagers[MTUserManagers.cAUTHORS_STR];
            string strProfile;
            // Six hex characters per run keep the names of the Folder and Service cases, and of
            // repeated runs against the shared fixture, apart.
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            string g1 = "G1" + name + run, u1 = "u1" + name + run, u2 = "u2" + name + run;

            // new group, new user (in no group)
            var gop = authors.getDefaultProfile(string.Empty, MTProfileClass.Type.Group, out strProfile);
            // The group is created before the user so it exists when the user is moved into it
            // later.
            SetGroup(gop, g1, "first notes");
            MTGroupProfile group = authors.addGroupProfile(gop);
            var uop = authors.getDefaultProfile(string.Empty, MTProfileClass.Type.User, out strProfile);
            NewUser(uop, u1, "Ann");
            MTUserProfile user = authors.addUserProfile(uop);
            Assert.Equal("Ann", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strFirstName);
            Assert.NotNull(InRepo(repo, typeof(MTGroupProfile), g1));

            // edit, then rename
            var op = authors.getProfile(user, true);
            // Fetched with true for the edit and with false for the rename below; both are then
            // saved through updateProfile.
            SetUser(op, u1, "Anne");
            user = authors.updateProfile(user, op);
            Assert.Equal("Anne", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strFirstName);
            op = authors.getProfile(user, false);
            SetUser(op, u1 + "r", "Anne");
            // The service repository takes the three-argument updateProfile when renaming.
            user = repo.emRepositoryType == RepositoryType.ODMS_Service ? authors.updateProfile(user, op, null) : authors.updateProfile(user, op);
            u1 += "r";
            // u1 ends in a hex character before "r" is added, so TrimEnd('r') removes exactly that
            // one "r" and gives the old login.
            Assert.Null(InRepo(repo, typeof(MTUserProfile), u1.TrimEnd('r')));
            Assert.NotNull(authors.getLoUserProfile(u1));

            // move into the group; the user's profile names it
            authors.moveToGroup(MTUserManagers.cAUTHORS_STR, g1, user, false);
            // The move is checked both in the repository's list and in the tool's local copy.
            Assert.Equal(g1, InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);
            Assert.Equal(g1, authors.getLoUserProfile(u1).clsUserIdentifier.strGroup);

            // copy a user
            var cop = authors.getCopyProfile(string.Empty, MTProfileClass.Type.User, out strProfile, u1);
            NewUser(cop, u2, "Bob");
            authors.addUserProfile(cop);
            Assert.NotNull(InRepo(repo, typeof(MTUserProfile), u2));

            // the group's dialog saves a setting and new notes; group apply passes the chosen setting on to its users
            gop = authors.getProfile(group, false);
            // Writes the group's Option element straight into its profile file, as the group
            // dialog's save would.
            var xml = new XmlDocument();
            xml.Load(gop.GetProfileName());
            xml.SelectSingleNode("Profile/AuthorInformation/Option").InnerXml = "<Microphone>1</Microphone>";
            xml.Save(gop.GetProfileName());
            // For the service repository the edited file is also sent to the service before the
            // profile is read again.
            if (repo.emRepositoryType == RepositoryType.ODMS_Service) repo.SetGroupProfileToRS(g1);
            gop = authors.getProfile(group, false);
            SetGroup(gop, g1, "second notes");
            // The Hashtable names the settings the group passes on to its members; here only
            // Microphone is chosen.
            group = authors.UpdateGroupProfile(group, gop, new Hashtable { { "Microphone", true } });
            Assert.Equal("second notes", InRepo(repo, typeof(MTGroupProfile), g1).clsGroupIdentifier.strNotes);
            // The member's own profile file now holds the group's setting.
            Assert.Contains("<Microphone>1</Microphone>", File.ReadAllText(authors.getProfile(authors.getLoUserProfile(u1), false).GetProfileName()));

            // rename the group: its member follows
            gop = authors.getProfile(group, false);
            SetGroup(gop, g1 + "x", "second notes");
            // With no Hashtable only the group itself is updated; the rename still reaches its
            // member.
            group = authors.UpdateGroupProfile(group, gop);
            Assert.Null(InRepo(repo, typeof(MTGroupProfile), g1));
            Assert.Equal(g1 + "x", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);

            // delete the group (its user leaves it) and both users
            authors.deleteProfile(group);
            Assert.Null(InRepo(repo, typeof(MTGroupProfile), g1 + "x"));
            // After the group is deleted its former member stays, with an empty group.
            Assert.Equal(string.Empty, InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);
            authors.deleteProfile(authors.getLoUserProfile(u1));
            authors.deleteProfile(authors.getLoUserProfile(u2));
            Assert.Null(InRepo(repo, typeof(MTUserProfile), u1));
            Assert.Null(authors.getLoUserProfile(u2));
        }
    
        /// <summary>
        /// A minimal user profile with login and first name and an empty group, in the shape the
        /// repository holds; the service receives it base64-encoded.
        /// </summary>
        static string ProfileXml(string login, string first)
        {
            return "<Profile Version=\"6.0.0\"><IdInformation><Property><Author type=\"1\" enable=\"1\"><UserIdentifier><LoginID>" + login
                + "</LoginID><FirstName>" + first + "</FirstName><Group></Group></UserIdentifier></Author></Property></IdInformation></Profile>";
        }

        /// <summary>Another client writes (or with first null deletes) a user profile in the repository.</summary>
        void BehindItsBack(MTRepositoryManager repo, string login, string first)
        {
            // The path a folder repository keeps user profiles under; it is used only for the
            // folder case.
            string file = Path.Combine(fx.FolderRepo, "R6", "UserProfiles", "User", login + ".xml");
            // The service case goes through RsCommand and asserts result 0; the folder case edits
            // the file directly.
            if (repo.emRepositoryType == RepositoryType.ODMS_Service)
                Assert.Equal(0, first == null ? fx.RsCommand("delete_user_profile", "target", login)
                    : fx.RsCommand("write_user_profile", "target", login, "profile", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ProfileXml(login, first)))));
            else if (first == null) File.Delete(file);
            else
            {
                File.WriteAllText(file, ProfileXml(login, first));
                // Sets the file time minutes ahead by the first name's length: "One" gives +3 and
                // "Second" +6, so the second write is newer than the first and the folder scan
                // sees a change.
                File.SetLastWriteTime(file, DateTime.Now.AddMinutes(first.Length));
            }
        }

        [Theory]
        [InlineData("Folder")]
        [InlineData("Service")]
        public void WatchThreadPicksUpProfilesChangedBehindItsBack(string name)
        {
            var repo = fx.Repo(name);
            // The watch thread is attached to the repository for this test only and detached and
            // disposed in finally.
            var watch = new MTRepositoryWatchThread(repo);
            repo.clsRepoWatchThread = watch;
            var authors = repo.clsUserManagers[MTUserManagers.cAUTHORS_STR];
            string login = "w" + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                BehindItsBack(repo, login, "One");
                // Runs one scan directly instead of waiting for the timer, so each assertion
                // follows a scan that has finished.
                watch.execTimeUpEvent(null, EventArgs.Empty);
                Assert.Equal("One", authors.getLoUserProfile(login).clsUserIdentifier.strFirstName);
                BehindItsBack(repo, login, "Second");
                watch.execTimeUpEvent(null, EventArgs.Empty);
                Assert.Equal("Second", authors.getLoUserProfile(login).clsUserIdentifier.strFirstName);
                // The scans left the repository marked available.
                Assert.True(repo.blnAvailable);
                BehindItsBack(repo, login, null);
                watch.execTimeUpEvent(null, EventArgs.Empty);
                Assert.Null(authors.getLoUserProfile(login));
            }
            finally
            {
                repo.clsRepoWatchThread = null;
                watch.Dispose();
            }
        }

        /// <summary>The configuration singleton read afresh, as at a new start of the program.</summary>
        static MTConfiguration RestartConfiguration()
        {
            // Clears the private static instance field so the next getInstance builds a new
            // configuration read from disk.
            typeof(MTConfiguration).GetField("_clsConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return MTConfiguration.getInstance();
        }

        [Fact]
        public void ConfigurationIsWrittenAndReadAndTheR5OneMigrated()
        {
            string r6 = MTManagerToolXML.convAbsoluteFilePath("ManagerToolCommonConfig.xml");
            // The folder an older R5 configuration is looked for in; whether it existed decides
            // whether finally deletes it.
            string r5Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minoza", "DSSPlayerPro", "ManagerTool");
            bool r5DirExisted = Directory.Exists(r5Dir);
            var conf = MTConfiguration.getInstance();
            try
            {
                // Values that differ from the defaults, so reading them back shows the save and
                // the reload both worked.
                conf.clsOption.intAutoUpdateInterval = 3;
                conf.clsOption.timPackageUpdateStartTime.setTIMEByString("04:30:00");
                conf.saveConfiguration();
                conf = RestartConfiguration();
                Assert.Equal(3, conf.clsOption.intAutoUpdateInterval);
                Assert.Equal(new TimeSpan(4, 30, 0), conf.clsOption.timPackageUpdateStartTime.tmsValue);

                // no R6 file: the R5 one is read, and the next save writes it as R6
                Directory.CreateDirectory(r5Dir);
                // Moving the R6 file away leaves only the R5 file, which the next read has to fall
                // back to.
                File.Move(r6, Path.Combine(r5Dir, "ManagerToolConfig.xml"));
                var doc = new XmlDocument();
                doc.Load(Path.Combine(r5Dir, "ManagerToolConfig.xml"));
                // "05" checks that the interval is read as a number (5), not as text.
                doc.SelectSingleNode("//Update/Interval").InnerText = "05";
                // an element the older file lacks leaves the ones after it read
                XmlNode x = doc.SelectSingleNode("//Window/Position/X");
                // With X removed, Y (set to 77) shows that a missing element does not stop the
                // elements after it from being read.
                x.ParentNode.RemoveChild(x);
                doc.SelectSingleNode("//Window/Position/Y").InnerText = "77";
                doc.Save(Path.Combine(r5Dir, "ManagerToolConfig.xml"));
                conf = RestartConfiguration();
                Assert.Equal(5, conf.clsOption.intAutoUpdateInterval);
                Assert.Equal(77, conf.clsWindow.intPositionY);
                // Saving the configuration read from R5 writes a new R6 file, which is then read
                // back on its own.
                conf.saveConfiguration();
                Assert.True(File.Exists(r6));
                Assert.Equal(5, RestartConfiguration().clsOption.intAutoUpdateInterval);
            }
            finally
            {
                if (!r5DirExisted) Directory.Delete(r5Dir, true);
                // The test's saves replaced the fixture's configuration, so it is reloaded and its
                // last package update time is set again as the fixture set it.
                RestartConfiguration().clsOther.dtmPackageLastUpdate = new MTDTMClass();
            }
        }
    
        // ---- software, firmware and updates ----

        /// <summary>
        /// The update server stand-in (stubs/UpdateServer) laid out in a folder and served on a free port, with
        /// the olservice.dat that points the ManagerTool at it in its UpdateService folder.
        /// </summary>
        sealed class UpdateSite : IDisposable
        {
            /// <summary>
            /// Serves the site folder over HTTP on the port the site's files were generated for.
            /// </summary>
            readonly HttpListener listener = new HttpListener();
            readonly string site, serviceDir;

            public UpdateSite(string root)
            {
                site = Path.Combine(root, "site-" + Guid.NewGuid().ToString("N"));
                // The folder the update service configuration goes into; its parent is passed to
                // the script, and Dispose deletes it.
                serviceDir = MTConfiguration.getUpdateServiceDirPath();
                int port = ManagerToolFixture.FreePort();
                // Walks up from the test output folder until a parent holds stubs/UpdateServer.
                // TrimEnd('/') is needed because GetDirectoryName of a path ending in "/" returns
                // that same path.
                string repoRoot = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(repoRoot, "stubs", "UpdateServer"))) repoRoot = Path.GetDirectoryName(repoRoot.TrimEnd('/'));
                // The script receives the site folder, the port and the service folder's parent; a
                // nonzero exit fails the test before the listener starts.
                var psi = new System.Diagnostics.ProcessStartInfo("bash", "\"" + Path.Combine(repoRoot, "stubs", "UpdateServer", "make-update-site.sh")
                    + "\" \"" + site + "\" " + port + " \"" + Path.GetDirectoryName(serviceDir) + "\"") { UseShellExecute = false };
                using (var p = System.Diagnostics.Process.Start(psi)) { p.WaitForExit(); Assert.Equal(0, p.ExitCode); }
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // A background thread, so a blocked GetContext does not keep the test process
                // alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                try
                {
                    while (true)
                    {
                        // Blocks for each request; once Dispose closes the listener, GetContext
                        // throws, and the empty catch ends the loop.
                        var ctx = listener.GetContext();
                        // The unescaped URL path maps to a file under the site folder; anything
                        // that is not a file gets 404.
                        string file = Path.Combine(site, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
                        if (File.Exists(file))
                        {
                            byte[] b = File.ReadAllBytes(file);
                            ctx.Response.ContentLength64 = b.Length;
                            ctx.Response.OutputStream.Write(b, 0, b.Length);
                        }
                        else ctx.Response.StatusCode = 404;
                        // Closing the response sends it, including the 404 case where no body was
                        // written.
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }

            public void Dispose()
            {
                listener.Close();
                // Only the service folder is deleted here; the site folder lies under the
                // fixture's Root, which the fixture removes.
                Directory.Delete(serviceDir, true);
            }
        }

        /// <summary>A PE file holding one resource (type and name: "#n" numbers or strings), as a Windows tool makes them.</summary>
        static void WritePe(string path, string type, string name, byte[] data)
        {
            // Builds the .rsrc section in memory first; the PE headers below need its final
            // length.
            var rs = new MemoryStream();
            var w = new BinaryWriter(rs);
            Action<int, bool> dir = (entryName, sub) => { };
            // directory tree: type -> name -> language 0 -> data entry; strings after it, then the data
            int strings = 0x58, nameStr = strings, typeStr = strings;
            // Name strings are collected here and later placed at 0x58, after three 24-byte
            // directories (0x00, 0x18, 0x30) and the 16-byte data entry at 0x48.
            var str = new MemoryStream();
            Func<string, uint> entryId = n =>
            {
                // "#n" gives the plain ID n; any other text gives a string offset with the high
                // bit set, which marks a named entry.
                if (n.StartsWith("#")) return uint.Parse(n.Substring(1));
                // Each string is a 16-bit length followed by UTF-16 characters. For "TITLE" that
                // is 2 + 10 = 12 bytes at 0x58.
                uint off = (uint)(strings + str.Length);
                str.Write(BitConverter.GetBytes((ushort)n.Length), 0, 2);
                foreach (char c in n) str.Write(BitConverter.GetBytes((ushort)c), 0, 2);
                return 0x80000000u | off;
            };
            // Type comes before name, so the type string (if any) gets the lower offset.
            uint typeId = entryId(type), nameId = entryId(name);
            // Rounds the end of the strings up to a multiple of 4. With "TITLE": 0x58 + 12 = 100,
            // already aligned, so the data starts at 0x64. With "BIN": 88 + 8 = 96, so 0x60.
            int dataOff = (int)((strings + str.Length + 3) & ~3);
            Action<uint, uint> directory = (id, target) =>
            {
                // A directory header: characteristics, time stamp and version, all zero.
                w.Write(0u); w.Write(0u); w.Write((ushort)0); w.Write((ushort)0);
                // One entry, counted as named when its ID has the high bit set and as an ID entry
                // otherwise.
                w.Write((ushort)((id & 0x80000000u) != 0 ? 1 : 0)); w.Write((ushort)((id & 0x80000000u) != 0 ? 0 : 1));
                w.Write(id); w.Write(target);
            };
            // High bit set on the target means a subdirectory offset: type leads to the name
            // directory at 0x18, name leads to the language directory at 0x30.
            directory(typeId, 0x80000018u);
            directory(nameId, 0x80000030u);
            // Language 0, whose target 0x48 has no high bit, so it points at the data entry rather
            // than a directory.
            directory(0u, 0x48u);
            // The data's RVA is the section's RVA 0x1000 plus its offset within the section; code
            // page and reserved are zero.
            w.Write((uint)(0x1000 + dataOff)); w.Write((uint)data.Length); w.Write(0u); w.Write(0u);
            w.Write(str.ToArray());
            while (rs.Length < dataOff) w.Write((byte)0);
            // Zero padding up to dataOff comes before the data, so the data entry's RVA points at
            // it.
            w.Write(data);
            byte[] rsrc = rs.ToArray();

            // The headers fit in 0x200 bytes; the section's raw data begins there.
            var pe = new byte[0x200 + rsrc.Length];
            pe[0] = (byte)'M'; pe[1] = (byte)'Z';
            // e_lfanew at 0x3C puts the PE signature at 0x40, and the COFF header follows at 0x44.
            BitConverter.GetBytes(0x40).CopyTo(pe, 0x3C);
            new byte[] { (byte)'P', (byte)'E', 0, 0 }.CopyTo(pe, 0x40);
            // i386 machine, one section, and a 0xE0-byte optional header.
            BitConverter.GetBytes((ushort)0x14c).CopyTo(pe, 0x44);
            BitConverter.GetBytes((ushort)1).CopyTo(pe, 0x46);
            BitConverter.GetBytes((ushort)0xE0).CopyTo(pe, 0x54);
            // PE32 optional header magic at 0x58.
            BitConverter.GetBytes((ushort)0x10b).CopyTo(pe, 0x58);
            // NumberOfRvaAndSizes is 16, so the data directory table is full length.
            BitConverter.GetBytes(16).CopyTo(pe, 0x58 + 92);
            // Data directory 2 (resources) starts at optional header + 96 + 16; it gets the
            // section's RVA and size.
            BitConverter.GetBytes(0x1000).CopyTo(pe, 0x58 + 96 + 16);
            BitConverter.GetBytes(rsrc.Length).CopyTo(pe, 0x58 + 96 + 20);
            // The single section header follows the optional header.
            int sec = 0x58 + 0xE0;
            System.Text.Encoding.ASCII.GetBytes(".rsrc").CopyTo(pe, sec);
            // VirtualSize and SizeOfRawData are both the resource section's length, and the raw
            // data lies at file offset 0x200.
            BitConverter.GetBytes(rsrc.Length).CopyTo(pe, sec + 8);
            BitConverter.GetBytes(0x1000).CopyTo(pe, sec + 12);
            BitConverter.GetBytes(rsrc.Length).CopyTo(pe, sec + 16);
            BitConverter.GetBytes(0x200).CopyTo(pe, sec + 20);
            rsrc.CopyTo(pe, 0x200);
            File.WriteAllBytes(path, pe);
        }

        static string UpdateXml(MTRepositoryManager repo, string folder, string file)
        {
            string path = Path.Combine(repo.strRepositoryPath, folder, "UpdateInfo", file);
            // A missing file reads as an empty string, which lets tests check that an update XML
            // was deleted.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        /// <summary>What the package task form does with a file the user adds: store it, mark it downloaded, list it, enter it in the update XML.</summary>
        static void AddFile(MTRepositoryManager repo, MTPackageManager mgr, MTPackage pkg, MTModule module, FileInfo file)
        {
            // Order matters: the file is stored, the module is marked downloaded, added to the
            // manager's list, and only then written into the update XML.
            repo.addPackageFile(mgr.strPackageGroupName, pkg, module, file);
            module.intState = (int)MTModule.State.stateDownloadSuccessNonChoice;
            mgr.addModule(pkg, module);
            // Software modules go into the software update XML; other managers' modules go in
            // under their package group name.
            if (mgr is MTSoftwareManager) repo.addSoftModuleToPackageUpdateXML(pkg, module);
            else repo.addModuleToPackageUpdateXML(mgr.strPackageGroupName, pkg, module);
        }

        [Fact]
        public void SoftwareIsAddedPublishedAndRemoved()
        {
            var repo = fx.Repo("Folder");
            var sw = repo.clsMTSoftwareManager;
            string pkgName;
            MTPackageManager.CheckAddRetrun why;
            MTPackage pkg;
            // a patch .exe is told by its TITLE resource (an .msi is added in ManagerToolTasksTests)
            string exe = Path.Combine(fx.Root, "patch.exe");
            // The title text carries the version and build number that makeModuleFromPatch reads
            // back below.
            WritePe(exe, "#10", "TITLE", System.Text.Encoding.ASCII.GetBytes("ODMS patch (ODMS-6.3.0-4)\0"));
            MTModule module = sw.makeModuleFromPatch(new FileInfo(exe), out pkgName, out why);
            Assert.Equal(MTPackageManager.CheckAddRetrun.addPossible, why);
            Assert.Equal("Patch", pkgName);
            Assert.Equal("6.3.0", module.strVersion);
            Assert.Equal("4", module.strNumber);
            // Checked again right after adding: the same file then returns addDuplex.
            Assert.Equal(MTPackageManager.CheckAddRetrun.addPossible, sw.checkAddFile(new FileInfo(exe), pkgName, module, out pkg));
            AddFile(repo, sw, pkg, module, new FileInfo(exe));
            Assert.Equal(MTPackageManager.CheckAddRetrun.addDuplex, sw.checkAddFile(new FileInfo(exe), pkgName, module, out pkg));
            Assert.True(File.Exists(Path.Combine(repo.strRepositoryPath, "Softwares", "patch.exe")));
            Assert.Contains("version=\"6.3.0\"", UpdateXml(repo, "Softwares", "SoftwareUpdate.xml"));
            // the repository's software list now holds it: a new manager reads it back
            MTModule listed = ((MTPackage)new MTSoftwareManager(repo).hstPackageList[pkgName]).getModule(m => m.strVersion == "6.3.0");
            Assert.Equal((int)MTModule.State.stateDownloadSuccessNonChoice, listed.intState);

            // published to a user: the user's update XML installs it; removed: it goes from there
            module.addPublish(MTUserManagers.cAUTHORS_STR, "pub");
            // Writes the update XML for the "pub" user of the Authors group from modules published
            // to it; action 1 in that file marks the module for install.
            repo.createGroupXUpdateXML(MTUserManagers.cAUTHORS_STR, "pub", sw);
            string userXml = Path.Combine("Authors", "pub.xml");
            Assert.Contains("<action>1</action>", UpdateXml(repo, "Softwares", userXml));
            // Removing the module also rewrites the published user's XML without it.
            sw.removeModuleForPatch((MTPackage)sw.hstPackageList["Patch"], module, false);
            Assert.DoesNotContain("6.3.0", UpdateXml(repo, "Softwares", userXml));
            // Deleting the user's update XML removes the file, which UpdateXml reports as empty.
            repo.deleteGroupXUpdateXML(MTUserManagers.cAUTHORS_STR, "pub");
            Assert.Equal(string.Empty, UpdateXml(repo, "Softwares", userXml));
        }

        [Fact]
        public void FirmwareIsAddedPublishedAndRemoved()
        {
            var repo = fx.Repo("Folder");
            var fw = repo.clsMTFirmwareManager;
            string exe = Path.Combine(fx.Root, "DS7000_2.2.0.exe");
            // Firmware is described by an INI text in a BIN/#204 resource; its package and version
            // lines give the package name and version checked below.
            WritePe(exe, "BIN", "#204", System.Text.Encoding.ASCII.GetBytes("[AppPackageInfo]\r\npackage=DS-7000\r\nmodule=DS-7000\r\n"
                + "type=exe\r\nfilename=DS7000_2.2.0.exe\r\npubuser=a\r\n[FIRMWARE]\r\nversion=2.2.0\r\n\0"));
            string pkgName;
            MTPackageManager.CheckAddRetrun why;
            MTModule module = fw.makeModuleInstFromFile(new FileInfo(exe), out pkgName, out why);
            Assert.Equal(MTPackageManager.CheckAddRetrun.addPossible, why);
            Assert.Equal("DS-7000", pkgName);
            Assert.Equal("2.2.0", module.strVersion);
            MTPackage pkg;
            Assert.Equal(MTPackageManager.CheckAddRetrun.addPossible, fw.checkAddFile(new FileInfo(exe), pkgName, module, out pkg));
            AddFile(repo, fw, pkg, module, new FileInfo(exe));
            Assert.True(File.Exists(Path.Combine(repo.strRepositoryPath, "Firmwares", "DS7000_2.2.0.exe")));
            Assert.Contains("version=\"2.2.0\"", UpdateXml(repo, "Firmwares", "FirmwareUpdate.xml"));

            module.addPublish(MTUserManagers.cAUTHORS_STR, "pubfw");
            repo.createGroupXUpdateXML(MTUserManagers.cAUTHORS_STR, "pubfw", fw);
            Assert.Contains("2.2.0", UpdateXml(repo, "Firmwares", Path.Combine("Authors", "pubfw.xml")));
            // Removal takes the module out of the user's XML and leaves it in the repository list
            // with state stateRemove, as a newly built manager reads it.
            fw.removeModule(pkg, module);
            Assert.DoesNotContain("2.2.0", UpdateXml(repo, "Firmwares", Path.Combine("Authors", "pubfw.xml")));
            Assert.Equal((int)MTModule.State.stateRemove,
                ((MTPackage)new MTFirmwareManager(repo).hstPackageList["DS-7000"]).getModule(m => m.strVersion == "2.2.0").intState);
        }

        [Fact]
        public void UpdatesAreCheckedAndDownloadedFromTheUpdateServer()
        {
            var repo = fx.Repo("Folder");
            // The site is live only inside this block; Dispose stops the listener and deletes the
            // service folder.
            using (new UpdateSite(fx.Root))
            {
                var mt = new MTManagerToolUpdateThread("ManagerToolUpdateTest");
                try
                {
                    // checkUpdate is called directly; the version it finds is the one the site
                    // publishes.
                    Assert.True(mt.checkUpdate());
                    Assert.Equal("99.0.0", mt.clsNewManagerToolInfo.strVersion);
                }
                finally { mt.stopAutoUpdate(); mt.Dispose(); }

                foreach (var mgr in new MTPackageManager[] { repo.clsMTSoftwareManager, repo.clsMTFirmwareManager })
                {
                    var thread = new MTPackageUpdateThread(mgr);
                    try
                    {
                        // The two package names below are ones the update site lists.
                        Assert.True(thread.checkUpdate(false, null));
                        bool soft = mgr is MTSoftwareManager;
                        var pkg = (MTPackage)mgr.hstPackageList[soft ? "ODMS R6 DM/TM" : "DS-3500"];
                        // Picks a module that has not been downloaded yet.
                        MTModule module = pkg.getModule(MTPackage.dlgSelectOpt_NonDownload);
                        var end = new ManualResetEvent(false);
                        Exception error = null;
                        // Both handlers are attached before startDownload, so an end or an error
                        // cannot come before the test is listening; either one sets end.
                        thread.evtEndAutoDownload += (s, e) => end.Set();
                        thread.evtErrorAutoDownload += (s, e) => { error = e.GetException(); end.Set(); };
                        thread.startDownload(pkg, module);
                        // Waits at most 30 seconds; a timeout fails here rather than hanging the
                        // run.
                        Assert.True(end.WaitOne(30000));
                        Assert.Null(error);
                        string folder = Path.Combine(repo.strRepositoryPath, soft ? "Softwares" : "Firmwares");
                        Assert.True(File.Exists(Path.Combine(folder, module.strFilename)));
                        Assert.True(File.Exists(Path.Combine(folder, module.strDescription)));
                        // A software download is also unpacked into a folder named after the file
                        // without its extension.
                        if (soft) Assert.True(File.Exists(Path.Combine(folder, Path.GetFileNameWithoutExtension(module.strFilename), "setup.exe")));
                        Assert.Contains(module.strVersion, UpdateXml(repo, soft ? "Softwares" : "Firmwares", soft ? "SoftwareUpdate.xml" : "FirmwareUpdate.xml"));
                    }
                    finally { thread.stopAutoUpdate(); thread.Dispose(); }
                }
            }
        }
    
        // ---- the rules the jobs rest on ----

        [Fact]
        public void RepositorySettingsStopAtTheFirstEmptySlotAndAMissingSlotFails()
        {
            // The private static singleton is saved so finally can restore it together with the
            // managers and threads the fixture built.
            FieldInfo single = typeof(MTRepositoryManagers).GetField("_clsRepositoryManagers", BindingFlags.NonPublic | BindingFlags.Static);
            object kept = single.GetValue(null);
            try
            {
                // Slot 2 becomes an empty slot of type NONE; reading stops there, so only Folder
                // is built.
                ManagerToolFixture.SeedRepository(2, RepositoryType.NONE, "", "", "", 0);
                single.SetValue(null, null);
                MTRepositoryManagers.getInstance().ReadRepositorySetting();
                Assert.Equal(new[] { "Folder" }, MTRepositoryManagers.GetAllRepositoryManager().Select(r => r.Name).ToArray());
                // Each fresh read starts a new firmware update thread for Folder; stopping it
                // keeps it from running on after this test.
                MTRepositoryManagers.GetRepositoryManager("Folder").clsMTFirmwareUpdateThread.stopAutoUpdate();

                Registry.LocalMachine.DeleteSubKeyTree(ManagerToolFixture.RepoKey + "\\2");
                single.SetValue(null, null);
                // With slot 2 deleted entirely, reading throws. The type is checked by name only.
                var ex = Assert.ThrowsAny<Exception>(() => MTRepositoryManagers.getInstance().ReadRepositorySetting());
                Assert.Equal("MTRepositoryException", ex.GetType().Name);
                MTRepositoryManagers.GetRepositoryManager("Folder").clsMTFirmwareUpdateThread.stopAutoUpdate();
            }
            finally
            {
                single.SetValue(null, kept);
                // Rewrites slot 2 exactly as the fixture seeded it.
                ManagerToolFixture.SeedRepository(2, RepositoryType.ODMS_Service, "Service", "", "127.0.0.1", fx.RsPort);
            }
        }

        [Fact]
        public void AccessChecksTellWhatIsWrong()
        {
            var folder = fx.Repo("Folder");
            Assert.Equal(0, folder.CheckRepositoryAccess(fx.FolderRepo));
            // Code 0 means the path can be used and 1 that it does not exist.
            Assert.Equal(1, folder.CheckRepositoryAccess(Path.Combine(fx.Root, "missing")));
            Assert.Equal(1, MTRepositoryManager.CheckNetworkAccess(Path.Combine(fx.Root, "missing"), IntPtr.Zero));
            Assert.False(MTRepositoryManager.CheckShareFolder(Path.Combine(fx.Root, "missing")));
            Assert.True(MTRepositoryManager.CheckRepositoryServiceAvailable("127.0.0.1", fx.RsPort));
            // A freshly picked free port has nothing listening, so the service check fails.
            Assert.False(MTRepositoryManager.CheckRepositoryServiceAvailable("127.0.0.1", ManagerToolFixture.FreePort()));
            var closed = new MTRepositoryManager(new MTRepositorySetting { Type = RepositoryType.ODMS_Service, strAddress = "127.0.0.1", PortNumber = ManagerToolFixture.FreePort() });
            // A service repository whose port has nothing behind it reports 3, fails to initialize
            // and keeps an empty path.
            Assert.Equal(3, closed.CheckRepositoryAccess(string.Empty));
            Assert.False(closed.InitialRepositoryService(false));
            Assert.Equal(string.Empty, closed.strRepositoryPath);
        }

        static MTUserProfile Entry(string login, string file, int minute, string first = "F")
        {
            // Only file name, file time, login and first name are set, which are the fields the
            // list comparisons below look at.
            var p = new MTUserProfile { strFileName = file, dtFileDateTime = new DateTime(2026, 1, 1, 0, minute, 0) };
            p.clsUserIdentifier.strLoginID = login;
            p.clsUserIdentifier.strFirstName = first;
            return p;
        }

        [Fact]
        public void ProfileListsDifferByFileOnAFolderAndByContentOnTheService()
        {
            var repo = fx.Repo("Folder");
            // Folder lists: "a" differs only in the case of its file name, "b" by file time, "c"
            // is local only and "d" is in the repository only.
            var local = new List<MTProfileClass> { Entry("a", "/r/a.xml", 1), Entry("b", "/r/b.xml", 1), Entry("c", "/r/c.xml", 1) };
            var inRepo = new List<MTProfileClass> { Entry("a", "/r/A.xml", 1), Entry("b", "/r/b.xml", 2), Entry("d", "/r/d.xml", 1) };
            // Only "a" lands in none of the three lists, so its file name differing in case does
            // not count as a change.
            Assert.Equal(new[] { "d" }, repo.selectAddedUserList(inRepo, local).Select(p => p.getKeyStr()));
            Assert.Equal(new[] { "c" }, repo.selectDeletedUserList(inRepo, local).Select(p => p.getKeyStr()));
            Assert.Equal(new[] { "b" }, repo.selectUpdatedUserList(inRepo, local).Select(p => p.getKeyStr()));

            // Service lists have no files or times: "A" differs from "a" only in case, "b" by
            // first name.
            local = new List<MTProfileClass> { Entry("a", "", 0), Entry("b", "", 0), Entry("c", "", 0) };
            inRepo = new List<MTProfileClass> { Entry("A", "", 0), Entry("b", "", 0, "G"), Entry("d", "", 0) };
            Assert.Equal(new[] { "d" }, repo.selectAddedUserListRS(inRepo, local).Select(p => p.getKeyStr()));
            Assert.Equal(new[] { "c" }, repo.selectDeletedUserListRS(inRepo, local).Select(p => p.getKeyStr()));
            // "A" is not counted as added or as "a" deleted, but both it and "b" count as updated
            // because their content differs.
            Assert.Equal(new[] { "A", "b" }, repo.selectUpdatedUserListRS(inRepo, local).Select(p => p.getKeyStr()));
        }

        [Theory]
        [InlineData(MTModule.State.stateDownloadSuccessChoice, "<action>1</action>")]
        [InlineData(MTModule.State.stateUninstall, "<action>2</action>")]
        [InlineData(MTModule.State.stateNonDownload, null)]
        [InlineData(MTModule.State.stateRemove, null)]
        public void UserUpdateXmlTellsWhatToDoWithEachPublishedModule(MTModule.State state, string expected)
        {
            var repo = fx.Repo("Folder");
            var pkg = new MTDevice { strName = "DS-5000", strBaseUrl = "" };
            // The version includes the state number, so each case writes a distinct module.
            var module = new MTFirmUpdateModule { strName = "DS-5000", strVersion = "1.0." + (int)state, strType = "exe", strFilename = "f.exe", intState = (int)state };
            // Published under two groups, so the second file checks that a module goes only into
            // the XML of the group it is published under.
            module.addPublish(MTUserManagers.cTRANSRS_STR, "x");
            module.addPublish(MTUserManagers.cAUTHORS_STR, "y");
            pkg.addModule(module);
            repo.clsMTFirmwareManager.hstPackageList["DS-5000"] = pkg;
            try
            {
                repo.createGroupXUpdateXML(MTUserManagers.cTRANSRS_STR, "x", repo.clsMTFirmwareManager);
                string xml = UpdateXml(repo, "Firmwares", Path.Combine(MTUserManagers.cTRANSRS_STR, "x.xml"));
                if (expected == null) Assert.DoesNotContain("<module", xml);
                else Assert.Contains(expected, xml);
                // "y" is published under Authors, not under this group, so this group's "y" file
                // lists no module.
                repo.createGroupXUpdateXML(MTUserManagers.cTRANSRS_STR, "y", repo.clsMTFirmwareManager);
                Assert.DoesNotContain("<module", UpdateXml(repo, "Firmwares", Path.Combine(MTUserManagers.cTRANSRS_STR, "y.xml")));
            }
            finally { repo.clsMTFirmwareManager.hstPackageList.Remove("DS-5000"); }
        }

        [Theory]
        [InlineData("1.2", "1.10", -1)]
        [InlineData("6.9.0", "6.9", 0)]
        [InlineData("99.0.0", "6.9.1.5", 1)]
        public void VersionsCompareByNumber(string a, string b, int expected)
        {
            // Parts are compared as numbers and a missing part counts as zero: 2 < 10 gives -1,
            // "6.9.0" equals "6.9", and 99 > 6 gives 1.
            Assert.Equal(expected, ModuleBase.compareVersion(a, b));
        }

        [Fact]
        public void VersionsWithoutAPointOrOverFourPartsAreRefused()
        {
            // A version with no point, or with five parts, throws rather than comparing.
            Assert.Throws<FormatException>(() => ModuleBase.compareVersion("6", "6.0"));
            Assert.Throws<FormatException>(() => ModuleBase.compareVersion("1.2.3.4.5", "6.0"));
        }

        [Fact]
        public void AutoDownloadSettingsFollowTheRepositoryOrder()
        {
            var repo = fx.Repo("Folder");
            var xml = MTManagerToolXML.getInstance();
            // The package is set in memory here; readPackageListData returns its auto download
            // setting by list type and repository order.
            var pkg = (MTPackage)repo.clsMTFirmwareManager.hstPackageList["DS-3500"];
            try
            {
                // Finally puts the setting back to 0 for the tests that follow.
                pkg.intAutoDownload = 1;
                Assert.Equal(1, xml.ReadAutoDownloadSetting(xml.readPackageListData("Firmware", 1), "DS-3500"));
                Assert.Equal(0, xml.ReadAutoDownloadSetting(xml.readPackageListData("Software", 1), "DS-3500"));
                // Moves the settings stored for order 1 to order 3; order 1 is left with none.
                MTManagerToolXML.convertAutoDownloadSettings(1, 3);
                Assert.Null(xml.readPackageListData("Firmware", 1));
                Assert.Equal(1, xml.ReadAutoDownloadSetting(xml.readPackageListData("Firmware", 3), "DS-3500"));
                // Converting to 0 leaves order 3 with no settings.
                MTManagerToolXML.convertAutoDownloadSettings(3, 0);
                Assert.Null(xml.readPackageListData("Firmware", 3));
            }
            finally { pkg.intAutoDownload = 0; }
        }

        [Fact]
        public void DateTimesAndTimesAreParsedInTheirFileForms()
        {
            // The file form is eight date digits, "T", then six time digits; getOutputString gives
            // back the same text.
            var dtm = new MTDTMClass("20260314T151617");
            Assert.Equal(new DateTime(2026, 3, 14, 15, 16, 17), dtm.dtmValue);
            Assert.Equal("20260314T151617", dtm.getOutputString());
            // A dash-and-colon form returns false and leaves the earlier value unchanged.
            Assert.False(dtm.setDtmByString("2026-03-14 15:16:17"));
            Assert.Equal(new DateTime(2026, 3, 14, 15, 16, 17), dtm.dtmValue);
            // A date without the "T" and time part throws FormatException.
            Assert.Throws<FormatException>(() => new MTDTMClass("19000101"));
            Assert.True(new MTDTMClass("19000101T000000") < dtm);
            // OptionManager's parser turns this dashed form into DateTime.MinValue instead of
            // throwing.
            Assert.Equal(DateTime.MinValue, OptionManager.ConvertStrToDatetime("2026-03-14T15:16:17"));

            // Hours may have one digit; the file form pads to hh:mm:ss and the dialog form drops
            // the seconds.
            var tim = new MTTIMEClass("7:05");
            Assert.Equal(new TimeSpan(7, 5, 0), tim.tmsValue);
            Assert.Equal("07:05:00", tim.getOutputFileString());
            Assert.Equal("07:05", tim.getOutputDialogString());
            // An hour of 25 throws ArgumentException and leaves the previous value in place.
            Assert.Throws<ArgumentException>(() => tim.setTIMEByString("25:00:00"));
            Assert.Equal(new TimeSpan(7, 5, 0), tim.tmsValue);
        }
    }
}
