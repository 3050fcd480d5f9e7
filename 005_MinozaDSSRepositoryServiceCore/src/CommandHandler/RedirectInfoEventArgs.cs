/*
 * Pairs a redirect address and port; both are read-only after construction.
 */
using System;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal class RedirectInfoEventArgs : System.EventArgs
    {
        private string address;
        /// <summary>
        /// The -1 default is always replaced by the constructor argument.
        /// </summary>
        private int port = -1;

        internal RedirectInfoEventArgs(string redirectAddress, int redirectPort)
        {
            address = redirectAddress;
            port = redirectPort;
        }

        internal string Address
        {
            get { return address; }
        }

        internal int Port
        {
            get { return port; }
        }
    }
}
