namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The strings come from Resources.resx; the wait image is the embedded Resources/PrefrencesWait.png.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Telbeno.Zalsatia.Preferences.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string CcfShepSignalText => ResourceManager.GetString("CcfShepSignalText", resourceCulture);

        internal static string CitationFormatNotIdText => ResourceManager.GetString("CitationFormatNotIdText", resourceCulture);

        internal static string TOADefaultFontName => ResourceManager.GetString("TOADefaultFontName", resourceCulture);

        internal static string TOADefaultFontSize => ResourceManager.GetString("TOADefaultFontSize", resourceCulture);

        internal static string TOADefaultHeading => ResourceManager.GetString("TOADefaultHeading", resourceCulture);

        /// <summary>
        ///   The wait image shown while the sign-in page loads.
        /// </summary>
        internal static global::System.Drawing.Bitmap PrefrencesWait {
            get {
                // GDI+ reads the image from the stream while the bitmap lives, so the stream stays open.
                return new global::System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Telbeno.Zalsatia.Preferences.Resources.PrefrencesWait.png"));
            }
        }
    }
}
