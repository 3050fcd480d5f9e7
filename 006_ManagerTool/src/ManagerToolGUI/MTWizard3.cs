/*
 * A wizard page that collects a user name, an organization, a License Manager address and a port.
 * Initialize sets the language and localized texts, and for VER_R6 it tightens the layout.
 * DispDataSet fills the boxes from the Property or PropertyMST table, falling back to the values
 * passed through RegUserName and RegOrganization, so those setters must be called first. Next,
 * Back and Cancel report to the parent through _dgtbtnNextForm with the form location and a
 * direction code, then hide the page. The port box is kept to digits both when a key is pressed
 * and when its text changes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ManagerTool.Common.Wrap;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// Manager Tool Wizard - License
	/// </summary>
	public class MTWizard3 : MTWizardBaseForm
	{
		#region "Localize Information"
		//localize information for Wizard1
		private const string cWIZARD1A = "WIZARD1A";

		//localize information for Wizard3
		private const string cWIZARD3A = "WIZARD3A";	//main-title
		private const string cWIZARD3B = "WIZARD3B";	//char-1
		private const string cWIZARD3C = "WIZARD3C";	//char-2
		private const string cWIZARD3D = "WIZARD3D";	//char-3
		#endregion

		#region "Moving Parameters"
		/// <summary>
		/// Number of pixels each label and text box moves left when the VER_R6 layout is applied in
		/// Initialize.
		/// </summary>
		private const int CONTROL_MOVE_TO_LEFT = 5;
		#endregion
		#region "Designer components variables"
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.Label lblExp3;
		private System.Windows.Forms.Label lblExp4;
		private System.Windows.Forms.Label lblExp5;
		private System.Windows.Forms.Label lblExp6;
		private System.Windows.Forms.TextBox txtInp1;
		private System.Windows.Forms.TextBox txtInp2;
		private System.Windows.Forms.TextBox txtInp3;
		private System.Windows.Forms.TextBox txtInp4;
		#endregion
		#region "Dispose"
		/// <summary>
		/// Perform a necessary cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #endregion

        #region " Designer generated code "

        private void InitializeComponent()
        {
            this.lblExp1 = new System.Windows.Forms.Label();
            this.lblExp2 = new System.Windows.Forms.Label();
            this.lblExp3 = new System.Windows.Forms.Label();
            this.lblExp4 = new System.Windows.Forms.Label();
            this.lblExp5 = new System.Windows.Forms.Label();
            this.lblExp6 = new System.Windows.Forms.Label();
            this.txtInp1 = new System.Windows.Forms.TextBox();
            this.txtInp2 = new System.Windows.Forms.TextBox();
            this.txtInp3 = new System.Windows.Forms.TextBox();
            this.txtInp4 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize) (this.picImage)).BeginInit();
            this.pnlUnder.SuspendLayout();
            this.SuspendLayout();
            // 
            // picImage
            // 
            this.picImage.Size = new System.Drawing.Size(151, 256);
            // 
            // btnCan
            // 
            this.btnCan.TabIndex = 11;
            this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
            // 
            // btnNex
            // 
            this.btnNex.TabIndex = 10;
            this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // btnBak
            // 
            this.btnBak.TabIndex = 9;
            this.btnBak.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // pnlUnder
            // 
            this.pnlUnder.Location = new System.Drawing.Point(0, 327);
            // 
            // lblExp1
            // 
            this.lblExp1.AutoSize = true;
            this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp1.Location = new System.Drawing.Point(40, 85);
            this.lblExp1.Name = "lblExp1";
            this.lblExp1.Size = new System.Drawing.Size(190, 16);
            this.lblExp1.TabIndex = 0;
            this.lblExp1.Text = "ユーザ情報を入力してください。";
            // 
            // lblExp2
            // 
            this.lblExp2.AutoSize = true;
            this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp2.Location = new System.Drawing.Point(40, 109);
            this.lblExp2.Name = "lblExp2";
            this.lblExp2.Size = new System.Drawing.Size(77, 16);
            this.lblExp2.TabIndex = 1;
            this.lblExp2.Text = "User Name:";
            // 
            // lblExp3
            // 
            this.lblExp3.AutoSize = true;
            this.lblExp3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp3.Location = new System.Drawing.Point(40, 134);
            this.lblExp3.Name = "lblExp3";
            this.lblExp3.Size = new System.Drawing.Size(85, 16);
            this.lblExp3.TabIndex = 3;
            this.lblExp3.Text = "Organization:";
            // 
            // lblExp4
            // 
            this.lblExp4.AutoSize = true;
            this.lblExp4.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp4.Location = new System.Drawing.Point(40, 174);
            this.lblExp4.Name = "lblExp4";
            this.lblExp4.Size = new System.Drawing.Size(449, 16);
            this.lblExp4.TabIndex = 15;
            this.lblExp4.Text = "以下のボックスにLicense Managerのアドレスとポート番号を指定してください。";
            // 
            // lblExp5
            // 
            this.lblExp5.AutoSize = true;
            this.lblExp5.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp5.Location = new System.Drawing.Point(40, 199);
            this.lblExp5.Name = "lblExp5";
            this.lblExp5.Size = new System.Drawing.Size(60, 16);
            this.lblExp5.TabIndex = 5;
            this.lblExp5.Text = "Address:";
            // 
            // lblExp6
            // 
            this.lblExp6.AutoSize = true;
            this.lblExp6.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblExp6.Location = new System.Drawing.Point(40, 224);
            this.lblExp6.Name = "lblExp6";
            this.lblExp6.Size = new System.Drawing.Size(36, 16);
            this.lblExp6.TabIndex = 7;
            this.lblExp6.Text = "Port:";
            // 
            // txtInp1
            // 
            this.txtInp1.Location = new System.Drawing.Point(169, 107);
            this.txtInp1.Name = "txtInp1";
            this.txtInp1.Size = new System.Drawing.Size(325, 21);
            this.txtInp1.TabIndex = 2;
            // 
            // txtInp2
            // 
            this.txtInp2.Location = new System.Drawing.Point(169, 132);
            this.txtInp2.Name = "txtInp2";
            this.txtInp2.Size = new System.Drawing.Size(325, 21);
            this.txtInp2.TabIndex = 4;
            // 
            // txtInp3
            // 
            this.txtInp3.Location = new System.Drawing.Point(169, 197);
            this.txtInp3.Name = "txtInp3";
            this.txtInp3.Size = new System.Drawing.Size(325, 21);
            this.txtInp3.TabIndex = 6;
            // 
            // txtInp4
            // 
            this.txtInp4.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.txtInp4.Location = new System.Drawing.Point(169, 222);
            this.txtInp4.MaxLength = 5;
            this.txtInp4.Name = "txtInp4";
            this.txtInp4.Size = new System.Drawing.Size(69, 21);
            this.txtInp4.TabIndex = 8;
            this.txtInp4.TextChanged += new System.EventHandler(this.txtInp4_TextChanged);
            this.txtInp4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInp4_KeyPress);
            // 
            // MTWizard3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 382);
            this.Controls.Add(this.txtInp4);
            this.Controls.Add(this.txtInp3);
            this.Controls.Add(this.txtInp2);
            this.Controls.Add(this.txtInp1);
            this.Controls.Add(this.lblExp6);
            this.Controls.Add(this.lblExp5);
            this.Controls.Add(this.lblExp3);
            this.Controls.Add(this.lblExp2);
            this.Controls.Add(this.lblExp4);
            this.Controls.Add(this.lblExp1);
            this.Name = "MTWizard3";
            this.Controls.SetChildIndex(this.pnlUnder, 0);
            this.Controls.SetChildIndex(this.pnlTop, 0);
            this.Controls.SetChildIndex(this.picImage, 0);
            this.Controls.SetChildIndex(this.lblExp1, 0);
            this.Controls.SetChildIndex(this.lblExp4, 0);
            this.Controls.SetChildIndex(this.lblExp2, 0);
            this.Controls.SetChildIndex(this.lblExp3, 0);
            this.Controls.SetChildIndex(this.lblExp5, 0);
            this.Controls.SetChildIndex(this.lblExp6, 0);
            this.Controls.SetChildIndex(this.txtInp1, 0);
            this.Controls.SetChildIndex(this.txtInp2, 0);
            this.Controls.SetChildIndex(this.txtInp3, 0);
            this.Controls.SetChildIndex(this.txtInp4, 0);
            ((System.ComponentModel.ISupportInitialize) (this.picImage)).EndInit();
            this.pnlUnder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #region "Define custom properties"
        public string UserName
		{
			// The text is returned as typed, with no trimming; only the port is checked, and only
			// in btnNex_Click.
			get { return this.txtInp1.Text; }
		}

		public string Organization
		{
			get { return this.txtInp2.Text; }
		}

		public string LMAdress
		{
			get { return this.txtInp3.Text; }
		}

		public string Port
		{
			get { return this.txtInp4.Text; }
		}

		/// <summary>
		/// Used by DispDataSet as the user name when the table has no USER row; it is only
		/// settable, so it must be assigned before DispDataSet runs.
		/// </summary>
		private string _strRegUsername = "";
		public string RegUserName
		{
			set { this._strRegUsername = value; }
		}

		private string _strRegCompany = "";
		public string RegOrganization
		{
			set { this._strRegCompany = value; }
		}
		#endregion

		/// <summary>
		/// Last text in the port box that held only digits; txtInp4_TextChanged puts this back when
		/// a non-digit appears.
		/// </summary>
		private string _strPort = string.Empty;

		/// <summary>
		/// MTWizard3イニシャライザ
		/// </summary>
		public MTWizard3()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(string strLang)
		{
			this.Language = strLang;
			this.initText();

			//Setting MainTitle
			this.SetTopName(Gloss.GetDataString(1277));

			this.lblExp1.Text = Gloss.GetDataString(1278);
			this.lblExp2.Text = Gloss.GetDataString(1280);
			this.lblExp3.Text = Gloss.GetDataString(1281);
			this.lblExp4.Text = Gloss.GetDataString(1282);
			this.lblExp5.Text = Gloss.GetDataString(1283);
			this.lblExp6.Text = Gloss.GetDataString(1284);

            // For example, lblExp1 moves from x=40 to x=35, the top panel becomes 20 pixels
            // shorter and the buttons move 4 pixels up.
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                this.pnlTop.Height -= 20;
                this.pnlUnder.Height -= 8;

                this.btnCan.Top -= 4;
                this.btnNex.Top -= 4;
                this.btnBak.Top -= 4;

                this.lblExp1.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp2.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp3.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp4.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp5.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp6.Left -= CONTROL_MOVE_TO_LEFT;

                this.txtInp1.Left -= CONTROL_MOVE_TO_LEFT;
                this.txtInp2.Left -= CONTROL_MOVE_TO_LEFT;
                this.txtInp3.Left -= CONTROL_MOVE_TO_LEFT;
                this.txtInp4.Left -= CONTROL_MOVE_TO_LEFT;
            }
		}

		/// <summary>
		/// Displayers to text box each value of the PropertyMST or MSI tables.
		/// </summary>
		/// <param name="intMode">0=MSI,1=MST</param>
		public void DispDataSet(int intMode)
		{
			DataTable msiTable = null;
			DataRow[] msiKeyRows = null;
			// Any mode other than 0 reads PropertyMST.
			if (intMode == 0)
			{
				msiTable = MsiTables.Tables["Property"];
			}
			else
			{
				msiTable = MsiTables.Tables["PropertyMST"];
			}

			//USER
			msiKeyRows = msiTable.Select("Property = 'USER'");
			// Select returns an empty array when nothing matches, and only the first matching row
			// is used.
			if (msiKeyRows.Length == 0)
			{
				this.txtInp1.Text = this._strRegUsername;
			}
			else
			{
				this.txtInp1.Text = Convert.ToString(msiKeyRows[0]["Value"]);
			}
			//COMPANYNAME
			msiKeyRows = msiTable.Select("Property = 'COMPANYNAME'");
			if (msiKeyRows.Length == 0)
			{
				this.txtInp2.Text = this._strRegCompany;
			}
			else
			{
				this.txtInp2.Text = Convert.ToString(msiKeyRows[0]["Value"]);
			}
			//LM
			msiKeyRows = msiTable.Select("Property = 'LM'");
			if (msiKeyRows.Length == 0)
			{
				this.txtInp3.Text = "";
			}
			else
			{
				this.txtInp3.Text = Convert.ToString(msiKeyRows[0]["Value"]);
			}
			this._strPort = this.txtInp3.Text;
			//PORT
			msiKeyRows = msiTable.Select("Property = 'PORT'");
			if (msiKeyRows.Length == 0)
			{
				this.txtInp4.Text = "";
				// The default of 6000 applies only to the Property table (mode 0) under VER_R6; in
				// PropertyMST mode the box stays empty.
				if (intMode == 0 && clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
				{
					this.txtInp4.Text = "6000";
				}
			}
			else
			{
				string strData = Convert.ToString(msiKeyRows[0]["Value"]);
				int data = 0;
				bool isErr = false;
				try
				{
					// A value that does not parse is caught and clears the box. A value that
					// parses but is out of range is cleared too: "abc" fails to parse, and "70000"
					// parses but is above 65535.
					data = int.Parse(strData);
				}
				catch (ArgumentException)
				{
					isErr = true;
				}
				catch (FormatException)
				{
					isErr = true;
				}
				catch (OverflowException)
				{
					isErr = true;
				}
				if (!isErr)
				{
					//Check Range
					if (0 <= data && data <= 65535)
					{
						this.txtInp4.Text = strData;
					}
					else
					{
						//clear
						this.txtInp4.Text = "";
					}
				}
				else
				{
					//clear
					this.txtInp4.Text = "";
				}
			}
		}

		/// <summary>
		/// Cancelボタンクリック
		/// </summary>
		private void btnCan_Click(object sender, System.EventArgs e)
		{
			//Display confirm message
			DialogResult msgRes = MessageBox.Show(Gloss.GetDataString(1323), Gloss.GetDataString(1254), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// Choosing No leaves the wizard open and tells the parent nothing.
			if (msgRes == DialogResult.No)
			{
				return;
			}
			//Close Next Screen
			if (null != this._dgtbtnNextForm)
			{
				// A code of 0 together with the current location tells the parent the wizard was
				// cancelled.
				this._dgtbtnNextForm(this.Location, 0);
			}
			this.Hide();
		}

		/// <summary>
		/// Next・Backボタンクリック
		/// </summary>
		private void btnNex_Click(object sender, System.EventArgs e)
		{
			//部分入力チェック
			int data = 0;
			bool isErr = false;
			try
			{
				// An empty box throws FormatException here and shows the error, so both Next and
				// Back need a valid port of 0 to 65535.
				data = int.Parse(this.txtInp4.Text);
			}
			catch (ArgumentException)
			{
				isErr = true;
			}
			catch (FormatException)
			{
				isErr = true;
			}
			catch (OverflowException)
			{
				isErr = true;
			}
			if (isErr || data < 0 || 65535 < data)
			{
				MessageBox.Show(Gloss.GetDataString(1388), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				this.txtInp4.Focus();
				this.txtInp4.SelectAll();
				return;
			}

			//When a receiving method of a parent exsiting
			if (null != this._dgtbtnNextForm)
			{
				// btnBak shares this handler, and the clicked button is told apart by its Name;
				// Next sends 1 and Back sends -1.
				if (((Button)sender).Name == this.btnNex.Name)
				{
					//from-next
					this._dgtbtnNextForm(this.Location, 1);
				}
				else
				{
					//from-back
					this._dgtbtnNextForm(this.Location, -1);
				}
				// The page hides only when a parent delegate is set; without one it stays visible.
				this.Hide();
			}
		}

		/// <summary>
		/// "Port Number: txtbox set to allow only a number input
		/// </summary>
		private void txtInp4_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace is let through; every other non-digit key, including control characters,
			// is dropped before it reaches the box.
			if (e.KeyChar < '0' || '9' < e.KeyChar)
			{
				if (e.KeyChar != '\b')
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// "Port Number: txtbox set to allow only a number input
		/// </summary>
		private void txtInp4_TextChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.TextBox txtBox = (System.Windows.Forms.TextBox)sender;
			string oldValue = this._strPort;
			// The text is checked byte by byte for the range 0x30–0x39. For example, "12" followed
			// by pasted "a" becomes "12a", and the box reverts to "12". Setting Text inside this
			// handler raises TextChanged again with the restored value.
			byte[] b = System.Text.Encoding.Default.GetBytes(txtBox.Text);
			// When the box is emptied, the stored value is cleared, so a later revert restores an
			// empty box.
			if (b.Length == 0)
			{
				this._strPort = string.Empty;
			}
			foreach (byte aByte in b)
			{
				if (0x30 <= aByte && aByte <= 0x39)
				{
					this._strPort = txtBox.Text;
				}
				else
				{
					txtBox.Text = oldValue;
					return;
				}
			}
		}
	}
}
