using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GlossaryLibrary;
using VersionDialog;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("Glossary")]
    public class GlossaryTests
    {
        // As 007 asks: found IDs, and an unknown ID answers "".
        [Fact]
        public void VersionDlgLookups()
        {
            OlyDataEscCodeCnv gloss = new OlyDataEscCodeCnv();
            ((OlyDataKeep)gloss).OlyCreateGlossInstance("VersionDlg", "ENU");
            Assert.Equal("OK", gloss.GetDataString(10006));
            Assert.Equal(": ", gloss.GetDataString(10008));
            Assert.Equal(string.Empty, gloss.GetDataString(10009));
        }

        // As 003 asks: the OS language turned into the glossary's, raw texts with their escape codes
        // and {0} as written, and the language kept for the help path. 006's class converts \n.
        [Fact]
        public void LAConsoleLookups()
        {
            api api = new OlyDataKeep();
            string lang = api.ChangeOSIDtoLangID("ENG");
            Assert.Equal(OlyDataKeep.GlossaryResult.SUCCESS, api.OlyCreateGlossInstance("LAConsole", lang));
            Assert.Equal("ENU", api.GetInitLanguage());
            Assert.Equal("Free trial: 5 days left", string.Format(api.GetDataString(10075), 5));
            Assert.Contains("\\n", api.GetDataString(10216));

            api cnv = new OlyDataEscCodeCnv();
            cnv.OlyCreateGlossInstance("LAConsole", "ENU");
            Assert.Contains("\n", cnv.GetDataString(10216));
            Assert.DoesNotContain("\\n", cnv.GetDataString(10216));
        }

        // A language the file lacks, a missing file and a broken file: the results 003 and 006 handle,
        // and no texts.
        [Theory]
        [InlineData("VersionDlg", "XXX", OlyDataKeep.GlossaryResult.NO_SPECIFIED_LANGUAGE)]
        [InlineData("NoSuchGlossary", "ENU", OlyDataKeep.GlossaryResult.ELEMENT_NOT_FOUND)]
        [InlineData("GlossaryTestsBroken", "ENU", OlyDataKeep.GlossaryResult.FILE_IS_BROKEN)]
        public void GlossaryFailures(string pid, string lang, OlyDataKeep.GlossaryResult expected)
        {
            string broken = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GlossaryTestsBroken.loc");
            File.WriteAllText(broken, "[ENU]\n10000=Version\nnot an entry\n");
            try
            {
                api gloss = new OlyDataKeep();
                Assert.Equal(expected, gloss.OlyCreateGlossInstance(pid, lang));
                Assert.Equal(string.Empty, gloss.GetDataString(10000));
            }
            finally
            {
                File.Delete(broken);
            }
        }

        // The About box opens, as the example program opens it, with its texts from the "VersionDlg"
        // glossary. It runs in a domain of its own: VersionForm reads the program's entry assembly.
        [Fact]
        public void VersionFormShowsGlossaryTexts()
        {
            AppDomain domain = AppDomain.CreateDomain("VersionForm", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                Exception error = null;
                Thread ui = new Thread(() =>
                {
                    // Kept here: an exception left on this thread would end the whole test run.
                    try { domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionDialogExample.exe"), new[] { "ENU" }); }
                    catch (Exception e) { error = e; }
                });
                ui.Start();
                string[] texts = null;
                for (int i = 0; i < 100 && texts == null && ui.IsAlive; i++)
                {
                    Thread.Sleep(100);
                    domain.DoCallBack(ReadAndCloseVersionForm);
                    texts = (string[])domain.GetData("texts");
                }
                Assert.True(ui.Join(10000));
                Assert.Null(error);
                Assert.Equal(new[] { "System Configuration Program Version", "OK", "This product is licensed to: ", "Warning: " },
                    texts.Take(4));
                Assert.StartsWith("This computer program is protected", texts[4]);
                Assert.Equal("Version 1.0.0.0", texts[5]);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadAndCloseVersionForm()
        {
            Form form = Application.OpenForms.OfType<VersionForm>().FirstOrDefault();
            if (form == null || !form.IsHandleCreated)
            {
                return;
            }
            form.Invoke((MethodInvoker)delegate
            {
                Func<string, string> text = name => form.Controls.Find(name, true).Single().Text;
                AppDomain.CurrentDomain.SetData("texts", new[] { form.Text, text("btnOK"), text("lblProduct"),
                    text("lblWarning"), text("lblWarningData"), text("lblVersion") });
                form.Close();
            });
        }
    }
}
