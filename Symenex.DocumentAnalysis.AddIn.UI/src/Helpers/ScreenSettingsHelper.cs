/*
 * Scales a pixel size designed for 96 DPI to the current DPI. The DPI is read either from
 * SystemParameters through reflection or from a Windows Forms control's graphics.
 */
using System.Reflection;
using System.Windows;
using Control = System.Windows.Forms.Control;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class ScreenSettingsHelper
    {
        public static int GetDpiDependentSize(int originalSize)
        {
            var size = originalSize;
            // DpiX is not public, so the static property is read through reflection.
            var dpi = (int) typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
            size = CalculateSize(size, dpi);

            return size;
        }

        public static int GetDpiDependentSizeByControl(int originalSize, Control control)
        {
            var size = originalSize;
            // The Graphics object is disposed right after its horizontal DPI is read.
            using (var g = control.CreateGraphics())
            {
                var dpi = (int)g.DpiX;
                size = CalculateSize(size, dpi);
            }

            return size;
        }

        private static int CalculateSize(int originalSize, double dpi)
        {
            // The result is truncated toward zero. For example, 100 at 144 DPI gives 150, and 10
            // at 120 DPI gives 12.5, which becomes 12.
            return (int) (originalSize / 96D * dpi);
        }
    }
}
