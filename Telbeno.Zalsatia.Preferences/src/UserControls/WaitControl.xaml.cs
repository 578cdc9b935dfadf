/*
 * Shows a waiting indicator: an animated wait.gif in a Windows Forms PictureBox, placed inside a
 * WinForms host. InitializeControl must run to load and attach the image. Cleanup afterwards
 * disposes the picture box and the host. Both methods trace errors rather than throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System.Windows.Forms;
using Image = System.Drawing.Image;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for WaitControl.xaml
    /// </summary>
    public partial class WaitControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of WaitControl.
        /// </summary>
        public WaitControl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void InitializeControl()
        {
            // Set before the try block, so the text colour changes even if the image fails to
            // load.
            txtWait.Foreground = System.Windows.SystemColors.InactiveCaptionBrush;
            try
            {
                // The folder path is joined by plain concatenation, so it must end with a
                // separator. If the file cannot be loaded, the host gets no child.
                m_pictureBox = new PictureBox
                {
                    Image = Image.FromFile(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "wait.gif")
                };
                winformsHost.Child = m_pictureBox;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void Cleanup()
        {
            try
            {
                // Null when InitializeControl was never called or failed before the assignment.
                if (m_pictureBox != null)
                {
                    m_pictureBox.Dispose();
                }
                winformsHost.Dispose();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// A PictureBox to display the waiting image.
        /// </summary>
        PictureBox m_pictureBox;
    }
}
