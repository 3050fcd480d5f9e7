using System;
using System.Windows.Forms;

namespace VersionDialogExample
{
    /// <summary>
    /// Shows the version dialog. A language code given as the first argument is passed on as 006
    /// passes its option language; without one the dialog reads HKLM\SOFTWARE\Minoza\ODMSR6\Install
    /// (Language). The user lines come from ...\System Configuration Program\Install\UserInformation.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (VersionDialog.VersionForm form = new VersionDialog.VersionForm(args.Length > 0 ? args[0] : string.Empty))
            {
                form.ShowDialog();
            }
        }
    }
}
