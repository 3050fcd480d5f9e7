/*
 * Holds the process-wide redirect state for DCM requests as a singleton. SetRedirectInfo and
 * GetCurrentState share one lock, so mode and target always change and are read together. Mode is
 * Redirect exactly when a target is stored. Every change, including Reset, raises
 * ChangeRedirectDCM with the new target, or with null on return to Normal.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal class CommandRedirectSettingsDCM
    {
        private static readonly CommandRedirectSettingsDCM singleInstance = new CommandRedirectSettingsDCM();
        private object lockObj = new object();
        private CommandMode mode = CommandMode.Normal;

        private RedirectInfoEventArgs redirectInfo = null;

        private CommandRedirectSettingsDCM() { }

        internal static CommandRedirectSettingsDCM Instance
        {
            get { return singleInstance; }
        }

        internal event ChangeRedirecHandler ChangeRedirectDCM;

        internal void SetRedirectInfo(RedirectInfoEventArgs redirect)
        {

            lock (this.lockObj)
            {

                if (redirect != null)
                {
                    this.mode = CommandMode.Redirect;
                    this.redirectInfo = redirect;
                }
                else
                {
                    this.mode = CommandMode.Normal;
                    this.redirectInfo = null;
                }

                // The event fires while the lock is still held, so another thread calling
                // GetCurrentState waits until every handler returns.
                this.OnChangeRedirect(this.redirectInfo);
            }
        }

        internal void Reset()
        {
            this.SetRedirectInfo(null);
        }

        internal CommandMode GetCurrentState(out RedirectInfoEventArgs redirect)
        {
            redirect = null;

            CommandMode ret;
            lock (this.lockObj)
            {
                if (this.redirectInfo != null)
                {
                    // Callers receive a fresh object holding the stored address and port, never
                    // the stored instance itself.
                    redirect = new RedirectInfoEventArgs(this.redirectInfo.Address, this.redirectInfo.Port);
                }

                ret = this.mode;
            }
            return ret;
        }

        protected virtual void OnChangeRedirect(RedirectInfoEventArgs e)
        {
            if (ChangeRedirectDCM != null)
            {
                ChangeRedirectDCM(this, e);
            }
        }

    }
}
