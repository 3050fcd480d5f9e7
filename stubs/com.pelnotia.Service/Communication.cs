// Stand-in for the maker's update service library com.pelnotia.Service: Communication.ConfigLoad reads the
// update service settings file (olservice.dat, plain XML here: services/dss_service_info/<kind>/url) and hands
// its text to the caller, who loads it as XML. Only the members 006_ManagerTool calls.
using System.IO;

namespace com.pelnotia.Service
{
    public class Communication
    {
        /// <summary>The text of the settings file (FileNotFoundException when it is missing).</summary>
        public string ConfigLoad(string strFilePath)
        {
            using (StreamReader reader = new StreamReader(strFilePath, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
