/*
=====================================================================

  RequestHandler.cs

=====================================================================
 @class RequestHandler
 @brief スレッド実行を行います
 @ThreadFunc HTTPリクエストを解析して、コマンドオブジェクトを生成します
 @date  2011/12/08
*/

using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.HTTPServer;
using Minoza.DSS.RepositoryService.Core.Log;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    /// <summary>
    /// Serves one accepted TCP connection each time ThreadFunc runs. It reads an HTTP request from
    /// the client's stream, sends repository-service requests to CommandFactory and DCM requests to
    /// CommandFactoryDCM, executes the command and puts its response body into a 200 reply.
    /// Requests with no matching command get 501, and so do other HTTP requests. The stream and
    /// then the client are closed after the reply is sent. Finally EndExec is raised with the
    /// managed ID of the running thread, and a garbage collection is forced.
    /// </summary>
    internal class RequestHandler
    {
        private HttpListenerContext context = null;
        /// <summary>
        /// ThreadFunc reads the request from this client and closes it once the reply is sent.
        /// </summary>
        private TcpClient tcpClient = null;

        internal delegate void EndExecHandler(int threadID);
        /// <summary>
        /// Raised after the connection is closed, with the managed ID of the thread that ran
        /// ThreadFunc.
        /// </summary>
        internal event EndExecHandler EndExec;

        internal RequestHandler(HttpListenerContext listenerContext)
        {
            this.context = listenerContext;
            
        }

        internal RequestHandler(TcpClient client)
        {
            this.tcpClient = client;

        }

        internal void ThreadFunc()
        {
            // get stream and construct HTTP parable request data
            NetworkStream stream = tcpClient.GetStream();

            HttpReceiver receiver = new HttpReceiver();
            HttpRequest httpRequest = receiver.ReceiveHttpData(stream);
            
            // The reply uses the same HTTP version as the request.
            HttpResponse httpResponse = new HttpResponse(httpRequest.HttpVersion);

            // Repository-service requests are tested before DCM requests, so the first test that
            // matches decides the factory.
            if (httpRequest.IsRepositoryServiceRequest())
            {
                IRepositoryServiceCommand command = CommandFactory.CreateCommand(httpRequest);
                if (command != null)
                {
                    command.Execute();
                    // The status is OK whenever a command exists; the command's own success or
                    // error travels inside the response body.
                    httpResponse.StatusCode = HttpResponse.HttpStatucCode.OK;
                    httpResponse.EntityBody = command.GetResponseBody();
                    
                }
                else
                {
                    httpResponse.StatusCode = HttpResponse.HttpStatucCode.Not_Implemented;
                }
            }
            else if (httpRequest.IsDCMRepositoryServiceRequest())
            {
                IRepositoryServiceCommand command = CommandFactoryDCM.CreateCommand(httpRequest);
                if (command != null)
                {
                    command.Execute();
                    httpResponse.StatusCode = HttpResponse.HttpStatucCode.OK;
                    httpResponse.EntityBody = command.GetResponseBody();

                }
                else
                {
                    httpResponse.StatusCode = HttpResponse.HttpStatucCode.Not_Implemented;
                }
            }
            else if (httpRequest.IsHttp())
            {
                // Valid HTTP that is neither kind of repository request is answered with 501.
                httpResponse.StatusCode = HttpResponse.HttpStatucCode.Not_Implemented;
            }
            else
            {
                // Input that is not HTTP gets no response object, and null is passed to
                // SendResponse as it is.
                httpResponse = null;
            }

            HttpSender sender = new HttpSender();
            sender.SendResponse(stream, httpResponse);
            
            // The stream is closed before the client that owns it.
            stream.Close();
            tcpClient.Close();

            // The null check covers a handler with no subscribers.
            if (EndExec != null)
            {
                int managedThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                EndExec(managedThreadID);
            }

            GC.Collect();
        }
    }
}
