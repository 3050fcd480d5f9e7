namespace ManagerTool.ManagerToolGUI
{
    //リポジトリパスを求めるメソッドを指し、これを持つメソッドを起動中のリポジトリが含まれるフォルダから呼び出す
    public delegate string GetFilePathEventHandler();
}
