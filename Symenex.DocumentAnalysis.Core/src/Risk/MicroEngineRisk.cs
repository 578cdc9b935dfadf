/*
 * Tallies risk for the results other engines have produced and collects risk findings per
 * document. ProcessTokens builds a fresh ResponseRisk. For each result that has a first token, it
 * finds the tile groups configured for that result, gets or creates counter containers and group
 * definitions for them in nested dictionaries, and passes them to UpdateRisk. UpdateRisk bumps the
 * severity and GUI-state counters. For results on a percentage tile that are auto-rejected or
 * flagged Risk, it also stores a copy in the document's risk list. Think then appends each
 * document's risk list to response.Issues.
 */
namespace Symenex.DocumentAnalysis.Core.Risk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NaturalLanguageProcessor;

    using Symenex.DocumentAnalysis.Core.Common;
    using Core.Common.Plus;

    /// <summary>
    /// The MicroEngine for Risk.
    /// </summary>
    public class MicroEngineRisk : AEngine
    {
        #region Class Methods

        /// <summary>
        /// Method - The 'Think' method.
        /// </summary>
        /// <param name="preferences">The Preferences.</param>
        /// <param name="response">
        /// The <see cref="SoftResponse"/>.
        /// </param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            // This must run first, because it replaces ResponseRisk, whose per-document lists the
            // loop below reads.
            ProcessTokens(response, this.GetMicroEngineType());

            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // A document gets an entry as soon as any result is placed in it, even if nothing
                // was stored, so Issues can be created here and stay empty.
                if (response.ResponseRisk.RiskDataByDocumentId.ContainsKey(document.Id))
                {
                    // Issues is created only when some document has a risk list.
                    if (response.Issues == null)
                    {
                        response.Issues = new List<MicroEngineResult>();
                    }

                    response.Issues.AddRange(response.ResponseRisk.RiskDataByDocumentId[document.Id]);
                }
            }
        }

        /// <summary>
        /// Method - ProcessTokens.
        /// </summary>
        /// <param name="response">
        /// The <see cref="SoftResponse"/>.
        /// </param>
        /// <param name="riskEngineName">Name of the risk engine.</param>
        private static void ProcessTokens(SoftResponse response, string riskEngineName)
        {
            if (response.Lists == null)
            {
                return;
            }

            // A new ResponseRisk on each run means counts and risk lists from an earlier run are
            // not carried over.
            response.ResponseRisk = new ResponseRisk();

            foreach (MicroEngineResult result in response.Lists)
            {
                // Results without sources are skipped before the cast, as are results that are not
                // MicroEngineResultPlus.
                if (result.Sources == null)
                {
                    continue;
                }

                var microEngineResult = result as MicroEngineResultPlus;

                if (microEngineResult == null)
                {
                    continue;
                }

                // The owning document is taken from the first token of the first source; a result
                // without one cannot be placed, so it adds no counts.
                if (microEngineResult.Sources.Count <= 0 || microEngineResult.Sources[0].TokenIds == null ||
                    microEngineResult.Sources[0].TokenIds.Count <= 0)
                {
                    continue;
                }

                // Example: a result whose first source starts with a token from DocumentId 2 is
                // counted under document 2, even if later sources sit in other documents.
                var documentId = microEngineResult.Sources[0].TokenIds[0].DocumentId;

                var listRiskRiskDetail = new List<RiskContainer>();
                // For each tile, this takes the first group whose group and engine names match
                // this result, giving at most one container per tile, keyed by the result's own
                // engine name.
                foreach (var tile in response.Tiles)
                {
                    if (tile.Groups == null)
                    {
                        continue;
                    }

                    foreach (var group in tile.Groups)
                    {
                        if (group.GroupName != microEngineResult.GroupName ||
                            group.EngineName != microEngineResult.EngineName)
                        {
                            continue;
                        }

                        listRiskRiskDetail.Add(GetRiskContainer(response, documentId, tile.Title, microEngineResult.EngineName, microEngineResult.GroupName));
                        // A tile with two matching groups still yields only one container.
                        break;
                    }
                }

                var listCategoryRiskDetail = new List<RiskContainer>();

                // This is the same scan, but for groups listed under this risk engine with the
                // result's group name; their containers are keyed by the risk engine name, apart
                // from those above.
                foreach (var tile in response.Tiles)
                {
                    if (tile.Groups == null)
                    {
                        continue;
                    }

                    foreach (var group in tile.Groups)
                    {
                        if (group.GroupName != microEngineResult.GroupName || group.EngineName != riskEngineName)
                        {
                            continue;
                        }

                        listCategoryRiskDetail.Add(
                            GetRiskContainer(
                                response,
                                documentId,
                                tile.Title,
                                riskEngineName,
                                microEngineResult.GroupName));
                        break;
                    }
                }

                // The document's risk list is fetched or created before anything is known about
                // this result, so every document with a placed result ends up with an entry.
                var documentsRiskData = GetRiskData(response, documentId);

                var listGroupRiskDefinition = new List<GroupRiskDefinition>();                
                // These are the definitions for the tiles that show this result; UpdateRisk reads
                // each one's tile type.
                foreach (var tile in response.Tiles)
                {
                    if (tile.Groups == null)
                    {
                        continue;
                    }

                    foreach (var group in tile.Groups)
                    {
                        if (group.GroupName != microEngineResult.GroupName ||
                            group.EngineName != microEngineResult.EngineName)
                        {
                            continue;
                        }

                        listGroupRiskDefinition.Add(
                            GetGroupRiskDefinition(
                                response,
                                tile.Title,
                                microEngineResult.EngineName,
                                microEngineResult.GroupName));
                        break;
                    }
                }
                
                UpdateRisk(
                    response,
                    microEngineResult,
                    documentId,
                    listGroupRiskDefinition,
                    listCategoryRiskDetail,
                    riskEngineName,
                    documentsRiskData,
                    listRiskRiskDetail);
            }
        }

        /// <summary>
        /// Method - UpdateRisk
        /// </summary>
        /// <param name="response">
        /// The <see cref="SoftResponse"/>.
        /// </param>
        /// <param name="microEngineResult">
        /// The <see cref="MicroEngineResultPlus"/>.
        /// </param>
        /// <param name="documentId">
        /// The Document Id.
        /// </param>
        /// <param name="listGroupRiskDefinition">
        /// The <see cref="List"/> of <see cref="GroupRiskDefinition"/>.
        /// </param>
        /// <param name="listCategoryRiskDetail">
        /// The <see cref="List"/> of <see cref="RiskContainer"/>.
        /// </param>
        /// <param name="listRiskRiskDetail">The <see cref="List"/> of <see cref="RiskContainer"/></param>
        /// <param name="engineName">Name of the engine.</param>
        /// <param name="documentsRiskData">The documents risk data.</param>
        private static void UpdateRisk(
            SoftResponse response,
            MicroEngineResultPlus microEngineResult,
            int documentId,
            List<GroupRiskDefinition> listGroupRiskDefinition,
            List<RiskContainer> listCategoryRiskDetail,
            string engineName,
            List<MicroEngineResultPlus> documentsRiskData,
            List<RiskContainer> listRiskRiskDetail)
        {
            // The Users flag counts as Info. Example: GuiState Risk|Users gives risk true and info
            // true, so only the Info counter rises and the severity is not counted.
            bool risk = (microEngineResult.GuiState & EGuiState.Risk) == EGuiState.Risk;
            bool info = (microEngineResult.GuiState & EGuiState.Info) == EGuiState.Info;
            info = info || (microEngineResult.GuiState & EGuiState.Users) == EGuiState.Users;

            // Update the categories risk counters
            foreach (var container in listCategoryRiskDetail)
            {
                // An info result is counted by GUI state only; any other result is counted under
                // its severity, and also under Risk when it carries that flag.
                if (!info)
                {
                    container.RiskTypeCount[microEngineResult.Severity]++;
                }

                if (info)
                {
                    container.GuiStateTypeCount[EGuiState.Info]++;
                }

                if (risk && !info)
                {
                    container.GuiStateTypeCount[EGuiState.Risk]++;
                }
            }

            // Update risk counters
            foreach (var groupRiskDefinition in listGroupRiskDefinition)
            {
                MicroEngineResultPlus microEngineResultCopy = null;

                // Only percentage tiles record risk findings; for other tile types the category
                // counters above are the only trace.
                if (groupRiskDefinition.TileType != ETitleType.Percentage)
                {
                    continue;
                }

                // Both branches copy the same way: a finding is stored when it is auto-rejected or
                // carries the Risk flag. Neither test depends on the definition, so a result that
                // passes neither skips every definition.
                if (microEngineResult.Severity == Severity.AutoRejected)
                {
                    microEngineResultCopy = AddRiskData(
                        microEngineResult,
                        engineName,
                        microEngineResult.Severity,
                        documentsRiskData);
                }
                else if (risk)
                {
                    microEngineResultCopy = AddRiskData(
                        microEngineResult,
                        engineName,
                        microEngineResult.Severity,
                        documentsRiskData);
                }

                // The result is neither auto-rejected nor flagged Risk, so nothing is stored for
                // this definition.
                if (microEngineResultCopy == null)
                {
                    continue;
                }

                // These counters rise once per finding, however many percentage tiles show it.
                foreach (var riskContainer in listRiskRiskDetail)
                {
                    // Unlike the category counters above, these run only when a copy was stored,
                    // using the same info, severity and Risk rules.
                    if (!info)
                    {
                        riskContainer.RiskTypeCount[microEngineResult.Severity]++;
                    }

                    if (info)
                    {
                        riskContainer.GuiStateTypeCount[EGuiState.Info]++;
                    }

                    if (risk && !info)
                    {
                        riskContainer.GuiStateTypeCount[EGuiState.Risk]++;
                    }
                }

                // Building/Update definition            
                GetGroupRiskDefinition(
                    response,
                    groupRiskDefinition.TileName,
                    microEngineResultCopy.EngineName,
                    microEngineResultCopy.GroupName);
                // Stopping after the first percentage definition that stored a copy puts each
                // finding in the document's risk list once.
                break;
            }
        }

        /// <summary>
        /// Method - AddRiskData
        /// </summary>
        /// <param name="microEngineResult">
        /// The Micro Engine Result.
        /// </param>
        /// <param name="engineName">
        /// The engine name.
        /// </param>
        /// <param name="severity">
        /// The Severity.
        /// </param>
        /// <param name="documentsRiskData">
        /// The list of Documents risk data.
        /// </param>
        private static MicroEngineResultPlus AddRiskData(MicroEngineResult microEngineResult, string engineName, Severity severity, List<MicroEngineResultPlus> documentsRiskData)
        {
            // The copy is made with the given severity and engine name, here the risk engine's
            // name, and is added to the document's list before both objects are flagged.
            MicroEngineResultPlus microEngineResultPlus = MicroEngineResultPlus.GetCopy(microEngineResult, severity, engineName);
            documentsRiskData.Add(microEngineResultPlus);
            // The original is marked as well, so the result in response.Lists also carries the
            // IsRisk flag.
            microEngineResultPlus.IsRisk = microEngineResult.IsRisk = true;

            return microEngineResultPlus;
        }

        /// <summary>
        /// Method - GetRiskData
        /// </summary>
        /// <param name="response">The Response.</param>
        /// <param name="documentId">The Document Id.</param>
        /// <returns>The List of Micro Engine Results</returns>
        private static List<MicroEngineResultPlus> GetRiskData(SoftResponse response, int documentId)
        {
            List<MicroEngineResultPlus> documentData;
            // This is get-or-create: the list returned is the one held in the dictionary, so items
            // the caller adds appear in RiskDataByDocumentId.
            if (!response.ResponseRisk.RiskDataByDocumentId.TryGetValue(documentId, out documentData))
            {
                documentData = new List<MicroEngineResultPlus>();
                response.ResponseRisk.RiskDataByDocumentId[documentId] = documentData;
            }

            return documentData;
        }

        /// <summary>
        /// Method - GetRiskContainer
        /// </summary>
        /// <param name="response">
        /// The Response
        /// </param>
        /// <param name="documentId">
        /// The DocumentId
        /// </param>
        /// <param name="tileName">
        /// The Tile Name
        /// </param>
        /// <param name="engineName">
        /// The Engine Name
        /// </param>
        /// <param name="group">
        /// The Group
        /// </param>
        /// <returns>
        /// The <see cref="RiskContainer"/>.
        /// </returns>
        private static RiskContainer GetRiskContainer(SoftResponse response, int documentId, string tileName, string engineName, string group)
        {
            // The lookup walks document id, tile title, engine name and group name, creating each
            // missing level, so the same four keys give the same container and its counters add up
            // across results.
            Dictionary<string, Dictionary<string, Dictionary<string, RiskContainer>>> documentTiles;
            if (!response.ResponseRisk.RiskByDocumentTileMicroEngineAndGroup.TryGetValue(documentId, out documentTiles))
            {
                documentTiles = new Dictionary<string, Dictionary<string, Dictionary<string, RiskContainer>>>();
                response.ResponseRisk.RiskByDocumentTileMicroEngineAndGroup[documentId] = documentTiles;
            }

            Dictionary<string, Dictionary<string, RiskContainer>> microEngines;
            if (!documentTiles.TryGetValue(tileName, out microEngines))
            {
                microEngines = new Dictionary<string, Dictionary<string, RiskContainer>>();
                documentTiles[tileName] = microEngines;
            }

            Dictionary<string, RiskContainer> groups;
            if (!microEngines.TryGetValue(engineName, out groups))
            {
                groups = new Dictionary<string, RiskContainer>();
                microEngines[engineName] = groups;
            }

            RiskContainer riskContainer;
            if (!groups.TryGetValue(group, out riskContainer))
            {
                riskContainer = new RiskContainer();
                groups[group] = riskContainer;
            }

            return riskContainer;
        }

        /// <summary>
        /// Method - GetGroupRiskDefinition
        /// </summary>
        /// <param name="response">
        /// The Response
        /// </param>
        /// <param name="tileName">
        /// The Tile Name
        /// </param>
        /// <param name="engineName">
        /// The Engine Name
        /// </param>
        /// <param name="categoryName">
        /// The Category Name
        /// </param>
        /// <returns>
        /// The <see cref="GroupRiskDefinition"/>.
        /// </returns>
        private static GroupRiskDefinition GetGroupRiskDefinition(SoftResponse response, string tileName, string engineName, string categoryName)
        {
            // Definitions are cached by tile title, engine name and group name only, with no
            // document id, so all documents share one definition per group.
            Dictionary<string, Dictionary<string, GroupRiskDefinition>> tiles;
            if (!response.ResponseRisk.RiskDefinitionsByTileMicroEngineAndGroup.TryGetValue(tileName, out tiles))
            {
                tiles = new Dictionary<string, Dictionary<string, GroupRiskDefinition>>();
                response.ResponseRisk.RiskDefinitionsByTileMicroEngineAndGroup[tileName] = tiles;
            }

            Dictionary<string, GroupRiskDefinition> microEngine;
            if (!response.ResponseRisk.RiskDefinitionsByTileMicroEngineAndGroup[tileName].TryGetValue(engineName, out microEngine))
            {
                microEngine = new Dictionary<string, GroupRiskDefinition>();
                response.ResponseRisk.RiskDefinitionsByTileMicroEngineAndGroup[tileName][engineName] = microEngine;
            }

            GroupRiskDefinition category;
            // A cache hit returns at once; the tile scan below runs only the first time a key is
            // asked for.
            if (microEngine.TryGetValue(categoryName, out category))
            {
                return category;
            }

            // The scan looks at tiles with the wanted title for a group matching both engine and
            // group name. The first match ends both loops, and a tile with that title but no match
            // lets the scan go on.
            foreach (var tile in response.Tiles)
            {
                if (tile.Groups == null)
                {
                    continue;
                }

                if (tile.Title != tileName)
                {
                    continue;
                }

                var found = false;

                foreach (var group in tile.Groups)
                {                
                    if (group.EngineName != engineName)
                    {
                        continue;
                    }

                    if (group.GroupName != categoryName)
                    {
                        continue;
                    }

                    // The definition takes the tile's type and the group's risk settings as
                    // configured.
                    category = new GroupRiskDefinition(
                        tileName,
                        tile.Type,
                        group.RiskObjectToCount,
                        group.RiskType,
                        group.RiskCorrection,
                        group.InTotal,
                        group.ShowSeverity);

                    found = true;

                    break;
                }

                if (found)
                {
                    break;
                }
            }

            // When no matching group is found, a percentage definition with NotDefined object type
            // and Hidden severity is used, so UpdateRisk still treats it as a percentage tile.
            if (category == null)
            {
                category = new GroupRiskDefinition(tileName, ETitleType.Percentage, ERiskObjectType.NotDefined, Severity.Hidden, 0, false, true);
            }

            // The fallback is cached too, so a later call does not scan the tiles again for this
            // key.
            microEngine[categoryName] = category;
            return category;
        }
        #endregion
    }
}
