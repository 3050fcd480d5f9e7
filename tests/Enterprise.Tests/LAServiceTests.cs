/*
 * Runs LAService in-process and tests it from outside and inside. The fixture points the service
 * at a fresh port and temporary account and licence files through registry values, then calls its
 * OnStart through reflection. Request tests write the XML files, send dss_service envelopes as raw
 * HTTP POSTs and check result codes and the files the service leaves. Rule tests reach private
 * members of LAControlThread through reflection, some on the running instance and some on an
 * unstarted instance with files of its own. Registry and environment changes are undone in reverse
 * order when the fixture or a using block is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using LAService;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Starts LAService as mono-service does (LAServiceMain.OnStart), on a free port, with its licence and account
    /// files in a temp folder named by the registry; the licence library is the refusing stand-in (stubs/native).
    /// </summary>
    public sealed class LAServiceFixture : IDisposable
    {
        /// <summary>
        /// Registry key under HKLM that the service reads; Reg appends "\License", "\Account" or
        /// "\Install" to it, or nothing for ServerPort.
        /// </summary>
        internal const string Key = @"SOFTWARE\MINOZA\ODMSR6\License Manager";
        /// <summary>
        /// Covers every member kind, so reflection can reach private, protected and static members
        /// of the service types.
        /// </summary>
        internal const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Looked up by name because the type cannot be named from here; if the name is not found
        /// this is null, and every later reflection call on it throws.
        /// </summary>
        internal static readonly Type Ctl = typeof(LAServiceMain).Assembly.GetType("LAService.LAControlThread");
        /// <summary>
        /// A "N"-format GUID gives 32 hex digits with no hyphens, so each fixture gets a folder of
        /// its own.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "la-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        /// <summary>
        /// The service's LAControlThread instance, read from a private field once OnStart has
        /// created it.
        /// </summary>
        public readonly object Service;
        readonly LAServiceMain main = new LAServiceMain();
        /// <summary>
        /// Disposed last to first in Dispose, so a value changed twice is restored to the oldest
        /// one.
        /// </summary>
        readonly List<IDisposable> undo = new List<IDisposable>();

        public string LicenseFile { get { return Path.Combine(Dir, "WGLicense.xml"); } }
        public string AccountFile { get { return Path.Combine(Dir, "WGAccount.xml"); } }

        /// <summary>
        /// The registry values must be written before OnStart, because the service reads its port
        /// and file paths from them when it starts.
        /// </summary>
        public LAServiceFixture()
        {
            Directory.CreateDirectory(Dir);
            undo.Add(Reg("", "ServerPort", Port));
            undo.Add(Reg(@"\License", "Path", LicenseFile));
            undo.Add(Reg(@"\Account", "Path", AccountFile));
            // OnStart is protected; invoking ServiceBase's method on main still runs
            // LAServiceMain's override, because reflection calls virtual methods virtually.
            typeof(ServiceBase).GetMethod("OnStart", All).Invoke(main, new object[] { new string[0] });
            Service = typeof(LAServiceMain).GetField("clsLACtrl", All).GetValue(main);
            // Waits up to 100 × 100 ms = 10 s for the listener to appear; if it never does,
            // construction still finishes and the requests fail later.
            for (int i = 0; i < 100 && !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == Port); i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            // The service is stopped before its registry values are restored, so it never runs on
            // the old values.
            typeof(ServiceBase).GetMethod("OnStop", All).Invoke(main, null);
            for (int i = undo.Count - 1; i >= 0; i--) undo[i].Dispose();
            // An IOException here leaves the folder behind rather than failing the run.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        internal static int FreePort()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped again at once so the
            // service or a test client can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Sets (or with null removes) a value under the License Manager key until disposed.</summary>
        internal static IDisposable Reg(string sub, string name, object value)
        {
            // CreateSubKey opens the key or creates it, so a missing key does not throw.
            using (var k = Registry.LocalMachine.CreateSubKey(Key + sub))
            {
                // The earlier value is kept so the returned Undo can put it back; null means there
                // was none, and undoing then deletes the value.
                object old = k.GetValue(name);
                // DeleteValue with false does not throw when the value is already absent.
                if (value == null) k.DeleteValue(name, false); else k.SetValue(name, value);
                // The key is opened again inside the action, because k has been disposed by the
                // time the Undo runs.
                return new Undo(() =>
                {
                    using (var u = Registry.LocalMachine.CreateSubKey(Key + sub))
                        if (old == null) u.DeleteValue(name, false); else u.SetValue(name, old);
                });
            }
        }

        /// <summary>
        /// Same pattern for an environment variable of this process; if it was unset, undoing sets
        /// it to null, which removes it.
        /// </summary>
        internal static IDisposable Env(string name, string value)
        {
            string old = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            return new Undo(() => Environment.SetEnvironmentVariable(name, old));
        }

        /// <summary>
        /// Runs its action every time it is disposed.
        /// </summary>
        sealed class Undo : IDisposable
        {
            readonly Action action;
            public Undo(Action a) { action = a; }
            public void Dispose() { action(); }
        }

        /// <summary>
        /// One HTTP POST on localhost, sent in pieces cut at the given byte offsets of the whole request, with a
        /// pause after each; returns the whole raw response.
        /// </summary>
        public string Post(string body, params int[] cuts)
        {
            // Each call opens its own connection.
            using (var c = new TcpClient("127.0.0.1", Port))
            {
                // Bounds the final ReadToEnd at 15 s, so a service that never answers fails the
                // test instead of hanging it.
                c.ReceiveTimeout = 15000;
                // Turning Nagle off makes each piece leave as soon as it is written, so together
                // with the pauses the service reads the request in separate pieces.
                c.NoDelay = true;
                // The cuts are offsets into these bytes, header included.
                byte[] all = Head(body).Concat(Encoding.UTF8.GetBytes(body)).ToArray();
                var s = c.GetStream();
                int from = 0;
                // Cuts must ascend and stay within the request; for cuts {10, 50} bytes 0–9 are
                // sent, then 10–49, then the rest, with 300 ms after each of the first two writes.
                foreach (int cut in cuts)
                {
                    s.Write(all, from, cut - from);
                    from = cut;
                    Thread.Sleep(300);
                }
                s.Write(all, from, all.Length - from);
                // Returns once the service closes the connection; if the receive timeout runs out
                // first, the read throws.
                return new StreamReader(s, Encoding.UTF8).ReadToEnd();
            }
        }

        internal static byte[] Head(string body)
        {
            // Content-Length counts UTF-8 bytes, not characters: "é" adds 2 to it.
            return Encoding.ASCII.GetBytes("POST / HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: text/xml\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n");
        }

        public XmlDocument Request(string name, string data)
        {
            return Reply(Post(Envelope("request", name, data)));
        }

        internal static XmlDocument Reply(string raw)
        {
            var doc = new XmlDocument();
            // Skips the status line and headers, up to the first blank line plus its 4 bytes;
            // without a blank line IndexOf gives -1, Substring starts at 3 and LoadXml throws.
            doc.LoadXml(raw.Substring(raw.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4));
            return doc;
        }

        internal static string Envelope(string kind, string name, string data)
        {
            // kind is "request" or "response"; name and data are inserted unescaped, so data must
            // be a well-formed XML fragment or empty.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><dss_service revision=\"0001\"><" + kind + " name=\"" + name + "\"/><data>" + data + "</data></dss_service>";
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, and these tests share the service's
    /// files.
    /// </summary>
    [Collection("LAService")]
    public class LAServiceTests : IClassFixture<LAServiceFixture>
    {
        /// <summary>
        /// Module names as they appear in the account files; " R6" is appended for R6 accounts.
        /// </summary>
        const string DM = "Dictation Module", TM = "Transcription Module";
        readonly LAServiceFixture fx;

        public LAServiceTests(LAServiceFixture fixture)
        {
            fx = fixture;
            // xUnit builds a new instance for each test, so every test starts with an empty
            // account file and an empty licence file.
            WriteAccounts(fx.AccountFile);
            WriteLicenses(fx.LicenseFile);
        }

        static string Acc(string name, int port, string module, string status)
        {
            return "<acc><name>" + name + "</name><pc>PC-" + name + "</pc><ip_address>127.0.0.1</ip_address><port>" + port +
                   "</port><module>" + module + "</module><status>" + status + "</status><datetime>20260101T000000</datetime></acc>";
        }

        /// <summary>
        /// With no accs this writes an empty account_data root.
        /// </summary>
        static void WriteAccounts(string file, params string[] accs)
        {
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><account_data>" + string.Concat(accs) + "</account_data>");
        }

        static void WriteLicenses(string file, params string[] keys)
        {
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><license_data>" +
                string.Concat(keys.Select(k => "<lid><license>" + k + "</license><regtime>20260101T000000</regtime></lid>")) + "</license_data>");
        }

        /// <summary>"name:port:status" of each stored account.</summary>
        static string[] Accounts(string file)
        {
            var doc = new XmlDocument();
            // Shared for writing: a reader that locks the file out makes the service's save fail (on Mono
            // after the file was already emptied).
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                doc.Load(stream);
            // An acc element that lacks name, port or status makes the indexer return null, and
            // this throws.
            return doc.SelectNodes("/account_data/acc").Cast<XmlNode>()
                .Select(n => n["name"].InnerText + ":" + n["port"].InnerText + ":" + n["status"].InnerText).ToArray();
        }

        static string Result(XmlDocument d) { return d.SelectSingleNode("/dss_service/result").InnerText; }
        /// <summary>
        /// InnerXml keeps the data element's child markup as text, so an echoed fragment compares
        /// equal to what was sent.
        /// </summary>
        static string Data(XmlDocument d) { return d.SelectSingleNode("/dss_service/data").InnerXml; }

        /// <summary>Polls up to 10 s; a file read while the service writes it counts as not yet.</summary>
        static bool WaitFor(Func<bool> done)
        {
            // Tries 100 times with a 100 ms sleep after each try, about 10 s; XmlException and
            // IOException from a half-written file count as not yet.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { if (done()) return true; } catch (XmlException) { } catch (IOException) { }
            return false;
        }

        /// <summary>A control thread object that is not running, on files of its own, for the rules behind the jobs.</summary>
        object Offline(string license, string account)
        {
            // Built with the public parameterless constructor; the file paths are set directly, so
            // nothing reads the registry and no thread starts.
            object c = Activator.CreateInstance(LAServiceFixture.Ctl);
            LAServiceFixture.Ctl.GetField("strLicenseFilePath", LAServiceFixture.All).SetValue(c, license);
            LAServiceFixture.Ctl.GetField("strAccountFilePath", LAServiceFixture.All).SetValue(c, account);
            return c;
        }

        static object Call(object target, string method, params object[] args)
        {
            // The args array is handed to Invoke, so the values of out and ref parameters can be
            // read back from it afterwards.
            return LAServiceFixture.Ctl.GetMethod(method, LAServiceFixture.All).Invoke(target, args);
        }

        static object AccData(string name, string module, string status, int port)
        {
            Type t = LAServiceFixture.Ctl.GetNestedType("AccData", LAServiceFixture.All);
            // true allows a non-public constructor.
            object a = Activator.CreateInstance(t, true);
            t.GetField("strName").SetValue(a, name);
            t.GetField("strPc").SetValue(a, "PC-" + name);
            t.GetField("strIp").SetValue(a, "127.0.0.1");
            // The port is stored as text, as in the account file.
            t.GetField("strPort").SetValue(a, port.ToString());
            t.GetField("strModule").SetValue(a, module);
            t.GetField("strStatus").SetValue(a, status);
            return a;
        }

        // ---- jobs, through the running service ----

        [Fact]
        public void GetLmState_EchoesDataWithResult0()
        {
            // The reply echoes the request's name and data unchanged, with result 0000.
            var r = fx.Request("get_lm_state", "<x>1</x>");
            Assert.Equal("get_lm_state", r.SelectSingleNode("/dss_service/response/@name").Value);
            Assert.Equal("<x>1</x>", Data(r));
            Assert.Equal("0000", Result(r));
        }

        [Fact]
        public void GetLmState_RequestArrivingInPieces_IsReadWhole()
        {
            // The header's blank line comes in a later piece, and the body's "é" is cut between two reads.
            string body = LAServiceFixture.Envelope("request", "get_lm_state", "<x>é</x>");
            int head = LAServiceFixture.Head(body).Length;
            // The first cut, head − 2, falls inside the closing "\r\n\r\n", so the blank line
            // arrives in the second piece; the second cut is head plus the bytes before "é" plus
            // 1, which splits é's two UTF-8 bytes.
            string raw = fx.Post(body, head - 2, head + Encoding.UTF8.GetByteCount(body.Substring(0, body.IndexOf('é'))) + 1);
            Assert.Equal("<x>é</x>", Data(LAServiceFixture.Reply(raw)));
        }

        [Fact]
        public void GetAllAccounts_ListsStoredAccounts()
        {
            WriteAccounts(fx.AccountFile, Acc("Alpha", 4001, DM, "01"), Acc("Beta", 4002, TM, "00"));
            var r = fx.Request("get_all_accounts", "");
            Assert.Equal("0000", Result(r));
            Assert.Equal(new[] { "Alpha", "Beta" }, r.SelectNodes("/dss_service/data/acc/name").Cast<XmlNode>().Select(n => n.InnerText));
            // The datetime in the reply is the one stored in the file.
            Assert.Equal("20260101T000000", r.SelectSingleNode("/dss_service/data/acc/datetime").InnerText);
        }

        [Theory]
        [InlineData(false, "0000", 0)] // client unreachable: taken as inactive and deleted
        [InlineData(true, "1220", 1)]  // client reachable and active: kept
        public void DelRegAccount_DeletesUnlessClientActive(bool reachable, string result, int left)
        {
            // Binding port 0 only finds a port. Stopped, the port refuses the service's
            // connection; left listening, it accepts it.
            var client = new TcpListener(IPAddress.Loopback, 0);
            client.Start();
            int port = ((IPEndPoint)client.LocalEndpoint).Port;
            if (!reachable) client.Stop();
            try
            {
                WriteAccounts(fx.AccountFile, Acc("Alpha", port, DM, "01"));
                // The account is named by name, pc and module; its status comes from the file.
                var r = fx.Request("del_reg_account", "<acc><name>Alpha</name><pc>PC-Alpha</pc><module>" + DM + "</module></acc>");
                Assert.Equal(result, Result(r));
                Assert.Equal(left, Accounts(fx.AccountFile).Length);
            }
            finally { client.Stop(); }
        }

        [Fact]
        public void QueryAllAccounts_HoldsReplyUntilEveryClientAnswered()
        {
            // Only the answering port gets a listener below; nothing listens on the silent one, so
            // that query gets no answer.
            int answering = LAServiceFixture.FreePort(), silent = LAServiceFixture.FreePort();
            WriteAccounts(fx.AccountFile, Acc("Alpha", answering, DM, "00"), Acc("Beta", silent, TM, "01"));
            using (var client = new HttpListener())
            {
                client.Prefixes.Add("http://127.0.0.1:" + answering + "/");
                client.Start();
                // Listening starts before the request is sent, so the service's query to Alpha is
                // caught.
                var pending = client.BeginGetContext(null, null);
                // On a pool thread because the reply to the test waits until the client has
                // answered.
                var reply = Task.Run(() => fx.Request("query_all_accounts", ""));
                Assert.True(pending.AsyncWaitHandle.WaitOne(10000));
                var ctx = client.EndGetContext(pending);
                string query = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                Assert.Contains("<request name=\"query_reg_account\"/>", query);
                Thread.Sleep(100); // the service waits at most 1 s for Alpha's answer
                Assert.False(reply.IsCompleted); // Beta gave no answer (a dummy one counts), Alpha not yet
                // The client's answer is the query turned into a response with its empty status
                // filled in as 01.
                byte[] answer = Encoding.UTF8.GetBytes(query.Replace("<request", "<response").Replace("<status></status>", "<status>01</status>"));
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
                Assert.True(reply.Wait(10000));
                Assert.Equal("0000", Result(reply.Result));
            }
            // Alpha is stored with the status it answered; Beta, which never answered, is gone
            // from the file.
            Assert.Equal(new[] { "Alpha:" + answering + ":01" }, Accounts(fx.AccountFile));
        }

        [Fact]
        public void QueryAllAccounts_AgainAndAgain_ReachesTheClientEachTime()
        {
            int port = LAServiceFixture.FreePort();
            WriteAccounts(fx.AccountFile, Acc("Alpha", port, DM, "00"));
            using (var client = new HttpListener())
            {
                client.Prefixes.Add("http://127.0.0.1:" + port + "/");
                client.Start();
                // Three rounds, each with a new context, so a query that gets through only the
                // first time fails here.
                for (int i = 0; i < 3; i++)
                {
                    var pending = client.BeginGetContext(null, null);
                    var reply = Task.Run(() => fx.Request("query_all_accounts", ""));
                    Assert.True(pending.AsyncWaitHandle.WaitOne(10000), "query " + i + " did not reach the client");
                    var ctx = client.EndGetContext(pending);
                    string query = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(query.Replace("<request", "<response").Replace("<status></status>", "<status>01</status>"));
                    ctx.Response.ContentLength64 = answer.Length;
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                    Assert.True(reply.Wait(10000));
                }
            }
        }

        [Theory]
        [InlineData("01", "Alpha:5999:01")] // answer from the client: account updated
        [InlineData("00", null)]            // no/idle answer: account deleted
        public void QueryRegAccountReply_UpdatesOrDeletesAccount(string status, string expected)
        {
            WriteAccounts(fx.AccountFile, Acc("Alpha", 4001, DM, "00"), Acc("Beta", 4002, TM, "01"));
            // The service's static queue; enqueuing a response here acts as if a client's answer
            // had arrived over HTTP.
            object queue = LAServiceFixture.Ctl.GetField("_clsLAQueue", LAServiceFixture.All).GetValue(null);
            var cmd = new CmdData { blnRequest = false, strData = LAServiceFixture.Envelope("response", "query_reg_account", Acc("Alpha", 5999, DM, status)) };
            // Parameter types pick the Enqueue(CmdData) overload.
            queue.GetType().GetMethod("Enqueue", new[] { typeof(CmdData) }).Invoke(queue, new object[] { cmd });
            // For "01", want is Alpha with port 5999 and status 01, then Beta; for "00", the null
            // is dropped and only Beta is left.
            var want = new[] { expected, "Beta:4002:01" }.Where(a => a != null).ToArray();
            // The account file is read again only when the wait fails: the service may be writing it right now.
            bool updated = WaitFor(() => Accounts(fx.AccountFile).SequenceEqual(want));
            // The file is read for the message only when the wait has failed.
            Assert.True(updated, updated ? "" : string.Join(",", Accounts(fx.AccountFile)));
        }

        [Theory]
        [InlineData("send_reg_account")]
        [InlineData("send_reg_account_R6")]
        public void SendRegAccount_RefusedAsTrialIsOver(string request)
        {
            string acc = Acc("Gamma", 4003, DM, "01");
            // No LicenseKey is stored, so the request meets the trial check and is refused with
            // 1205.
            var r = fx.Request(request, acc);
            Assert.Equal("1205", Result(r));
            // The data comes back as sent, plus an empty destination element for the R6 request.
            Assert.Equal(acc + (request.EndsWith("R6") ? "<destination></destination>" : ""), Data(r));
            Assert.Empty(Accounts(fx.AccountFile));
        }

        [Fact]
        public void SendRegAccount_BehindTrialCheck_UpdatesKnownInactiveAccountButAddsNoneWithoutLicences()
        {
            WriteAccounts(fx.AccountFile, Acc("Alpha", 4001, DM, "00"));
            using (LAServiceFixture.Reg(@"\Install", "LicenseKey", "RL922F8BE788D9BE89AE")) // refused key: not the trial
            {
                // A known account is updated, here to port 4100, with result 0000 even though no
                // licence is stored.
                Assert.Equal("0000", Result(fx.Request("send_reg_account", Acc("Alpha", 4100, DM, "00"))));
                // An unknown account would be added, and with no licences stored it is refused
                // with 1205.
                Assert.Equal("1205", Result(fx.Request("send_reg_account", Acc("Delta", 4004, DM, "01"))));
            }
            Assert.Equal(new[] { "Alpha:4100:00" }, Accounts(fx.AccountFile));
        }

        [Theory]
        [InlineData(false, "0000", 0)]
        [InlineData(true, "1203", 0)] // a stored key is refused by the licence library
        public void GetAllLicenses_ListsOnlyWhenStoredKeysPass(bool stored, string result, int lids)
        {
            // With a stored key, the library's refusal gives 1203 and no lid; with none stored the
            // list is empty and the result is 0000.
            if (stored) WriteLicenses(fx.LicenseFile, "RD5A000512345678ABCD");
            var r = fx.Request("get_all_licenses", "");
            Assert.Equal(result, Result(r));
            Assert.Equal(lids, r.SelectNodes("/dss_service/data/lid").Count);
        }

        [Theory]
        [InlineData("RD5A000512345678ABCD", "", "1210")]
        [InlineData("", "RT9275698114301FCE88", "1211")]
        [InlineData("RD5A000512345678ABCD", "RT9275698114301FCE88", "1212")]
        [InlineData("RD5A000112345678ABCD", "", "1210")] // one licence only: not a work-group key
        [InlineData("", "", "0000")]
        public void SetAllLicenses_RefusedKeysAreNotStored(string dm, string tm, string result)
        {
            // An empty key becomes an empty lid; the DM lid is always sent before the TM lid.
            Func<string, string> lid = k => k == "" ? "<lid></lid>" : "<lid><license>" + k + "</license></lid>";
            var r = fx.Request("set_all_licenses", lid(dm) + lid(tm));
            Assert.Equal(result, Result(r));
            // No key reaches the file in any case, including the 0000 case with two empty lids.
            Assert.DoesNotContain("<lid>", File.ReadAllText(fx.LicenseFile));
        }

        [Theory]
        [InlineData("<lid><license>RL922F8BE788D9BE89AE</license></lid>", "1213")]
        [InlineData("<lid><regtime>x</regtime></lid>", "1213")]
        [InlineData("<lid></lid>", "0000")]
        public void SetLmLicenses_StoresNoRefusedKey(string data, string result)
        {
            // An R6 account is present, and it must still be there after the request.
            WriteAccounts(fx.AccountFile, Acc("Alpha", 4001, DM + " R6", "01"));
            Assert.Equal(result, Result(fx.Request("set_lm_licenses", data)));
            // OpenSubKey gives null when the key is missing; a missing key and a missing value
            // both pass.
            using (var k = Registry.LocalMachine.OpenSubKey(LAServiceFixture.Key + @"\Install"))
                Assert.Null(k == null ? null : k.GetValue("LicenseKey"));
            Assert.Single(Accounts(fx.AccountFile));
        }

        [Fact]
        public void UnknownRequest_Answers1230()
        {
            Assert.Equal("1230", Result(fx.Request("no_such_request", "")));
        }

        [Fact]
        public void NonXmlBody_IsLoggedAnsweredWith400AndServiceGoesOn()
        {
            string log = Path.Combine(fx.Dir, "eventlog");
            // "local:" followed by a path makes Mono's EventLog write its entries as files under
            // that folder.
            using (LAServiceFixture.Env("MONO_EVENTLOG_TYPE", "local:" + log))
            {
                Assert.StartsWith("HTTP/1.1 400 Bad Request", fx.Post("this is not xml"));
                Assert.Contains(Directory.GetFiles(log, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("Receive Data Format Error"));
            }
            // The service still answers normal requests after the bad body.
            Assert.Equal("0000", Result(fx.Request("get_lm_state", "")));
        }

        // ---- rules the jobs rest on ----

        [Theory]
        [InlineData("AnalyzeLicense", "RD6H846435120533ENXR", false)] // listed invalid keys
        [InlineData("AnalyzeLicense", "RT7E021467876458HZS8", false)]
        [InlineData("AnalyzeLicense", "RD6A000209999999ABCD", false)] // R6 for device 09999999
        [InlineData("AnalyzeLicense", "RT6A000209999999ABCD", false)]
        [InlineData("AnalyzeLicense", "RD5A000209999999ABCD", true)]  // R5: only the library decides
        [InlineData("AnalyzeLicense", "RT6A000212345678ABCD", true)]
        [InlineData("CheckLicenseKey", "", false)]                      // no key: free trial
        [InlineData("CheckLicenseKey", "RL3E6C415F7D95D5767", false)]   // not 20 characters
        [InlineData("CheckLicenseKey", "RD40B953F079ED147ED1", false)]  // not RL2
        [InlineData("CheckLicenseKey", "RL07367F6F7BF3E611FB", false)]
        [InlineData("CheckLicenseKey", "RL922F8BE788D9BE89AE", true)]
        public void LicenceKeyLayoutChecks_RunBeforeTheLibraryIsAsked(string method, string key, bool asked)
        {
            // Static delegate field through which the service asks the licence library about a
            // key.
            FieldInfo f = LAServiceFixture.Ctl.GetField("CheckLicense", LAServiceFixture.All);
            object library = f.GetValue(null);
            var keys = new List<string>();
            // Records each key handed to the library, as ASCII text, and refuses it.
            Func<byte[], bool> refusing = b => { keys.Add(Encoding.ASCII.GetString(b)); return false; };
            // CreateDelegate turns the lambda into the field's own delegate type; Target is the
            // closure object holding keys.
            f.SetValue(null, Delegate.CreateDelegate(f.FieldType, refusing.Target, refusing.Method));
            try
            {
                // AnalyzeLicense returns bool; CheckLicenseKey returns an enum, compared here by
                // name.
                object result = method == "AnalyzeLicense" ? Call(fx.Service, method, key) : Call(fx.Service, method, key).ToString();
                Assert.Contains(result, new object[] { false, "InvalidKey", "FreeTrial" });
                // When asked is false the library must never have been called, because the layout
                // check already refused the key; when true it must have been called once with
                // exactly this key.
                Assert.Equal(asked ? new[] { key } : new string[0], keys);
            }
            finally { f.SetValue(null, library); }
        }

        [Fact]
        public void AccountXml_AddUpdateDelete()
        {
            string file = Path.Combine(fx.Dir, "acc-rules.xml");
            object c = Offline(Path.Combine(fx.Dir, "lic-rules.xml"), file);
            Assert.True((bool)Call(c, "AddAccountXML", AccData("Alpha", DM, "01", 4001)));
            Assert.True((bool)Call(c, "AddAccountXML", AccData("Beta", TM + " R6", "00", 4002)));
            Assert.Equal(new[] { "Alpha:4001:01", "Beta:4002:00" }, Accounts(file));
            // Each stored datetime is 8 digits, "T", then 6 digits.
            Assert.Matches(@"^\d{8}T\d{6}$", File.ReadAllText(file).Split(new[] { "<datetime>" }, 0)[1].Substring(0, 15));

            Assert.True((bool)Call(c, "UpdateAccountXML", AccData("Alpha", DM, "00", 4101)));
            // An unknown account also returns true and leaves the file unchanged.
            Assert.True((bool)Call(c, "UpdateAccountXML", AccData("Nobody", DM, "01", 1)));
            Assert.Equal(new[] { "Alpha:4101:00", "Beta:4002:00" }, Accounts(file));

            // The null slot receives the stored status through the out parameter.
            var args = new object[] { AccData("Beta", TM + " R6", "01", 0), null };
            Assert.Equal(1, Call(c, "SearchAccountXML", args));
            Assert.Equal("00", args[1]);
            // The requester's own status 01 marks it active, so Alpha is kept and false is
            // returned.
            Assert.False((bool)Call(c, "DeleteAccountXML", AccData("Alpha", DM, "01", 0))); // active requester: kept
            Assert.True((bool)Call(c, "DeleteAccountXML", AccData("Alpha", DM, "00", 0)));
            Assert.Equal(new[] { "Beta:4002:00" }, Accounts(file));
            // Beta's module ends in " R6", so it goes; once nothing is left to delete the call
            // still returns true.
            Assert.True((bool)Call(c, "DeleteAllR6AccountXML"));
            Assert.Empty(Accounts(file));
        }

        [Fact]
        public void LicenceAndAccountCounts_HexCountsAndActiveAccountsPerModule()
        {
            var lic = new XmlDocument();
            lic.LoadXml("<license_data><lid><license>RD5A000A12345678ABCD</license><regtime/></lid><lid><license>RD5A000212345678ABCD</license><regtime/></lid>" +
                        "<lid><license>RT6A001012345678ABCD</license><regtime/></lid></license_data>");
            // Slots 1–4 are out counts, read back after the call.
            var args = new object[] { lic, 0, 0, 0, 0 };
            Call(fx.Service, "GetLicenseCount", args);
            // The fourth key character onward is a hex count: RD5 keys give 0x0A + 0x02 = 12 in
            // the first slot, and RT6 gives 0x10 = 16 in the fourth.
            Assert.Equal(new object[] { 12, 0, 0, 16 }, args.Skip(1));

            var acc = new XmlDocument();
            acc.LoadXml("<account_data>" + Acc("A", 1, DM, "01") + Acc("B", 2, DM, "00") + Acc("C", 3, TM + " R6", "01") + "</account_data>");
            args = new object[] { acc, 0, 0, 0, 0 };
            Call(fx.Service, "GetAccountCount", args);
            // Only status 01 counts: A (DM) gives 1 in the first slot and C (TM R6) gives 1 in the
            // fourth, while B (status 00) is not counted.
            Assert.Equal(new object[] { 1, 0, 0, 1 }, args.Skip(1));
        }

        [Fact]
        public void UpdateLicenseXml_BehindTheKeyCheck_StoresReplacesAndMirrorsToRegistry()
        {
            string file = Path.Combine(fx.Dir, "lic-update.xml");
            WriteLicenses(file, "RT021F8F73A9B6CF8619");
            object c = Offline(file, Path.Combine(fx.Dir, "acc-update.xml"));
            // The registry value starts absent and is restored afterwards.
            using (LAServiceFixture.Reg(@"\License", "DictationLicense", null))
            {
                var keys = new[] { "RD5A000212345678ABCD", "RD5A000312345678ABCD" };
                foreach (string k in keys) Assert.True((bool)Call(c, "UpdateLicenseXML", k));
                // Storing a key that is already stored returns false.
                Assert.False((bool)Call(c, "UpdateLicenseXML", keys[1])); // same key again: nothing to store
                var doc = new XmlDocument();
                doc.Load(file);
                // The second RD5 key replaced the first, and the RT5 key stayed ahead of it.
                Assert.Equal(new[] { "RT021F8F73A9B6CF8619", keys[1] }, doc.SelectNodes("/license_data/lid/license").Cast<XmlNode>().Select(n => n.InnerText));
                using (var k = Registry.LocalMachine.OpenSubKey(LAServiceFixture.Key + @"\License"))
                    Assert.Equal(keys[1], k.GetValue("DictationLicense"));
            }
        }

        [Theory]
        [InlineData(1210, "RD5")] // DM refused: the stored DM licences are returned
        [InlineData(1211, "RT5")]
        [InlineData(1212, "RD5,RT5")]
        public void SetAllLicensesReply_ListsStoredLicencesOfRefusedModules(int code, string models)
        {
            string file = Path.Combine(fx.Dir, "lic-reply.xml");
            WriteLicenses(file, "RD5A000212345678ABCD", "RT021F8F73A9B6CF8619");
            var req = new XmlDocument();
            req.LoadXml(LAServiceFixture.Envelope("request", "set_all_licenses", "<lid/><lid/>"));
            var reply = new XmlDocument();
            // MakeResponseData builds the reply text from the request and the code, on an
            // unstarted instance using this licence file.
            reply.LoadXml((string)Call(Offline(file, Path.Combine(fx.Dir, "acc-reply.xml")), "MakeResponseData", req, code));
            Assert.Equal(code.ToString(), Result(reply));
            // The first three characters of each key name its model, so the reply must list
            // exactly the stored licences of each refused module.
            Assert.Equal(models, string.Join(",", reply.SelectNodes("//lid/license").Cast<XmlNode>().Select(n => n.InnerText.Substring(0, 3))));
        }

        [Fact]
        public void RegistryLookup_PathsAndPortFromRegistryElseDefaults()
        {
            object c = Activator.CreateInstance(LAServiceFixture.Ctl);
            // Built with a null argument; only GetPortInfo is used, and it reads the registry.
            object receiver = Activator.CreateInstance(typeof(LAServiceMain).Assembly.GetType("LAService.LAHttpReceiverThread"), new object[] { null });
            Func<int> port = () => (int)receiver.GetType().GetMethod("GetPortInfo", LAServiceFixture.All).Invoke(receiver, null);
            Assert.Equal(fx.LicenseFile, Call(c, "GetPathInfo", "LICENSE"));
            Assert.Equal(fx.AccountFile, Call(c, "GetPathInfo", "ACCOUNT"));
            Assert.Equal(fx.Port, port());
            using (LAServiceFixture.Reg(@"\License", "Path", null))
            using (LAServiceFixture.Reg(@"\Account", "Path", null))
            using (LAServiceFixture.Reg("", "ServerPort", null))
            {
                // With no registry values, the file paths fall back to this folder and the port to
                // 80.
                const string dir = @"C:\Program Files\Common Files\MINOZA\DSSProSystem\License Manager\";
                Assert.Equal(dir + "WGLicense.xml", Call(c, "GetPathInfo", "LICENSE"));
                Assert.Equal(dir + "WGAccount.xml", Call(c, "GetPathInfo", "ACCOUNT"));
                Assert.Equal(80, port());
            }
        }
    }
}
