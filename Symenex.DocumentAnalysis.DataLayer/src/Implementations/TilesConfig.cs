/*
 * Loads a tile set from the data store and keeps it in memory with its graphics. The constructor
 * fetches the tiles for a view name and reads each tile's PNG (as base64) and XAML (or .xml) file
 * from the graphics folder. It then reads the live-link wait time and, when any tiles came back,
 * the exe map for the first tile's set. GetThinTiles hands out copies without graphics or sort
 * data. AddTileDisplayInfo later puts those back onto tiles by matching Id against the loaded
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.DataLayer.Interfaces;

namespace Symenex.DocumentAnalysis.DataLayer.Implementations
{
    public class TilesConfig
    {
        private const string DefaultFileId = "-1";
        private readonly List<MicroEngineTile> _tiles;
        private readonly List<string> _exeMap;
        private readonly string _graphicsPath;

        private readonly IDataStore _context;

        /// <summary>
        /// _graphicsPath is assigned before PopulateTiles because GraphicsPath reads it while the
        /// graphics files are loaded. When no tiles are returned, _exeMap stays null and ExeMap
        /// returns null.
        /// </summary>
        public TilesConfig(IDataStore context, string tileGraphicsPath, string tileSetViewName)
        {
            _context = context;
            _graphicsPath = tileGraphicsPath;
            _tiles = PopulateTiles(tileSetViewName);
            LiveLinkWaitTime = _context.GetLiveLinkWaitTime();
            if (_tiles == null || _tiles.Count <= 0)
                return;

            _exeMap = _context.GetExeMap(_tiles[0].TileSetId);
        }

        public int LiveLinkWaitTime { get; }
        public List<string> ExeMap => _exeMap;
        /// <summary>
        /// The copies leave out Graphics, Sort and SortOrder and set IncludesData to true. Every
        /// other listed field is taken from the loaded tile.
        /// </summary>
        public List<MicroEngineTile> GetThinTiles()
        {
            var thinList = new List<MicroEngineTile>();
            foreach (var tile in _tiles)
            {
                thinList.Add(new MicroEngineTile
                {
                    Id = tile.Id,
                    Title = tile.Title,
                    Title2 = tile.Title2,
                    TileAbbreviation = tile.TileAbbreviation,
                    TileHelpUrl = tile.TileHelpUrl,
                    TileIndex = tile.TileIndex,
                    Groups = tile.Groups,
                    Type = tile.Type,
                    ReportPrefix = tile.ReportPrefix,
                    SortWarningsFirst = tile.SortWarningsFirst,
                    VisibleOnDashboard = tile.VisibleOnDashboard,
                    ShowBackButton = tile.ShowBackButton,
                    Tooltip = tile.Tooltip,
                    IncludesData = true
                });
            }
            return thinList;
        }

        /// <summary>
        /// Each incoming tile's Id must match a loaded tile, or the dictionary lookup throws
        /// KeyNotFoundException. Two loaded tiles with the same Id make Add throw
        /// ArgumentException. The incoming tiles are changed in place and returned in their input
        /// order.
        /// </summary>
        public List<MicroEngineTile> AddTileDisplayInfo(List<MicroEngineTile> tilesToUpdate)
        {
            var newTiles = new List<MicroEngineTile>();
            var oldTilesCanView = new Dictionary<string, MicroEngineTile>();
            foreach(var oldTile in _tiles)
            {
                oldTilesCanView.Add(oldTile.Id, oldTile);
            }

            foreach(var tileToUpdate in tilesToUpdate)
            {
                var oldTile = oldTilesCanView[tileToUpdate.Id];
                tileToUpdate.Graphics = new MicroEngineGraphics
                {
                    DataPng = oldTile.Graphics.DataPng,
                    DataXaml = oldTile.Graphics.DataXaml,
                    FileId = oldTile.Graphics.FileId,
                    FileName = oldTile.Graphics.FileName
                };
                tileToUpdate.Sort = oldTile.Sort;
                tileToUpdate.SortOrder = oldTile.SortOrder;
                // Id is replaced only after the lookup. A tile with Id "7" and abbreviation "DT"
                // comes back with Id "DT".
                tileToUpdate.Id = tileToUpdate.TileAbbreviation;
                newTiles.Add(tileToUpdate);
            }

            return newTiles;
        }

        private List<MicroEngineTile> PopulateTiles(string tileCollectionId)
        {
            var tiles = _context.GetTiles(tileCollectionId);
            foreach (var tile in tiles)
            {
                tile.Graphics.DataPng = GetGraphicsDataString(tile.Graphics.FileName + ".png");
                // If no .xaml file exists, GetGraphicsData returns null and the .xml file is
                // tried. If neither exists, DataXaml stays null.
                tile.Graphics.DataXaml = GetGraphicsData(tile.Graphics.FileName + ".xaml") ?? GetGraphicsData(tile.Graphics.FileName + ".xml");
                
            }
            return tiles;
        }

        private byte[] GetGraphicsData(string fileName)
        {
            byte[] xaml = null;
            // The file name is appended to GraphicsPath by plain concatenation, so the directory
            // part comes entirely from what FixPath returns.
            var pathString = GraphicsPath + fileName;
            if (File.Exists(pathString))
            {
                xaml = File.ReadAllBytes(pathString);
            }

            return xaml;
        }

        private string GetGraphicsDataString(string fileName)
        {
            var pathString = GraphicsPath + fileName;
            byte[] data = null;

            if (File.Exists(pathString))
            {
                data = File.ReadAllBytes(pathString);
            }

            // When the file is missing, a two-byte zeroed array is encoded instead, so DataPng is
            // never null.
            return Convert.ToBase64String(data ?? new byte[2]);
        }

        private Dictionary<string, string> ParseClientGraphics(string clientsGraphicsString, char recordDelimiter = '\t', char fieldDelimiter = '|')
        {
            var returnValue = new Dictionary<string, string>();

            if (String.IsNullOrEmpty(clientsGraphicsString))
                return returnValue;

            var graphicsRecords = clientsGraphicsString.Split(new[] {recordDelimiter}, StringSplitOptions.RemoveEmptyEntries);

            foreach (var graphicsRecord in graphicsRecords)
            {
                var fields = graphicsRecord.Split(new[] { fieldDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 1 && !String.IsNullOrEmpty(fields[0]))
                {
                    var image = fields[0];
                    var fileId = fields[1] ?? DefaultFileId;
                    returnValue[image] = fileId;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Recomputed on every access by passing the stored path through FixPath.
        /// </summary>
        private string GraphicsPath => PathAndFileHelper.FixPath(_graphicsPath);
    }
}
