/*
 * Windows Forms helpers for an add-in: a popup menu of PDF help files, launching files or URLs,
 * and image loading with a cache. ShowHelpFilesMenu finds its folder through
 * HelpSystem.GetHelpDirectory, and each menu item opens its file through its own click handler.
 * Launch and GetImage both pass relative names through ResolveFilePathParameter, which falls back
 * to the assembly's folder. GetImage tries the file system, then embedded resources, then a
 * resource manager, and finally a default bitmap. It shares two static fields across calls: the
 * last folder where an image was found, and a cache keyed by the caller's original string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using stdole;

namespace Symenex.DocumentAnalysis.AddIn
{
    /// <summary>
    /// Various helper functions.
    /// </summary>
    internal class Helpers
    {
        #region PRIVATE FIELDS
        /// <summary>
        /// Folder where the last recursive search found an image; later relative lookups try it
        /// before searching again.
        /// </summary>
        private static string _imagePath = string.Empty;
        /// <summary>
        /// Cache of loaded images keyed by the exact string passed to GetImage, so every caller
        /// using the same key gets the same Image instance. Only non-null results are stored.
        /// </summary>
        private static readonly SortedList<string, Image> ImageList = new SortedList<string, Image>();
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Built on the first call that finds more than one PDF, then reused by later calls on this
        /// instance, so its items reflect the folder contents at that time.
        /// </summary>
        private ContextMenu _helpFilesContextMenu;
        /// <summary>
        /// This method shows the help files menu
        /// </summary>
        /// <param name="helpFilesDirectory">Path of the directory containing the Help Files</param>
        /// <returns>void</returns>
        public void ShowHelpFilesMenu(string helpFilesDirectory)
        {
            // No directory means no menu. With exactly one PDF it is opened directly, and with
            // none nothing happens.
            var helpFilesDir = HelpSystem.GetHelpDirectory(helpFilesDirectory);

            if (helpFilesDir == null) return;

            var fileList = Directory.GetFiles(helpFilesDir.FullName, "*.pdf");
            if (fileList.Length > 1)
            {

                var mousePosition = Control.MousePosition;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    if (_helpFilesContextMenu == null)
                    {
                        // Zero-sized, borderless host form that never shows in the taskbar; its
                        // lime background equals its TransparencyKey, so nothing of it is visible.
                        // It exists only to anchor the context menu.
                        var helpFilesHost = new Form
                        {
                            Size = new Size(0, 0),
                            BackColor = Color.Lime,
                            TransparencyKey = Color.Lime,
                            FormBorderStyle = FormBorderStyle.None,
                            StartPosition = FormStartPosition.Manual,
                            ShowInTaskbar = false
                        };

                        // Each item shows the file name without its extension and keeps the full
                        // path in Tag for the click handler.
                        _helpFilesContextMenu = new ContextMenu();

                        foreach (var fileName in Directory.GetFiles(helpFilesDir.FullName, "*.pdf"))
                        {
                            var miHelpFile = new MenuItem(Path.GetFileNameWithoutExtension(fileName));
                            miHelpFile.Tag = fileName;
                            miHelpFile.Click += miHelpFile_Click;

                            _helpFilesContextMenu.MenuItems.Add(miHelpFile);
                        }

                        // The host is placed 10000 pixels above the cursor and the menu is shown
                        // 10000 pixels down inside it, which puts the menu at the cursor. For a
                        // cursor at (500, 300), the host sits at (500, -9700) and the menu point
                        // (0, 10000) maps back to (500, 300).
                        mousePosition.Offset(0, -10000);
                        helpFilesHost.Location = mousePosition;
                        helpFilesHost.Show();

                        Cursor.Current = Cursors.Default;

                        _helpFilesContextMenu.Show(helpFilesHost, new Point(0, 10000));
                    }
                    else
                    {
                        // On reuse, the menu's SourceControl is the host form from the last Show.
                        // If it is not a Form, the call returns without showing anything.
                        if (!(_helpFilesContextMenu.SourceControl is Form helpFilesHost))
                            return;

                        mousePosition.Offset(0, -10000);

                        helpFilesHost.Location = mousePosition;

                        Cursor.Current = Cursors.Default;

                        _helpFilesContextMenu.Show(_helpFilesContextMenu.SourceControl, new Point(0, 10000));
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            else if (fileList.Length == 1)
            {
                // A single help file skips the menu and goes straight to Launch.
                Launch(fileList[0]);
            }
        }

        /// <summary>
        /// Launches the specified file path or url.
        /// </summary>
        /// <param name="processPath"></param>
        public void Launch(string processPath)
        {
            // Strings that Uri accepts as well-formed, relative or absolute, go to Process.Start
            // unchanged. Anything else is first resolved against environment variables and the
            // assembly folder.
            if (!Uri.IsWellFormedUriString(processPath, UriKind.RelativeOrAbsolute))
            {
                processPath = ResolveFilePathParameter(processPath);
            }
            Process.Start(processPath);
        }
        #endregion
        #region Private functions
        /// <summary>
        /// Called when the help file button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns>void</returns>
        private static void miHelpFile_Click(object sender, EventArgs e)
        {
            // Tag holds the full path set when the menu was built. A file removed since then is
            // silently ignored.
            var filePath = ((MenuItem)sender).Tag.ToString();

            if (!File.Exists(filePath)) return;
            try
            {
                Process.Start(filePath);
            }
            catch (Exception err)
            {
                // A failure to start the file is caught and its message discarded, so a click
                // never throws into the menu.
                _ = err.Message;
            }
        }
        #endregion
        #region Image functions
        /// <summary>
        /// Converts an image to an Ipicture object.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static IPictureDisp GetIcon(Image image)
        {
            // Delegates the conversion entirely to AxHost2.GetIPictureDispFromPicture.
            return AxHost2.GetIPictureDispFromPicture(image);
        }


        /// <summary>
        /// Sets the bitmap mask
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        private static void SetMask(ref Bitmap bmp)
        {
            // Turns the bitmap in place into a black-and-white mask. The bits are locked ReadWrite
            // because the changed bytes are copied back before unlocking.
            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            var bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);

            // Bytes per pixel by format, used as the loop step. Formats not listed leave it at 0.
            var bytesPerPixel = 0;
            switch (bmp.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    bytesPerPixel = 3;
                    break;
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppArgb:
                    bytesPerPixel = 4;
                    break;
                case PixelFormat.Format32bppRgb:
                    bytesPerPixel = 4;
                    break;
                case PixelFormat.Format48bppRgb:
                    bytesPerPixel = 6;
                    break;
                case PixelFormat.Format64bppPArgb:
                case PixelFormat.Format64bppArgb:
                    bytesPerPixel = 8;
                    break;
            }

            var ptr = bmpData.Scan0;
            // The byte count is width times height times bytes per pixel; a 16x16 32bpp image
            // copies 1024 bytes.
            var byteCount = bmp.Width * bmp.Height * bytesPerPixel;
            var rgb = new byte[byteCount];

            Marshal.Copy(ptr, rgb, 0, byteCount);

            for (var counter = 0; counter < rgb.Length; counter += bytesPerPixel)
            {
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format48bppRgb:
                    case PixelFormat.Format64bppPArgb:
                    case PixelFormat.Format64bppArgb:
                        // Handled.
                        break;
                    // GDI+ stores 24bpp pixels as B, G, R. A pure white pixel (255, 255, 255)
                    // stays white, and every other pixel becomes black.
                    case PixelFormat.Format24bppRgb:
                        if (Color.White.B.Equals(rgb[counter]) &&
                            Color.White.G.Equals(rgb[counter + 1]) &&
                            Color.White.R.Equals(rgb[counter + 2]))
                        {
                            rgb[counter] = Color.White.B;
                            rgb[counter + 1] = Color.White.G;
                            rgb[counter + 2] = Color.White.R;
                        }
                        else
                        {
                            rgb[counter] = Color.Black.B;
                            rgb[counter + 1] = Color.Black.G;
                            rgb[counter + 2] = Color.Black.R;
                        }
                        break;
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        // For ARGB formats the fourth byte is alpha. A fully transparent pixel,
                        // for example B=10, G=20, R=30, A=0, becomes opaque white (255, 255, 255,
                        // 255). Any pixel with nonzero alpha becomes opaque black (0, 0, 0, 255).
                        if (rgb[counter + 3].Equals((byte)0))
                        {
                            rgb[counter] = Color.White.B;
                            rgb[counter + 1] = Color.White.G;
                            rgb[counter + 2] = Color.White.R;
                            rgb[counter + 3] = Color.White.A;
                        }
                        else
                        {
                            rgb[counter] = Color.Black.B;
                            rgb[counter + 1] = Color.Black.G;
                            rgb[counter + 2] = Color.Black.R;
                            rgb[counter + 3] = Color.Black.A;
                        }
                        break;
                    // For 32bpp RGB, white pixels are left untouched and all others get black
                    // colour bytes; the fourth byte is never written.
                    case PixelFormat.Format32bppRgb:
                        if (Color.White.B.Equals(rgb[counter]) &&
                            Color.White.G.Equals(rgb[counter + 1]) &&
                            Color.White.R.Equals(rgb[counter + 2]))
                        {
                            // Handled.
                        }
                        else
                        {
                            rgb[counter] = Color.Black.B;
                            rgb[counter + 1] = Color.Black.G;
                            rgb[counter + 2] = Color.Black.R;
                        }
                        break;
                }
            }

            // Writes the modified bytes back into the locked bitmap memory so the change takes
            // effect on UnlockBits.
            Marshal.Copy(rgb, 0, ptr, byteCount);
            bmp.UnlockBits(bmpData);
        }

        /// <summary>
        /// Gets an image from a file resource.
        /// </summary>
        /// <param name="stringImage"></param>
        /// <returns></returns>
        public static Image GetImage(string stringImage)
        {
            // The cache key is the argument before any resolution, so "a.png" and an absolute path
            // to the same file are cached separately.
            var key = stringImage;
            Image image = null;

            if (ImageList.ContainsKey(key))
            {
                image = ImageList[key];
            }
            else
            {
                // The name is expanded and possibly made absolute against the assembly folder
                // before the search starts.
                stringImage = ResolveFilePathParameter(stringImage);

                var driveLetter = string.Empty;
                // A blank string keeps an empty root and is handled like a relative name.
                if (stringImage.Trim().Length > 0)
                {
                    driveLetter = Path.GetPathRoot(stringImage);
                }

                // With no path root, only the file name is used to look the image up.
                if (driveLetter.Length == 0)
                {
                    var imageFileName = Path.GetFileName(stringImage);

                    // The remembered folder is tried first, avoiding a recursive search when
                    // images share a folder.
                    if (_imagePath.Length > 0 && File.Exists(Path.Combine(_imagePath, imageFileName)))
                    {
                        try
                        {
                            image = new Bitmap(Path.Combine(_imagePath, imageFileName));
                        }

                        catch
                        {
                            // ok hide this error
                        }
                    }
                    else
                    {
                        // Recursive search under the application base directory. The first match
                        // wins, and its folder becomes the new remembered folder.
                        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                        var files = dir.GetFiles(imageFileName, SearchOption.AllDirectories);

                        if (files.Length != 0)
                        {
                            try
                            {
                                image = new Bitmap(files[0].FullName);
                                _imagePath = Path.GetDirectoryName(files[0].FullName);
                            }
                            catch
                            {
                                // ok hide this error
                            }
                        }
                    }

                    // The last file-system fallback is the folder of the executing assembly.
                    if (image == null)
                    {
                        //search for the image in the folder where the assembly is located
                        var executingAssemblyPath = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                        var imagePath = Path.Combine(Path.GetDirectoryName(executingAssemblyPath.LocalPath), imageFileName);
                        if (File.Exists(imagePath))
                        {
                            try
                            {
                                image = new Bitmap(imagePath);
                            }
                            catch
                            {
                                // ok hide this error
                            }
                        }
                    }
                }
                else
                {
                    // A rooted path that exists is loaded directly.
                    if (File.Exists(stringImage))
                    {
                        try
                        {
                            image = new Bitmap(stringImage);
                        }
                        catch
                        {
                            // ok hide this error
                        }
                    }
                    else
                    {
                        // Next the remembered folder is tried, and then a recursive search by file
                        // name under the base directory.
                        if (_imagePath.Length > 0 && File.Exists(Path.Combine(_imagePath, stringImage)))
                        {
                            try
                            {
                                image = new Bitmap(Path.Combine(_imagePath, stringImage));
                            }
                            catch
                            {
                                // ok hide this error
                            }
                        }

                        // The recursive search also updates the remembered folder when it finds a
                        // file.
                        if (image == null)
                        {
                            var imageFileName = Path.GetFileName(stringImage);

                            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                            var files = dir.GetFiles(imageFileName, SearchOption.AllDirectories);

                            if (files.Length != 0)
                            {
                                try
                                {
                                    image = new Bitmap(files[0].FullName);
                                    _imagePath = Path.GetDirectoryName(files[0].FullName);
                                }
                                catch
                                {
                                    // ok hide this error
                                }
                            }
                        }
                    }
                }

                // The file system failed, so embedded resources are tried by file name under a
                // fixed "Images" namespace prefix. Names are matched case-insensitively, but the
                // stream is opened with the constructed name.
                if (image == null)
                {
                    stringImage = Path.GetFileName(stringImage);
                    var manifestResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                    var imageFromResources = "Symenex.Load.Images." + stringImage;

                    for (var counter = 0; counter < manifestResources.Length; counter++)
                    {
                        if (string.Compare(manifestResources[counter], imageFromResources,
                        StringComparison.OrdinalIgnoreCase) != 0)
                            continue;

                        try
                        {
                            image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(imageFromResources));
                        }
                        catch
                        {
                            // ok hide this error
                        }
                        break;
                    }

                    if (image == null)
                    {
                        try
                        {
                            var resourceManager = new ResourceManager("Symenex.Load.Properties.Resources", Assembly.GetExecutingAssembly());
                            // Resource-manager keys drop everything from the first dot, so
                            // "open.small.png" looks up "open". A missing key makes the Bitmap
                            // constructor throw, which the catch absorbs.
                            var index = stringImage.IndexOf(".", 0, StringComparison.Ordinal);
                            if (index > 0)
                            {
                                stringImage = stringImage.Substring(0, index);
                            }

                            image = new Bitmap((Bitmap)resourceManager.GetObject(stringImage));
                        }
                        catch
                        {
                            // ok hide this error
                        }

                        // The final fallback is a bundled placeholder bitmap.
                        if (image == null)
                        {
                            try
                            {
                                image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Symenex.Load.Images.NoImageAction.bmp"));
                            }
                            catch
                            {
                                // ok hide this error
                            }
                        }
                    }
                }
            }

            // Failed lookups are not cached, so the next call with the same key searches again.
            if (image != null)
            {
                ImageList.Add(key, image);
            }
            return image;
        }

        /// <summary>
        /// Resolves the specified path, relative to the folder of the assembly if it does not exist as given
        /// </summary>
        /// <param name="stringPath"></param>
        /// <returns></returns>
        public static string ResolveFilePathParameter(string stringPath)
        {
            // Environment variables such as %TEMP% are expanded first, and an existing file is
            // returned as is.
            stringPath = Environment.ExpandEnvironmentVariables(stringPath);

            // Check whether file exists to resolve as
            // possibly relative path

            if (File.Exists(stringPath))
            {
                return stringPath;
            }

            // The folder part is everything before the last backslash. Without a backslash the
            // whole string is tested as a directory.
            var path = stringPath;

            if (stringPath.Contains(@"\"))
            {
                path = stringPath.Substring(0, stringPath.LastIndexOf(@"\", StringComparison.Ordinal));
            }

            // If that folder exists, the path is returned unchanged even though the file itself
            // does not exist.
            if (Directory.Exists(path))
            {
                return stringPath;
            }

            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new Uri(codeBase);
            // LocalPath turns the CodeBase file URI into the assembly's folder on disk.
            path = Path.GetDirectoryName(uri.LocalPath) ?? string.Empty;

            // One leading backslash is removed so Path.Combine does not treat the rest as rooted
            // and discard the assembly folder. For example, "\Images\a.png" becomes "<assembly
            // folder>\Images\a.png".
            if (stringPath.StartsWith(@"\"))
            {
                stringPath = stringPath.Remove(0, 1);
            }

            return Path.Combine(path, stringPath);
        }

        #endregion
    }
}
