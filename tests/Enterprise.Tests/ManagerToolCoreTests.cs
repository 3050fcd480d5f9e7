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
        public const string RepoKey = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository";
        const string RsKey = @"Software\Minoza\ODMSR6\Repository Service";
        readonly string oldRegistry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        readonly RepositoryServiceCore core = new RepositoryServiceCore();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "mt-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string FolderRepo, RsProfiles, RsUpdater, ConfDir;
        public readonly int RsPort;
        readonly bool confDirExisted;

        public ManagerToolFixture()
        {
            FolderRepo = Path.Combine(Root, "repo");
            RsProfiles = Path.Combine(Root, "rsprofiles");
            RsUpdater = Path.Combine(Root, "rsupdater");
            foreach (string d in new[] { FolderRepo, RsProfiles, RsUpdater }) Directory.CreateDirectory(d);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));

            RsPort = FreePort();
            using (var k = Registry.LocalMachine.CreateSubKey(RsKey)) k.SetValue("Port", RsPort);
            foreach (var sub in new[] { "Repository", "DCMRepository" })
                using (var k = Registry.LocalMachine.CreateSubKey(RsKey + "\\" + sub))
                {
                    k.SetValue("ProfileRepositoryPath", RsProfiles);
                    k.SetValue("UpdaterRepositoryPath", RsUpdater);
                }
            core.Initialize();
            core.StartService();
            for (int i = 0; i < 200 && !MTRepositoryManager.CheckRepositoryServiceAvailable("127.0.0.1", RsPort); i++) Thread.Sleep(50);

            SeedRepository(1, RepositoryType.ODMS, "Folder", FolderRepo, "", 0);
            SeedRepository(2, RepositoryType.ODMS_Service, "Service", "", "127.0.0.1", RsPort);

            ConfDir = Path.GetDirectoryName(MTManagerToolXML.convAbsoluteFilePath("x"));
            confDirExisted = Directory.GetFiles(ConfDir).Length > 0;
            MTConfiguration.getInstance().clsOther.dtmPackageLastUpdate = new MTDTMClass();
            MTRepositoryManagers.getInstance().ReadRepositorySetting();
        }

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

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public MTRepositoryManager Repo(string name) { return MTRepositoryManagers.GetRepositoryManager(name); }

        public void Dispose()
        {
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                if (repo.clsMTFirmwareUpdateThread != null) repo.clsMTFirmwareUpdateThread.stopAutoUpdate();
                if (repo.emRepositoryType == RepositoryType.ODMS_Service) repo.DeleteProfileFolderForRS();
            }
            core.StopService();
            Registry.LocalMachine.DeleteSubKeyTree(RsKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(RepoKey, false);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", oldRegistry);
            try { Directory.Delete(Root, true); } catch (IOException) { }
            if (!confDirExisted) try { Directory.Delete(ConfDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("ManagerTool", DisableParallelization = true)]
    public class ManagerToolCollection : ICollectionFixture<ManagerToolFixture> { }

    [Collection("ManagerTool")]
    public class ManagerToolCoreTests
    {
        readonly ManagerToolFixture fx;
        public ManagerToolCoreTests(ManagerToolFixture fixture) { fx = fixture; }

        // ---- helpers: what the profile dialog does to a new or opened profile ----
        static void NewUser(OptionManager op, string login, string first)
        {
            op.GetCfgIdAuthorIdentifier();
            op.SetUserProperty(new OptionDialog.UserProperty { UserName = login, FirstName = first }, ProfileType.Author);
        }

        static void SetUser(OptionManager op, string login, string first)
        {
            op.GetCfgIdAuthorIdentifier();
            op.clsR6._clsCfgIdAuthorIdentifier.strLoginID = login;
            op.clsR6._clsCfgIdAuthorIdentifier.strFirstName = first;
            op.SetCfgIdAuthorIdentifier();
            op.Save();
        }

        static void SetGroup(OptionManager op, string name, string notes)
        {
            op.GetCfgIdAuthorIdentifier();
            op.clsR6._clsCfgIdAuthorIdentifier.strGroupName = name;
            op.clsR6._clsCfgIdAuthorIdentifier.strGroupNotes = notes;
            op.SetCfgIdAuthorIdentifier();
            op.Save();
        }

        static List<MTProfileClass> RepoList(MTRepositoryManager repo, Type type)
        {
            return repo.emRepositoryType == RepositoryType.ODMS_Service
                ? repo.getProfileListFromRS(type, MTUserManager.ManagerType.Authors)
                : repo.getProfileList(type, MTUserManager.ManagerType.Authors, new List<MTProfileClass>());
        }

        static MTProfileClass InRepo(MTRepositoryManager repo, Type type, string key)
        {
            return RepoList(repo, type).FirstOrDefault(p => p.getKeyStr() == key);
        }

        [Fact]
        public void RepositoriesAreReadFromTheRegistry()
        {
            var all = MTRepositoryManagers.GetAllRepositoryManagerSortByOrder();
            Assert.Equal(new[] { "Folder", "Service" }, all.Select(r => r.Name).ToArray());
            Assert.Equal(fx.FolderRepo, fx.Repo("Folder").strRepositoryPath);
            Assert.Equal(0, fx.Repo("Folder").CheckRepositoryAccess(fx.FolderRepo));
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
            if (repo.emRepositoryType != RepositoryType.ODMS_Service) repo.createFolderTree2(repo.strRepositoryPath);
            var authors = repo.clsUserManagers[MTUserManagers.cAUTHORS_STR];
            string strProfile;
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            string g1 = "G1" + name + run, u1 = "u1" + name + run, u2 = "u2" + name + run;

            // new group, new user (in no group)
            var gop = authors.getDefaultProfile(string.Empty, MTProfileClass.Type.Group, out strProfile);
            SetGroup(gop, g1, "first notes");
            MTGroupProfile group = authors.addGroupProfile(gop);
            var uop = authors.getDefaultProfile(string.Empty, MTProfileClass.Type.User, out strProfile);
            NewUser(uop, u1, "Ann");
            MTUserProfile user = authors.addUserProfile(uop);
            Assert.Equal("Ann", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strFirstName);
            Assert.NotNull(InRepo(repo, typeof(MTGroupProfile), g1));

            // edit, then rename
            var op = authors.getProfile(user, true);
            SetUser(op, u1, "Anne");
            user = authors.updateProfile(user, op);
            Assert.Equal("Anne", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strFirstName);
            op = authors.getProfile(user, false);
            SetUser(op, u1 + "r", "Anne");
            user = repo.emRepositoryType == RepositoryType.ODMS_Service ? authors.updateProfile(user, op, null) : authors.updateProfile(user, op);
            u1 += "r";
            Assert.Null(InRepo(repo, typeof(MTUserProfile), u1.TrimEnd('r')));
            Assert.NotNull(authors.getLoUserProfile(u1));

            // move into the group; the user's profile names it
            authors.moveToGroup(MTUserManagers.cAUTHORS_STR, g1, user, false);
            Assert.Equal(g1, InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);
            Assert.Equal(g1, authors.getLoUserProfile(u1).clsUserIdentifier.strGroup);

            // copy a user
            var cop = authors.getCopyProfile(string.Empty, MTProfileClass.Type.User, out strProfile, u1);
            NewUser(cop, u2, "Bob");
            authors.addUserProfile(cop);
            Assert.NotNull(InRepo(repo, typeof(MTUserProfile), u2));

            // group edit (notes) with group apply passes the group on to its users
            gop = authors.getProfile(group, false);
            SetGroup(gop, g1, "second notes");
            group = authors.UpdateGroupProfile(group, gop, new Hashtable());
            Assert.Equal("second notes", InRepo(repo, typeof(MTGroupProfile), g1).clsGroupIdentifier.strNotes);

            // rename the group: its member follows
            gop = authors.getProfile(group, false);
            SetGroup(gop, g1 + "x", "second notes");
            group = authors.UpdateGroupProfile(group, gop);
            Assert.Null(InRepo(repo, typeof(MTGroupProfile), g1));
            Assert.Equal(g1 + "x", InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);

            // delete the group (its user leaves it) and both users
            authors.deleteProfile(group);
            Assert.Null(InRepo(repo, typeof(MTGroupProfile), g1 + "x"));
            Assert.Equal(string.Empty, InRepo(repo, typeof(MTUserProfile), u1).clsUserIdentifier.strGroup);
            authors.deleteProfile(authors.getLoUserProfile(u1));
            authors.deleteProfile(authors.getLoUserProfile(u2));
            Assert.Null(InRepo(repo, typeof(MTUserProfile), u1));
            Assert.Null(authors.getLoUserProfile(u2));
        }
    }
}
