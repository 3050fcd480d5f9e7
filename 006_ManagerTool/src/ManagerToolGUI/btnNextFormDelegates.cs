using System.Drawing;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// メソッドを登録した後、MakePreferenceFileメソッドで起動
	/// </summary>
	public delegate void btnNextFormEventHandler(Point pntXY, int intNumber);
	
}
