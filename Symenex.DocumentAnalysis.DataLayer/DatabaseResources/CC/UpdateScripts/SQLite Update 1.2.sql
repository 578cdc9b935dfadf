-- Phrase values hold a serialized Word paragraph (<w:p>), the form the add-in saves and the improper-phrase engine
-- reads back (WordML.Paragraph.FromXml); the DEFAULT profile's phrases of 1.1 were stored as plain text.
UPDATE PhraseValues SET Phrase = '<w:p xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main"><w:r><w:t>'
    || replace(replace(replace(Phrase, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</w:t></w:r></w:p>'
WHERE Phrase NOT LIKE '<w:p %';
-- The abbreviation engine reports the abbreviations defined in the body, and the abbreviations missing from the list of
-- abbreviations, under these groups: the Abbreviations and the abbreviation checks tiles show them.
INSERT INTO Groups (GroupName, EngineName, AllowForget, DoubleHighlight) VALUES
    ('AbbreviationDocumentSectionBody', 'MicroEngineAbbreviations', 0, 0), ('AbbreviationQCShouldBeInLoaTable', 'MicroEngineAbbreviations', 1, 0);
INSERT INTO Tile_Group (TileId, GroupId) SELECT t.Id, g.Id FROM Tiles t, Groups g
    WHERE (t.TileAbbreviation IN ('TAB', 'TABB') AND g.GroupName = 'AbbreviationDocumentSectionBody') OR (t.TileAbbreviation = 'TQC' AND g.GroupName = 'AbbreviationQCShouldBeInLoaTable');
INSERT INTO GroupRisks (GroupId, RiskObjectToCount, RiskType, RiskCorrection, InTotal) SELECT Id, 1, 4, 0, 1 FROM Groups WHERE GroupName = 'AbbreviationQCShouldBeInLoaTable';
