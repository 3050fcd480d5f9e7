/*
 * Declares one method by which a control returns an IButtonControl for closing.
 */
using ManagerTool.ManagerToolGUI.UpdateService;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    interface IUpdateServiceUserControl
    {
        System.Windows.Forms.IButtonControl getCloseButtonControl();
    }
}
