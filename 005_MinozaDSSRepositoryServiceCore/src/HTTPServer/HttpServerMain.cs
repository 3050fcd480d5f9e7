/*
 * Listens for TCP connections on all interfaces and hands each one to RequestExecuteManager inside
 * a RequestHandler. StartServer starts the listener and posts the first asynchronous accept. Each
 * OnReceiveRequest callback ends that accept, dispatches the client and posts the next accept in
 * its finally block, so accepts are chained one at a time. StopServer sets stopServer before
 * stopping the listener, so the callback fired by the stop returns without posting another accept.
 * Failures are logged, not rethrown.
 */
using System;
using System.Net.Sockets;
using Minoza.DSS.RepositoryService.Core.CommandHandler;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Log;

namespace Minoza.DSS.RepositoryService.Core.HTTPServer
{
    internal class HttpServerMain : IDisposable
    {
        private TcpListener tcpListener;
        /// <summary>
        /// Volatile because accept callbacks run on other threads and must see StopServer's write.
        /// </summary>
        private volatile bool stopServer;

        internal void StartServer(int port, string requestURI)//Not use requestURI
        {
            // A second StartServer while a listener exists does nothing.
            if (tcpListener != null)
            {
                return;
            }
            try
            {
                tcpListener = new TcpListener(System.Net.IPAddress.Any, port);
                tcpListener.Start();
                stopServer = false;
                this.AcceptClients();
            }
            catch (SocketException se)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_SocketException, se);
                // The field is cleared only after a SocketException, so a later StartServer can
                // try again. After the other exceptions the field stays set and StartServer
                // returns early.
                tcpListener = null;
            }
            catch (ObjectDisposedException ode)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_ObjectDisposedException, ode);
            }
            catch (Exception ex)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_HTTPServerGlobal, ex);
            }
        }

        internal void StopServer()
        {
            if (tcpListener == null)
            {
                return;
            }
            // Set before Stop so the pending callback sees it and does not post another accept.
            stopServer = true;

            try
            {
                tcpListener.Stop();
                tcpListener = null;
            }
            catch (SocketException se)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_SocketException, se);
                tcpListener = null;
            }
            catch (ObjectDisposedException ode)
            {
                RSLog.Instance.Information.Write(RSInternalError.Error_HTTPServerGlobal, ode);
                tcpListener = null;
            }
        }

        private void OnReceiveRequest(IAsyncResult asyncResult)
        {
            TcpListener listener = asyncResult.AsyncState as TcpListener;
            // This return comes before the try, so the finally block is skipped and the accept
            // chain ends here.
            if (listener == null || this.stopServer)
            {
                return;
            }
            try
            {
                // Dispatch happens before the next accept is posted, so ExecuteRequest must hand
                // work off rather than block, or new connections wait.
                TcpClient client = listener.EndAcceptTcpClient(asyncResult);
                RequestHandler handler = new RequestHandler(client);
                RequestExecuteManager.Instance.ExecuteRequest(handler);
            }
            catch (SocketException se)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_SocketException, se);
            }
            catch (ObjectDisposedException ode)
            {
                RSLog.Instance.Information.Write(RSInternalError.Error_HTTPServerGlobal, ode);
            }
            catch (Exception ex)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_HTTPServerGlobal, ex);
            }
            finally
            {
                // The next accept is posted even after a failed one, using the field rather than
                // the callback's listener.
                this.AcceptClients();
            }
        }

        public void Dispose()
        {
            this.StopServer();
        }

        private void AcceptClients()
        {
            try
            {
                tcpListener.BeginAcceptTcpClient(new AsyncCallback(this.OnReceiveRequest), tcpListener);
            }
            catch (SocketException se)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_SocketException, se);
            }
            catch (ObjectDisposedException ode)
            {
                RSLog.Instance.Information.Write(RSInternalError.Error_HTTPServerGlobal, ode);
            }
            catch (Exception ex)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_HTTPServerGlobal, ex);
            }
        }
    }
}
