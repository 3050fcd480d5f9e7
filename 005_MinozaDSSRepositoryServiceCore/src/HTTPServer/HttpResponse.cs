/*
 * Turns a reply into raw HTTP bytes. ToByteArray joins the status line, a Date header and, only
 * for a non-empty body, Content-Length and Content-Type headers, then a blank line and the body,
 * and encodes the whole text as UTF-8. Set StatusCode and EntityBody before calling it; the
 * version string given to the constructor opens the status line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    class HttpResponse
    {
        internal enum HttpStatucCode
        {
            OK = 200,
            Not_Implemented = 501
        }

        /// <summary>
        /// Reason phrases for the status line; any code missing from this table is sent as
        /// "Unknown".
        /// </summary>
        private static Dictionary<HttpStatucCode, string> reasonPhrase = new Dictionary<HttpStatucCode, string>()
        {
            {HttpStatucCode.OK, "OK"},
            {HttpStatucCode.Not_Implemented, "Not Implemented"}
        };

        internal HttpStatucCode StatusCode
        {
            get { return this.statusCode; }
            set { this.statusCode = value; }
        }

        internal string EntityBody
        {
            get { return this.entityBody; }
            set { this.entityBody = value; }
        }

        private HttpStatucCode statusCode = HttpStatucCode.OK;
        private string httpVersion = string.Empty;
        private string entityBody = string.Empty;

        internal HttpResponse(string version)
        {
            this.httpVersion = version;
        }

        internal byte[] ToByteArray()
        {
            StringBuilder sb = new StringBuilder();

            // AppendLine ends each line with Environment.NewLine, which is CR LF on Windows.
            sb.AppendLine(this.GetStatusLine());

            sb.AppendLine(this.GetDateHeaderLine());

            byte[] entityBodyByte = null;
            if (!string.IsNullOrEmpty(this.EntityBody))
            {
                // Content-Length must count encoded bytes, not characters: a body of "é<a/>" is 5
                // characters but 6 UTF-8 bytes.
                entityBodyByte = System.Text.Encoding.UTF8.GetBytes(this.EntityBody);
                if (entityBodyByte != null)
                {
                    sb.AppendLine(this.GetContentLengthHeaderLine(entityBodyByte));
                    sb.AppendLine(this.GetContentTypeHeaderLine());
                }
            }

            // Add a space line.
            sb.AppendLine();

            if (entityBodyByte != null)
            {
                // The body is appended as text and encoded together with the headers, which yields
                // the same bytes that were counted.
                sb.Append(this.EntityBody);
            }

            return System.Text.UTF8Encoding.UTF8.GetBytes(sb.ToString());
        }

        private string GetStatusLine()
        {
            string statusReasonPhrase = string.Empty;
            if (!HttpResponse.reasonPhrase.TryGetValue(this.StatusCode, out statusReasonPhrase))
            {
                statusReasonPhrase = "Unknown";
            }

            // Example: version "HTTP/1.1" with OK gives "HTTP/1.1 200 OK", since ToString("D")
            // yields the number.
            return this.httpVersion + " " + this.StatusCode.ToString("D") + " " + statusReasonPhrase;
        }

        private string GetDateHeaderLine()
        {
            // "R" writes the RFC 1123 pattern used for HTTP dates.
            return "Date: " + System.DateTime.Now.ToString("R");
        }

        private string GetContentLengthHeaderLine(byte[] body)
        {
            if (body != null)
            {
                return "Content-Length: " + body.Length.ToString("D");
            }
            return null;
        }

        private string GetContentTypeHeaderLine()
        {
            return "Content-Type: text/xml";
        }

    }
}
