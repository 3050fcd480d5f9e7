using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using com.pelnotia.Update;
using OptionManagement;
using System.Runtime.InteropServices;
using WindowsInstaller;
using Record = WindowsInstaller.Record;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The stand-ins under stubs/ that ManagerTool (006) rests on, where their own logic can go wrong.</summary>
    public class ManagerToolStubsTests : IDisposable
    {
        private const string cREG_KEY = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository\1";
        private readonly string _strDir = Path.Combine(Path.GetTempPath(), "mtstubs-" + Guid.NewGuid().ToString("N"));

        public ManagerToolStubsTests()
        {
            Directory.CreateDirectory(_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(_strDir, true);
        }

        // --- OptionManagement: profiles as the Repository Service (005) reads them ---

        private static OptionManager NewProfile(UserManagementCategory emCategory, UserType emType, string strGroup)
        {
            OptionManager clsMgr = new OptionManager(cREG_KEY);
            string strName;
            Assert.Equal(Return.retSuccess, clsMgr.Initialize(emCategory, emType, out strName, strGroup));
            Assert.True(File.Exists(strName));
            return clsMgr;
        }

        private static object Parse005(string strFile, string strMethod)
        {
            Type typCreater = typeof(Minoza.DSS.RepositoryService.Core.RepositoryServiceCore).Assembly
                .GetType("Minoza.DSS.RepositoryService.Core.Data.IdentifierCreater", true);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(strFile);
            object objCreater = Activator.CreateInstance(typCreater, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { xmlDoc }, null);
            return typCreater.GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objCreater, null);
        }

        private static string Prop(object obj, string strName)
        {
            return (string)obj.GetType().GetProperty(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj, null);
        }

        [Fact]
        public void NewUserAndGroupProfiles_AreReadByTheRepositoryService()
        {
            OptionManager clsUser = NewProfile(UserManagementCategory.User, UserType.Transcriptionist, "Typists");
            CfgIdTranscriptionistIdentifier clsId;
            Assert.Equal(Return.retSuccess, ((IOptionManager)clsUser).GetCfgIdTranscriptionistIdentifier(out clsId));
            Assert.Equal("Typists", clsId.strGroup);
            clsId.strLoginID = "jdoe";
            clsId.strFullName = "Jane Doe & Co";
            clsId.strModuleVersion = "6.1.0";
            clsId.dtLastStartedDateTime = new DateTime(2026, 3, 4, 5, 6, 7, 8);
            Assert.Equal(Return.retSuccess, clsUser.SetCfgIdTranscriptionistIdentifier(clsId));
            clsUser.strProfileName = Path.Combine(_strDir, "jdoe.xml");
            Assert.True(clsUser.Save());

            Assert.Null(Parse005(clsUser.strProfileName, "GetDMUserIdentifier"));
            object objTm = Parse005(clsUser.strProfileName, "GetTMUserIdentifier");
            Assert.Equal("jdoe", Prop(objTm, "LoginID"));
            Assert.Equal("Jane Doe & Co", Prop(objTm, "FullName"));
            Assert.Equal("Typists", Prop(objTm, "GroupName"));
            Assert.Equal("6.1.0", Prop(objTm, "ModuleVersion"));

            // read back through the library: the same identifier, and only its half
            OptionManager clsOpen = new OptionManager(cREG_KEY);
            Assert.Equal(Return.retSuccess, clsOpen.Initialize(UserManagementCategory.User, UserType.Transcriptionist, clsUser.strProfileName));
            Assert.Equal(ProfileType.Transcriptionist, clsOpen.GetProfileType());
            ((IOptionManager)clsOpen).GetCfgIdTranscriptionistIdentifier(out clsId);
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7, 8), clsId.dtLastStartedDateTime);
            Assert.Equal("Transcriptionist", clsId.XML.FirstChild.Name);

            OptionManager clsGroup = NewProfile(UserManagementCategory.Group, UserType.Author, null);
            CfgIdAuthorIdentifier clsGroupId;
            ((IOptionManager)clsGroup).GetCfgIdAuthorIdentifier(out clsGroupId);
            clsGroupId.strGroupName = "Doctors";
            clsGroupId.strGroupNotes = "night shift";
            clsGroup.SetCfgIdAuthorIdentifier(clsGroupId);
            clsGroup.strProfileName = Path.Combine(_strDir, "Doctors.xml");
            Assert.True(clsGroup.CreateProfile());
            Assert.False(clsGroup.CreateProfile());
            object objGroup = Parse005(clsGroup.strProfileName, "GetDMGroupIdentifier");
            Assert.Equal("Doctors", Prop(objGroup, "Name"));
            Assert.Equal("night shift", Prop(objGroup, "Notes"));

            Assert.True(OptionManager.DeleteFile(clsGroup.strProfileName, cREG_KEY));
            Assert.False(OptionManager.DeleteFile(clsGroup.strProfileName, cREG_KEY));
        }

        private static void SetOption(OptionManager clsMgr, string strName, string strValue)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(clsMgr.strProfileName);
            XmlElement xmlOption = (XmlElement)xmlDoc.SelectSingleNode("Profile/AuthorInformation/Option");
            XmlElement xmlSetting = xmlDoc.CreateElement(strName);
            xmlSetting.InnerText = strValue;
            xmlOption.AppendChild(xmlSetting);
            xmlDoc.Save(clsMgr.strProfileName);
            Assert.Equal(Return.retSuccess, clsMgr.Initialize(UserManagementCategory.User, UserType.Author, clsMgr.strProfileName));
        }

        private static string Option(OptionManager clsMgr, string strName)
        {
            Assert.True(clsMgr.Save());
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(clsMgr.strProfileName);
            XmlNode xmlNode = xmlDoc.SelectSingleNode("Profile/AuthorInformation/Option/" + strName);
            return xmlNode == null ? null : xmlNode.InnerText;
        }

        [Fact]
        public void GroupSettings_ReachAMember_ByGroupApplyAndReplace_AndTheMemberKeepsItsIdentity()
        {
            OptionManager clsGroup = NewProfile(UserManagementCategory.User, UserType.Author, null);
            SetOption(clsGroup, "Microphone", "1");
            SetOption(clsGroup, "Speed", "2");
            OptionManager clsUser = NewProfile(UserManagementCategory.User, UserType.Author, null);
            SetOption(clsUser, "Microphone", "0");
            SetOption(clsUser, "Volume", "7");
            CfgIdAuthorIdentifier clsId;
            ((IOptionManager)clsUser).GetCfgIdAuthorIdentifier(out clsId);
            clsId.strLoginID = "bob";
            clsUser.SetCfgIdAuthorIdentifier(clsId);

            Hashtable tblApply = new Hashtable();
            tblApply["Microphone"] = true;
            tblApply["Speed"] = false;
            tblApply["Volume"] = "1";   // the group has none: the member's goes
            Assert.True(GroupApplyProfile.Exec(clsUser, clsGroup, tblApply));
            Assert.Equal("1", Option(clsUser, "Microphone"));
            Assert.Null(Option(clsUser, "Speed"));
            Assert.Null(Option(clsUser, "Volume"));

            Assert.True(new OptionMerge().Replace(clsUser, clsGroup));
            Assert.Equal("2", Option(clsUser, "Speed"));
            ((IOptionManager)clsUser).GetCfgIdAuthorIdentifier(out clsId);
            Assert.Equal("bob", clsId.strLoginID);

            // MergeUserData is the other way round: the group's settings, the member's identity
            Assert.True(clsGroup.MergeUserData(clsUser));
            ((IOptionManager)clsGroup).GetCfgIdAuthorIdentifier(out clsId);
            Assert.Equal("bob", clsId.strLoginID);
            Assert.True(new OptionMerge().Init(clsGroup));
            Assert.Null(Option(clsGroup, "Microphone"));
        }

        // --- com.pelnotia.Update: download, its events and the cabinet ---

        private static string RunTool(string strTool, string strArgs, string strDir)
        {
            ProcessStartInfo info = new ProcessStartInfo(strTool, strArgs);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.WorkingDirectory = strDir;
            using (Process process = Process.Start(info))
            {
                string strErr = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, strTool + ": " + strErr);
                return strErr;
            }
        }

        [Fact]
        public void Downloader_FetchesOverHttp_ReportsAFailureOnce_AndTheCabinetUnpacks()
        {
            File.WriteAllText(Path.Combine(_strDir, "setup.exe"), "installer body");
            RunTool("gcab", "-c -n module.cab setup.exe", _strDir);
            byte[] aryCab = File.ReadAllBytes(Path.Combine(_strDir, "module.cab"));

            TcpListener tcpFree = new TcpListener(IPAddress.Loopback, 0);
            tcpFree.Start();
            int intPort = ((IPEndPoint)tcpFree.LocalEndpoint).Port;
            tcpFree.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + intPort + "/");
            http.Start();
            int intRequests = 0;
            Thread thrServer = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext ctx = http.GetContext();
                        Interlocked.Increment(ref intRequests);
                        if (ctx.Request.Url.AbsolutePath == "/module.cab")
                        {
                            ctx.Response.ContentLength64 = aryCab.Length;
                            ctx.Response.OutputStream.Write(aryCab, 0, aryCab.Length);
                        }
                        else
                        {
                            ctx.Response.StatusCode = 404;
                        }
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            thrServer.IsBackground = true;
            thrServer.Start();
            try
            {
                Downloader clsDl = new Downloader();
                clsDl.Retry = 2;
                clsDl.Timeout = 10000;
                StringBuilder sbEvents = new StringBuilder();
                DownloadEventArgs clsLast = null;
                clsDl.ProgressInitEvent += (s, a) => sbEvents.Append("init ");
                clsDl.DownloadErrorEvent += (s, a) => sbEvents.Append("error ");
                clsDl.ProgressFinishedEvent += (s, a) => { sbEvents.Append("finished"); clsLast = a; };

                string strFile = Path.Combine(_strDir, "got.cab");
                clsDl.Download("http://127.0.0.1:" + intPort + "/module.cab", strFile);
                Assert.Equal("init finished", sbEvents.ToString());
                Assert.Equal(100, clsLast.Percentage);
                Assert.Null(clsLast.Exception);
                Assert.Equal(aryCab, File.ReadAllBytes(strFile));

                string strOut = Path.Combine(_strDir, "out");
                Utility.DoUncompress(strFile, strOut);
                Assert.Equal("installer body", File.ReadAllText(Path.Combine(strOut, "setup.exe")));

                sbEvents.Length = 0;
                intRequests = 0;
                File.WriteAllText(Path.Combine(_strDir, "missing.xml"), "");   // as Path.GetTempFileName leaves it
                clsDl.Download("http://127.0.0.1:" + intPort + "/missing.xml", Path.Combine(_strDir, "missing.xml"));
                Assert.Equal("error finished", sbEvents.ToString());
                Assert.IsType<WebException>(clsLast.Exception);
                Assert.Equal(1, intRequests);   // an error answer is not asked again
                Assert.False(File.Exists(Path.Combine(_strDir, "missing.xml")));
            }
            finally
            {
                http.Stop();
            }
        }

        // --- WindowsInstaller: an MSI's tables through msitools ---

        [Fact]
        public void Msi_PropertyQueriesAndATransactedUpdate_WorkOnARealPackage()
        {
            File.WriteAllText(Path.Combine(_strDir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(_strDir, "p.wxs"),
                "<?xml version='1.0' encoding='utf-8'?><Wix xmlns='http://schemas.microsoft.com/wix/2006/wi'>" +
                "<Product Id='*' Name='T' Language='1033' Version='1.2.3' Manufacturer='M' UpgradeCode='12345678-1234-1234-1234-123456789012'>" +
                "<Package InstallerVersion='200' Compressed='yes'/><Media Id='1' Cabinet='a.cab' EmbedCab='yes'/>" +
                "<Property Id='AppPackageInfo' Value='PACKAGE=X,MODULE=Y'/>" +
                "<Directory Id='TARGETDIR' Name='SourceDir'><Directory Id='D' Name='T'>" +
                "<Component Id='C' Guid='12345678-1234-1234-1234-123456789013'><File Id='F' Source='a.txt'/></Component>" +
                "</Directory></Directory><Feature Id='Main' Level='1'><ComponentRef Id='C'/></Feature></Product></Wix>");
            RunTool("wixl", "-o p.msi p.wxs", _strDir);
            string strMsi = Path.Combine(_strDir, "p.msi");

            Installer clsInstaller = new Installer();
            Database clsDb = clsInstaller.OpenDatabase(strMsi, MsiOpenDatabaseMode.msiOpenDatabaseModeTransact);
            View clsView = clsDb.OpenView("SELECT Property, Value FROM Property WHERE Property = 'ProductVersion' OR (Property = 'AppPackageInfo' AND Value <> '') ORDER BY Property");
            clsView.Execute(null);
            Record clsRow = clsView.Fetch();
            Assert.Equal("AppPackageInfo", clsRow.get_StringData(1));
            Assert.Equal("PACKAGE=X,MODULE=Y", clsRow.get_StringData(2));
            Assert.Equal("1.2.3", clsView.Fetch().get_StringData(2));
            Assert.Null(clsView.Fetch());
            clsView.Close();

            Record clsParam = clsInstaller.CreateRecord(1);
            clsParam.set_StringData(1, "it's \"new\"");
            clsDb.OpenView("UPDATE Property SET Value = ? WHERE Property = 'Manufacturer'").Execute(clsParam);
            clsParam.set_StringData(1, "bob");
            clsDb.OpenView("INSERT INTO Property(Property,Value) VALUES('USER',?)").Execute(clsParam);
            Assert.Throws<COMException>(() => clsDb.OpenView("INSERT INTO Property(Property,Value) VALUES('USER',?)").Execute(clsParam));
            clsDb.Commit();

            Database clsReread = clsInstaller.OpenDatabase(strMsi, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
            clsView = clsReread.OpenView("SELECT Value FROM Property WHERE Property = 'Manufacturer' OR Property = 'USER' ORDER BY Value");
            clsView.Execute(null);
            Assert.Equal("bob", clsView.Fetch().get_StringData(1));
            Assert.Equal("it's \"new\"", clsView.Fetch().get_StringData(1));
            Assert.Throws<COMException>(() => clsReread.OpenView("DELETE FROM Property").Execute(null));
        }
    }
}
