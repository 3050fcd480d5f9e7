// Stand-in for the maker's update download library com.pelnotia.Update: Utility.DoUncompress unpacks a cabinet
// (.cab) into a folder, handed on to Debian's cabextract; an unpacked .exe gets its execute bit, so that it can be
// started as on Windows. Only the members 006_ManagerTool calls.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace com.pelnotia.Update
{
    public static class Utility
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string strPath, uint intMode);

        /// <summary>Unpacks every file of the cabinet into strDir (made if missing); IOException when it cannot.</summary>
        public static void DoUncompress(string strCabFile, string strDir)
        {
            if (!File.Exists(strCabFile))
            {
                throw new FileNotFoundException("Cabinet not found.", strCabFile);
            }
            Directory.CreateDirectory(strDir);
            ProcessStartInfo info = new ProcessStartInfo("cabextract");
            info.Arguments = "-d \"" + strDir + "\" \"" + strCabFile + "\"";
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.CreateNoWindow = true;
            string strOutput;
            string strError;
            int intExit;
            try
            {
                using (Process process = Process.Start(info))
                {
                    strOutput = process.StandardOutput.ReadToEnd();
                    strError = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    intExit = process.ExitCode;
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new IOException("cabextract could not be started (Debian package cabextract).", ex);
            }
            if (intExit != 0)
            {
                throw new IOException(string.Format("cabextract failed ({0}): {1}", intExit, strError.Trim()));
            }
            // cabextract names each file it writes ("  extracting <path>"); an .exe is made runnable (rwxr-xr-x)
            foreach (string strLine in strOutput.Split('\n'))
            {
                string strFile = strLine.TrimEnd('\r');
                if (strFile.StartsWith("  extracting ") && strFile.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                    && chmod(strFile.Substring("  extracting ".Length), 0x1ED) != 0)
                {
                    throw new IOException("The execute bit of " + strFile.Substring("  extracting ".Length) + " could not be set.");
                }
            }
        }
    }
}
