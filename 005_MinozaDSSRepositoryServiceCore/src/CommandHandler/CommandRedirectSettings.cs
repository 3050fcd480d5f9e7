/*
 * Holds one process-wide choice between normal and redirect mode. SetRedirectInfo derives the mode
 * from whether its argument is null and raises ChangeRedirect. GetCurrentState reads the mode and
 * the target together under the same lock and returns a fresh copy of the target.
 */
using System;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal enum CommandMode
    {
        Normal = 0,
        Redirect = 10
    }

    internal delegate void ChangeRedirecHandler(object sender, RedirectInfoEventArgs e);

    internal class CommandRedirectSettings
    {
        private CommandMode mode;
        private RedirectInfoEventArgs redirectInfo;
        private object lockObj = new Object();
        internal event ChangeRedirecHandler ChangeRedirect;  

        private static readonly CommandRedirectSettings singleInstance = new CommandRedirectSettings();
        private CommandRedirectSettings()
        { }

        internal static CommandRedirectSettings Instance
        {
            get { return singleInstance; }
        }

        internal void SetRedirectInfo(RedirectInfoEventArgs redirect)
        {
            lock (lockObj)
            {
                if (redirect != null)
                {
                    mode = CommandMode.Redirect;
                    redirectInfo = redirect;
                }
                else
                {
                    mode = CommandMode.Normal;
                    redirectInfo = null;
                }
                // The event is raised while the lock is held, so handlers finish before another
                // thread can change or read the state. A handler must not wait on a thread that
                // calls into this class.
                this.OnChangeRedirect(redirectInfo);
            }
        }

        internal void Reset()
        {
            this.SetRedirectInfo(null);
        }

        internal CommandMode GetCurrentState(out RedirectInfoEventArgs redirect)
        {
            redirect = null;
            CommandMode temp;
            lock (lockObj)
            {
                if (redirectInfo != null)
                {
                    // A new instance is returned, so callers never share the stored object.
                    redirect = new RedirectInfoEventArgs(redirectInfo.Address, redirectInfo.Port);
                }
                temp = mode;
            }
            return temp;
        }

        protected virtual void OnChangeRedirect(RedirectInfoEventArgs e)
        {
            // The local copy keeps an unsubscribe between the null check and the call from causing
            // a null invocation.
            ChangeRedirecHandler temp = ChangeRedirect;
            if (temp != null)
            {
                temp(this, e);
            }
        }
    }
}
