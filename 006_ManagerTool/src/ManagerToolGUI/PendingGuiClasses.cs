// Build placeholder, not program code: the core folders (Repository, Update) name two GUI classes that
// [ManagerTool 2] / [ManagerTool 3] bring: MTRepositoryWatchThread tests a sender against
// MTPackageControlForm, and MTUpdateThread reads MTMainForm.blnUpdate; [ManagerTool 2]'s dialogs read
// MTMainForm.getHelpFileBaseDirPath and MTOptionForm.aryRepositories. Until MTMainForm.cs and
// MTPackageControlForm come into the build these two declarations stand for them, with only what the
// core reads. This file is removed when they land.
namespace ManagerTool.ManagerToolGUI
{
    /// <summary>Stands for MTMainForm (MTMainForm.cs) until it is built: its update-running flag.</summary>
    public class MTMainForm
    {
        /// <summary>True while the ManagerTool update runs (the update dialog sets it).</summary>
        public static bool blnUpdate;

        /// <summary>The help file's base path (MTMainForm.cs: the program's path); the wizard pages read it.</summary>
        public static string getHelpFileBaseDirPath()
        {
            return System.Windows.Forms.Application.ExecutablePath;
        }
    }

    /// <summary>Stands for the option dialog (MTOptionForm) until it is written: the repository list
    /// MTRepositoryConfigForm checks a new repository against.</summary>
    public class MTOptionForm : System.Windows.Forms.Form
    {
        public System.Collections.Generic.List<ManagerTool.Repository.MTRepositoryManager> aryRepositories =
            new System.Collections.Generic.List<ManagerTool.Repository.MTRepositoryManager>();
    }

    /// <summary>Stands for the package task form (base of MTFirmwareForm / MTSoftwareForm) until it is written.</summary>
    public class MTPackageControlForm : System.Windows.Forms.Form
    {
    }
}
