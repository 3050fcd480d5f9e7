// Build placeholder, not program code: the core folders (Repository, Update) name two GUI classes that
// [ManagerTool 2] / [ManagerTool 3] bring: MTRepositoryWatchThread tests a sender against
// MTPackageControlForm, and MTUpdateThread reads MTMainForm.blnUpdate. Until MTMainForm.cs and
// MTPackageControlForm come into the build these two declarations stand for them, with only what the
// core reads. This file is removed when they land.
namespace ManagerTool.ManagerToolGUI
{
    /// <summary>Stands for MTMainForm (MTMainForm.cs) until it is built: its update-running flag.</summary>
    public class MTMainForm
    {
        /// <summary>True while the ManagerTool update runs (the update dialog sets it).</summary>
        public static bool blnUpdate;
    }

    /// <summary>Stands for the package task form (base of MTFirmwareForm / MTSoftwareForm) until it is written.</summary>
    public class MTPackageControlForm : System.Windows.Forms.Form
    {
    }
}
