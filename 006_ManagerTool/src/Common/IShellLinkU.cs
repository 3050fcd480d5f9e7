/*
 * Declares a COM interface, selected by its GUID and called through IUnknown, for editing
 * shell-link properties. Only SetWorkingDirectory, SetShowCmd and SetPath take parameters, and
 * their strings are marshaled as wide LPWStr strings.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagerTool.Common
{
	/// <summary>
	/// IShellLinkU 相互運用の特徴
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("000214F9-0000-0000-C000-000000000046")]
    internal interface IShellLinkU
	{
		/// <summary>
		/// Calls bind by vtable position, so these declarations must keep exactly this order.
		/// </summary>
		void GetPath();
		
		void GetIDList();

		void SetIDList();

		void GetDescription();

		void SetDescription();
		
		void GetWorkingDirectory();
		void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)]string directory);

		void GetArguments();

		void SetArguments();

		void GetHotkey();

		void SetHotkey();

		void GetShowCmd();
		void SetShowCmd(int showCmd);

		void GetIconLocation();

		void SetIconLocation();

		void SetRelativePath();

		void Resolve();
		void SetPath([MarshalAs(UnmanagedType.LPWStr)]string file);

	}
}
