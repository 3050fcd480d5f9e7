using System;
using System.Windows.Forms;

namespace VersionDialogExample
{
    /// <summary>
    /// Shows the version dialog. Its language and user lines come from
    /// HKLM\SOFTWARE\Minoza\ODMSR6\Install (Language) and ...\Install\UserInformation.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            using (VersionDialog.VersionForm form = new VersionDialog.VersionForm())
            {
                form.ShowDialog();
            }
        }
    }
}
