/*
 * Sends one command with its name/value parameters as an XML request over a raw TCP connection
 * framed as HTTP/1.0, then reads the XML answer back. Request builds the body. Post writes the
 * header and body, then collects every byte until the connection closes. GetBody checks for status
 * 200 and cuts off the HTTP header. Request parses what is left and hands back the data element
 * and the numeric result. The only state is the address and port fixed at construction, so one
 * instance can serve many calls, and each call opens its own connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;

namespace ManagerTool.Repository
{
    /// <summary>
    /// Speaks the Repository Service's protocol: one HTTP POST to /RepositoryService/ per command,
    /// whose body is &lt;repo_service&gt;&lt;request command= version=/&gt;&lt;data&gt;params&lt;/data&gt;&lt;/repo_service&gt;,
    /// answered by &lt;repo_service&gt;&lt;response/&gt;&lt;data/&gt;&lt;result&gt;N&lt;/result&gt;&lt;/repo_service&gt;.
    /// </summary>
    internal class MTRepositoryServiceClient
    {
        /// <summary>Result codes of the service.</summary>
        internal const int cRESULT_SUCCESS = 0;
        internal const int cRESULT_SUCCESS_NO_TARGET = 1;

        private const string cREQUEST_URI = "/RepositoryService/";
        /// <summary>
        /// Milliseconds, used for both sending and receiving; a read that waits longer ends in an
        /// IOException.
        /// </summary>
        private const int cTIMEOUT = 30000;

        private readonly string _strAddress;
        private readonly int _iPort;

        internal MTRepositoryServiceClient(string strAddress, int iPort)
        {
            _strAddress = strAddress;
            _iPort = iPort;
        }

        /// <summary>
        /// Sends one command. Parameters are name/value pairs in order. Returns the answer's data
        /// element (null when it has none) and, in iResult, its result code.
        /// </summary>
        /// <exception cref="IOException">no connection or no answer</exception>
        /// <exception cref="XmlException">the answer is no XML</exception>
        internal XmlNode Request(string strCommand, int iVersion, IList<KeyValuePair<string, string>> lstParams, out int iResult)
        {
            StringBuilder sbBody = new StringBuilder();
            sbBody.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sbBody.Append("<repo_service>");
            // The command and each value are escaped so characters such as < or & reach the
            // service as text; a null or empty parameter list still yields an empty data element.
            sbBody.AppendFormat("<request command=\"{0}\" version=\"{1}\"/>", SecurityElement.Escape(strCommand), iVersion);
            sbBody.Append("<data>");
            if (lstParams != null)
            {
                foreach (KeyValuePair<string, string> kvp in lstParams)
                {
                    // A null value is sent as an empty element, so ("id", null) becomes <id></id>.
                    sbBody.AppendFormat("<{0}>{1}</{0}>", kvp.Key, SecurityElement.Escape(kvp.Value ?? string.Empty));
                }
            }
            sbBody.Append("</data>");
            sbBody.Append("</repo_service>");

            string strAnswer = Post(sbBody.ToString());
            XmlDocument clsDoc = new XmlDocument();
            // With no resolver, an external entity or DTD reference in the answer is not fetched.
            clsDoc.XmlResolver = null;
            clsDoc.LoadXml(strAnswer);
            XmlNode clsResult = clsDoc.SelectSingleNode("repo_service/result");
            // A missing result element and a result that is not an integer, such as "ok", both end
            // in the same XmlException, so iResult holds a value only when the method returns
            // normally.
            if (clsResult == null || !int.TryParse(clsResult.InnerText.Trim(), out iResult))
            {
                throw new XmlException("The answer of the Repository Service has no result.");
            }
            return clsDoc.SelectSingleNode("repo_service/data");
        }

        /// <summary>
        /// Pairs up a flat list as name, value, name, value. With an odd count the last name has no
        /// partner and is left out, so Params("a", "1", "b") gives only a=1.
        /// </summary>
        internal static List<KeyValuePair<string, string>> Params(params string[] aryNameValue)
        {
            List<KeyValuePair<string, string>> lstParams = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < aryNameValue.Length; i += 2)
            {
                lstParams.Add(new KeyValuePair<string, string>(aryNameValue[i], aryNameValue[i + 1]));
            }
            return lstParams;
        }

        private string Post(string strBody)
        {
            byte[] aryBody = Encoding.UTF8.GetBytes(strBody);
            using (TcpClient clsClient = new TcpClient())
            {
                clsClient.SendTimeout = cTIMEOUT;
                clsClient.ReceiveTimeout = cTIMEOUT;
                clsClient.Connect(_strAddress, _iPort);
                using (NetworkStream clsStream = clsClient.GetStream())
                {
                    StringBuilder sbHeader = new StringBuilder();
                    sbHeader.Append("POST " + cREQUEST_URI + " HTTP/1.0\r\n");
                    sbHeader.Append("Host: " + _strAddress + ":" + _iPort + "\r\n");
                    sbHeader.Append("Content-Type: text/xml; charset=utf-8\r\n");
                    // The length counts UTF-8 bytes, not characters, so a body with non-ASCII text
                    // is longer here than its string length.
                    sbHeader.Append("Content-Length: " + aryBody.Length + "\r\n");
                    sbHeader.Append("\r\n");
                    byte[] aryHeader = Encoding.ASCII.GetBytes(sbHeader.ToString());
                    clsStream.Write(aryHeader, 0, aryHeader.Length);
                    clsStream.Write(aryBody, 0, aryBody.Length);
                    clsStream.Flush();

                    MemoryStream clsAnswer = new MemoryStream();
                    byte[] aryBuffer = new byte[8192];
                    int iRead;
                    // The answer carries no length that is read here: reading stops only when Read
                    // returns 0, which happens when the service closes the connection after its
                    // reply.
                    while ((iRead = clsStream.Read(aryBuffer, 0, aryBuffer.Length)) > 0)
                    {
                        clsAnswer.Write(aryBuffer, 0, iRead);
                    }
                    return GetBody(clsAnswer.ToArray());
                }
            }
        }

        /// <summary>The body of an HTTP answer with status 200 (lines end in CR LF, or LF as the service writes them on Mono).</summary>
        private static string GetBody(byte[] aryAnswer)
        {
            string strAnswer = Encoding.UTF8.GetString(aryAnswer);
            // Whichever header end comes first wins, so "\n\n" inside the body of a CR LF answer
            // is ignored. For "HTTP/1.0 200 OK\r\n\r\n<a>\n\n</a>", the CR LF end at index 15 is
            // kept over the later LF pair. A CR LF header itself never contains "\n\n".
            int iHeaderEnd = strAnswer.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int iSeparator = 4;
            int iLf = strAnswer.IndexOf("\n\n", StringComparison.Ordinal);
            if (iHeaderEnd < 0 || (iLf >= 0 && iLf < iHeaderEnd))
            {
                iHeaderEnd = iLf;
                iSeparator = 2;
            }
            if (iHeaderEnd < 0)
            {
                throw new IOException("The Repository Service gave no answer.");
            }
            // The status line is the text before the first LF, which must exist once a header end
            // was found. "HTTP/1.0 200 OK" splits into three words, and the second must be exactly
            // 200.
            string strStatusLine = strAnswer.Substring(0, strAnswer.IndexOf('\n')).TrimEnd('\r');
            string[] aryStatus = strStatusLine.Split(' ');
            if (aryStatus.Length < 2 || aryStatus[1] != "200")
            {
                throw new IOException("The Repository Service answered: " + strStatusLine);
            }
            // Skips the 4 or 2 separator characters, so the returned text starts right after the
            // blank line.
            return strAnswer.Substring(iHeaderEnd + iSeparator);
        }
    }
}
