/*
 * Entry point that allows one running instance per named mutex. A second launch posts
 * WM_SHOWWINDOWEX to the main window of the running instance and exits at once. The first instance
 * runs MTMainForm on an STA thread. Any exception that escapes is logged as fatal and written to
 * standard error, and the mutex is released in finally.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using DSS.DSSLogger;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// System Configuration Program の開始点です(二重起動はせず、起動中の画面を前に出します)
    /// </summary>
    internal static class Program
    {
        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.SystemConfigurationProgram);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [STAThread]
        private static void Main()
        {
            // 二重起動を防ぐ
            using (Mutex mutex = new Mutex(false, MTMainForm.cAPP_NAME))
            {
                // A timeout of 0 returns at once; false means another process holds the mutex.
                if (!mutex.WaitOne(0, false))
                {
                    // 起動中の画面(タスクトレイに隠れていても)を前に出す
                    showRunningInstance();
                    return;
                }
                try
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MTMainForm());
                }
                catch (Exception err)
                {
                    // 起動できなかった(ライセンス、ログイン、設定): 理由は記録して終わる
                    logging.Fatal("Program", "Main", "The System Configuration Program ended.", err);
                    Console.Error.WriteLine(err.Message);
                }
                finally
                {
                    // This is reached only after WaitOne succeeded, because the early return comes
                    // before the try block.
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// 同じプログラムの起動中のプロセスのメイン画面に WM_SHOWWINDOWEX を送ります
        /// </summary>
        private static void showRunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // Processes are matched only by name, and the current process and any process
                // without a main window handle are skipped.
                if (process.Id != current.Id && process.MainWindowHandle != IntPtr.Zero)
                {
                    // PostMessage queues the message and returns without waiting; its result is
                    // ignored.
                    PostMessage(process.MainWindowHandle, MTMainForm.WM_SHOWWINDOWEX, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }
    }
}
