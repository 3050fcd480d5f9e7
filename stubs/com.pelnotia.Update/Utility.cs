// Stand-in for the maker's update download library com.pelnotia.Update: Utility.DoUncompress unpacks a cabinet
// (.cab) into a folder, handed on to Debian's cabextract. Only the members 006_ManagerTool calls.
using System.Diagnostics;
using System.IO;

namespace com.pelnotia.Update
{
    public static class Utility
    {
        /// <summary>Unpacks every file of the cabinet into strDir (made if missing); IOException when it cannot.</summary>
        public static void DoUncompress(string strCabFile, string strDir)
        {
            if (!File.Exists(strCabFile))
            {
                throw new FileNotFoundException("Cabinet not found.", strCabFile);
            }
            Directory.CreateDirectory(strDir);
            ProcessStartInfo info = new ProcessStartInfo("cabextract");
            info.Arguments = "-q -d \"" + strDir + "\" \"" + strCabFile + "\"";
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.CreateNoWindow = true;
            string strError;
            int intExit;
            try
            {
                using (Process process = Process.Start(info))
                {
                    process.StandardOutput.ReadToEnd();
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
        }
    }
}
