// Strongly typed access to Properties/Resources.resx (the images the forms read). Written in the
// form Visual Studio's resource generator gives, since the project held no copy of it.
namespace LicenseAccountConsole.Properties
{
    using System;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("LicenseAccountConsole.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap _001_16
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_001_16", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap _001_32
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_001_32", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap Info2
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Info2", resourceCulture))); }
        }
    }
}
