/*
 * Runs each request on its own new thread and tracks running requests in a shared static
 * dictionary keyed by managed thread ID. An entry is removed when the request raises its end event
 * with that ID.
 */
using System.Threading;
using System.Collections.Generic;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal class RequestExecuteManager
    {
        static Dictionary<int,RequestHandler> ManagedThread = new Dictionary<int, RequestHandler>();
        static object syncObj = new object();

        private RequestExecuteManager() { }
        private static readonly RequestExecuteManager singleInstance = new RequestExecuteManager();
        internal static RequestExecuteManager Instance
        {
            get
            {
                return singleInstance;
            }
        }

        internal void ExecuteRequest(RequestHandler request)
        {
            Thread thread = new Thread(new ThreadStart(request.ThreadFunc));
            request.EndExec += new RequestHandler.EndExecHandler(this.EndThreadCallBack);
            // The handler is attached and the entry is added under the lock before Start. Both
            // therefore exist before the request's code runs, even for a request that ends at
            // once.
            lock (syncObj)
            {
                ManagedThread.Add(thread.ManagedThreadId, request);
            }
            thread.Start();
        }

        internal void EndThreadCallBack(int threadId)
        {
            lock (syncObj)
            {
                // An unknown ID is ignored, so a repeated end notice does nothing.
                if (ManagedThread.ContainsKey(threadId))
                {
                    ManagedThread.Remove(threadId);
                }
            }
        }
    }
}
