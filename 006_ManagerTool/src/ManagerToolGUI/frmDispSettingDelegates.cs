namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// メソッドを登録した後、MakePreferenceFileメソッドで起動
	/// </summary>
	public delegate bool frmDispSettingEventHandler(int intMode);
	
}
