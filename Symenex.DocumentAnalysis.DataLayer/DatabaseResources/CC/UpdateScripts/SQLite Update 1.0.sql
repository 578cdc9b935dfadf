-- Schema of the document analysis store (tables and views read by the data layer). Schema only.
CREATE TABLE IF NOT EXISTS VersionHistory (Id INTEGER PRIMARY KEY, VersionNumber TEXT, UpdatedDate DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS EnvironmentValues (Id INTEGER PRIMARY KEY, CustomerId TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS Firms (Id INTEGER PRIMARY KEY, SubscriptionId TEXT, CustomerId TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS Users (Id INTEGER PRIMARY KEY, Guid TEXT, SubscriptionId TEXT, CreatedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS Profiles (Guid TEXT PRIMARY KEY, UserId INTEGER REFERENCES Users(Id), FirmId INTEGER REFERENCES Firms(Id), CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS Categories (Id INTEGER PRIMARY KEY, CategoryName TEXT);
CREATE TABLE IF NOT EXISTS ResourceTypes (Id INTEGER PRIMARY KEY, ResourceTypeName TEXT);
CREATE TABLE IF NOT EXISTS Resources (Id INTEGER PRIMARY KEY, ProfileId TEXT, CategoryId INTEGER NOT NULL REFERENCES Categories(Id), ResourceTypeId INTEGER NOT NULL REFERENCES ResourceTypes(Id), Value TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS DefinedTermDescriptionGroups (Id INTEGER PRIMARY KEY, Description TEXT);
CREATE TABLE IF NOT EXISTS DefinedTermFormats (Id INTEGER PRIMARY KEY, ProfileId TEXT, CreatedDate DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS DefinedTermFormatValues (Id INTEGER PRIMARY KEY, DefinedTermId INTEGER NOT NULL REFERENCES DefinedTermFormats(Id), GroupId INTEGER NOT NULL REFERENCES DefinedTermDescriptionGroups(Id), Value TEXT, CreatedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS MasterLists (Id INTEGER PRIMARY KEY, ProfileId TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL, Name TEXT, MinimumAbbrOccurCount INTEGER NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS MasterListValues (Id INTEGER PRIMARY KEY, MasterListId INTEGER NOT NULL REFERENCES MasterLists(Id), AbbreviatedForm TEXT, ExpandedForm TEXT, LoaRule TEXT, ExpandRule TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS PhraseGroupLists (Id INTEGER PRIMARY KEY, ProfileId TEXT, Name TEXT, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS PhraseGroups (Id INTEGER PRIMARY KEY, PhraseGroupListId INTEGER NOT NULL REFERENCES PhraseGroupLists(Id), Settings INTEGER NOT NULL, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS PhraseValues (Id INTEGER PRIMARY KEY, PhraseGroupId INTEGER NOT NULL REFERENCES PhraseGroups(Id), Phrase TEXT, IsProper BOOLEAN NOT NULL, CreatedDateTime DATETIME NOT NULL, ModifiedDateTime DATETIME NOT NULL);
CREATE TABLE IF NOT EXISTS TileSettings (Id INTEGER PRIMARY KEY, Name TEXT, Value TEXT);
CREATE TABLE IF NOT EXISTS Sorts (Id INTEGER PRIMARY KEY, SortName TEXT);
CREATE TABLE IF NOT EXISTS Graphics (Id INTEGER PRIMARY KEY, FileName TEXT, FileId INTEGER);
CREATE TABLE IF NOT EXISTS Tiles (Id INTEGER PRIMARY KEY, TileName TEXT, TileName2 TEXT, SortId INTEGER NOT NULL REFERENCES Sorts(Id), GraphicsId INTEGER NOT NULL REFERENCES Graphics(Id), Type TEXT, SortOrder TEXT, TileIndex TEXT, ShowSeverity BOOLEAN NOT NULL, TileAbbreviation TEXT, ReportPrefix TEXT, TileHelpUrl TEXT, SortWarningsFirst BOOLEAN NOT NULL, VisibleOnDashboard BOOLEAN NOT NULL, ShowBackButton BOOLEAN NOT NULL, Tooltip TEXT);
CREATE TABLE IF NOT EXISTS TileCollections (Id INTEGER PRIMARY KEY, TileSetId TEXT, Description TEXT);
CREATE TABLE IF NOT EXISTS TileCollection_Tile (Id INTEGER PRIMARY KEY, TileCollectionId INTEGER NOT NULL REFERENCES TileCollections(Id), TileId INTEGER NOT NULL REFERENCES Tiles(Id));
CREATE TABLE IF NOT EXISTS MicroEngines (Id INTEGER PRIMARY KEY, EngineName TEXT);
CREATE TABLE IF NOT EXISTS Groups (Id INTEGER PRIMARY KEY, GroupName TEXT, EngineName TEXT, MicroEngineId INTEGER REFERENCES MicroEngines(Id), AllowForget BOOLEAN NOT NULL, DoubleHighlight BOOLEAN NOT NULL);
CREATE TABLE IF NOT EXISTS Tile_Group (Id INTEGER PRIMARY KEY, TileId INTEGER NOT NULL REFERENCES Tiles(Id), GroupId INTEGER NOT NULL REFERENCES Groups(Id), ReportGroup TEXT);
CREATE TABLE IF NOT EXISTS RiskObjectToCounts (Id INTEGER PRIMARY KEY, ObjectToCount TEXT);
CREATE TABLE IF NOT EXISTS RiskTypes (Id INTEGER PRIMARY KEY, Type TEXT);
CREATE TABLE IF NOT EXISTS GroupRisks (Id INTEGER PRIMARY KEY, GroupId INTEGER NOT NULL REFERENCES Groups(Id), RiskObjectToCount INTEGER NOT NULL REFERENCES RiskObjectToCounts(Id), RiskType INTEGER NOT NULL REFERENCES RiskTypes(Id), RiskCorrection INTEGER NOT NULL, InTotal BOOLEAN NOT NULL);
CREATE TABLE IF NOT EXISTS EXE_MAPS (TileSetId TEXT, Dep_EngineName TEXT, "Order" INTEGER);

-- One row per tile and group of every tile set (the columns GetTiles reads).
CREATE VIEW IF NOT EXISTS TILESET_TILES AS
SELECT t.Id AS TileId, tc.TileSetId, t.TileName, t.TileName2, t.Tooltip, t.TileAbbreviation, t.TileHelpUrl AS HelpUrl, t.TileIndex, t.Type,
       s.SortName, t.SortOrder, g.FileName, g.FileId, gr.GroupName, gr.EngineName, gr.Id AS GroupId, t.ShowSeverity, t.SortWarningsFirst,
       t.VisibleOnDashboard, t.ShowBackButton, ro.ObjectToCount AS RiskObjectToCount, rt.Type AS RiskType, grk.RiskCorrection, grk.InTotal,
       gr.AllowForget, gr.DoubleHighlight, tg.ReportGroup, t.ReportPrefix
FROM TileCollections AS tc
JOIN TileCollection_Tile AS tct ON tct.TileCollectionId = tc.Id
JOIN Tiles AS t ON t.Id = tct.TileId
JOIN Sorts AS s ON s.Id = t.SortId
JOIN Graphics AS g ON g.Id = t.GraphicsId
JOIN Tile_Group AS tg ON tg.TileId = t.Id
JOIN Groups AS gr ON gr.Id = tg.GroupId
LEFT JOIN GroupRisks AS grk ON grk.GroupId = gr.Id
LEFT JOIN RiskObjectToCounts AS ro ON ro.Id = grk.RiskObjectToCount
LEFT JOIN RiskTypes AS rt ON rt.Id = grk.RiskType;

-- The tile set views the analysis service asks for by name.
CREATE VIEW IF NOT EXISTS CONTRACTS AS SELECT * FROM TILESET_TILES WHERE TileSetId = 'CONTRACTS';
CREATE VIEW IF NOT EXISTS CONTRACTS_SIMPLE AS SELECT * FROM TILESET_TILES WHERE TileSetId = 'CONTRACTS_SIMPLE';
CREATE VIEW IF NOT EXISTS LITIGATION AS SELECT * FROM TILESET_TILES WHERE TileSetId = 'LITIGATION';
CREATE VIEW IF NOT EXISTS ABBREVIATIONS AS SELECT * FROM TILESET_TILES WHERE TileSetId = 'ABBREVIATIONS';
