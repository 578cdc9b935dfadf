/*
 * Computes the width of each dashboard tile from the task pane width, the product and the tile
 * count. It picks the most tiles per row, up to five, whose minimum widths plus 6-pixel gaps fit
 * in the pane. That count is capped at the tile count minus one, then the pane is divided evenly,
 * never below the minimum. Example: pane 600, minimum 126, six tiles gives four per row and a
 * width of (600 − 24) / 4 = 144.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
    public class TaskPaneWidthToTilesWidthConverter : IMultiValueConverter
    {
        private const int PixelsOfSpaceBetweenTiles = 6;
        
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // The inputs must arrive in this order and with these exact types, or the unboxing
            // casts throw.
            var taskPaneWidth = (double) value[0];
            var product = (SymenexProduct) value[1];
            var unbalancedAnnotationsTilesCount = (int) value[2];

            var minTileWidth = product == SymenexProduct.Quickstyles ? 154d : 126d;
            var tileWidth = minTileWidth;
            // The tile count minus one, never below 1, so a count of 0 or 1 still yields one tile
            // per row.
            var balancedAnnotationsTilesCount = Math.Max(unbalancedAnnotationsTilesCount - 1, 1);

            var twoTilesWidth = minTileWidth*2 + 6*2;
            var threeTilesWidth = minTileWidth*3 + 6*3;
            var fourTilesWidth = minTileWidth*4 + 6*4;
            var fiveTilesWidth = minTileWidth*5 + 6*5;

            int tilesPerRow = 5;
            if (taskPaneWidth < fiveTilesWidth) tilesPerRow = 4;
            if (taskPaneWidth < fourTilesWidth) tilesPerRow = 3;
            if (taskPaneWidth < threeTilesWidth) tilesPerRow = 2;
            if (taskPaneWidth < twoTilesWidth) tilesPerRow = 1;
            if (tilesPerRow > balancedAnnotationsTilesCount) tilesPerRow = balancedAnnotationsTilesCount;

            tileWidth = (taskPaneWidth - PixelsOfSpaceBetweenTiles*tilesPerRow)/tilesPerRow;
            if (tileWidth < minTileWidth) tileWidth = minTileWidth;

            return tileWidth;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotImplementedException();
        }
    }
}
