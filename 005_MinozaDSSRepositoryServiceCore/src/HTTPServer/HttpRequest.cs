/*
 * Holds one parsed HTTP request: method, request URI, protocol version, headers and entity body,
 * each filled in through setters by its caller. IsRepositoryServiceRequest and
 * IsDCMRepositoryServiceRequest decide which service a request belongs to, and both require IsHttp
 * to pass first. The method can only be set, and any text that does not parse to a listed method
 * becomes UNKNOWN.
 */
using System;
using System.Collections.Generic;

namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    internal class HttpRequest
    {
        private enum HttpMethod
        {
            /// <summary>
            /// UNKNOWN is the first member and so the default value. A request whose Method setter
            /// never ran is never treated as HTTP.
            /// </summary>
            UNKNOWN,

            OPTIONS,
            GET,
            HEAD,
            POST,
            PUT,
            DELETE,
            TRACE,
        }

        private HttpMethod method;

        private String requestURI = String.Empty;
        private String httpVersion = String.Empty;
        private Dictionary<String, String> headers = new Dictionary<string, string>();

        private String entityBody = String.Empty;

        internal String Method
        {
            set
            {
                HttpMethod temp;
                try
                {
                    // Enum.TryParse is case-sensitive here, so "post" becomes UNKNOWN. Numeric
                    // text also parses, so "4" becomes POST.
                    if (Enum.TryParse(value, out temp))
                    {
                        this.method = temp;
                    }
                    else
                    {
                        this.method = HttpMethod.UNKNOWN;
                    }
                }
                catch
                {
                    this.method = HttpMethod.UNKNOWN;
                }
            }
        }

        internal String RequestURI
        {
            private get { return this.requestURI; }
            set { this.requestURI = value; }
        }

        internal String HttpVersion
        {
            get { return this.httpVersion; }
            set { this.httpVersion = value; }
        }

        internal String EntityBody
        {
            get { return this.entityBody; }
            set { this.entityBody = value; }
        }

        internal bool AddHeaderInfo(String name, String data)
        {
            try
            {
                // A repeated or null header name makes Add throw; the first value is kept and
                // false is returned. Header names are compared case-sensitively.
                this.headers.Add(name, data);
            }
            catch
            {
                return false;
            }
            return true;
        }

        internal String GetHeaderInfo(String name)
        {
            String data = null;
            if (this.headers.TryGetValue(name, out data))
            {
                return data;
            }
            return null;
        }

        internal bool IsHttp()
        {
            // The version text must begin with uppercase "HTTP": "HTTP/1.1" passes and "http/1.1"
            // does not.
            if (this.method != HttpMethod.UNKNOWN && this.httpVersion.StartsWith("HTTP"))
            {
                return true;
            }
            return false;
        }

        internal bool IsRepositoryServiceRequest()
        {
            // The URI comparison ignores case but needs the whole path with its trailing slash.
            // "/repositoryservice/" matches; "/RepositoryService" and anything with a query string
            // do not.
            if (this.IsHttp() && this.method == HttpMethod.POST && String.Compare(this.requestURI, "/RepositoryService/", true) == 0)
            {
                return true;
            }
            return false;
        }

        internal bool IsDCMRepositoryServiceRequest()
        {
            if (this.IsHttp() && this.method == HttpMethod.POST && String.Compare(this.requestURI, "/DCMRepositoryService/", true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
