/*
 * Caches tile icons as .xaml files in a tileicons folder under the temp directory and keeps an XML
 * index pairing each icon's FileId with its FileName. UpdateIconsIfThereIsNeed writes the icon
 * bytes from each tile's Graphics, UpdateIconsInfo rewrites the index, GetIconsInfo reads it back,
 * and GetIconFullPath maps a stored name to its icon file. Every path passes through
 * GetIconsLocationPath, which creates the folder when absent, and both update methods swallow
 * exceptions, so a failure leaves the cache stale without notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Symenex.DocumentAnalysis.Core.Common;
using RequestTileIconInfo = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request.TileIconInfo;

namespace Symenex.DocumentAnalysis.AddIn.UI.Repositories
{
    [Serializable]
    public class TileIconInfo
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
    }

    public class TileIconsRepository : ITileIconsRepository
    {
        private const string FileExtension = ".xaml";
        private readonly XmlSerializer _xmlSerializer = new XmlSerializer(typeof (List<TileIconInfo>));

        public void UpdateIconsIfThereIsNeed(List<MicroEngineTile> microEngineTiles)
        {
            try
            {
                // The first exception ends the loop, so tiles after a failing one keep whatever
                // icon file they already had.
                foreach (var microEngineTile in microEngineTiles)
                {
                    SaveIcon(microEngineTile.Graphics.FileName, microEngineTile.Graphics.DataXaml);
                }
            }
            catch (Exception)
            {
            }
        }

        public void UpdateIconsInfo(List<MicroEngineTile> microEngineTiles)
        {
            try
            {
                var list = new List<TileIconInfo>();
                foreach (var tile in microEngineTiles)
                {
                    list.Add(new TileIconInfo
                    {
                        FileId = tile.Graphics.FileId,
                        FileName = tile.Graphics.FileName
                    });
                }

                var filePath = GetTileIconsInfoFilePath();
                // Deleting first matters because FileMode.OpenOrCreate does not truncate, so a
                // shorter new list would leave the old file's trailing bytes behind it and break
                // the XML.
                File.Delete(filePath);
                using (var stream = File.Open(filePath, FileMode.OpenOrCreate))
                {
                    _xmlSerializer.Serialize(stream, list);
                }
            }
            catch (Exception)
            {
            }
        }

        public string GetIconFullPath(string tileIconFileName)
        {
            // Appends the extension only when ".xaml" appears nowhere in the name, so "star"
            // becomes "star.xaml" while "a.xaml.bak" stays as it is.
            if (!tileIconFileName.Contains(FileExtension))
            {
                tileIconFileName += FileExtension;
            }

            return $"{GetIconsLocationPath()}\\{tileIconFileName}";
        }

        public List<TileIconInfo> GetIconsInfo()
        {
            var filePath = GetTileIconsInfoFilePath();
            if (!File.Exists(filePath))
            {
                // Callers get null both when no index has been written yet and when the stored
                // index cannot be deserialized.
                return null;
            }

            List<TileIconInfo> list;
            using (var stream = File.Open(filePath, FileMode.OpenOrCreate))
            {
                try
                {
                    list = (List<TileIconInfo>)_xmlSerializer.Deserialize(stream);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return list;
        }

        private void SaveIcon(string fileName, byte[] iconBytes)
        {
            if (iconBytes == null || iconBytes.Length == 0)
            {
                return; //Preview is empty
            }

            var iconPath = GetIconFullPath(fileName);
            // Names that resolve outside the icons folder, such as ones with "..\" segments, are
            // skipped without writing anything.
            if (!IsInsideIconsLocation(iconPath))
            {
                return;
            }

            using (var fileStream = File.Create(iconPath))
            {
                fileStream.Write(iconBytes, 0, iconBytes.Length);
            }
        }

        private bool IsInsideIconsLocation(string path)
        {
            var baseDirectory = Path.GetFullPath(GetIconsLocationPath()).TrimEnd(Path.DirectorySeparatorChar)
                                + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
        }

        private string GetIconsLocationPath()
        {
            var directory = Path.GetTempPath() + @"\tileicons";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        private string GetTileIconsInfoFilePath()
        {
            return $"{GetIconsLocationPath()}\\{@"tileiconsinfo.xml"}";
        }
    }
}
