namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Turns a Windows Forms image into the OLE picture that Office ribbon image callbacks
    /// return, through the protected converter of AxHost.
    /// </summary>
    internal class PictureConverter : System.Windows.Forms.AxHost
    {
        private PictureConverter()
            : base(string.Empty)
        {
        }

        public static stdole.IPictureDisp ImageToPictureDisplay(System.Drawing.Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
