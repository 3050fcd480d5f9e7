using System.Runtime.InteropServices;

namespace ManagerTool.Common
{
    /// <summary>
    /// The Windows shell's ShellLink COM class (CLSID_ShellLink), created by ShellLink and used
    /// through IShellLinkU. Where COM has no such class (Mono on Linux) creating it fails and
    /// ShellLink reports its COMException.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ShellLinkObject
    {
    }
}
