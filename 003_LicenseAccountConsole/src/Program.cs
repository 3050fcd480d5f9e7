using System;
using System.Windows.Forms;
using System.Security;
using System.Threading;
using Microsoft.Win32;

namespace LicenseAccountConsole
{
    /// <summary>
    /// Class providing the Main method, execution entry point (Static Class)
    /// </summary>
    // Class providing the Main method, execution entry point (Static Class)
    internal static class Program
    {
        /// <summary>
        /// Set by int.TryParse in GetPortNum; it is 0 when parsing fails.
        /// </summary>
        private static int _intPort;

        /// <summary>
        /// Method executed first after execution
        /// </summary>
        // Method executed first after execution
        [STAThread]
        private static void Main()
        {
            // Prepare the use of Mutex to disallow double launch
            var mutex = new Mutex(false, "LicenseManager");
            
            // Mutex OK, not double launch
            if (mutex.WaitOne(0, false))
            {
                // These must run before any window is created, so they come ahead of the port
                // lookup, which may show a message box.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Form display
                if (GetPortNum())
                {
                    using (var lafrm = new LAFrmMain(_intPort))
                    {
                        // The main window runs only when all three checks made in its constructor
                        // succeed; otherwise the form is disposed and the program ends without a
                        // window.
                        if (lafrm.GlossaryInitFlg == true && lafrm.LicenseKeyFlg == true &&
                            lafrm.PasswordFlg == true)
                        {
                            Application.Run(lafrm);
                        }
                    }
                }
                else
                {
                    Application.Exit();
                }

                // Discard mutex
                mutex.ReleaseMutex();
            }

            // Runs whether or not this copy took ownership, so the handle is closed in both paths.
            mutex.Close();
        }

        /// <summary>
        /// Acquisition process of server port number
        /// </summary>
        // Acquisition process of server port number
        private static Boolean GetPortNum()
        {
            var regKeyStr = @"SOFTWARE\MINOZA\ODMSR6\License Manager";
            var regValStr = "ServerPort";

            var bolFlg = false;

            try
            {
                // Acquire the registry (registry key path, read only)
                var key = Registry.LocalMachine.OpenSubKey(regKeyStr, false);

                // OpenSubKey returns null when the key does not exist.
                if (key != null)
                {
                    // If the registry value (letter string server port number) exists
                    if (key.GetValue(regValStr) != null)
                    {
                        // If the letter string port number of the registry value can not be converted to
                        // an integral number type: return of FALSE value
                        bolFlg = true ? int.TryParse(key.GetValue(regValStr).ToString(), out _intPort) : false;
                    }
                    else
                    {
                        bolFlg = false;
                    }
                    key.Close();
                }
                else
                {
                    bolFlg = false;
                }

                // Port number could not be acquired: show error message
                if (bolFlg == false)
                {
                    var objComBase = new LAComBase();
                    // Error texts come from LAComBase; if it fails to initialise, the failure is
                    // returned with no message shown.
                    if (objComBase.InitFlg == false)
                    {
                        return false;
                    }
                    MessageBox.Show(objComBase.SYSERRC07, objComBase.strSYSmessageLicenseTitle,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (SecurityException ex)
            {
                // Raised when the registry key may not be read; the exception's own message is
                // shown instead of the port error text.
                var objComBase = new LAComBase();
                if (objComBase.InitFlg == false)
                {
                    return false;
                }
                MessageBox.Show(ex.Message, objComBase.strSYSmessageLicenseTitle, 
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                bolFlg = false;
            }

            // True only when the value exists under HKEY_LOCAL_MACHINE and its text parses as an
            // int.
            return bolFlg;
        } 
    }
}
