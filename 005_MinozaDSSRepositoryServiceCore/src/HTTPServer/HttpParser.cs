/*
 * Parses one HTTP request held in a MemoryStream into the single HttpRequest field. Parse reads
 * the request line, then header lines up to the first empty line, then the rest of the stream as
 * the body. The request is handed out only on Success. Error_Not_Completed means the data so far
 * is short or malformed, for example a body smaller than Content-Length or a missing blank line.
 * Error_Not_Http means HttpRequest.IsHttp rejected the request line. Reading starts at the
 * stream's current position, so the caller must position it.
 */
using System;
using System.IO;
using System.Text;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    internal class HttpParser
    {
        internal enum ParseResult
        {
            Success = 0,
            Error_Not_Http = 1,
            Error_Not_Completed = 2,
            Error_Unknown = 3
        }

        private MemoryStream memStream;
        private HttpRequest http = new HttpRequest();

        internal HttpParser(MemoryStream ms)
        {
            memStream = ms;
        }

        internal ParseResult Parse(out HttpRequest request)
        {
            ParseResult result = ParseResult.Error_Unknown;
            request = null;
            // The reader is not disposed, so the caller's stream stays open.
            StreamReader sr = new StreamReader(memStream, Encoding.UTF8);
            try
            {
                string strLine = sr.ReadLine ();//First Line
                result = ParseMethod(strLine);
                if (result != ParseResult.Success)
                {
                    return result;
                }
                while (true)
                {
                    strLine = sr.ReadLine ();
                    // ReadLine returns null at the end of the stream. Null is not string.Empty, so
                    // it reaches ParseHeader, which reports Error_Not_Completed.
                    if (strLine == string.Empty)
                    {
                        break;
                    }
                    else
                    {
                        result = ParseHeader(strLine);
                    }
                    if (result != ParseResult.Success)
                    {
                        return result;
                    }
                }
                // Everything left, including any bytes beyond the declared Content-Length, becomes
                // the body.
                string EntityBody = sr.ReadToEnd();
                result = ParseEntityBody(EntityBody);
                if (result == ParseResult.Success)
                {
                    request = http;
                }
            }
            catch
            {
                result = ParseResult.Error_Unknown;
            }
            return result;
        }

        private ParseResult ParseMethod(string methodLine)
        {
            if (string.IsNullOrEmpty(methodLine))
            {
                return ParseResult.Error_Not_Completed;
            }
            // The line is split on single spaces: "POST /rs HTTP/1.1" gives three parts. Extra
            // parts are ignored, and double spaces produce empty entries.
            string[] strInfo = methodLine.Split(new char[] { ' ' });
            if (strInfo.Length >= 3)
            {
                http.Method = strInfo[0];
                http.RequestURI = strInfo[1];
                http.HttpVersion = strInfo[2];

                if (http.IsHttp())
                {
                    return ParseResult.Success;
                }
                else
                {
                    return ParseResult.Error_Not_Http;
                }
            }
            return ParseResult.Error_Not_Completed;

        }

        private ParseResult ParseHeader(string headerLine)
        {
            if (headerLine == null)
            {
                return ParseResult.Error_Not_Completed;
            }
            try
            {
                // Requiring an index above zero rejects lines with no colon or with an empty name.
                int iIndex = headerLine.IndexOf(':');
                if (iIndex > 0)
                {
                    string key = headerLine.Substring(0, iIndex);
                    // The value is taken after the first colon with leading spaces removed, so
                    // "Content-Length: 42" gives key "Content-Length" and value "42". The key
                    // itself is not trimmed.
                    string value = headerLine.Substring(iIndex + 1).TrimStart(new char[] { ' ' });
                    // A header that HttpRequest refuses is treated as incomplete input.
                    if (http.AddHeaderInfo(key, value))
                    {
                        return ParseResult.Success;
                    }
                    else
                    {
                        return ParseResult.Error_Not_Completed;
                    }
                }
                else
                {
                    return ParseResult.Error_Not_Completed;
                }
            }
            catch
            {
                return ParseResult.Error_Unknown;
            }
        }

        private ParseResult ParseEntityBody(string body)
        {
            http.EntityBody = body;
            string strContentLength = http.GetHeaderInfo("Content-Length");
            if (!string.IsNullOrEmpty(strContentLength))
            {
                int iContentLength = 0;
                if (int.TryParse(strContentLength, out iContentLength))
                {
                    // Content-Length counts bytes, so the decoded body is re-encoded before
                    // comparing; "é" is one character but two bytes.
                    byte[] bodyBuffer = Encoding.UTF8.GetBytes(body);
                    if (bodyBuffer != null)
                    {
                        int bufferReadLength = bodyBuffer.Length;

                        if (iContentLength == bufferReadLength)
                        {
                            return ParseResult.Success;
                        }
                        else if (iContentLength > bufferReadLength)
                        {
                            // Fewer bytes than declared means the rest of the body has not arrived
                            // yet.
                            return ParseResult.Error_Not_Completed;
                        }
                      
                        // More bytes than declared is also accepted.
                        return ParseResult.Success;
                    }
                }
                // A Content-Length that is not an integer gives Error_Unknown.
                return ParseResult.Error_Unknown;
            }
            // Without Content-Length, any body is accepted as it is.
            return ParseResult.Success;
        }
    }
}
