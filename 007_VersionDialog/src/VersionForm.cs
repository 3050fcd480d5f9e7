using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VersionDialog
{
    /// <summary>
    /// Version information dialog.
    /// </summary>
    public class VersionForm : System.Windows.Forms.Form
    {
        private const string cLOCFILE = "VersionDlg";
        private const string cREGKEY_USER_INFO = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Install\UserInformation";
        private const string cUSER = "UserName";
        private const string cCOMPANY = "CompanyName";
        private const string cREGKEY_INSTALL = @"SOFTWARE\Minoza\ODMSR6\Install";
        private const string cLANGUAGE = "Language";

        /// <summary>
        /// Designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        private Label _plblModule;
        private Label _plblVersion;
        private Label _plblCopyright;
        private Label _plblProduct;
        private Panel _ppnlProduct;
        private Label _plblUser;
        private Label _plblLicense;
        private Label _plblComp;
        private GroupBox _pgrpWarning;
        private Label _plblWarning;
        private Button _pbtnOK;
        private PictureBox _ppicIcon;
        private Label _plblWarningData;

        /// <summary>
        /// These defaults are overwritten by SetGlossText before initForm uses them.
        /// </summary>
        private string _strVersion = "Version";
        private string _strUserId = "User ID";
        private string _strCompany = "Company name";
        private string _strWarning = "Warning";
        private string _strWarningData = string.Empty;
        private string _strModule = "System Configuration Program";
        private string _strColon = ": ";

        /// <summary>
        /// Constructor
        /// </summary>
        public VersionForm()
        {
            initialize(string.Empty);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strLang">'LANGUAGE_CODE'</param>
        public VersionForm(string strLang)
        {
            initialize(strLang);
        }

        /// <summary>
        /// Order matters: the controls must exist before SetGlossText writes to them, and initForm
        /// reads the glossary strings that SetGlossText sets.
        /// </summary>
        private void initialize(string strLang)
        {
            //
            // Initializes Windows Forms designer support.
            //
            InitializeComponent();

            //
            // Set Output text in glossary.
            //
            SetGlossText(strLang);

            //
            // Initialize the Form.
            //
            initForm();

        }

        private void initForm()
        {
            Assembly asmb = Assembly.GetEntryAssembly();
            AssemblyName asmbName = asmb.GetName();

            _plblVersion.Text = _strVersion + " " + asmbName.Version.ToString();
            Text = _strModule + " " + _strVersion;
            _plblModule.Text = _strModule;

            //Get Copyright from AssemblyInfo
            string strCopyright = "-";
            object[] customAttributes = asmb.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if ((customAttributes != null) && (customAttributes.Length > 0)) 
            {
                strCopyright = ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
            }
            _plblCopyright.Text = strCopyright; 

            //Get Icon from EXE.
            Icon icon = null;
            // An ArgumentException here is ignored so the ExtractIconEx fallback below can try.
            try 
            {
                icon = System.Drawing.Icon.ExtractAssociatedIcon(asmb.Location);
            }
            catch (ArgumentException) 
            {	
            }
            if (icon == null) 
            {
                IntPtr hLIcon = IntPtr.Zero;
                IntPtr hSIcon = IntPtr.Zero;
                try 
                {
                    ExtractIconEx(asmb.Location, 0, out hLIcon, out hSIcon, 1);
                    if (hLIcon != IntPtr.Zero) 
                    {
                        // The icon is cloned so it stays valid after the native handle is
                        // destroyed below.
                        icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hLIcon).Clone();
                    }
                }
                catch (Exception) 
                {
                }
                // The native handles are released whether or not the copy succeeded.
                if (hLIcon != IntPtr.Zero) 
                {
                    DestroyIcon(hLIcon);
                }
                if (hSIcon != IntPtr.Zero) 
                {
                    DestroyIcon(hSIcon);
                }
            }
            if (icon != null) 
            {
                _ppicIcon.Image = icon.ToBitmap();
            }

            RegistryKey regkey = null;
            // On a 64-bit system the 32-bit registry view is opened, so the keys are read from the
            // same place a 32-bit process would see them.
            if(Environment.Is64BitOperatingSystem)
            {
                regkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                
				regkey = regkey.OpenSubKey(cREGKEY_USER_INFO);
            }
            else
            {
                regkey = Registry.LocalMachine.OpenSubKey(cREGKEY_USER_INFO);
            }
            if (regkey != null)
            {
                // A missing value adds nothing after the separator.
                _plblUser.Text = _strUserId + _strColon + regkey.GetValue(cUSER);
                _plblComp.Text = _strCompany + _strColon + regkey.GetValue(cCOMPANY);
            }
            else
            {
                // Without the user information key, both lines are left blank.
                _plblUser.Text = string.Empty;
                _plblComp.Text = string.Empty;
            }
            _plblLicense.Text = string.Empty;

            _plblWarning.Text = _strWarning + _strColon;

            // Moves the warning text to start 2 px right of the "Warning:" label and widens or
            // narrows it by the same amount, so its right edge stays put. With the designer
            // values, X becomes 6 + 56 + 2 = 64, and the width becomes 337 + (95 - 64) = 368. The
            // right edge stays at 432.
            int iWrnDrec = _plblWarningData.Location.X;
            Point ptLoc = _plblWarningData.Location;
            ptLoc.X = _plblWarning.Location.X + _plblWarning.Width + 2;
            _plblWarningData.Location = ptLoc;
            if (iWrnDrec < _plblWarningData.Location.X)
            {
                _plblWarningData.Width = _plblWarningData.Width - (_plblWarningData.Location.X - iWrnDrec);
            }
            else
            {
                _plblWarningData.Width = _plblWarningData.Width + (iWrnDrec - _plblWarningData.Location.X);
            }
            _plblWarningData.Text = _strWarningData;

        }

        void SetGlossText(string strLang)
        {
            string strLangCode = strLang;
            // The language code is used only when the caller gives none. An empty code is passed
            // on if the install key is missing.
            if (string.IsNullOrEmpty(strLang))
            {
                RegistryKey regkey = null;
                // Same 32-bit registry view choice as in initForm.
                if(Environment.Is64BitOperatingSystem)
                {
                    regkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                    regkey = regkey.OpenSubKey(cREGKEY_INSTALL);
                }
                else
                {
                    regkey = Registry.LocalMachine.OpenSubKey(cREGKEY_INSTALL);
                }
                if (regkey != null)
                {
                    strLangCode = (regkey.GetValue(cLANGUAGE) ?? string.Empty).ToString();
                }
                else
                {
                    strLangCode = string.Empty;
                }
            }

            GlossaryLibrary.OlyDataEscCodeCnv olyGloss = new GlossaryLibrary.OlyDataEscCodeCnv();
            ((GlossaryLibrary.OlyDataKeep)olyGloss).OlyCreateGlossInstance(cLOCFILE,strLangCode);

            // The separator is loaded first because the product label text below is built with it.
            _strColon = olyGloss.GetDataString(10008);
            _strVersion = olyGloss.GetDataString(10000);
            _strUserId = olyGloss.GetDataString(10001);
            _strCompany = olyGloss.GetDataString(10002);
            _strWarning = olyGloss.GetDataString(10003);
            _strWarningData = olyGloss.GetDataString(10004);
            _plblProduct.Text = olyGloss.GetDataString(10005) + _strColon;
            _pbtnOK.Text = olyGloss.GetDataString(10006);
            _strModule = olyGloss.GetDataString(10007);
        }

        /// <summary>
        /// OK Button click Method
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">EventArgs</param>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This reads the icon at index 0. Every non-zero handle it returns must be freed with
        /// DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)]
                                                 string strFile,
                                               int iIconIndex,
                                               out IntPtr hLargeIconHandle,
                                               out IntPtr hSmallIconHandle,
                                               int iGetIconTotal);

        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);


        /// <summary>
        /// Used to Release Resources.
        /// </summary>
        /// <param name="disposing">True or False</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            _plblModule = new Label();
            _plblVersion = new Label();
            _plblCopyright = new Label();
            _plblProduct = new Label();
            _ppnlProduct = new Panel();
            _plblLicense = new Label();
            _plblComp = new Label();
            _plblUser = new Label();
            _pgrpWarning = new GroupBox();
            _plblWarningData = new Label();
            _plblWarning = new Label();
            _pbtnOK = new Button();
            _ppicIcon = new PictureBox();
            _ppnlProduct.SuspendLayout();
            _pgrpWarning.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_ppicIcon)).BeginInit();
            SuspendLayout();
            // 
            // lblModule
            // 
            _plblModule.AutoSize = true;
            _plblModule.Location = new System.Drawing.Point(68, 16);
            _plblModule.Name = "lblModule";
            _plblModule.Size = new System.Drawing.Size(84, 15);
            _plblModule.TabIndex = 1;
            _plblModule.Text = "module name";
            // 
            // lblVersion
            // 
            _plblVersion.AutoSize = true;
            _plblVersion.Location = new System.Drawing.Point(68, 40);
            _plblVersion.Name = "lblVersion";
            _plblVersion.Size = new System.Drawing.Size(49, 15);
            _plblVersion.TabIndex = 1;
            _plblVersion.Text = "Version";
            // 
            // lblCopyright
            // 
            _plblCopyright.AutoSize = true;
            _plblCopyright.Location = new System.Drawing.Point(68, 64);
            _plblCopyright.Name = "lblCopyright";
            _plblCopyright.Size = new System.Drawing.Size(59, 15);
            _plblCopyright.TabIndex = 1;
            _plblCopyright.Text = "Copyright";
            // 
            // lblProduct
            // 
            _plblProduct.AutoSize = true;
            _plblProduct.Location = new System.Drawing.Point(9, 88);
            _plblProduct.Name = "lblProduct";
            _plblProduct.Size = new System.Drawing.Size(161, 15);
            _plblProduct.TabIndex = 2;
            _plblProduct.Text = "This products is licensed to:";
            // 
            // pnlProduct
            // 
            _ppnlProduct.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            _ppnlProduct.Controls.Add(_plblLicense);
            _ppnlProduct.Controls.Add(_plblComp);
            _ppnlProduct.Controls.Add(_plblUser);
            _ppnlProduct.Location = new System.Drawing.Point(6, 106);
            _ppnlProduct.Name = "pnlProduct";
            _ppnlProduct.Size = new System.Drawing.Size(450, 50);
            _ppnlProduct.TabIndex = 3;
            // 
            // lblLicense
            // 
            _plblLicense.AutoSize = true;
            _plblLicense.Location = new System.Drawing.Point(4, 32);
            _plblLicense.Name = "lblLicense";
            _plblLicense.Size = new System.Drawing.Size(77, 15);
            _plblLicense.TabIndex = 0;
            _plblLicense.Text = "License Key:";
            // 
            // lblComp
            // 
            _plblComp.AutoSize = true;
            _plblComp.Location = new System.Drawing.Point(4, 18);
            _plblComp.Name = "lblComp";
            _plblComp.Size = new System.Drawing.Size(98, 15);
            _plblComp.TabIndex = 0;
            _plblComp.Text = "Company name:";
            // 
            // lblUser
            // 
            _plblUser.AutoSize = true;
            _plblUser.Location = new System.Drawing.Point(4, 4);
            _plblUser.Name = "lblUser";
            _plblUser.Size = new System.Drawing.Size(49, 15);
            _plblUser.TabIndex = 0;
            _plblUser.Text = "UserID:";
            // 
            // grpWarning
            // 
            _pgrpWarning.Controls.Add(_plblWarningData);
            _pgrpWarning.Controls.Add(_plblWarning);
            _pgrpWarning.Location = new System.Drawing.Point(6, 153);
            _pgrpWarning.Name = "grpWarning";
            _pgrpWarning.Size = new System.Drawing.Size(450, 108);
            _pgrpWarning.TabIndex = 4;
            _pgrpWarning.TabStop = false;
            // 
            // lblWarningData
            // 
            _plblWarningData.Location = new System.Drawing.Point(95, 12);
            _plblWarningData.Name = "lblWarningData";
            _plblWarningData.Size = new System.Drawing.Size(337, 90);
            _plblWarningData.TabIndex = 1;
            // 
            // lblWarning
            // 
            _plblWarning.AutoSize = true;
            _plblWarning.Location = new System.Drawing.Point(6, 12);
            _plblWarning.Name = "lblWarning";
            _plblWarning.Size = new System.Drawing.Size(56, 15);
            _plblWarning.TabIndex = 0;
            _plblWarning.Text = "Warning:";
            // 
            // btnOK
            // 
            _pbtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            _pbtnOK.Location = new System.Drawing.Point(392, 35);
            _pbtnOK.Name = "btnOK";
            _pbtnOK.Size = new System.Drawing.Size(64, 24);
            _pbtnOK.TabIndex = 5;
            _pbtnOK.Text = "OK";
            _pbtnOK.UseVisualStyleBackColor = true;
            _pbtnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // picIcon
            // 
            _ppicIcon.Location = new System.Drawing.Point(19, 32);
            _ppicIcon.Name = "picIcon";
            _ppicIcon.Size = new System.Drawing.Size(32, 32);
            _ppicIcon.TabIndex = 6;
            _ppicIcon.TabStop = false;
            // 
            // VersionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(470, 265);
            this.Controls.Add(_ppicIcon);
            this.Controls.Add(_pbtnOK);
            this.Controls.Add(_pgrpWarning);
            this.Controls.Add(_ppnlProduct);
            this.Controls.Add(_plblProduct);
            this.Controls.Add(_plblCopyright);
            this.Controls.Add(_plblVersion);
            this.Controls.Add(_plblModule);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VersionForm";
            _ppnlProduct.ResumeLayout(false);
            _ppnlProduct.PerformLayout();
            _pgrpWarning.ResumeLayout(false);
            _pgrpWarning.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_ppicIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
