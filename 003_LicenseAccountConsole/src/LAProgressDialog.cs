/*
 * Runs a progress form on its own STA background thread so the caller's thread stays free while
 * work proceeds. Show starts that thread and blocks until the form is first activated. After that,
 * the Title and Message setters, Close and Dispose marshal their work onto the form's thread
 * through Invoke. Both the Cancel button and any close that was not requested through Close set
 * the Canceled flag, which the caller polls. A Cancel click also raises refreshCancelEvent.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace LicenseAccountConsole
{
  public class LAProgressDialog : IDisposable
  {
    // Event handlers.
    #region -------------------- Event handlers -----------------------
    public delegate void RefreshCancelEventHandler();
    /// <summary>
    /// Raised from btnCancel_Click, so handlers run on the dialog's thread, not on the thread that
    /// called Show.
    /// </summary>
    public event LAProgressDialog.RefreshCancelEventHandler refreshCancelEvent;
    #endregion

    // Local variables.
    #region -------------------- Local variables ----------------------
    private volatile bool _blnCanceled;
    /// <summary>
    /// Written by the dialog thread in Run and read by the caller's thread in the setters, Close
    /// and Dispose, hence volatile.
    /// </summary>
    private volatile LAProgressForm _progForm;
    private volatile string _strTitle = "";
    private volatile string _strMessage = "";
    private volatile string _strButtonLabel = "";
    /// <summary>
    /// Show waits on this until form_Activated sets it, so the form exists and is visible before
    /// Show returns.
    /// </summary>
    private ManualResetEvent _startEvent;
    private bool _blnShowed;
    /// <summary>
    /// Set only by Close; form_Closing uses it to tell a requested close from any other.
    /// </summary>
    private volatile bool _blnClosing;
    private Form _ownerForm;
    private Thread _thread;
    #endregion

    // Constructor.
    #region ---------------------- Constructor ------------------------
    public LAProgressDialog()
    {
    }
    #endregion

    // Exposed properties.
    #region ------------------- Exposed properties --------------------
    public string Title
    {
      set
      {
        _strTitle = value;
        if (_progForm != null)
        {
          // Controls must be changed on the thread that owns the form, so the update is marshalled
          // and this setter blocks until it has run.
          _progForm.Invoke(new MethodInvoker(SetTitle));
        }
      }
    }
    public string Message
    {
      set
      {
        _strMessage = value;
        if (_progForm != null)
        {
          _progForm.Invoke(new MethodInvoker(SetMessage));
        }
      }
    }
    public string ButtonLabel
    {
      set
      {
        // Run reads this only once, so a label set after Show has no effect.
        _strButtonLabel = value;
      }
    }
    public bool Canceled
    {
      get
      {
        return _blnCanceled;
      }
    }
    #endregion    

    // Public methods.
    #region --------------------- Public methods ---------------------

    #region ------------------------ Show -----------------------------
    public void Show(Form owner)
    {
      // Only can be shown once.
      if (_blnShowed)
      {
        return;
      }
      _blnShowed = true;
      _blnCanceled = false;

      _startEvent = new ManualResetEvent(false);
      _ownerForm = owner;
      _thread = new Thread(new ThreadStart(this.Run));
      _thread.IsBackground = true;
      _thread.SetApartmentState(ApartmentState.STA);
      _thread.Start();
      // Blocks the caller until the form's first activation signals the event.
      _startEvent.WaitOne();
    }
    #endregion

    #region ------------------------ Show -----------------------------
    public void Show()
    {
      Show(null);
    }
    #endregion

    #region ------------------------ Close -----------------------------
    public void Close()
    {
      _blnClosing = true;
      // The flag is set before closing so that form_Closing lets this close go through; the form
      // must already exist, so Close has to follow Show.
      _progForm.Invoke(new MethodInvoker(_progForm.Close));
    }
    #endregion

    #region ------------------------ Dispose ---------------------------
    public void Dispose()
    {
      // The thread leaves Run only after ShowDialog returns, so it is joined only once Close has
      // been called.
      if (_blnClosing && _thread != null)
      {
        _thread.Join();
      }
      if (_progForm != null && !_progForm.IsDisposed)
      {
        _progForm.Invoke(new MethodInvoker(_progForm.Dispose));
      }
    }
    #endregion

    #endregion

    // Private methods.
    #region -------------------- Private methods ----------------------

    #region -------------------------- Run ----------------------------
    private void Run()
    {
      // Bring up the progress form.
      _progForm = new LAProgressForm();
      _progForm.Text = _strTitle;
      _progForm.lblMessage.Text = _strMessage;
      if (!string.IsNullOrEmpty(_strButtonLabel))
      {
        _progForm.btnCancel.Text = _strButtonLabel;
      }
      _progForm.btnCancel.Click += new EventHandler(btnCancel_Click);
      _progForm.Closing += new System.ComponentModel.CancelEventHandler(form_Closing);
      _progForm.Activated += new EventHandler(form_Activated);
      if (_ownerForm != null)
      {
        _progForm.StartPosition = FormStartPosition.Manual;
        // Centres the form on its owner. For example, an owner with Left 100 and Width 800 and a
        // form 300 wide give Left = 100 + (800 − 300) / 2 = 350.
        _progForm.Left = _ownerForm.Left + (_ownerForm.Width - _progForm.Width) / 2;
        _progForm.Top = _ownerForm.Top + (_ownerForm.Height - _progForm.Height) / 2;
      }
      _progForm.ShowDialog();
      // The form is disposed here on its own thread, which is why Dispose and the setters check
      // IsDisposed.
      _progForm.Dispose();
    }
    #endregion

    #region ---------------------- SetMessage -------------------------
    private void SetMessage()
    {
      if (_progForm != null && !_progForm.IsDisposed)
      {
        _progForm.lblMessage.Text = _strMessage;
      }
    }
    #endregion

    #region ------------------------ SetTitle -------------------------
    private void SetTitle()
    {
      if (_progForm != null && !_progForm.IsDisposed)
      {
        _progForm.Text = _strTitle;
      }
    }
    #endregion

    #region ------------------- btnCancel_Click -----------------------
    private void btnCancel_Click(object sender, EventArgs e)
    {
      _blnCanceled = true;

      // Raise the refreshCancelEvent.
      if (refreshCancelEvent != null)
      {
        refreshCancelEvent();
      }
    }
    #endregion

    #region --------------------- form_Closing ------------------------
    private void form_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (!_blnClosing)
      {
        // A close not started by Close, such as the window's close box, is refused and recorded as
        // a cancel instead.
        e.Cancel = true;
        _blnCanceled = true;
      }
    }
    #endregion

    #region ------------------- form_Activated ------------------------
    private void form_Activated(Object sender, EventArgs e)
    {
      // Unhook the event handler.
      _progForm.Activated -= form_Activated;

      // Releases Show's wait. The handler is removed first, so later activations do not set the
      // event again.
      _startEvent.Set();
    }
    #endregion

    #endregion
  }
}
