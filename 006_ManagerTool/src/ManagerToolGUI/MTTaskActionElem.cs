/*
 * Describes one entry of a task list or toolbar: a display name, an icon, enabled, visible and
 * toolbar flags, and a parameterless delegate that action() runs. A single shared Separator
 * instance marks divider entries instead of a real task.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI {
  public class MTTaskActionElem {
    #region デリゲート定義
    public delegate void dlgActionDelg();
    #endregion

    #region static フィールド
    /// <summary>
    /// Created on the first read of Separator and reused after that.
    /// </summary>
    private static MTTaskActionElem _clsSeparator = null;
    #endregion

    #region フィールド
    private bool _blnEnable; //表示時に有効なテスクか
    private bool _blnVisible; //表示時に表示するか
    private bool _blnSeparate; //セパレータか？

    private dlgActionDelg _dlgAction; //処理が起動する時のデリゲート用変数
    private string _strActionName; //表示名
    private Image _objIcon; //アイコン用の変数
    /// <summary>
    /// This is the only flag that starts as true, so a new entry counts as toolbar-capable until a
    /// caller sets it to false. Every other flag starts as false.
    /// </summary>
    private bool _blnToolbar = true; //ツールバーで使う場合に使えるか否か
    #endregion

    #region プロパティ
    /// <summary>
    /// Every call after the first returns the same object. Changing a property on it changes every
    /// list that uses the separator.
    /// </summary>
    public static MTTaskActionElem Separator {
      get {
        if (MTTaskActionElem._clsSeparator == null) {
          MTTaskActionElem._clsSeparator = new MTTaskActionElem();
          MTTaskActionElem._clsSeparator.blnSeparate = true; //セパレータ
          MTTaskActionElem._clsSeparator.blnVisible = true; //見えなきゃ意味が無い
        }

        return MTTaskActionElem._clsSeparator;
      }
    }
    /// <summary>
    /// 有効な要素か
    /// </summary>
    public bool blnEnable {
      get { return this._blnEnable; }
      set { this._blnEnable = value; }
    }
    /// <summary>
    /// 表示するか
    /// </summary>
    public bool blnVisible {
      get { return this._blnVisible; }
      set { this._blnVisible = value; }
    }
    /// <summary>
    /// セパレータか
    /// </summary>
    public bool blnSeparate {
      get { return this._blnSeparate; }
      set { this._blnSeparate = value; }
    }
    /// <summary>
    /// 処理を起動するデリゲート
    /// </summary>
    public dlgActionDelg dlgAction {
      get { return this._dlgAction; }
      set { this._dlgAction = value; }
    }
    /// <summary>
    /// 表示名
    /// </summary>
    public string strActionName {
      get { return this._strActionName; }
      set { this._strActionName = value; }
    }
    /// <summary>
    /// アイコンイメージ
    /// </summary>
    public Image objIcon {
      get { return this._objIcon; }
      set { this._objIcon = value; }
    }
    /// <summary>
    /// ツールバーを利用するかどうか
    /// </summary>
    public bool blnToolbar {
      get { return _blnToolbar; }
      set { _blnToolbar = value; }
    }
    #endregion

    #region メソッド
    /// <summary>
    /// Throws InvalidOperationException when no delegate has been set. The Separator is one such
    /// entry, so callers should test isSeparate() first.
    /// </summary>
    public void action() {
      if (this._dlgAction == null) {
        throw new InvalidOperationException("Action property is null");
      }

      this._dlgAction();
    }
    /// <summary>
    /// Returns the same value as blnSeparate.
    /// </summary>
    public bool isSeparate() {
      return this._blnSeparate;
    }
    public bool isEnable() {
      return this._blnEnable;
    }
    #endregion
  }
}
