/*
 * Offers the glossary languages the console can load and saves the choice to the option
 * configuration. Initialize fills the texts from the parent's clsCombase. It then tries each
 * language in cLANGUAGES against the LAConsole glossary, adds only those that load, and preselects
 * the one stored in the configuration. ShowOptionDialog is the entry point: it shows the form
 * modally and, on OK with a selection, writes the code, sets languageChangedFlag and saves.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using GlossaryLibrary;
using LicenseAccountConsole.Configuration;

namespace LicenseAccountConsole
{
    /// <summary>
    /// File > Option: the display language. The choice is kept in LMConfig.xml
    /// (LMOptionConfiguration) and takes effect the next time the console starts.
    /// </summary>
    public class LAOptionForm : Form
    {
        /// <summary>
        /// The glossary languages the product names, with the culture that names each one. Only
        /// those the "LAConsole" glossary holds are offered.
        /// </summary>
        private static readonly string[,] cLANGUAGES =
        {
            { "ENU", "en" }, { "DEU", "de" }, { "FRA", "fr" }, { "ITA", "it" },
            { "ESP", "es" }, { "RUS", "ru" }, { "SVE", "sv" }
        };

        private System.ComponentModel.IContainer components = null;
        private TabControl tabOption;
        private TabPage tabGeneral;
        private GroupBox grpLanguage;
        private Label lblLangInfo;
        private Label lblLanguage;
        private ComboBox cmbLanguage;
        private Button btnOK;
        private Button btnCancel;

        private LAFrmMain clsParent;

        public LAOptionForm(LAFrmMain Parent)
        {
            clsParent = Parent;
            InitializeComponent();
            // Initialize needs the controls that InitializeComponent creates.
            Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabOption = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.grpLanguage = new System.Windows.Forms.GroupBox();
            this.lblLangInfo = new System.Windows.Forms.Label();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabOption.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.grpLanguage.SuspendLayout();
            this.SuspendLayout();
            //
            // tabOption
            //
            this.tabOption.Controls.Add(this.tabGeneral);
            this.tabOption.Location = new System.Drawing.Point(12, 12);
            this.tabOption.Name = "tabOption";
            this.tabOption.SelectedIndex = 0;
            this.tabOption.Size = new System.Drawing.Size(400, 170);
            this.tabOption.TabIndex = 0;
            //
            // tabGeneral
            //
            this.tabGeneral.Controls.Add(this.grpLanguage);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneral.TabIndex = 0;
            //
            // grpLanguage
            //
            this.grpLanguage.Controls.Add(this.lblLangInfo);
            this.grpLanguage.Controls.Add(this.lblLanguage);
            this.grpLanguage.Controls.Add(this.cmbLanguage);
            this.grpLanguage.Location = new System.Drawing.Point(8, 8);
            this.grpLanguage.Name = "grpLanguage";
            this.grpLanguage.Size = new System.Drawing.Size(376, 124);
            this.grpLanguage.TabIndex = 0;
            this.grpLanguage.TabStop = false;
            //
            // lblLangInfo
            //
            this.lblLangInfo.Location = new System.Drawing.Point(12, 22);
            this.lblLangInfo.Name = "lblLangInfo";
            this.lblLangInfo.Size = new System.Drawing.Size(352, 52);
            this.lblLangInfo.TabIndex = 0;
            //
            // lblLanguage
            //
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(12, 87);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.TabIndex = 1;
            //
            // cmbLanguage
            //
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.Location = new System.Drawing.Point(160, 84);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(204, 23);
            this.cmbLanguage.TabIndex = 2;
            //
            // btnOK
            //
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(214, 192);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(97, 25);
            this.btnOK.TabIndex = 1;
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(315, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(97, 25);
            this.btnCancel.TabIndex = 2;
            //
            // LAOptionForm
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 229);
            this.Controls.Add(this.tabOption);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LAOptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.grpLanguage.ResumeLayout(false);
            this.grpLanguage.PerformLayout();
            this.tabGeneral.ResumeLayout(false);
            this.tabOption.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void Initialize()
        {
            Text = clsParent.clsCombase.OptDlgStrTitle;
            tabGeneral.Text = clsParent.clsCombase.OptDlgStrTabGeneral;
            grpLanguage.Text = clsParent.clsCombase.OptDlgStrLangTitle;
            lblLangInfo.Text = clsParent.clsCombase.OptDlgStrLangInfo;
            lblLanguage.Text = clsParent.clsCombase.OptDlgStrLangCmbLabel;
            btnOK.Text = clsParent.clsCombase.strBtnOk;
            btnCancel.Text = clsParent.clsCombase.strBtnCancel;

            // The stored code, e.g. "DEU", used only to preselect the matching item.
            string strCurrent = LMOptionConfiguration.getInstance().strLanguage;
            // Set before any items are added, so each LanguageItem shows its Name rather than its
            // type name.
            cmbLanguage.DisplayMember = "Name";
            // GetLength(0) is the row count, 7 here, one code/culture pair per row.
            for (int i = 0; i < cLANGUAGES.GetLength(0); i++)
            {
                // A language is offered when the console's glossary can be loaded in it.
                api glossary = new OlyDataKeep();
                // A fresh glossary object is made for each language; one that fails to load is
                // skipped and never listed.
                if (glossary.OlyCreateGlossInstance("LAConsole", cLANGUAGES[i, 0]) != OlyDataKeep.GlossaryResult.SUCCESS)
                {
                    continue;
                }
                // The entry shows the culture's native name, so "de" appears as "Deutsch" whatever
                // the current language.
                LanguageItem item = new LanguageItem(cLANGUAGES[i, 0], CultureInfo.GetCultureInfo(cLANGUAGES[i, 1]).NativeName);
                cmbLanguage.Items.Add(item);
                // If no code matches, nothing is preselected, and OK then saves nothing unless the
                // user picks a language.
                if (string.Compare(item.Code, strCurrent, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    cmbLanguage.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Shows the dialog. On OK the chosen language is saved to LMConfig.xml; when it differs
        /// from the language in use the user is told it applies from the next start.
        /// </summary>
        public void ShowOptionDialog()
        {
            // btnOK's DialogResult closes the form with OK. Cancel, Escape or an empty selection
            // leave the configuration untouched.
            if (ShowDialog(clsParent) != DialogResult.OK || cmbLanguage.SelectedItem == null)
            {
                return;
            }
            LMOptionConfiguration conf = LMOptionConfiguration.getInstance();
            string strSelected = ((LanguageItem)cmbLanguage.SelectedItem).Code;
            // Compared with the language the glossary started with, not the stored one. Example:
            // running in "ENU" with "DEU" stored, choosing "ENU" clears the flag and shows no
            // message.
            conf.languageChangedFlag = string.Compare(strSelected, clsParent.clsCombase.GlossaryLibApi.GetInitLanguage(),
                StringComparison.OrdinalIgnoreCase) != 0;
            conf.strLanguage = strSelected;
            // Saved even when the choice equals the running language, so the stored code always
            // follows the last OK.
            conf.saveConfiguration();
            if (conf.languageChangedFlag)
            {
                MessageBox.Show(clsParent.clsCombase.OptDlgStrLangChangeMsg.Replace("\\n", "\n"), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Pairs the code saved to the configuration with the name shown in the list.
        /// </summary>
        private class LanguageItem
        {
            public LanguageItem(string code, string name)
            {
                Code = code;
                Name = name;
            }

            public string Code { get; private set; }
            public string Name { get; private set; }
        }
    }
}
