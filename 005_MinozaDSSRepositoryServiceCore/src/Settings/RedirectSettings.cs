/*
 * Keeps the ODMS and DCM redirect targets in one XML file under the common application data
 * folder. Initialize reads both from the file, pushes them into the CommandRedirectSettings and
 * CommandRedirectSettingsDCM singletons, and subscribes to their change events. Each change
 * handler stores the new value and rewrites the file with it and the other side's current value.
 * When both sides are null the file is deleted instead. One static lock serialises all file work,
 * and errors are logged rather than thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

using Minoza.DSS.RepositoryService.Core.CommandHandler;
using Minoza.DSS.RepositoryService.Core.Log;
namespace Minoza.DSS.RepositoryService.Core.Settings
{
    class RedirectSettings
    {
        /// <summary>
        /// Static, so every instance shares it and no two load, save or delete calls touch the file
        /// at the same time.
        /// </summary>
        private static object accessLock = new object();

        private static string settingFolder = @"Minoza\ODMSR6\RepositoryService";
        private static string settingFileName = "Redirect.xml";
        private static string NodeRedirect = "Redirect";
        private static string NodeAddress = "Address";
        private static string NodePort = "Port";

        private static string NodeDCMAddress = "DCMAddress";
        private static string NodeDCMPort = "DCMPort";

        private RedirectInfoEventArgs redirectInfo = null;
        
        private RedirectInfoEventArgs redirectInfoDCM = null;

        internal RedirectSettings()
        {

        }

        internal void Initialize()
        {
            // Both values come back null when the file or its entries are missing or invalid, and
            // they are passed on as null.
            LoadSettings(out redirectInfo, out redirectInfoDCM);

            CommandRedirectSettings.Instance.SetRedirectInfo(redirectInfo);
            CommandRedirectSettings.Instance.ChangeRedirect += new ChangeRedirecHandler(ChangeRedirectInfo);
            
            CommandRedirectSettingsDCM.Instance.SetRedirectInfo(redirectInfoDCM);
            CommandRedirectSettingsDCM.Instance.ChangeRedirectDCM += new ChangeRedirecHandler(ChangeDCMRedirectInfo);
        }

        private static void LoadSettings(out RedirectInfoEventArgs redirect, out RedirectInfoEventArgs redirectDCM)
        {
            redirect = null;
            redirectDCM = null;

            try
            {
                lock (accessLock)
                {
                    string path = GetSettingFilePath();
                    // With no file or no usable path both values stay null, meaning no redirect.
                    if (string.IsNullOrEmpty(path) == false &&
                        System.IO.File.Exists(path) == true)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(path);

                        // Load Redirect Info (ODMS)
                        try
                        {
                            // A missing element makes the indexer return null, so InnerText throws
                            // and the catch below leaves this redirect null.
                            string address = doc.GetElementsByTagName(NodeAddress)[0].InnerText;
                            string portString = doc.GetElementsByTagName(NodePort)[0].InnerText;
                            // Example: an Address of "host" with a Port of 0 parses but fails the
                            // port > 0 test, so redirect stays null; a port of "abc" throws and
                            // ends the same way.
                            int port = int.Parse(portString);
                            if (!string.IsNullOrEmpty(address) && port > 0)
                            {
                                redirect = new RedirectInfoEventArgs(address, port);
                            }
                        }
                        catch (System.Exception)
                        {
                            // Success only if ODMS redirect settings are available
                        }

                        // Load Redirect Info (DCM)
                        try
                        {
                            // Read in its own try so that a broken DCM entry does not discard a
                            // valid ODMS one, and the reverse.
                            string dcmAddress = doc.GetElementsByTagName(NodeDCMAddress)[0].InnerText;
                            string dcmPortString = doc.GetElementsByTagName(NodeDCMPort)[0].InnerText;
                            int dcmPort = int.Parse(dcmPortString);
                            if (!string.IsNullOrEmpty(dcmAddress) && dcmPort > 0)
                            {
                                redirectDCM = new RedirectInfoEventArgs(dcmAddress, dcmPort);
                            }
                        }
                        catch (System.Exception)
                        {
                            // Success only if DCM redirect settings are available
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                RSLog.Instance.Error.Write(e);
            }
        }

        private static void SaveSettings(RedirectInfoEventArgs redirectODMS, RedirectInfoEventArgs redirectDCM)
        {
            // If both redirect settings of ODMS and DCM are null, delete setting file.
            if (redirectODMS == null && redirectDCM == null)
            {
                RemoveSettings();
                return;
            }

            try
            {
                lock (accessLock)
                {
                    string path = GetSettingFilePath();
                    if (string.IsNullOrEmpty(path) == false)
                    {
                        // Replaces any existing file, so only the sides passed in here remain in
                        // it.
                        XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
                        writer.Formatting = Formatting.Indented;

                        writer.WriteStartDocument();

                        // Example: with only ODMS set, the file holds Redirect with Address and
                        // Port children and no DCM elements, which LoadSettings later reads back
                        // as a null DCM redirect.
                        writer.WriteStartElement(NodeRedirect);

                        // If redirect settings of ODMS are not null,write address and port.
                        if (redirectODMS != null)
                        {
                            writer.WriteElementString(NodeAddress, redirectODMS.Address);
                            writer.WriteElementString(NodePort, redirectODMS.Port.ToString());
                        }

                        // If redirect settings of DCM are not null,write address and port.
                        if (redirectDCM != null)
                        {
                            writer.WriteElementString(NodeDCMAddress, redirectDCM.Address);
                            writer.WriteElementString(NodeDCMPort, redirectDCM.Port.ToString());
                        }   

                        writer.WriteEndElement();

                        writer.WriteEndDocument();

                        writer.Flush();
                        writer.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                RSLog.Instance.Error.Write(e);
            }
        }

        private static void RemoveSettings()
        {
            try
            {
                lock (accessLock)
                {
                    string path = GetSettingFilePath();

                    if (string.IsNullOrEmpty(path) == false &&
                        System.IO.File.Exists(path) == true)
                    {
                        System.IO.File.Delete(path);
                    }
                }
            }
            catch (System.Exception e)
            {
                RSLog.Instance.Error.Write(e);
            }
        }

        private static string GetSettingFilePath()
        {
            try
            {
                string rootPath =
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                string folderPath = System.IO.Path.Combine(rootPath, settingFolder);
                string filePath = System.IO.Path.Combine(folderPath, settingFileName);

                // CreateDirectory makes each missing level of the nested folder path.
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                return filePath;
            }
            catch
            {
                // An empty path makes every caller skip its file work without raising an error.
                return string.Empty;
            }
        }

        internal void ChangeRedirectInfo(object sender, RedirectInfoEventArgs e)
        {
            this.redirectInfo = e;
            // Passes the current DCM value so that rewriting the file does not drop it.
            SaveSettings(e, this.redirectInfoDCM);
        }

        internal void ChangeDCMRedirectInfo(object sender, RedirectInfoEventArgs e)
        {
            this.redirectInfoDCM = e;
            // The ODMS value held in memory is written again alongside the new DCM one, for the
            // same reason.
            SaveSettings(this.redirectInfo, e);
        }
    }
}
