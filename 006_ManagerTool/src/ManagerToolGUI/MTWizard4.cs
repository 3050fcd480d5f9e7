/*
 * Builds and runs the feature-selection page of the installer wizard. InitializeTreeView turns the
 * MSI Feature table rows into a TreeView, registers every node in _hasNodeCol by feature code, and
 * stores each node's description and precomputed size in its Tag. A node's ImageIndex (0 install,
 * 1 not install) is its selection state. NodeSetImage and the menu handlers change that state, and
 * the cascade helpers walk the Feature table to carry it to ancestors and descendants. DispDataSet
 * seeds the selection from a Property or PropertyMST table, and after each change the total size
 * and the Next button's enabled state are recomputed from the node images; Initialize must run
 * before DispDataSet because it builds the tree and lookup table that DispDataSet reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ManagerTool.Common;
using ManagerTool.Common.Wrap;


namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// インストール機能選択画面
    /// </summary>
    public partial class MTWizard4 : MTWizardBaseForm
    {
        /// <summary>
        /// DictationManagementSystemコンポーネント名
        /// </summary>
        private const string ODMS_MODULE_NAME = "DictationManagementSystem";
        /// <summary>
        /// R6専用グループ内コントロール移動量
        /// </summary>
        private const int CONTROL_MOVE_TO_LEFT = 5;

        /// <summary>
        /// imgIcoの画像インデックス（インストールする／しない）
        /// </summary>
        private enum enumImageIndex
        {
            /// <summary>
            /// These values are written straight into TreeNode.ImageIndex and compared back from
            /// it, so they must match the imgIco positions: 0 for the install icon and 1 for the
            /// not-install icon.
            /// </summary>
            Install = 0,
            NotInstall = 1,
        }

        /// <summary>
        /// グローバル配列[Key=機能コード;Value=ツリーノード]
        /// 本クラス、およびメインフォーム内
        /// </summary>
        private Hashtable _hasNodeCol = new Hashtable();

        /// <summary>
        /// グローバル配列の参照値
        /// </summary>
        public Hashtable NodeCol
        {
            get
            {
                // Returns the same Hashtable instance, so a node changed through it from elsewhere
                // is the node this page reads for sizes and checks.
                return _hasNodeCol;
            }
        }

        /// <summary>
        /// クリック時に選択したノード名
        /// </summary>
        private string _strSelectNodeName = "";

        /// <summary>
        /// 最上位階層のモジュール名
        /// </summary>
        private string _strTopLevelModuleName = "DSSPlayerProR5";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTWizard4()
        {
            InitializeComponent();
            return;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="strLang"></param>
        public void Initialize(string strLang)
        {
            this.Language = strLang;
            initText();
            //タイトル表記
            this.SetTopName(Gloss.GetDataString(1285));
            //展開ノード領域テキスト
            lblExp1.Text = Gloss.GetDataString(1286);
            //コンテキストメニューテキスト
            inst.Text = Gloss.GetDataString(1291);
            notinst.Text = Gloss.GetDataString(1292);
            grpExp1.Text = Gloss.GetDataString(1287);
            grpExp2.Text = Gloss.GetDataString(1288);
            lblExp3.Text = Gloss.GetDataString(1290);
            lblExp2.Text = Gloss.GetDataString(1289);

            //R6の場合はレイアウトを調整
            if ((clsRepository.emRepositoryVer == RepositoryVer.VER_R6))
            {
                // R6 repositories get shorter top and bottom panels, and the three buttons are
                // raised 4 pixels to match.
                this.pnlTop.Height -= 20;
                this.pnlUnder.Height -= 8;
                this.btnCan.Top -= 4;
                this.btnNex.Top -= 4;
                this.btnBak.Top -= 4;
                // On R6 the tree's top feature becomes the management-system module. inst_Click
                // and notinst_Click compare against this name to decide on a whole-tree change,
                // and DispDataSet marks it installed.
                _strTopLevelModuleName = ODMS_MODULE_NAME;
                //展開ノード領域テキスト
                lblExp1.Text = Gloss.GetDataString(1279);
                // The label and the tree move 5 pixels left together so they stay aligned.
                lblExp1.Left -= CONTROL_MOVE_TO_LEFT;
                trvComponent.Left -= CONTROL_MOVE_TO_LEFT;
            }

            // The tree is built last, after the top-level name is settled. Calling Initialize a
            // second time would re-add the same feature codes, and Hashtable.Add would throw
            // ArgumentException.
            InitializeTreeView();
        }

        /// <summary>
        /// グローバル配列データを参照可能イメージ変数に複写
        /// 画面に描画する
        /// </summary>
        /// <param name="intMode">配列参照モード 0/カスタムアクション 1/プロパティ</param>
        public void DispDataSet(int intMode)
        {
            DataTable dtsWork = null;
            DataRow[] drwChk = null;

            //テーブル参照
            if (intMode == 0)
            {
                // Mode 0 reads Property and any other value reads PropertyMST; either table needs
                // Property and Value columns for the selects below.
                dtsWork = MsiTables.Tables["Property"];
            }
            else
            {
                dtsWork = MsiTables.Tables["PropertyMST"];
            }
            // The top-level node is marked installed first. The cascade helpers are not used here,
            // so each feature below is set on its own.
            NodeSetImage((int)enumImageIndex.Install, _strTopLevelModuleName);

            // A feature counts as installed only when its row exists and its Value is exactly
            // INST; a missing row, or any other value including an empty one, marks it not
            // installed.
            drwChk = dtsWork.Select("Property = 'DM'");
            if (drwChk.Length == 0)
            {
                NodeSetImage((int)enumImageIndex.NotInstall, "DictationModule");
            }
            else
            {
                if (Convert.ToString(drwChk[0]["Value"]) == "INST")
                {
                    NodeSetImage((int)enumImageIndex.Install, "DictationModule");
                }
                else
                {
                    NodeSetImage((int)enumImageIndex.NotInstall, "DictationModule");
                }
            }
            // The configuration tool node is touched only on R5_9 repositories, matching
            // InstallCheck, which treats it as not installed on other versions.
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R5_9)
            {
                //DCT
                drwChk = dtsWork.Select("Property = 'DCT'");
                if (drwChk.Length == 0)
                {
                    NodeSetImage((int)enumImageIndex.NotInstall, "DirectrecConfigurationTool");
                }
                else
                {
                    if (Convert.ToString(drwChk[0]["Value"]) == "INST")
                    {
                        NodeSetImage((int)enumImageIndex.Install, "DirectrecConfigurationTool");
                    }
                    else
                    {
                        NodeSetImage((int)enumImageIndex.NotInstall, "DirectrecConfigurationTool");
                    }
                }
            }

            //TM
            drwChk = dtsWork.Select("Property = 'TM'");
            if (drwChk.Length == 0)
            {
                NodeSetImage((int)enumImageIndex.NotInstall, "TranscriptionModule");
            }
            else
            {
                if (Convert.ToString(drwChk[0]["Value"]) == "INST")
                {
                    NodeSetImage((int)enumImageIndex.Install, "TranscriptionModule");
                }
                else
                {
                    NodeSetImage((int)enumImageIndex.NotInstall, "TranscriptionModule");
                }
            }

            //すべての機能コードが非インストのときは整合性が取れないので全部インストにしちゃう
            if (!InstallCheck())
            {
                // Reached when InstallCheck finds every checked feature off, for example DM
                // missing and TM set to anything but INST. All are then forced on, so the page
                // opens in a state InstallCheck accepts.
                NodeSetImage((int)enumImageIndex.Install, "DictationModule");
                if (clsRepository.emRepositoryVer == RepositoryVer.VER_R5_9)
                {
                    NodeSetImage((int)enumImageIndex.Install, "DirectrecConfigurationTool");
                }
                NodeSetImage((int)enumImageIndex.Install, "TranscriptionModule");
            }

            //インストール容量算出
            lblInp3.Text = GetAllSize();
            
            return;
        }

        /// <summary>
        /// ノードイメージを設定する
        /// </summary>
        /// <param name="intImage">変更後のイメージ画像インデックス</param>
        /// <param name="strKey">配列Key文字列</param>
        private void NodeSetImage(int intImage, string strKey)
        {
            // The key must be a feature code registered by InitializeTreeView. An unknown key
            // yields null, and the next line throws NullReferenceException.
            TreeNode nodSelect = (TreeNode)_hasNodeCol[strKey];

            FontStyle font = nodSelect.NodeFont.Style;
            // Nothing changes when the node already shows the requested image, so repeated
            // cascades cause no new Font or repaint.
            if ((intImage == (int)enumImageIndex.Install) && (nodSelect.ImageIndex != (int)enumImageIndex.Install))
            {
                nodSelect.ImageIndex = (int)enumImageIndex.Install;
                nodSelect.SelectedImageIndex = (int)enumImageIndex.Install;
                // Installed nodes turn bold in the node's own font family. Not-installed nodes
                // below go back to the tree's font family in regular style.
                nodSelect.NodeFont = new Font(nodSelect.NodeFont.FontFamily, nodSelect.NodeFont.Size, FontStyle.Bold);
                nodSelect.Text = nodSelect.Text;   //再描画を起こすため（悪い例）
            }
            else if((intImage == (int)enumImageIndex.NotInstall) && (nodSelect.ImageIndex != (int)enumImageIndex.NotInstall))
            {
                nodSelect.ImageIndex = (int)enumImageIndex.NotInstall;
                nodSelect.SelectedImageIndex = (int)enumImageIndex.NotInstall;
                nodSelect.NodeFont = new Font(this.trvComponent.Font.FontFamily, nodSelect.NodeFont.Size, FontStyle.Regular);
                nodSelect.Text = nodSelect.Text;   //再描画を起こすため（悪い例）
            }
            return;
        }

        /// <summary>
        /// ツリーを初期化する
        /// </summary>
        private void InitializeTreeView()
        {
            // Rows are handled in table order, and a child finds its parent by looking it up in
            // _hasNodeCol. Every parent row must therefore come before its children; otherwise the
            // lookup returns null and Nodes.Add throws.
            for (int intCnt = 0; intCnt < MsiTables.Tables["Feature"].Rows.Count; intCnt++)
            {
                TreeNode nodNewNode = null;
                DataRow drwWork = MsiTables.Tables["Feature"].Rows[intCnt];
                //ノードの新規追加
                nodNewNode = new TreeNode();
                //Nameプロパティを機能コードに設定
                nodNewNode.Name = Convert.ToString(drwWork["Feature"]);
                //Tagには説明書きと容量データを格納する配列を登録
                Hashtable hasInfo = new Hashtable();
                //説明書き
                hasInfo.Add("description", Convert.ToString(drwWork["description"]));
                //容量
                hasInfo.Add("size", GetSizeInstall(Convert.ToString(drwWork["Feature"])));
                // The Tag holds a Hashtable with the description and a preformatted size string,
                // and SetNodeSize reads both back.
                nodNewNode.Tag = hasInfo;
                //グローバル配列にも登録
                _hasNodeCol.Add(Convert.ToString(drwWork["Feature"]), nodNewNode);
                //ノードテキストはMSIのTitleの値を入れる
                if (string.IsNullOrEmpty(Convert.ToString(drwWork["Feature_Parent"])))
                {
                    //親が記入されていない場合なのでそのまま追加
                    trvComponent.Nodes.Add(nodNewNode);
                }
                else
                {
                    //親にぶら下げる
                    TreeNode nodNowNode = (TreeNode)_hasNodeCol[Convert.ToString(drwWork["Feature_Parent"])];
                    nodNowNode.Nodes.Add(nodNewNode);
                }
                // NodeFont is set from the tree font for every node, so NodeSetImage and the menu
                // handlers always have a NodeFont to read its family and size from.
                nodNewNode.NodeFont = new Font(this.trvComponent.Font.FontFamily, this.trvComponent.Font.Size, this.trvComponent.Font.Style);
                nodNewNode.Text = Convert.ToString(drwWork["Title"]);
            }
            //ツリーをすべて展開する
            trvComponent.ExpandAll();

            return;
        }

        /// <summary>
        /// 指定された機能のインストールファイルのサイズを取得する
        /// </summary>
        /// <param name="strFeature">機能コード</param>
        /// <returns>容量値</returns>
        private string GetSizeInstall(string strFeature)
        {
            // The size comes from two lookups. FeatureComponents maps the feature to its component
            // keys, then File rows whose Component_ is in that list supply FileSize in bytes.
            DataRow[] drwFeaCmpKey = MsiTables.Tables["FeatureComponents"].Select("Feature_ = '" + strFeature + "'");
            DataRow[] drwFileKey = null;
            double dblOnSize = 0;
            // A feature with no components skips both lookups and returns 0.0MB.
            if (drwFeaCmpKey.Length > 0)
            {
                StringBuilder stb = new StringBuilder();
                stb.Append("Component_ in (");
                for (int intCntChk = 0; intCntChk < drwFeaCmpKey.Length; intCntChk++)
                {
                    if (intCntChk != 0)
                    {
                        stb.Append(",");
                    }
                    stb.Append("'");
                    stb.Append(Convert.ToString(drwFeaCmpKey[intCntChk]["Component_"]));
                    stb.Append("'");
                }
                stb.Append(")");
                drwFileKey = MsiTables.Tables["File"].Select(stb.ToString());
                for (int intCnt = 0; intCnt < drwFileKey.Length; intCnt++)
                {
                    // Files with no FileSize value add nothing.
                    if (drwFileKey[intCnt]["FileSize"] != DBNull.Value)
                    {
                        long lCurSize = Convert.ToInt64(drwFileKey[intCnt]["FileSize"]);
                        // Each file is converted to megabytes and rounded to two decimals before
                        // it is added, and the running total is rounded again. For example, two
                        // files of 1,000,000 bytes give 0.95 each and 1.90 in total, shown as
                        // 1.9MB.
                        double dblWorkSize = lCurSize / 1048576.00;
                        dblOnSize = dblOnSize + Convert.ToDouble(dblWorkSize.ToString("f2"));
                        dblOnSize = Convert.ToDouble(dblOnSize.ToString("f2"));
                    }
                }
            }
            // The result has one decimal and an MB suffix and is stored as text, not as a number.
            return dblOnSize.ToString("f1") + "MB";
        }

        /// <summary>
        /// 説明書きとインストールサイズを画面に表示
        /// </summary>
        /// <param name="tndSelectNode">ノードオブジェクト</param>
        private void SetNodeSize(TreeNode tndSelectNode)
        {
            // Only nodes built by InitializeTreeView carry the Hashtable Tag this cast expects.
            Hashtable hasWork = (Hashtable)tndSelectNode.Tag;
            lblInp1.Text = Convert.ToString(hasWork["description"]);
            // The image index decides what is shown, not the stored size: a not-installed node
            // displays 0MB even though its Tag keeps the full size.
            if (tndSelectNode.SelectedImageIndex == (int)enumImageIndex.NotInstall)
            {
                lblInp2.Text = "0MB";
            }
            else
            {
                lblInp2.Text = Convert.ToString(hasWork["size"]);
            }
            return;
        }

        /// <summary>
        /// インストール機能全部の容量算出
        /// </summary>
        /// <returns>容量値</returns>
        private String GetAllSize()
        {
            // blnbefData records whether any feature code has been written yet, so commas go only
            // between entries and an empty selection can be detected.
            bool blnbefData = false;
            ArrayList arrFeatureCode = new ArrayList();
            arrFeatureCode.AddRange(_hasNodeCol.Keys);
            StringBuilder stb = new StringBuilder();
            stb.Append("Feature_ in (");
            for (int intCnt1st = 0; intCnt1st < arrFeatureCode.Count; intCnt1st++)
            {
                TreeNode nodWork = (TreeNode)_hasNodeCol[arrFeatureCode[intCnt1st]];
                // Only nodes showing the install image count. Parent and child features are
                // separate entries, so each one installed adds its own components.
                if (nodWork.ImageIndex == (int)enumImageIndex.Install)
                {
                    if (blnbefData)
                    {
                        stb.Append(",");
                    }
                    else
                    {
                        blnbefData = true;
                    }
                    stb.Append("'");
                    stb.Append(nodWork.Name);
                    stb.Append("'");
                }
            }
            stb.Append(")");
            // With nothing installed, the query is never run and no empty IN list is built. The
            // same 0MB text is returned when the selected features have no components.
            if (!blnbefData)
            {
                return "0MB";
            }
            DataRow[] drwFeaCmpKey = MsiTables.Tables["FeatureComponents"].Select(stb.ToString());
            if (drwFeaCmpKey.Length == 0)
            {
                return "0MB";
            }
            stb = new StringBuilder();
            stb.Append("Component_ in (");
            for (int intCntChk = 0; intCntChk < drwFeaCmpKey.Length; intCntChk++)
            {
                if (intCntChk != 0)
                {
                    stb.Append(",");
                }
                stb.Append("'");
                stb.Append(Convert.ToString(drwFeaCmpKey[intCntChk]["Component_"]));
                stb.Append("'");
            }
            stb.Append(")");
            double dblOnSize = 0;
            // File rows are filtered by membership, so a component listed under two selected
            // features still adds its files only once.
            DataRow[] drwFileKey = MsiTables.Tables["File"].Select(stb.ToString());
            for (int intCnt = 0; intCnt < drwFileKey.Length; intCnt++)
            {
                if (drwFileKey[intCnt]["FileSize"] != DBNull.Value)
                {
                    long lCurSize = Convert.ToInt64(drwFileKey[intCnt]["FileSize"]);
                    double dblWorkSize = lCurSize / 1048576.00;
                    // Rounding mirrors GetSizeInstall, but the total is formatted once at the end,
                    // so it can differ slightly from adding up the one-decimal figures shown for
                    // each feature.
                    dblOnSize = dblOnSize + Convert.ToDouble(dblWorkSize.ToString("f2"));
                    dblOnSize = Convert.ToDouble(dblOnSize.ToString("f2"));
                }
            }
            return dblOnSize.ToString("f1") + "MB";
        }

        /// <summary>
        /// 全ノードに指定されたイメージを設定
        /// </summary>
        /// <param name="intInst">イメージ 0/インストール 1/非インストール</param>
        private void ChangeAllNode(int intInst)
        {
            //重いので未選択のやつだけに制限する
            ArrayList arrFeatureCode = new ArrayList();
            // The keys are copied into an ArrayList for index access. NodeSetImage changes only
            // node properties, never the Hashtable, so the copy stays valid through the loop.
            arrFeatureCode.AddRange(_hasNodeCol.Keys);
            for (int intCnt1st = 0; intCnt1st < arrFeatureCode.Count; intCnt1st++)
            {
                TreeNode nodWork = (TreeNode)_hasNodeCol[arrFeatureCode[intCnt1st]];
                // Nodes already in the requested state are skipped before the call; NodeSetImage
                // would skip them as well.
                if (nodWork.ImageIndex != intInst)
                {
                    NodeSetImage(intInst, nodWork.Name);
                }
            }
            return;
        }

        /// <summary>
        /// 現在カーソルがあるノード＋配下のノード＋親ノードにグローバル配列で指定されたイメージを設定
        /// </summary>
        /// <param name="intInst">イメージ 0/インストール 1/非インストール</param>
        /// <param name="strKey">対象ノードのキー値</param>
        private void ChangeParentCheild(int intInst, string strKey)
        {
            //余計なやつも選択されないように親も対象にしちゃう
            //自身が呼ばれる可能性があるのでロジックを分ける（下限なし無限ループ防止）
            if (intInst == (int)enumImageIndex.Install)
            {
                // Only installing spreads upward, so turning a child on turns on every ancestor.
                // Turning a child off leaves its ancestors alone here, and notinst_Click decides
                // separately whether to clear them.
                AllParentChange(intInst, strKey);
            }
            //子供のノードも選択しちゃう
            AllChildChange(intInst, strKey);
            return;
        }

        /// <summary>
        /// 親ノードにグローバル配列で指定されたイメージを設定
        /// </summary>
        /// <param name="intInst">イメージ 0/インストール 1/非インストール</param>
        /// <param name="strKey">対象ノードのキー値</param>
        private void AllParentChange(int intInst, string strKey)
        {
            //余計なやつも選択されないように親も対象にしちゃう
            StringBuilder stb = new StringBuilder();
            stb.Append("Feature = '");
            stb.Append(strKey);
            stb.Append("'");
            // Parents are found through the Feature table, not through TreeNode.Parent. The
            // recursion stops at a row with an empty Feature_Parent or at a key that has no row.
            DataRow[] drwFeaKey = MsiTables.Tables["Feature"].Select(stb.ToString());
            if ((drwFeaKey.Length == 0) || (Convert.ToString(drwFeaKey[0]["Feature_Parent"]) == ""))
            {
                return;
            }
            // Each ancestor goes through NodeSetImage, so an ancestor already in the right state
            // is not repainted, but the walk still continues to the top.
            NodeSetImage(intInst, Convert.ToString(drwFeaKey[0]["Feature_Parent"]));
            //親の親探し
            AllParentChange(intInst, Convert.ToString(drwFeaKey[0]["Feature_Parent"]));
            return;
        }

        /// <summary>
        /// 子ノードにグローバル配列で指定されたイメージを設定
        /// </summary>
        /// <param name="intInst">イメージ 0/インストール 1/非インストール</param>
        /// <param name="strKey">対象ノードのキー値</param>
        private void AllChildChange(int intInst, string strKey)
        {
            //子供のノードも選択しちゃう
            StringBuilder stb = new StringBuilder();
            stb.Append("Feature_Parent = '");
            stb.Append(strKey);
            stb.Append("'");
            // This is depth-first over the Feature table: each direct child is set, then its own
            // children, until a feature has no rows naming it as parent.
            DataRow[] drwFeaKey = MsiTables.Tables["Feature"].Select(stb.ToString());
            for (int intCntChk = 0; intCntChk < drwFeaKey.Length; intCntChk++)
            {
                NodeSetImage(intInst, Convert.ToString(drwFeaKey[intCntChk]["Feature"]));
                //子供の子供探し
                AllChildChange(intInst, Convert.ToString(drwFeaKey[intCntChk]["Feature"]));
            }
            return;
        }


        ////////////////////////
        // イベント処理ここから
        ////////////////////////

        /// <summary>
        /// "Cancelボタン"クリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCan_Click(object sender, EventArgs e)
        {
            // Cancel asks for confirmation first; answering No leaves the page open and unchanged.
            string strMessage = Gloss.GetDataString(1323);
            string strMessageTitle = Gloss.GetDataString(1254);

            if (MessageBox.Show(strMessage,
                strMessageTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            if (_dgtbtnNextForm != null)
            {
                // Code 0 tells the navigation delegate this is a cancel, against 1 for Next and -1
                // for Back. Unlike btnNex_Click, this handler hides the page even when no delegate
                // is set.
                _dgtbtnNextForm(Location, 0);
            }
            this.Hide();
            return;
        }

        /// <summary>
        /// "Next/Backボタン"クリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNex_Click(object sender, EventArgs e)
        {
            if (_dgtbtnNextForm != null)
            {
                // The designer wires the Back button to this handler too, so the sender's Name
                // tells the two buttons apart.
                if (((Button)sender).Name == btnNex.Name)
                {
                    // Next is refused while InstallCheck fails, as a second guard besides the
                    // disabling done by ChangeEnableBtnNext.
                    if (!InstallCheck())
                    {
                        return;
                    }
                    _dgtbtnNextForm(Location, 1);
                }
                else
                {
                    _dgtbtnNextForm(Location, -1);
                }
                // When no navigation delegate is set, nothing happens, not even hiding the page.
                this.Hide();
            }
            return;
        }

        /// <summary>
        /// 機能設定整合性チェック
        /// </summary>
        /// <returns>true/OK以外/NG</returns>
        private bool InstallCheck()
        {
            // DictationModule and TranscriptionModule must be in _hasNodeCol on every repository
            // version, and DirectrecConfigurationTool on R5_9; a missing key throws when
            // ImageIndex is read.
            TreeNode nodWork = (TreeNode)_hasNodeCol["DictationModule"];
            int intC = nodWork.ImageIndex;
            int intCT;
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R5_9)
            {
                nodWork = (TreeNode)_hasNodeCol["DirectrecConfigurationTool"];
                intCT = nodWork.ImageIndex;
            }
            else
            {
                // Outside R5_9 the tool counts as not installed, so the result depends only on the
                // other two features.
                intCT = (int)enumImageIndex.NotInstall;
            }
            nodWork = (TreeNode)_hasNodeCol["TranscriptionModule"];
            int intT = nodWork.ImageIndex;
            // The check passes as long as one checked feature is installed; for example, DM off
            // and TM on gives true.
            if ((intC == (int)enumImageIndex.NotInstall) && (intCT == (int)enumImageIndex.NotInstall) && (intT == (int)enumImageIndex.NotInstall))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nextボタンの活性／非活性変化
        /// </summary>
        private void ChangeEnableBtnNext()
        {
            // This runs after each menu change, so the button follows the node images just set.
            btnNex.Enabled = InstallCheck();
            return;
        }

        /// <summary>
        /// ツリーのアイテム選択時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvComponent_AfterSelect(object sender, TreeViewEventArgs e)
        {
            //選択されたノードのオブジェクトを受け取りサイズ表示を行う
            SetNodeSize(trvComponent.SelectedNode);
            return;
        }

        /// <summary>
        /// ツリーのアイテム上でマウスクリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvComponent_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode tnWork = e.Node;
            // Only a left click in the 32-pixel strip left of the node's text bounds, within 16
            // pixels above its bottom edge, opens the menu. For a node with Bounds.Left 60 and
            // Bottom 48, X must be 28 to 60 and Y 32 to 48. A click on the text itself only
            // selects the node.
            if ((e.X >= (tnWork.Bounds.Left - 32)) && (e.X <= tnWork.Bounds.Left) && (e.Y >= (tnWork.Bounds.Bottom - 16)) && (e.Y <= tnWork.Bounds.Bottom) && (e.Button == MouseButtons.Left))
            {
                // The menu appears 35 pixels left of the text, just below the node. The node name
                // saved next is the one inst_Click and notinst_Click look up.
                cntxtNodes.Show((Control)sender, (tnWork.Bounds.X - 35), tnWork.Bounds.Bottom);
                //クリックされたノードの名前を保存しておく。
                _strSelectNodeName = tnWork.Name;
            }
            return;
        }

        /// <summary>
        /// "Installメニュー"クリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inst_Click(object sender, EventArgs e)
        {
            // _strSelectNodeName is set only in trvComponent_NodeMouseClick, which is also the
            // only place this menu is shown.
            TreeNode tnWork = (TreeNode)_hasNodeCol[_strSelectNodeName];
            // Choosing install on the top-level feature sets every node, whatever its current
            // state.
            if(tnWork.Name == _strTopLevelModuleName)
            {
                //Top階層の場合は根こそぎ
                ChangeAllNode((int)enumImageIndex.Install);
            }
            else if (tnWork.SelectedImageIndex != (int)enumImageIndex.Install)
            {
                FontStyle font = tnWork.NodeFont.Style;
                // This is the same image and bold-font change NodeSetImage makes, applied to the
                // clicked node before the cascade.
                tnWork.ImageIndex = (int)enumImageIndex.Install;
                tnWork.SelectedImageIndex = (int)enumImageIndex.Install;
                tnWork.NodeFont = new Font(tnWork.NodeFont.FontFamily, tnWork.NodeFont.Size, FontStyle.Bold);
                tnWork.Text = tnWork.Text;   //再描画を起こすため（悪い例）
                ChangeParentCheild((int)enumImageIndex.Install, tnWork.Name);
            }
            else
            {
                // When the node is already installed, nothing cascades, and the labels and the
                // Next button are left as they were.
                return;
            }
            // The refresh runs in order: the clicked node's description and size, the total for
            // all installed features, then the Next button state. Each reads the images just set.
            SetNodeSize(tnWork);
            lblInp3.Text = GetAllSize();
            ChangeEnableBtnNext();
            return;
        }

        /// <summary>
        /// "Don't Installメニュー"クリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notinst_Click(object sender, EventArgs e)
        {
            TreeNode tnWork = (TreeNode)_hasNodeCol[_strSelectNodeName];
            if (tnWork.Name == _strTopLevelModuleName)
            {
                //Top階層の場合は根こそぎ
                ChangeAllNode((int)enumImageIndex.NotInstall);
            }
            else if (tnWork.SelectedImageIndex != (int)enumImageIndex.NotInstall)
            {
                FontStyle font = tnWork.NodeFont.Style;
                tnWork.ImageIndex = (int)enumImageIndex.NotInstall;
                tnWork.SelectedImageIndex = (int)enumImageIndex.NotInstall;
                tnWork.NodeFont = new Font(this.trvComponent.Font.FontFamily, tnWork.NodeFont.Size, FontStyle.Regular);
                tnWork.Text = tnWork.Text;   //再描画を起こすため（悪い例）
                // Only descendants are cleared here, because ChangeParentCheild spreads upward
                // only for install.
                ChangeParentCheild((int)enumImageIndex.NotInstall, tnWork.Name);
                //整合性がおかしくなるので親ノードもグレーにする
                if (!InstallCheck())
                {
                    // If this leaves no checked feature installed, every ancestor up to the top is
                    // cleared as well. For example, clearing TranscriptionModule while
                    // DictationModule is already off also clears its parents.
                    AllParentChange((int)enumImageIndex.NotInstall, tnWork.Name);
                }
            }
            else
            {
                return;
            }
            SetNodeSize(tnWork);
            lblInp3.Text = GetAllSize();
            ChangeEnableBtnNext();
            return;
        }
    }
}
