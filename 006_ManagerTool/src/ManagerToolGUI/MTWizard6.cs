using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GlossaryLibrary;
using ManagerTool.Common.Wrap;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// MTWizard6 の概要の説明です。
	/// </summary>
	public class MTWizard6 : MTWizardBaseForm
	{
		private const string cWIZARD6A = "cWIZARD6A";
		private const string cWIZARD6B = "cWIZARD6B";
		private const string cWIZARD6C = "cWIZARD6C";
		private const int CONTROL_MOVE_TO_LEFT  = 6;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.RadioButton rdoLocal;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.RadioButton rdoLocal1;
		private System.Windows.Forms.RadioButton rdoLocal2;
		private System.Windows.Forms.RadioButton rdoNet;
		private System.Windows.Forms.Label lblExp3;
		private System.Windows.Forms.Label lblExp4;
		private System.Windows.Forms.TextBox txtInp1;
        private System.Windows.Forms.Panel pnlChk;

		public bool LocalNet
		{
			get { return rdoLocal.Checked;}
		}

		/// <summary>
		/// True for per-user profiles, false for one profile shared by all users; meaningful only
		/// when LocalNet is true.
		/// </summary>
		public bool Setting
		{
			get { return rdoLocal1.Checked;}
		}

		public string RepositoryPath
		{
			get { return txtInp1.Text;}
		}

		//リポジトリ一元管理機能追加　ローカル修正
		public bool IsProfileLocalManagement
		{
			get { return rdoLocal.Checked; }
		}

		public MTWizard6()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。 
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コードエディタで変更
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="strLang"></param>
		public void Initialize(string strLang)
		{
			// Must come before initText and every Gloss lookup below.
			Language = strLang;

			//画面名設定
			initText();
			SetTopName(Gloss.GetDataString(1296));

			if (_dgtGetFilePath != null)
			{
				// DispDataSet may later replace this with the REPOSITORY property.
				txtInp1.Text = _dgtGetFilePath();
			}

			//画面名設定
			lblExp1.Text = Gloss.GetDataString(1297);
			rdoLocal.Text = Gloss.GetDataString(1298);
			lblExp2.Text = Gloss.GetDataString(1299);
			rdoLocal1.Text = Gloss.GetDataString(1300);
			rdoLocal2.Text = Gloss.GetDataString(1301);
			rdoNet.Text = Gloss.GetDataString(1302);
			lblExp3.Text = Gloss.GetDataString(1303);
			lblExp4.Text = Gloss.GetDataString(1304);

            // These adjustments are relative, so calling Initialize more than once repeats them.
            if (this.clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                // リポジトリR6用の画面調整
                this.pnlTop.Height -= TOP_PANEL_REDUCE;
                this.pnlUnder.Height -= BOTTOM_PANEL_REDUCE;
                this.btnCan.Top -= BUTTON_MOVE_TO_TOP;
                this.btnNex.Top -= BUTTON_MOVE_TO_TOP;
                this.btnBak.Top -= BUTTON_MOVE_TO_TOP;

                this.txtInp1.Visible = false;

                this.lblExp4.Text = Gloss.GetDataString(1305);

                // 差分を吸収する意味でコントロールを左に詰める
                this.lblExp1.Left -= CONTROL_MOVE_TO_LEFT;
                this.rdoLocal.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp2.Left -= CONTROL_MOVE_TO_LEFT;
                this.pnlChk.Left -= CONTROL_MOVE_TO_LEFT;
                this.rdoNet.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp3.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp4.Left -= CONTROL_MOVE_TO_LEFT;
            }
		}

		/// <summary>
		/// フォームにデータテーブルの内容を表示する
		/// </summary>
		/// <param name="intMode">0:SystemConfiguration.exeからの起動,1:setup.exeからの起動(MST)</param>
		public void DispDataSet(int intMode)
		{
			DataTable	dtbProperty = null;
			DataRow[]	dtrChkProperty;

			if ( intMode == 0 )
			{
				// The chosen table must exist in MsiTables; a missing table gives null, and Select
				// then throws.
				dtbProperty = MsiTables.Tables["Property"];

			}
			else
			{
				dtbProperty = MsiTables.Tables["PropertyMST"];
			}

			// SETTING value INDIVIDUAL selects per-user profiles and ALLUSER a shared profile. Any
			// other value selects the network repository, and the match is exact and
			// case-sensitive. With no SETTING row, only R5 defaults to per-user; other versions
			// default to the network.
			dtrChkProperty = dtbProperty.Select("Property = 'SETTING'");
			if ( dtrChkProperty.Length == 0)
			{
				if(this.clsRepository.emRepositoryVer == RepositoryVer.VER_R5)
				{
					rdoLocal1.Checked = true;
					rdoLocal2.Checked = false;
				}
				else
				{
					rdoLocal1.Checked = true;
					rdoLocal2.Checked = false;
					// rdoNet and rdoLocal sit directly on the form, so checking rdoNet unchecks
					// rdoLocal. rdoLocal1 stays checked in its own pnlChk group and is the choice
					// shown if the user switches back to local.
					rdoNet.Checked    = true;
				}
			}
			else
			{
				if ( Convert.ToString(dtrChkProperty[0]["Value"]) == "INDIVIDUAL" )
				{
					rdoLocal1.Checked = true;
					rdoLocal2.Checked = false;
				}
				else if(Convert.ToString(dtrChkProperty[0]["Value"]) == "ALLUSER")
				{
					rdoLocal1.Checked = false;
					rdoLocal2.Checked = true;
				}
				else
				{
					rdoLocal1.Checked = true;
					rdoLocal2.Checked = false;
					rdoNet.Checked    = true;
				}
			}
			if (this.clsRepository.emRepositoryVer == RepositoryVer.VER_R5)
			{
				// REPOSITORY is read only for R5, the only version that shows the path box. When
				// the row is absent, the path is fetched again from GetFilePath.
				dtrChkProperty = dtbProperty.Select("Property = 'REPOSITORY'");
				if ( dtrChkProperty.Length == 0)
				{
					if (_dgtGetFilePath != null)
					{
						txtInp1.Text = _dgtGetFilePath();
					}
				}
				else
				{
					txtInp1.Text = Convert.ToString(dtrChkProperty[0]["Value"]);
				}
			}
		}

		/// <summary>
		/// 入力チェック
		/// </summary>
		/// <returns>入力値あり(True) 入力値なし(False)</returns>
		private Boolean chkInputdata()
		{
			if ( rdoNet.Checked)
			{
				if ( txtInp1.Text == "" )
				{
					System.Windows.Forms.MessageBox.Show(Gloss.GetDataString(1327),Gloss.GetDataString(1254),MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					return false;
				}
				// パスに不正な文字が含まれて場合は、ＮＧとする
				char[] chInvalidChars = Path.GetInvalidPathChars();		//不正な文字を取得
				if (txtInp1.Text.IndexOfAny(chInvalidChars)>= 0)
				{
					System.Windows.Forms.MessageBox.Show(Gloss.GetDataString(1328),Gloss.GetDataString(1254),MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					txtInp1.Focus();
					txtInp1.SelectAll();
					return false;
				}

				// パス名の入力チェック
                string strUNCPath = @"^[\\\\*\\]";						//UNCパス判定文字列		'パス名に付き正規表現記号で利用される記号
                // Requires a drive letter, a colon and a backslash, so "C:" or "C:dir" is
                // rejected.
                string strLocalPath = "^[a-zA-Z]{1,1}(:\\\\)";		//ローカルパス判定文字列
				string strNotUseChar = "[\"\\*\\+,/;:<=>\\?\\[\\]\\|]";	//利用できない特殊文字
				string strUseChar = @"[/:\*\?""<>\|]";				//ファイルパス・共有名に利用できない特定の文字は登録できない。ファイル名の長さを制限する目的　※\は別にもっていたほうが無難

				// The character class holds only a backslash and an asterisk, so any text starting
				// with either takes this branch.
				if (System.Text.RegularExpressions.Regex.IsMatch(txtInp1.Text, strUNCPath))	//サーバー名部分がUNCパスか
				{
					if (txtInp1.Text.Length > 1 && !System.Text.RegularExpressions.Regex.IsMatch(txtInp1.Text, strUseChar))//ファイル名の長さを制限する目的　※\
					{
						// Searching from index 2 skips the leading pair of backslashes. For
						// example, \\srv\share\dir gives 5 and 11, so only \\srv\share is tested
						// for special characters. With no second backslash, the whole text is
						// tested.
						int intYen1 = txtInp1.Text.IndexOf('\\',2);					//共有名の\の判定
						string strChkStr = txtInp1.Text;
						if (intYen1 != -1)
						{
							int intYen2 = txtInp1.Text.IndexOf('\\',intYen1+1);
							if (intYen2 != -1)
							{
								strChkStr = txtInp1.Text.Substring(0, intYen2);	//共有名のみを取得
							}
						}

						if (!System.Text.RegularExpressions.Regex.IsMatch(strChkStr, strNotUseChar))//利用できない特殊文字含むか
						{
							 return true;
						}
					}
				}
					//サーバー名部分がローカルパスか
				else if (System.Text.RegularExpressions.Regex.IsMatch(txtInp1.Text, strLocalPath))
				{
					// Skipping "C:\" keeps its colon from matching strUseChar.
					string strChkStr = txtInp1.Text.Substring(3);		//ローカルパスの場合は、C：を除き判定

					if (!System.Text.RegularExpressions.Regex.IsMatch(strChkStr, strUseChar))//ファイル名の長さを制限する目的　※\
					{
						return true;
					}
				}
				// Every text that fails a pattern test ends here.
				System.Windows.Forms.MessageBox.Show(Gloss.GetDataString(1328),Gloss.GetDataString(1254),MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				txtInp1.Focus();
				txtInp1.SelectAll();
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// ボタンアクション
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCan_Click(object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show(Gloss.GetDataString(1323),Gloss.GetDataString(1254),MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			if (_dgtbtnNextForm != null)
			{
				_dgtbtnNextForm(this.Location,0);
			}
			// Hide rather than Close, so the base FormClosing confirmation does not run a second
			// time.
			this.Hide();
		}

		private void btnNex_Click(object sender, System.EventArgs e)
		{
			if (_dgtbtnNextForm != null)
			{
				// Back is wired to this same handler, and the sender name tells Back from Next.
				// With no subscriber, the page neither advances nor hides.
				if (((Button)sender).Name == btnNex.Name)
				{
					if ( this.clsRepository.emRepositoryVer == RepositoryVer.VER_R5)
					{
						if (chkInputdata())
						{
							_dgtbtnNextForm(this.Location, 1);	//チェック結果OK
						}
						else
						{
							txtInp1.Focus();
							return;
						}
					}
					else
					{
						if ( rdoNet.Checked)
						{
							// R6 sends 1 for the network repository and 2 for local management,
							// with no path check.
							_dgtbtnNextForm(this.Location, 1);
						}
						else
						{
							_dgtbtnNextForm(this.Location, 2);
						}
					}
				}
				else
				{
					_dgtbtnNextForm(this.Location, -1);		//戻る
				}

				this.Hide();				//自身の窓を消す
			}
		}

		private void rdoLocal_CheckedChanged(object sender, System.EventArgs e)
		{
			// Fires when rdoLocal is checked or unchecked, so it also tracks rdoNet, its only
			// partner in that radio group.
			pnlChk.Enabled = rdoLocal.Checked;
			txtInp1.Enabled = rdoNet.Checked;
		}

        private void InitializeComponent()
        {
            this.lblExp1 = new System.Windows.Forms.Label();
            this.rdoLocal = new System.Windows.Forms.RadioButton();
            this.lblExp2 = new System.Windows.Forms.Label();
            this.rdoLocal1 = new System.Windows.Forms.RadioButton();
            this.rdoLocal2 = new System.Windows.Forms.RadioButton();
            this.rdoNet = new System.Windows.Forms.RadioButton();
            this.lblExp3 = new System.Windows.Forms.Label();
            this.lblExp4 = new System.Windows.Forms.Label();
            this.txtInp1 = new System.Windows.Forms.TextBox();
            this.pnlChk = new System.Windows.Forms.Panel();
            this.pnlUnder.SuspendLayout();
            this.pnlChk.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCan
            // 
            this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
            // 
            // btnNex
            // 
            this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // btnBak
            // 
            this.btnBak.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // pnlUnder
            // 
            this.pnlUnder.Location = new System.Drawing.Point(151, 327);
            this.pnlUnder.Size = new System.Drawing.Size(509, 55);
            // 
            // pnlTop
            // 
            this.pnlTop.Location = new System.Drawing.Point(151, 0);
            this.pnlTop.Size = new System.Drawing.Size(509, 71);
            // 
            // lblExp1
            // 
            this.lblExp1.AutoEllipsis = true;
            this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp1.Location = new System.Drawing.Point(37, 75);
            this.lblExp1.Name = "lblExp1";
            this.lblExp1.Size = new System.Drawing.Size(604, 49);
            this.lblExp1.TabIndex = 15;
            this.lblExp1.Text = "アプリケーションの設定情報を格納したファイルをプロファイルと呼びます。以下の中から" +
                "プロファイルの管理方法\r\nを選択してください。";
            // 
            // rdoLocal
            // 
            this.rdoLocal.AutoSize = true;
            this.rdoLocal.Checked = true;
            this.rdoLocal.Location = new System.Drawing.Point(40, 121);
            this.rdoLocal.Name = "rdoLocal";
            this.rdoLocal.Size = new System.Drawing.Size(144, 19);
            this.rdoLocal.TabIndex = 1;
            this.rdoLocal.TabStop = true;
            this.rdoLocal.Text = "ローカルマシンで管理する";
            this.rdoLocal.UseVisualStyleBackColor = true;
            this.rdoLocal.CheckedChanged += new System.EventHandler(this.rdoLocal_CheckedChanged);
            // 
            // lblExp2
            // 
            this.lblExp2.AutoEllipsis = true;
            this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp2.Location = new System.Drawing.Point(55, 141);
            this.lblExp2.Name = "lblExp2";
            this.lblExp2.Size = new System.Drawing.Size(575, 34);
            this.lblExp2.TabIndex = 15;
            this.lblExp2.Text = "プロファイルを各クライアントが管理する場合はこちらを選択し、以下のオプションを選択してください。";
            // 
            // rdoLocal1
            // 
            this.rdoLocal1.AutoSize = true;
            this.rdoLocal1.Checked = true;
            this.rdoLocal1.Location = new System.Drawing.Point(3, 1);
            this.rdoLocal1.Name = "rdoLocal1";
            this.rdoLocal1.Size = new System.Drawing.Size(185, 19);
            this.rdoLocal1.TabIndex = 3;
            this.rdoLocal1.TabStop = true;
            this.rdoLocal1.Text = "ユーザごとにプロファイルを作成する";
            this.rdoLocal1.UseVisualStyleBackColor = true;
            // 
            // rdoLocal2
            // 
            this.rdoLocal2.AutoSize = true;
            this.rdoLocal2.Location = new System.Drawing.Point(3, 23);
            this.rdoLocal2.Name = "rdoLocal2";
            this.rdoLocal2.Size = new System.Drawing.Size(214, 19);
            this.rdoLocal2.TabIndex = 4;
            this.rdoLocal2.Text = "全ユーザに共通のプロファイルを作成する";
            this.rdoLocal2.UseVisualStyleBackColor = true;
            // 
            // rdoNet
            // 
            this.rdoNet.AutoSize = true;
            this.rdoNet.Location = new System.Drawing.Point(40, 217);
            this.rdoNet.Name = "rdoNet";
            this.rdoNet.Size = new System.Drawing.Size(194, 19);
            this.rdoNet.TabIndex = 5;
            this.rdoNet.Text = "ネットワーク上のリポジトリで管理する";
            this.rdoNet.UseVisualStyleBackColor = true;
            // 
            // lblExp3
            // 
            this.lblExp3.AutoEllipsis = true;
            this.lblExp3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp3.Location = new System.Drawing.Point(52, 236);
            this.lblExp3.Name = "lblExp3";
            this.lblExp3.Size = new System.Drawing.Size(589, 45);
            this.lblExp3.TabIndex = 15;
            this.lblExp3.Text = "プロファイルを管理者が一元管理する場合はこちらを選択し、プロファイルの保存先（リポジトリ" +
                "）の場所を指定\r\nしてください。\r\n";
            // 
            // lblExp4
            // 
            this.lblExp4.AutoSize = true;
            this.lblExp4.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp4.Location = new System.Drawing.Point(52, 281);
            this.lblExp4.Name = "lblExp4";
            this.lblExp4.Size = new System.Drawing.Size(107, 16);
            this.lblExp4.TabIndex = 16;
            this.lblExp4.Text = "リポジトリの場所:";
            // 
            // txtInp1
            // 
            this.txtInp1.Enabled = false;
            this.txtInp1.Location = new System.Drawing.Point(55, 297);
            this.txtInp1.MaxLength = 260;
            this.txtInp1.Name = "txtInp1";
            this.txtInp1.Size = new System.Drawing.Size(494, 21);
            this.txtInp1.TabIndex = 17;
            // 
            // pnlChk
            // 
            this.pnlChk.Controls.Add(this.rdoLocal2);
            this.pnlChk.Controls.Add(this.rdoLocal1);
            this.pnlChk.Location = new System.Drawing.Point(58, 170);
            this.pnlChk.Name = "pnlChk";
            this.pnlChk.Size = new System.Drawing.Size(560, 49);
            this.pnlChk.TabIndex = 2;
            // 
            // MTWizard6
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 382);
            this.Controls.Add(this.pnlChk);
            this.Controls.Add(this.txtInp1);
            this.Controls.Add(this.rdoNet);
            this.Controls.Add(this.rdoLocal);
            this.Controls.Add(this.lblExp2);
            this.Controls.Add(this.lblExp4);
            this.Controls.Add(this.lblExp3);
            this.Controls.Add(this.lblExp1);
            this.Name = "MTWizard6";
            this.Controls.SetChildIndex(this.pnlUnder, 0);
            this.Controls.SetChildIndex(this.pnlTop, 0);
            this.Controls.SetChildIndex(this.lblExp1, 0);
            this.Controls.SetChildIndex(this.lblExp3, 0);
            this.Controls.SetChildIndex(this.lblExp4, 0);
            this.Controls.SetChildIndex(this.lblExp2, 0);
            this.Controls.SetChildIndex(this.rdoLocal, 0);
            this.Controls.SetChildIndex(this.rdoNet, 0);
            this.Controls.SetChildIndex(this.txtInp1, 0);
            this.Controls.SetChildIndex(this.pnlChk, 0);
            this.pnlUnder.ResumeLayout(false);
            this.pnlChk.ResumeLayout(false);
            this.pnlChk.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
