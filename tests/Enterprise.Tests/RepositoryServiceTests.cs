/*
 * Runs RepositoryServiceCore in-process and talks to its two endpoints, RepositoryService and
 * DCMRepositoryService, over raw HTTP. The fixture gives the service a free loopback port and a
 * temporary profile folder through the registry, then waits until the service's caches answer.
 * Every test in the collection shares this one fixture and one running service. Send, Post and
 * Result wrap a command in repo_service XML, and Post and Result parse the reply. The tests check
 * result codes, profile locks, the listing cache, redirect mode and what survives a Restart. Most
 * tests delete the profiles they write in finally blocks, because the folder and the cache persist
 * from test to test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Minoza.DSS.RepositoryService.Core;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Starts the service as 001 does (Initialize, StartService) on a free port from the registry.</summary>
    public sealed class RepositoryServiceFixture : IDisposable
    {
        /// <summary>
        /// The registry key Start writes and Dispose deletes. Restart writes it again.
        /// </summary>
        const string Key = @"Software\Minoza\ODMSR6\Repository Service";
        readonly RepositoryServiceCore core = new RepositoryServiceCore();
        // Redirect.xml's folder, which the service creates under CommonApplicationData (/usr/share on Mono).
        readonly string redirectFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Minoza\ODMSR6\RepositoryService");
        /// <summary>
        /// Dispose removes the redirect folder only if it did not exist before the fixture ran.
        /// </summary>
        readonly bool redirectFolderExisted;
        /// <summary>
        /// The GUID in "N" format makes the folder name unique for each fixture.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "rs-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;

        public RepositoryServiceFixture()
        {
            Directory.CreateDirectory(Root);
            redirectFolderExisted = Directory.Exists(redirectFolder);
            // Binding to port 0 lets the OS pick a free loopback port. The listener is stopped so
            // the service can bind that port in Start.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Start();
            // The caches are built on their own threads; the lists answer 1008 until then.
            for (int i = 0; i < 200 && (Result("RepositoryService", "list_users", 1, "type", "author") == 1008
                || Result("DCMRepositoryService", "dcm_list_users", 1) == 1008); i++) Thread.Sleep(50);
        }

        /// <summary>Seeds the registry with the fixture's port and folder, then starts the service as 001 does.</summary>
        void Start()
        {
            // Both sub-keys get the same Root, so both endpoints keep their profiles under one
            // folder.
            using (var k = Registry.LocalMachine.CreateSubKey(Key)) k.SetValue("Port", Port);
            foreach (var sub in new[] { "Repository", "DCMRepository" })
                using (var k = Registry.LocalMachine.CreateSubKey(Key + "\\" + sub)) k.SetValue("ProfileRepositoryPath", Root);
            // Initialize runs before StartService.
            core.Initialize();
            core.StartService();
        }

        /// <summary>Stops the service as 001 does and starts it again; its cache is built anew from the profiles.</summary>
        public void Restart()
        {
            core.StopService();
            Start();
        }

        public void Dispose()
        {
            // The false argument keeps DeleteSubKeyTree from throwing if the key is already gone.
            // An IOException while deleting Root is ignored so that Dispose still finishes.
            core.StopService();
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            try { Directory.Delete(Root, true); } catch (IOException) { }
            // RedirectMode lifts its redirect, which removes Redirect.xml; the empty folder goes too.
            if (!redirectFolderExisted)
                try { Directory.Delete(redirectFolder); } catch (IOException) { }
        }

        public string Send(string endpoint, string body)
        {
            // ReceiveTimeout bounds each blocking read at 20 seconds.
            using (var client = new TcpClient("127.0.0.1", Port) { ReceiveTimeout = 20000 })
            {
                var stream = client.GetStream();
                byte[] b = Encoding.UTF8.GetBytes(body);
                // Content-Length is the byte length of the UTF-8 body, not its character count.
                // For example, "é" counts as 2.
                byte[] h = Encoding.ASCII.GetBytes("POST /" + endpoint + "/ HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: " + b.Length + "\r\n\r\n");
                stream.Write(h, 0, h.Length);
                stream.Write(b, 0, b.Length);
                // ReadToEnd returns only after the server closes the connection. The result is the
                // whole HTTP reply, status line and headers included.
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }

        /// <summary>POSTs one command with its data parameters (name, value, name, value ...) and returns the reply.</summary>
        public XElement Post(string endpoint, string command, int version, params string[] data)
        {
            var sb = new StringBuilder();
            // data holds name and value pairs, so its length must be even. Names are written as
            // element names unescaped, and only the values go through SecurityElement.Escape.
            for (int i = 0; i < data.Length; i += 2)
                sb.Append("<" + data[i] + ">" + SecurityElement.Escape(data[i + 1]) + "</" + data[i] + ">");
            string reply = Send(endpoint, "<repo_service><request command=\"" + command + "\" version=\"" + version
                + "\"/><data>" + sb + "</data></repo_service>");
            // The HTTP headers are skipped by starting at the first "<repo_service>". If the reply
            // has none, IndexOf returns -1 and Substring throws.
            return XElement.Parse(reply.Substring(reply.IndexOf("<repo_service>", StringComparison.Ordinal)));
        }

        public int Result(string endpoint, string command, int version, params string[] data)
        {
            // The explicit int conversion throws if the reply has no result element.
            return (int)Post(endpoint, command, version, data).Element("result");
        }
    }

    // The service's singletons and registry key are shared with ManagerToolFixture's service, so this collection
    // never runs beside another (Restart seeds the registry again).
    [CollectionDefinition("RepositoryService", DisableParallelization = true)]
    public class RepositoryServiceCollection : ICollectionFixture<RepositoryServiceFixture> { }

    [Collection("RepositoryService")]
    public class RepositoryServiceTests
    {
        const string Rs = "RepositoryService", Dcm = "DCMRepositoryService";
        readonly RepositoryServiceFixture rs;

        public RepositoryServiceTests(RepositoryServiceFixture fixture) { rs = fixture; }

        /// <summary>
        /// Profiles travel as Base64 of their UTF-8 bytes. Reads are compared against B64 of the
        /// same string.
        /// </summary>
        static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

        /// <summary>
        /// The same identifier block goes under both Author and Transcriptionist. A null group
        /// omits the Group element. By default the user is an enabled author and a disabled
        /// transcriptionist.
        /// </summary>
        static string UserProfile(string login, string group, string author = "type=\"1\" enable=\"1\"", string transcriptionist = "type=\"1\" enable=\"0\"")
        {
            string id = "<UserIdentifier><LoginID>" + login + "</LoginID><FirstName>F" + login + "</FirstName>"
                + (group == null ? "" : "<Group>" + group + "</Group>") + "</UserIdentifier>";
            return "<Profile><IdInformation><Property><Author " + author + ">" + id + "</Author><Transcriptionist " + transcriptionist + ">" + id
                + "</Transcriptionist></Property></IdInformation><AuthorInformation><ApplicationStatus><ModuleVersion>6.1</ModuleVersion>"
                + "<PatchVersion>p2</PatchVersion></ApplicationStatus></AuthorInformation></Profile>";
        }

        /// <summary>
        /// Type 2 with enable 1 is the form the group cache accepts.
        /// </summary>
        static string GroupProfile(string name, string author = "type=\"2\" enable=\"1\"")
        {
            return "<Profile><IdInformation><Property><Author " + author + "><GroupIdentifier><Name>" + name
                + "</Name><Notes>n</Notes></GroupIdentifier></Author></Property></IdInformation></Profile>";
        }

        /// <summary>
        /// The helper asserts a zero result first, then returns every LoginID in the reply,
        /// wherever it appears.
        /// </summary>
        string[] Logins(string type, int version = 1, string group = null)
        {
            var reply = group == null ? rs.Post(Rs, "list_users", version, "type", type) : rs.Post(Rs, "list_users", version, "type", type, "group", group);
            Assert.Equal(0, (int)reply.Element("result"));
            return reply.Descendants("LoginID").Select(e => e.Value).ToArray();
        }

        [Theory]
        [InlineData("user")]
        [InlineData("group")]
        public void WriteReadDeleteProfile(string kind)
        {
            // For example, kind "user" gives target "userwrd" and a UserProfile with group "g".
            string target = kind + "wrd", profile = kind == "user" ? UserProfile(target, "g") : GroupProfile(target);
            var write = rs.Post(Rs, "write_" + kind + "_profile", 1, "target", target, "profile", B64(profile));
            Assert.Equal("write_" + kind + "_profile", (string)write.Element("response").Attribute("command"));
            Assert.Equal(0, (int)write.Element("result"));
            var read = rs.Post(Rs, "read_" + kind + "_profile", 1, "target", target, "lock", "no");
            Assert.Equal(0, (int)read.Element("result"));
            Assert.Equal(B64(profile), (string)read.Element("data").Element("profile"));
            // A read with lock "no" returns no lockid.
            Assert.Null(read.Element("data").Element("lockid"));
            Assert.Equal(0, rs.Result(Rs, "delete_" + kind + "_profile", 1, "target", target));
            // Once the profile is deleted, reading it answers 1005.
            Assert.Equal(1005, rs.Result(Rs, "read_" + kind + "_profile", 1, "target", target, "lock", "no"));
        }

        [Fact]
        public void LockedReadWriteAndUnlock()
        {
            Assert.Equal(0, rs.Result(Rs, "write_user_profile", 1, "target", "locky", "profile", B64(UserProfile("locky", "g"))));
            // A read with lock "yes" returns a non-empty lockid that later writes must present.
            string lockId = (string)rs.Post(Rs, "read_user_profile", 1, "target", "locky", "lock", "yes").Element("data").Element("lockid");
            Assert.False(string.IsNullOrEmpty(lockId));
            // A wrong lockid answers 1006 and the lock stays held.
            Assert.Equal(1006, rs.Result(Rs, "write_user_profile", 1, "target", "locky", "profile", B64("<x/>"), "lockid", "not-a-lock"));
            Assert.Equal(0, rs.Result(Rs, "write_user_profile", 1, "target", "locky", "profile", B64(UserProfile("locky", "h")), "lockid", lockId));
            // Reusing the lockid after a successful write answers 1006, so that write ended the
            // lock.
            Assert.Equal(1006, rs.Result(Rs, "write_user_profile", 1, "target", "locky", "profile", B64("<x/>"), "lockid", lockId));
            // The list by group "h" finds locky, so the cache follows the profile written under
            // the lock.
            Assert.Equal(new[] { "locky" }, Logins("author", 1, "h"));

            // The value "true" also takes a lock.
            lockId = (string)rs.Post(Rs, "read_user_profile", 1, "target", "locky", "lock", "true").Element("data").Element("lockid");
            Assert.Equal(0, rs.Result(Rs, "unlock_profile", 1, "lockid", lockId));
            // Unlocking an already released lockid answers 1.
            Assert.Equal(1, rs.Result(Rs, "unlock_profile", 1, "lockid", lockId));
            Assert.Equal(0, rs.Result(Rs, "delete_user_profile", 1, "target", "locky"));
        }

        [Fact]
        public void ListUsersByVersionAndGroup()
        {
            rs.Result(Rs, "write_user_profile", 1, "target", "lu1", "profile", B64(UserProfile("lu1", "sales")));
            rs.Result(Rs, "write_user_profile", 1, "target", "lu2", "profile", B64(UserProfile("lu2", "other")));
            rs.Result(Rs, "write_user_profile", 1, "target", "lu3", "profile", B64(UserProfile("lu3", null)));
            try
            {
                // Other profiles may share the folder, so only the "lu" logins are kept and
                // sorted.
                Assert.Equal(new[] { "lu1", "lu2", "lu3" }, Logins("author").Where(l => l.StartsWith("lu")).OrderBy(l => l));
                Assert.Equal(new[] { "lu1" }, Logins("Author", 2, "sales"));
                // UserProfile writes each transcriptionist with enable="0", so no lu user is
                // listed as a transcriptionist.
                Assert.DoesNotContain(Logins("transcriptionist"), l => l.StartsWith("lu"));
                var v1 = rs.Post(Rs, "list_users", 1, "type", "author", "group", "sales");
                // The version 1 reply carries the Group but no PatchVersion.
                Assert.Empty(v1.Descendants("PatchVersion"));
                Assert.Equal("sales", (string)v1.Descendants("Group").Single());
                // A higher version than the command knows runs as its own (2), with PatchVersion.
                var v3 = rs.Post(Rs, "list_users", 3, "type", "author", "group", "sales");
                Assert.Equal("2", (string)v3.Element("response").Attribute("version"));
                Assert.Equal("p2", (string)v3.Descendants("PatchVersion").Single());
            }
            finally
            {
                rs.Result(Rs, "delete_user_profile", 1, "target", "lu1");
                rs.Result(Rs, "delete_user_profile", 1, "target", "lu2");
                rs.Result(Rs, "delete_user_profile", 1, "target", "lu3");
            }
        }

        [Fact]
        public void ListGroups()
        {
            Assert.Equal(0, rs.Result(Rs, "write_group_profile", 1, "target", "lg", "profile", B64(GroupProfile("lg"))));
            var reply = rs.Post(Rs, "list_groups", 1, "type", "author");
            Assert.Equal(0, (int)reply.Element("result"));
            Assert.Contains("lg", reply.Descendants("Name").Select(e => e.Value));
            Assert.DoesNotContain("lg", rs.Post(Rs, "list_groups", 1, "type", "transcriptionist").Descendants("Name").Select(e => e.Value));
            Assert.Equal(0, rs.Result(Rs, "delete_group_profile", 1, "target", "lg"));
            Assert.DoesNotContain("lg", rs.Post(Rs, "list_groups", 1, "type", "author").Descendants("Name").Select(e => e.Value));
        }

        // The cache takes a user only with type="1" enable="1" and a LoginID equal to the file name
        // (case ignored), a group only with type="2" enable="1".
        [Theory]
        [InlineData("ci1", "ci1", "type=\"1\" enable=\"1\"", true)]
        [InlineData("ci2", "CI2", "type=\"1\" enable=\"1\"", true)]
        [InlineData("ci3", "someoneelse", "type=\"1\" enable=\"1\"", false)]
        [InlineData("ci4", "ci4", "type=\"1\" enable=\"0\"", false)]
        [InlineData("ci5", "ci5", "type=\"2\" enable=\"1\"", false)]
        [InlineData("ci6", "ci6", "enable=\"1\"", false)]
        public void CacheReadsUserIdentifiers(string file, string login, string author, bool listed)
        {
            // The same attributes go on both Author and Transcriptionist, so the two listings must
            // agree.
            Assert.Equal(0, rs.Result(Rs, "write_user_profile", 1, "target", file, "profile", B64(UserProfile(login, "g", author, author))));
            try
            {
                Assert.Equal(listed, Logins("author").Contains(login));
                Assert.Equal(listed, Logins("transcriptionist").Contains(login));
            }
            finally { rs.Result(Rs, "delete_user_profile", 1, "target", file); }
        }

        [Theory]
        [InlineData("type=\"2\" enable=\"1\"", true)]
        [InlineData("type=\"2\" enable=\"0\"", false)]
        [InlineData("type=\"1\" enable=\"1\"", false)]
        public void CacheReadsGroupIdentifiers(string author, bool listed)
        {
            Assert.Equal(0, rs.Result(Rs, "write_group_profile", 1, "target", "cg", "profile", B64(GroupProfile("cg", author))));
            try
            {
                Assert.Equal(listed, rs.Post(Rs, "list_groups", 1, "type", "author").Descendants("Name").Any(e => e.Value == "cg"));
            }
            finally { rs.Result(Rs, "delete_group_profile", 1, "target", "cg"); }
        }

        [Theory]
        [InlineData(Rs, "")]
        [InlineData(Dcm, "dcm_")]
        public void UpdaterRepository(string endpoint, string prefix)
        {
            // The prefix gives each endpoint its own path under Root.
            string path = Path.Combine(rs.Root, prefix + "updater");
            var set = rs.Post(endpoint, prefix + "set_updater_repository", 1, "path", path);
            Assert.Equal(0, (int)set.Element("result"));
            var get = rs.Post(endpoint, prefix + "get_updater_repository", 1);
            Assert.Equal(prefix + "get_updater_repository", (string)get.Element("response").Attribute("command"));
            Assert.Equal(0, (int)get.Element("result"));
            Assert.Equal(path, (string)get.Element("data").Element("path"));
        }

        // In redirect mode every command but set_redirect_rs and get_rs_state is answered with the
        // address to use instead, always at version 1; an empty address lifts the redirect.
        [Theory]
        [InlineData(Rs, "", "list_users", "redirect_rs")]
        [InlineData(Dcm, "dcm_", "dcm_list_users", "dcm_redirect_rs")]
        public void RedirectMode(string endpoint, string prefix, string command, string answer)
        {
            try
            {
                // From here on, this endpoint is in redirect mode.
                Assert.Equal(0, rs.Result(endpoint, prefix + "set_redirect_rs", 1, "address", "127.0.0.1", "port", "9123"));
                // The request is sent at version 2, but the redirect reply carries version 1.
                var reply = rs.Post(endpoint, command, 2, "type", "author");
                Assert.Equal(answer, (string)reply.Element("response").Attribute("command"));
                Assert.Equal("1", (string)reply.Element("response").Attribute("version"));
                Assert.Equal("127.0.0.1", (string)reply.Element("data").Element("address"));
                Assert.Equal(9123, (int)reply.Element("data").Element("port"));
                // get_rs_state still answers normally.
                Assert.Equal(0, rs.Result(endpoint, prefix + "get_rs_state", 1));
                string other = endpoint == Rs ? "dcm_list_users" : "list_users";
                // The other endpoint is not redirected and answers under the command's own name.
                Assert.Equal(other, (string)rs.Post(endpoint == Rs ? Dcm : Rs, other, 1, "type", "author").Element("response").Attribute("command"));
            }
            finally
            {
                // An empty address with port 0 lifts the redirect. This sits in finally so that
                // later tests are not redirected.
                Assert.Equal(0, rs.Result(endpoint, prefix + "set_redirect_rs", 1, "address", "", "port", "0"));
            }
            Assert.Equal(command, (string)rs.Post(endpoint, command, 1, "type", "author").Element("response").Attribute("command"));
        }

        [Fact]
        public void DcmProfileJobs()
        {
            // The LoginID sits directly under IdInformation, not inside a Property block.
            string profile = "<DCM><IdInformation><LoginID>dave</LoginID></IdInformation></DCM>";
            Assert.Equal(0, rs.Result(Dcm, "dcm_write_user_profile", 1, "target", "dave", "profile", B64(profile)));
            Assert.Contains("dave", rs.Post(Dcm, "dcm_list_users", 1).Descendants("LoginID").Select(e => e.Value));
            var read = rs.Post(Dcm, "dcm_read_user_profile", 1, "target", "dave", "lock", "yes");
            Assert.Equal(B64(profile), (string)read.Element("data").Element("profile"));
            string lockId = (string)read.Element("data").Element("lockid");
            Assert.Equal(1006, rs.Result(Dcm, "dcm_write_user_profile", 1, "target", "dave", "profile", B64(profile), "lockid", "not-a-lock"));
            Assert.Equal(0, rs.Result(Dcm, "dcm_write_user_profile", 1, "target", "dave", "profile", B64(profile), "lockid", lockId));
            // Delete with a lockid answers 1007. The next line deletes without one, and that
            // succeeds.
            Assert.Equal(1007, rs.Result(Dcm, "dcm_delete_user_profile", 1, "target", "dave", "lockid", lockId));
            Assert.Equal(0, rs.Result(Dcm, "dcm_delete_user_profile", 1, "target", "dave"));
            Assert.DoesNotContain("dave", rs.Post(Dcm, "dcm_list_users", 1).Descendants("LoginID").Select(e => e.Value));
            // A missing DCM profile answers 1 here, where the RepositoryService read answers 1005.
            Assert.Equal(1, rs.Result(Dcm, "dcm_read_user_profile", 1, "target", "dave", "lock", "no"));
        }

        /// <summary>
        /// Error cases covered: 1003 for a bad or missing type, a group without a type, a target
        /// outside the folder, version 0 and a non-numeric port. 1004 is for an invalid profile
        /// encoding, 1005 for a missing profile and 1001 for an unknown command.
        /// </summary>
        [Theory]
        [InlineData(Rs, "list_users", 1, new[] { "type", "robot" }, 1003)]
        [InlineData(Rs, "list_groups", 1, new[] { "type", "" }, 1003)]
        [InlineData(Rs, "list_users", 2, new[] { "group", "g" }, 1003)]
        [InlineData(Rs, "list_groups", 1, new string[0], 1003)]
        [InlineData(Rs, "read_group_profile", 1, new[] { "target", "nobody" }, 1005)]
        [InlineData(Rs, "write_user_profile", 1, new[] { "target", "../outside", "profile", "PHgvPg==" }, 1003)]
        [InlineData(Rs, "read_user_profile", 0, new[] { "target", "x", "lock", "no" }, 1003)]
        [InlineData(Rs, "set_redirect_rs", 1, new[] { "address", "127.0.0.1", "port", "many" }, 1003)]
        [InlineData(Dcm, "dcm_write_user_profile", 1, new[] { "target", "bad64", "profile", "@@@" }, 1004)]
        [InlineData(Rs, "fly_away", 3, new string[0], 1001)]
        [InlineData(Dcm, "fly_away", 3, new string[0], 1001)]
        public void ResultCodes(string endpoint, string command, int version, string[] data, int expected)
        {
            var reply = rs.Post(endpoint, command, version, data);
            Assert.Equal(expected, (int)reply.Element("result"));
            // The reply names the requested command even when it fails.
            Assert.Equal(command, (string)reply.Element("response").Attribute("command"));
        }

        [Fact]
        public void AtTheNextStartAGroupProfileThatIsNotXmlIsSkipped()
        {
            // The result is not checked. The profile only has to be on disk when the service
            // restarts.
            rs.Result(Rs, "write_group_profile", 1, "target", "notxml", "profile", B64("not xml"));
            // a group only the next start's cache build can list
            File.WriteAllText(Path.Combine(rs.Root, @"R6\UserProfiles\Group", "goodgroup.xml"), GroupProfile("goodgroup"));
            object died = null;
            // An exception on a cache-building thread would reach this handler instead of passing
            // unseen.
            UnhandledExceptionEventHandler onDeath = (sender, e) => died = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += onDeath;
            try
            {
                rs.Restart();
                // The wait lasts up to 10 seconds and ends early on either an unhandled exception
                // or goodgroup appearing in the list.
                SpinWait.SpinUntil(() => died != null || rs.Post(Rs, "list_groups", 1, "type", "author").Descendants("Name").Any(e => e.Value == "goodgroup"), 10000);
                Assert.Null(died);
                Assert.Contains("goodgroup", rs.Post(Rs, "list_groups", 1, "type", "author").Descendants("Name").Select(e => e.Value));
            }
            finally
            {
                // The handler is process-wide, so it is removed before the profiles are deleted.
                AppDomain.CurrentDomain.UnhandledException -= onDeath;
                rs.Result(Rs, "delete_group_profile", 1, "target", "notxml");
                rs.Result(Rs, "delete_group_profile", 1, "target", "goodgroup");
            }
        }

        [Fact]
        public void ADcmLockEndsWithTheService()
        {
            var read = rs.Post(Dcm, "dcm_read_user_profile", 1, "target", "ghost", "lock", "yes");
            // Locking a profile that does not exist still hands out a lockid.
            Assert.False(string.IsNullOrEmpty((string)read.Element("data").Element("lockid")));
            rs.Restart();
            // the lock on the missing profile is gone with the empty file it made
            Assert.Equal(1, rs.Result(Dcm, "dcm_read_user_profile", 1, "target", "ghost", "lock", "no"));
        }

        [Fact]
        public void CommandOfTheOtherEndpointIsNotImplemented()
        {
            // Send is used because only the status line is checked. Each endpoint answers 501 to
            // the other endpoint's command.
            Assert.StartsWith("HTTP/1.1 501", rs.Send(Rs, "<repo_service><request command=\"dcm_get_rs_state\" version=\"1\"/></repo_service>"));
            Assert.StartsWith("HTTP/1.1 501", rs.Send(Dcm, "<repo_service><request command=\"get_rs_state\" version=\"1\"/></repo_service>"));
        }
    }
}
