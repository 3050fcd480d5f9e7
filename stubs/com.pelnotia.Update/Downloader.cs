// Stand-in for the maker's update download library com.pelnotia.Update: Downloader fetches one URI (http, https
// or file) into a file, retrying Retry more times on a network error (not on an error answer), with progress events; DownloadEventArgs and
// DownloadEventHandler carry them. Only the members 006_ManagerTool calls.
//   ProgressInitEvent     - the response came, MaxLength known (-1 when the server gives none)
//   ProgressChangedEvent  - Percentage went up
//   DownloadErrorEvent    - the download failed for good (args.Exception; the file is removed), then ProgressFinishedEvent
//   ProgressFinishedEvent - always last: done (Percentage 100), cancelled (below 100) or failed (args.Exception set)
// Download returns when the download has ended; it does not throw for a failed download.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace com.pelnotia.Update
{
    public delegate void DownloadEventHandler(object sender, DownloadEventArgs args);

    public class DownloadEventArgs : EventArgs
    {
        private readonly Uri _clsTargetUri;
        private readonly string _strFilePath;

        public DownloadEventArgs(Uri clsTargetUri, string strFilePath)
        {
            _clsTargetUri = clsTargetUri;
            _strFilePath = strFilePath;
            MaxLength = -1;
        }

        public Uri TargetUri { get { return _clsTargetUri; } }
        public string FilePath { get { return _strFilePath; } }
        /// <summary>Length the server announced, -1 when unknown.</summary>
        public long MaxLength { get; set; }
        /// <summary>Bytes written so far.</summary>
        public long CurrentLength { get; set; }
        /// <summary>0..100.</summary>
        public int Percentage { get; set; }
        /// <summary>Why the download failed, null otherwise.</summary>
        public Exception Exception { get; set; }
    }

    public class Downloader
    {
        private const int cBUFFER_SIZE = 8192;
        private volatile bool _blnCancel;
        private volatile WebRequest _clsRequest;

        public Downloader()
        {
            Timeout = 100000;
            Retry = 0;
        }

        /// <summary>Proxy of the requests; null goes direct.</summary>
        public IWebProxy Proxy { get; set; }
        /// <summary>Milliseconds to wait for the response and for each read.</summary>
        public int Timeout { get; set; }
        /// <summary>How many more times a failed download is tried.</summary>
        public int Retry { get; set; }

        public event DownloadEventHandler ProgressInitEvent;
        public event DownloadEventHandler ProgressChangedEvent;
        public event DownloadEventHandler ProgressFinishedEvent;
        public event DownloadEventHandler DownloadErrorEvent;

        /// <summary>Stops a running download; its ProgressFinishedEvent follows.</summary>
        public void Cancel()
        {
            _blnCancel = true;
            WebRequest clsRequest = _clsRequest;
            if (clsRequest != null)
            {
                clsRequest.Abort();
            }
        }

        public void Download(string strUri, string strFilePath)
        {
            _blnCancel = false;
            Uri clsUri;
            try
            {
                clsUri = new Uri(strUri);
            }
            catch (UriFormatException ex)
            {
                DownloadEventArgs clsBad = new DownloadEventArgs(null, strFilePath);
                clsBad.Exception = ex;
                Raise(DownloadErrorEvent, clsBad);
                Raise(ProgressFinishedEvent, clsBad);
                return;
            }

            DownloadEventArgs args = new DownloadEventArgs(clsUri, strFilePath);
            int intAttempts = 1 + Math.Max(0, Retry);
            for (int i = 0; i < intAttempts; i++)
            {
                args.Exception = null;
                args.CurrentLength = 0;
                args.MaxLength = -1;
                args.Percentage = 0;
                try
                {
                    Fetch(clsUri, strFilePath, args);
                    break;
                }
                catch (Exception ex) when (ex is WebException || ex is IOException || ex is NotSupportedException)
                {
                    if (_blnCancel)
                    {
                        break;
                    }
                    args.Exception = ex;
                    WebException clsWebEx = ex as WebException;
                    if (clsWebEx != null && clsWebEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        // the server answered (404, 500, ...): asking again gives the same answer
                        break;
                    }
                }
            }
            _clsRequest = null;

            if (args.Exception != null && !_blnCancel)
            {
                // what a failed download wrote is not the resource: it goes
                try
                {
                    File.Delete(strFilePath);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                }
                Raise(DownloadErrorEvent, args);
            }
            else
            {
                args.Exception = null;
            }
            Raise(ProgressFinishedEvent, args);
        }

        private void Fetch(Uri clsUri, string strFilePath, DownloadEventArgs args)
        {
            WebRequest clsRequest = WebRequest.Create(clsUri);
            clsRequest.Timeout = Timeout;
            clsRequest.Proxy = Proxy;
            HttpWebRequest clsHttp = clsRequest as HttpWebRequest;
            if (clsHttp != null)
            {
                clsHttp.ReadWriteTimeout = Timeout;
            }
            _clsRequest = clsRequest;
            if (_blnCancel)
            {
                return;
            }
            using (WebResponse clsResponse = clsRequest.GetResponse())
            using (Stream streamIn = clsResponse.GetResponseStream())
            using (FileStream streamOut = new FileStream(strFilePath, FileMode.Create, FileAccess.Write))
            {
                args.MaxLength = clsResponse.ContentLength;
                Raise(ProgressInitEvent, args);
                byte[] buffer = new byte[cBUFFER_SIZE];
                int intRead;
                while (!_blnCancel && (intRead = streamIn.Read(buffer, 0, buffer.Length)) > 0)
                {
                    streamOut.Write(buffer, 0, intRead);
                    args.CurrentLength += intRead;
                    if (args.MaxLength > 0)
                    {
                        int intPercent = (int)Math.Min(100, args.CurrentLength * 100 / args.MaxLength);
                        if (intPercent != args.Percentage)
                        {
                            args.Percentage = intPercent;
                            Raise(ProgressChangedEvent, args);
                        }
                    }
                }
                if (!_blnCancel)
                {
                    if (args.MaxLength < 0)
                    {
                        args.MaxLength = args.CurrentLength;
                    }
                    if (args.CurrentLength >= args.MaxLength)
                    {
                        args.Percentage = 100;
                    }
                }
            }
        }

        private void Raise(DownloadEventHandler handler, DownloadEventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
