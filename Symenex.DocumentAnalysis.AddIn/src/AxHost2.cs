namespace Symenex.DocumentAnalysis.AddIn
{
    using stdole;

    /// <summary>
    /// This class exposes the protected method <c>GetIPictureDispFromPicture</c> 
    /// of the AxHost base class.
    /// </summary>
    public class AxHost2 : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Passes a null CLSID because this class is never hosted; it exists only to reach the
        /// static converter.
        /// </summary>
        public AxHost2()
            : base(null)
        {
        }

        /// <summary>
        /// Converts a Windows Forms image to an OLE picture, as Office COM calls expect.
        /// </summary>
        internal static IPictureDisp GetIPictureDispFromPicture(System.Drawing.Image image)
        {
            return (IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
        } 
    }
}
