/*
 * Writes one serialized HTTP response to a client's network stream and flushes it. A null stream
 * or response is ignored. Failures while serializing or writing are logged with RSLog rather than
 * thrown, so the caller gets no signal that the send failed.
 */
namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Log;

    /**
     * HTTP sender.
     */
    internal class HttpSender
    {
        /** Constructor. */
        internal HttpSender()
        {
        }

        /** Send response to client.
         *
         * @param netStream client stream.
         * @param response Response to client.
         */
        internal void SendResponse(NetworkStream netStream, HttpResponse response)
        {
            if (netStream == null || response == null)
            {
                return;
            }

            try
            {
                byte[] byteArray = response.ToByteArray();
                // A null byte array from ToByteArray sends nothing and logs nothing.
                if (byteArray != null)
                {
                    netStream.Write(byteArray, 0, byteArray.Length);
                    netStream.Flush();
                }
            }
            catch (IOException ioe)
            {
                // The specific catches come before the general one, so I/O and disposed-stream
                // failures are logged under their own error codes.
                RSLog.Instance.Error.Write(RSInternalError.Error_IOException, ioe);
            }
            catch (ObjectDisposedException ode)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_ObjectDisposedException, ode);
            }
            catch (Exception e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_DataSendGlobal, e);
            }
        }
    }
}
