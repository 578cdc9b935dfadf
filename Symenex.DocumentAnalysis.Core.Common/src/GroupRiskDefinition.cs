/*
 * Carries the settings for one risk group: a tile name and type, the kind of object it counts, a
 * severity, a correction value and two display flags. The constructor sets everything. Only
 * TileName can be changed afterwards, because every other setter is private.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class GroupRiskDefinition
    {
        public GroupRiskDefinition(string tileName, ETitleType tileType, ERiskObjectType objectType, Severity type, int correction, bool inTotal, bool showSeverity)
        {
            TileName = tileName;
            TileType = tileType;
            ObjectType = objectType;
            Type = type;
            Correction = correction;
            InTotal = inTotal;
            ShowSeverity = showSeverity;
        }

        public string TileName { get; set; }

        public ETitleType TileType { get; private set; }

        public ERiskObjectType ObjectType { get; private set; }

        public Severity Type { get; private set; }

        public int Correction { get; private set; }

        public bool InTotal { get; private set; }

        public bool ShowSeverity { get; private set; }
    }
}
