/*
 * Reads one HTTP request from a network stream. ReceiveHttpData alternates between ReceiveData,
 * which appends whatever bytes arrive to a memory buffer, and HttpParser, which parses the whole
 * buffer again from the start. An incomplete parse waits 50 ms and reads more, a complete parse
 * returns the request, and any other outcome yields an empty HttpRequest. The buffer is an
 * instance field, so every byte received stays in it for the receiver's lifetime.
 */
using System;
using System.IO;
using System.Net.Sockets;

using Minoza.DSS.RepositoryService.Core.Log;
using Minoza.DSS.RepositoryService.Core.Common;
namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    class HttpReceiver
    {
        internal int ReadTimeout
        {
            get { return this.readTimeout; }
            set { this.readTimeout = value; }
        }

        internal int TryCount
        {
            get { return this.tryCount; }
            // Clamped so that at least one retry happens: 0 or -5 both become 1.
            set {  this.tryCount = value < 1 ? 1 : value; }
        }

        private MemoryStream memStream = new MemoryStream();
        /// <summary>
        /// In milliseconds, as NetworkStream.ReadTimeout expects, so by default each read waits 1
        /// ms.
        /// </summary>
        private int readTimeout = 1;
        private int tryCount = 1;

        internal HttpReceiver()
        {
        }

        internal HttpRequest ReceiveHttpData(NetworkStream netStream)
        {
            if (netStream == null)
            {
                return new HttpRequest();
            }

            netStream.ReadTimeout = this.ReadTimeout;

            // Counts every round that read nothing, not only consecutive ones; the eleventh such
            // round logs an error and gives up.
            int failesCount = 0;
            while (true)
            {
                try
                {
                    ulong data = ReceiveData(netStream);
                    if (data == 0)
                    {
                        failesCount++;
                        if (failesCount > 10)
                        {
                            RSLog.Instance.Error.Write(RSInternalError.Error_DataReceiveGlobal);
                            break;
                        }
                    }
                }
                catch (IOException e)
                {
                    RSLog.Instance.Error.Write(RSInternalError.Error_IOException, e);
                    break;
                }
                catch (Exception e)
                {
                    RSLog.Instance.Error.Write(RSInternalError.Error_DataReceiveGlobal, e);
                    break;
                }

                // Rewinds because ReceiveData left the position at the end; the parser must see
                // the request from its first byte.
                memStream.Seek(0, SeekOrigin.Begin);
                HttpRequest request = null;
                HttpParser parser = new HttpParser(memStream);
                HttpParser.ParseResult parseResult = parser.Parse(out request);
                switch (parseResult)
                {
                    case HttpParser.ParseResult.Success:
                        return request;
                    case HttpParser.ParseResult.Error_Not_Completed:
                        // The loop goes back to ReceiveData, which seeks to the end so new bytes
                        // land after those already held.
                        System.Threading.Thread.Sleep(50);
                        break;
                    default:
                        return new HttpRequest();
                }
            }

            return new HttpRequest();
        }

        private ulong ReceiveData(NetworkStream netStream)
        {
            ulong readBytes = 0;
            int bufferBytes = 1024 * 10;
            byte[] buffer = new byte[bufferBytes];
            memStream.Seek(0, SeekOrigin.End);
            int tryCount = 0;
            try
            {
                while (true)
                {
                    int readSize = 0;
                    // A read timeout throws, and the empty catch below absorbs it, so a quiet
                    // socket ends the call with the bytes read so far.
                    readSize = netStream.Read(buffer, 0, bufferBytes);
                    if (readSize > 0)
                    {
                        tryCount = 0;
                        memStream.Write(buffer, 0, readSize);
                        readBytes += (ulong)readSize;
                    }
                    else
                    {
                        // With TryCount 1, the first zero-byte read sets the counter to 1 and
                        // loops; the second makes it 2 and stops.
                        if (++tryCount > this.TryCount)
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            return readBytes;
        }
    }
}
