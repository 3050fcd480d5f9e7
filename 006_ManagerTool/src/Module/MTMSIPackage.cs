/*
 * Module type that adds no members and inherits all MTModule behavior unchanged.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Reflection;

using ManagerTool.Configuration;

namespace ManagerTool.Module
{
	public class MTMSIPackage : MTModule
	{
		public MTMSIPackage()
		{
		}
	}
}
