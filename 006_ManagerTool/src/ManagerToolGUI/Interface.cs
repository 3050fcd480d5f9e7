using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ManagerTool.Repository;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// ManageToolでの処理機能を持つクラスのインタフェースです
    /// </summary>
    public interface IMTManagerTask
    {
        #region プロパティ

        /// <summary>
        /// 機能名
        /// </summary>
        string strTaskName { get; }

        /// <summary>
        /// メニュー表示文字列
        /// </summary>
        string strTaskMenuString { get; }

        /// <summary>
        /// 有効化のときの処理
        /// </summary>
        Dictionary<string, MTTaskActionElem> hstActionList { get; }

        /// <summary>
        /// アイコンイメージ
        /// </summary>
        Image objTaskIcon { get; }

        /// <summary>
        /// 有効状態
        /// </summary>
        bool blnEnable { get; set; }

        /// <summary>
        /// 固有ID
        /// </summary>
        int intContextID { get; }

        /// <summary>
        /// 各タスクの初回初期化中を知らせるフラグ
        /// </summary>
        bool blnControlsInit { get; }

        #endregion


        #region メソッド

        /// <summary>
        /// ManagerToolにタスクの有効を知らせます
        /// </summary>
        void active();

        /// <summary>
        /// ManagerToolにタスクの無効を知らせます
        /// </summary>
        void notActive();

        /// <summary>
        /// 機能のクリア処理を指示します
        /// </summary>
        void dispose();

        /// <summary>
        /// ウインドウサイズの変更に従った描画を行います
        /// </summary>
        void SetControlsSize();

        #region リポジトリに関連した処理

        /// <summary>
        /// リポジトリ登録タスクにイベントを登録します
        /// </summary>
        /// <param name="clsRepository">登録するリポジトリ</param>
        /// <returns>
        /// 成否
        /// </returns>
        /// <exception cref="ArgumentNullException">指定したリポジトリがNULLだった場合</exception>
        /// <exception cref="MTPathIlligalException">指定したリポジトリの管理者ファイルが読めなかった場合</exception>
        /// <exception cref="MTAuthorityTranscriptionistException">操作対象リポジトリの管理権限情報がLEADERと誤っていた場合</exception>
        /// <exception cref="MTAuthorityUserException">操作対象リポジトリの管理権限情報が読めなかった場合</exception>
        bool RegisterEventInRepository(MTRepositoryManager clsRepository);

        /// <summary>
        /// リポジトリ登録タスクからイベントを解除します
        /// </summary>
        /// <param name="clsRepository">削除するリポジトリ</param>
        /// <returns>
        /// 成否
        /// </returns>
        bool UnregisterEventInRepository(MTRepositoryManager clsRepository);

        #endregion

        #region イベント

        /// <summary>
        /// ステータスバーへの表示を通知する
        /// </summary>
        event MTMainForm.dlgSubChangeStatusBar evtStatusBarChange;

        /// <summary>
        /// アクションバーへの表示を通知する
        /// </summary>
        event MTMainForm.dlgSubChangeActionBar evtActionBarChange;

        #endregion

        #endregion
    }



    /// <summary>
    /// ManagerToolの作業フェース選択ツリーオブジェクトのインタフェースです
    /// </summary>
    public interface IStateTreeNode
    {
        #region メソッド

        /// <summary>
        /// 作業フェースの状態を更新します。
        /// </summary>
        /// <param name="e">クリックされたノード</param>
        void UpdateState(TreeViewCancelEventArgs e);

        #endregion
    }
}
