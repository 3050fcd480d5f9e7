// ManagerTool's resources as the code reads them (Properties.Resources.X). The glossary key names 006's
// glossary file (Glossary/ManagerTool.loc, copied beside the program). The program's art is not in the
// source tree: each image is a blank placeholder bitmap of the size the program's icons have.
using System.Drawing;

namespace ManagerTool.Properties
{
    internal static class Resources
    {
        /// <summary>Name of the glossary the texts are read from (GlossaryLibrary: "ManagerTool.loc").</summary>
        internal static string cGLOSSARY_FILE_KEY
        {
            get { return "ManagerTool"; }
        }

        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Bitmap Application { get { return Blank(16, 16); } }
        internal static Bitmap ManagerTool { get { return Blank(32, 32); } }
        internal static Bitmap CompDownload { get { return Blank(16, 16); } }
        internal static Bitmap Download { get { return Blank(16, 16); } }
        internal static Bitmap DownloadCancel { get { return Blank(16, 16); } }
        internal static Bitmap Infomation { get { return Blank(16, 16); } }
        internal static Bitmap Install { get { return Blank(16, 16); } }
        internal static Bitmap NotInstall { get { return Blank(16, 16); } }
        internal static Bitmap PackageAdd { get { return Blank(16, 16); } }
        internal static Bitmap PackageRemove { get { return Blank(16, 16); } }
        internal static Bitmap Refresh { get { return Blank(16, 16); } }
        internal static Bitmap TaskFirmware { get { return Blank(16, 16); } }
        internal static Bitmap status_anim { get { return Blank(32, 32); } }
        internal static Bitmap MST_Customization_Wizard { get { return Blank(151, 337); } }
        internal static Bitmap ODMS_MST_Customization_Wizard { get { return Blank(151, 337); } }
    }
}
