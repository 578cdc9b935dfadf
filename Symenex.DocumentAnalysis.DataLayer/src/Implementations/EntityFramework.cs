/*
 * Implements the data store on an Entity Framework context. It reads and writes addendum
 * resources, defined-term formats, master lists of abbreviations and phrase group lists, and it
 * also handles tile definitions, version history and environment values. Settings are keyed by a
 * profile GUID string, and most reads find the caller's profile through GetProfileIdByUser, which
 * creates missing User, Firm and Profile rows, so reads can also write. Addendum and defined-term
 * reads fall back from the user's profile to the DEFAULT profile, while master-list and phrase
 * reads check the firm's profile between those two. Every method uses one shared context, and each
 * SaveChanges commits all changes the context is tracking at that moment.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using System.IO;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Models;
using Symenex.DocumentAnalysis.DataLayer.Extensions;
using MasterListValue = Symenex.DocumentAnalysis.DataLayer.Models.MasterListValue;
using MasterList = Symenex.DocumentAnalysis.DataLayer.Models.MasterList;

namespace Symenex.DocumentAnalysis.DataLayer.Implementations
{
    /// <summary>
    /// Keeps one context for the life of the instance, so entities loaded or added by one call stay
    /// tracked and visible to later calls on the same instance.
    /// </summary>
    public class EntityFramework : Interfaces.IDataStore
    {
        /// <summary>
        /// Profile id under which the fallback addendums, defined terms, master lists and phrase
        /// group lists are stored; it is compared directly with ProfileId columns that otherwise
        /// hold generated GUID strings.
        /// </summary>
        private const string DefaultProfileId = "DEFAULT";
        /// <summary>
        /// Shared by every method; a SaveChanges in any method also commits pending adds or
        /// removals made earlier on this instance.
        /// </summary>
        private readonly DocumentAnalysisEntities _context;

        public EntityFramework()
        {
            _context = new DocumentAnalysisEntities();
        }

        /// <summary>
        /// The context is built first and then given the server, database and credentials through
        /// ChangeDatabase, before any query runs on this instance.
        /// </summary>
        public EntityFramework(string dataSource, string database, string userName, string password)
        {
            _context = new DocumentAnalysisEntities();
            _context.ChangeDatabase(database, dataSource, userName, password);
        }
        public void Initialize(string filePath)
        {
        }

        /// <summary>
        /// Returns the user's own addendum resources, or the DEFAULT profile's resources (each with
        /// Id 0) when the user has none; resolving the user's profile may insert user and profile
        /// rows.
        /// </summary>
        public List<DictionarySetting> GetAllAddendums(UserData user)
        {
            List<DictionarySetting> addendums = GetUserSpecificAddendums(user);
            if (addendums == null || addendums.Count == 0)
                addendums = GetDefaultAddendums();
            return addendums;
        }
        /// <summary>
        /// Returns the user's own defined-term formats, or the DEFAULT profile's formats when the
        /// user's list is empty.
        /// </summary>
        public List<DefinedTermSetting> GetDefinedTermSettings(UserData user)
        {
            List<DefinedTermSetting> settings = GetUserSpecificDefinedTermSettings(user);
            if (settings == null || settings.Count == 0)
                settings = GetDefaultDefinedTermSettings();
            return settings;

        }
        /// <summary>
        /// Resolves phrase group lists in three tiers and stops at the first tier that yields a
        /// non-empty list: the user's profile (only when user.Id is set), then the firm's profile,
        /// then the DEFAULT profile. For example, a user with an Id and no stored lists, whose firm
        /// holds two lists, gets those two firm lists. A null user, or one with both Id and
        /// SubscriptionId blank, gets an empty list without any database access.
        /// </summary>
        public List<PhraseGroupListSetting> GetPhraseSettings(UserData user)
        {
            var settings = new List<PhraseGroupListSetting>();

            if (user == null || (string.IsNullOrWhiteSpace(user.Id) && string.IsNullOrWhiteSpace(user.SubscriptionId)))
                return settings;

            if (!string.IsNullOrWhiteSpace(user.Id))
            {
                // Resolving the profile goes through GetUserId, which inserts the user (and
                // ensures a firm when a subscription is given) if missing, then adds a profile
                // when the user has none.
                var profileId = GetProfileIdByUser(user);
                settings = GetUserSpecificPhraseGroupList(profileId);
            }

            if (settings == null || settings.Count == 0)
            {
                // Without an Id the firm key is the request's SubscriptionId; with an Id it comes
                // from the stored user record, whose subscription may just have been filled in by
                // GetProfileIdByUser.
                var firmKey = string.IsNullOrWhiteSpace(user.Id) ? user.SubscriptionId : GetUserSubscription(user);
                if (firmKey != null) settings = GetFirmSpecificPhraseGroupList(firmKey);
            }

            if (settings == null || settings.Count == 0)
                settings = GetDefaultPhraseGroupList();

            // The tier helpers return null rather than an empty list when nothing is stored, so
            // this check keeps the result non-null.
            return settings ?? new List<PhraseGroupListSetting>();
        }
        /// <summary>
        /// Applies the same three-tier resolution as GetPhraseSettings to master lists of
        /// abbreviations; the default null user returns an empty list at once.
        /// </summary>
        public List<MasterListSetting> GetMasterList(UserData user = null)
        {
            var settings = new List<MasterListSetting>();

            if (user == null || (string.IsNullOrWhiteSpace(user.Id) && string.IsNullOrWhiteSpace(user.SubscriptionId)))
                return settings;

            if (!string.IsNullOrWhiteSpace(user.Id))
            {
                var profileId = GetProfileIdByUser(user);
                settings = GetUserSpecificMasterList(profileId);
            }

            if (settings == null || settings.Count == 0)
            {
                var firmKey = string.IsNullOrWhiteSpace(user.Id) ? user.SubscriptionId : GetUserSubscription(user);
                if (firmKey != null) settings = GetFirmSpecificMasterList(firmKey);
            }

            if (settings == null || settings.Count == 0)
                settings = GetDefaultMasterList();

            return settings ?? new List<MasterListSetting>();
        }
       
        /// <summary>
        /// Builds tiles from sp_TILES, whose rows each pair a tile with one of its groups, so a
        /// tile's own columns repeat on every row for that tile.
        /// </summary>
        public List<MicroEngineTile> GetTiles(string tileCollectionId)
        {
            var resultOfTiles = _context.sp_TILES(tileCollectionId).ToList();

            Dictionary<string, MicroEngineTile> tiles = new Dictionary<string, MicroEngineTile>();

            foreach (var row in resultOfTiles)
            {
                ERiskObjectType riskEnum;
                // Null or unrecognised risk object names become Unknown; the generic Enum.TryParse
                // used here is case-sensitive and also accepts numeric strings.
                if (!Enum.TryParse(row.RiskObjectToCount, out riskEnum))
                    riskEnum = ERiskObjectType.Unknown;

                Severity severityEnum;
                // Unrecognised or null risk types become Low.
                if (!Enum.TryParse(row.RiskType, out severityEnum))
                    severityEnum = Severity.Low;

                int index;

                // A null or non-numeric TileIndex gives index 0, so such tiles all share position
                // 0.
                if (!int.TryParse(row.TileIndex, out index))
                    index = 0;

                int fileIdConverted = row.FileId ?? 0;
                int tileId = row.TileId ?? 0;

                string tileTypeFromDB = row.Type;
                // Stays 0 when Type is empty; a failed TryParse also leaves 0, because TryParse
                // sets its out value to the default on failure.
                ETitleType tileType = 0;
                if (!string.IsNullOrEmpty(tileTypeFromDB))
                    Enum.TryParse(tileTypeFromDB, out tileType);

                // Tiles are keyed by TileName, so the first row for a name fixes the tile's Id,
                // titles, graphics and sort settings, and later rows with that name only add
                // groups. For example, rows (A, G1), (A, G2) and (A, no group) produce one tile A
                // with groups G1 and G2.
                if (!tiles.ContainsKey(row.TileName))
                {
                    // A null SortName or SortOrder defaults to the ByRiskThenOccurrence or
                    // Descending enum name as a string, and a null FileId becomes "0".
                    var tileToAdd = new MicroEngineTile
                    {
                        Id = tileId.ToString(),
                        Title = row.TileName,
                        Title2 = row.TileName2,
                        TileSetId = row.TileSetId,
                        TileAbbreviation = row.TileAbbreviation,
                        TileHelpUrl = row.TileHelpUrl,
                        SortWarningsFirst = row.SortWarningsFirst,
                        VisibleOnDashboard = row.VisibleOnDashboard,
                        ShowBackButton = row.ShowBackButton,
                        TileIndex = index,
                        Sort = row.SortName ?? ESortName.ByRiskThenOccurrence.ToString(),
                        SortOrder = row.SortOrder ?? ESortOrder.Descending.ToString(),
                        Type = tileType,
                        Graphics = new MicroEngineGraphics
                        {
                            FileName = row.FileName,
                            FileId = fileIdConverted.ToString()
                        },
                        ReportPrefix = row.ReportPrefix,
                        Tooltip = row.Tooltip,
                    };
                    tiles[row.TileName] = tileToAdd;
                }

                var tile = tiles[row.TileName];

                // A row with an empty GroupName describes a tile without adding a group, so a tile
                // whose rows all lack groups keeps a null Groups list.
                if (!string.IsNullOrEmpty(row.GroupName))
                {
                    if (tile.Groups == null)
                        tile.Groups = new List<MicroEngineGroup>();

                    // Each group copies the parent tile's Type, which was taken from the first row
                    // of that tile, not from this row.
                    tile.Groups.Add(new MicroEngineGroup
                    {
                        EngineName = row.EngineName,
                        GroupName = row.GroupName,
                        RiskCorrection = row.RiskCorrection ?? 0,
                        RiskObjectToCount = riskEnum,
                        RiskType = severityEnum,
                        InTotal = row.InTotal ?? false,
                        Id = row.GroupId.ToString(),
                        ShowSeverity = row.ShowSeverity ?? false,
                        AllowForget = row.AllowForget ?? false,
                        DoubleHighlight = row.DoubleHighlight ?? false,
                        TileType = tile.Type,
                        ReportGroup = row.ReportGroup,
                    });
                }
            }
            // The list comes from the dictionary's values; TileIndex carries each tile's position.
            return tiles.Values.ToList();
        }
        /// <summary>
        /// Collects dependent engine names for a tile set from sp_EXE_MAPS. It keeps only rows
        /// whose TileSetId equals the argument exactly (ordinal, case-sensitive) and skips null
        /// engine names, while duplicates and row order are kept.
        /// </summary>
        public List<string> GetExeMap(string tileSetId)
        {
            List<string> exeMap = new List<string>();
            var exeMapResult = _context.sp_EXE_MAPS(tileSetId).ToList();

            foreach (var row in exeMapResult)
            {
                if (tileSetId != row.TileSetId)
                    continue;

                if (row.Dep_EngineName != null) exeMap.Add(row.Dep_EngineName);
            }

            return exeMap;
        }
       
        /// <summary>
        /// Upserts a dictionary resource in the user's profile and returns its Id. A match on
        /// request.Id within the profile is tried first, then a match on Value and category within
        /// the profile, and only when both fail is a new row inserted. For example, a request whose
        /// Id matches nothing but whose Value already exists in that category updates the existing
        /// row's resource type rather than adding a duplicate.
        /// </summary>
        public int InsertAddendum(UserData user, DictionaryRequest request)
        {
            var insertedId = 0;

            var profileId = GetProfileIdByUser(user);
            // An unknown category or resource type name resolves to 0, and that 0 is what gets
            // stored.
            var categoryId = GetCategoryId(request.CategoryName);
            var resourceTypeId = GetResourceTypeId(request.ResourceType);

            Resource aResource = _context.Resources.FirstOrDefault(x => x.Id == request.Id && x.ProfileId == profileId);
            if (aResource != null)
            {
                // Only the type, value and modified time change; the category of a row found by Id
                // stays as stored.
                aResource.ResourceTypeId = resourceTypeId;
                aResource.Value = request.Value;
                aResource.ModifiedDateTime = DateTime.Now;
                _context.SaveChanges();
                insertedId = aResource.Id;
            }
            else
            {
                var existingResource =
                    _context.Resources.FirstOrDefault(
                        x => x.Value == request.Value && x.CategoryId == categoryId && x.ProfileId == profileId);
                if (existingResource != null)
                {
                    existingResource.ResourceTypeId = resourceTypeId;
                    existingResource.Value = request.Value;
                    existingResource.ModifiedDateTime = DateTime.Now;
                    _context.SaveChanges();
                    insertedId = existingResource.Id;
                }
                else
                {
                    var resource = new Resource
                    {
                        ProfileId = profileId,
                        CategoryId = categoryId,
                        ResourceTypeId = resourceTypeId,
                        Value = request.Value,
                        CreatedDateTime = DateTime.Now,
                        ModifiedDateTime = DateTime.Now
                    };
                    _context.Resources.Add(resource);
                    _context.SaveChanges();
                    // Read after SaveChanges so the database-generated key is populated.
                    insertedId = resource.Id;
                }
            }

            return insertedId;
        }
        /// <summary>
        /// Deletes the first resource in the user's profile that matches category, resource type
        /// and value exactly, leaving any further duplicates; returns false when nothing matches.
        /// </summary>
        public bool DeleteAddendum(UserData user, DictionaryRequest request)
        {
            var deleted = false;

            var profileId = GetProfileIdByUser(user);
            var categoryId = GetCategoryId(request.CategoryName);
            var resourceTypeId = GetResourceTypeId(request.ResourceType);

            Resource aResource =
                _context.Resources.FirstOrDefault(x => (x.ProfileId == profileId) && (x.CategoryId == categoryId) && x.ResourceTypeId == resourceTypeId && x.Value == request.Value);
            if (aResource != null)
            {
                _context.Resources.Remove(aResource);
                _context.SaveChanges();
                deleted = true;
            }
            return deleted;
        }
        /// <summary>
        /// Replaces the user's defined-term formats and returns true whenever no exception is
        /// thrown; the extra SaveChanges commits anything the context still holds pending.
        /// </summary>
        public bool InsertDefinedTermSettings(UserData user, List<DefinedTermSetting> definedTermSettings)
        {
            ReplaceExistingDefinedTermSettings(user, definedTermSettings);

            _context.SaveChanges();

            return true;
        }

        public int InsertPhraseSettings(string profileId, PhraseGroupListSetting phraseGroupListSetting)
        {
            return 0;
        }

        /// <summary>
        /// Removes every abbreviation value of the given master list but keeps the list row itself;
        /// an unknown list id changes nothing.
        /// </summary>
        public int DeleteMasterListAbbreviations(int masterListId)
        {
            int removedAbbrCount = 0;
            var masterList = _context.MasterLists.FirstOrDefault(x => x.Id == masterListId);
            if (masterList != null && masterList.MasterListValues != null)
            {
                var oldList = masterList.MasterListValues;
                _context.MasterListValues.RemoveRange(oldList);
                _context.SaveChanges();
            }
            return removedAbbrCount;
        }

        public int DeletePhraseGroupList(int masterListId)
        {
            return 0;
        }

        /// <summary>
        /// Adds one abbreviation to an existing master list and returns the new value's Id; LoaRule
        /// and ExpandRule are stored as their ToString text.
        /// </summary>
        public int InsertAbbreviationByFirm(string firmKey, int masterListId, AbbreviationModel abbreviation)
        {
            var masterListValue = new MasterListValue
            {
                MasterListId = masterListId,
                AbbreviatedForm = abbreviation.Abbreviation,
                ExpandedForm = abbreviation.Definition,
                LoaRule = abbreviation.LoaRule.ToString(),
                ExpandRule = abbreviation.ExpandRule.ToString(),
                CreatedDateTime = DateTime.Now,
                ModifiedDateTime = DateTime.Now
            };

            _context.MasterListValues.Add(masterListValue);
            _context.SaveChanges();

            return masterListValue.Id;
        }

        public int InsertPhraseGroupByFirm(string firmKey, int phraseGroupListId, PhraseGroupSetting phraseGroup)
        {
            return 0;
        }

        /// <summary>
        /// Creates a master list owned by the given profile id (a profile GUID or DEFAULT) and
        /// returns its generated Id.
        /// </summary>
        public int InsertMasterList(string profileId, string name, int minimumAbbrOccurCount = 1)
        {
            var masterList = new MasterList
            {
                ProfileId = profileId,
                Name = name,
                CreatedDateTime = DateTime.Now,
                ModifiedDateTime = DateTime.Now,
                MinimumAbbrOccurCount = minimumAbbrOccurCount
            };

            _context.MasterLists.Add(masterList);
            _context.SaveChanges();

            return masterList.Id;
        }

        /// <summary>
        /// Renames a master list and sets its minimum occurrence count; returns false when no list
        /// has that Id.
        /// </summary>
        public bool UpdateMasterList(int id, string name, int minimumAbbrOccurCount)
        {
            var updated = false;

            var masterList = _context.MasterLists.FirstOrDefault(x => x.Id == id);

            if (masterList != null)
            {
                masterList.Name = name;
                masterList.MinimumAbbrOccurCount = minimumAbbrOccurCount;
                _context.SaveChanges();
                updated = true;
            }
            return updated;
        }

        public bool UpdatePhraseGroupList(int id, string name)
        {
            return false;
        }

        /// <summary>
        /// Returns the Id of the firm matching both subscription and customer id, creating one when
        /// absent; unlike GetFirmId, the customer id is part of the match.
        /// </summary>
        public int CheckFirmDoesExist(string subscriptionId, string customerId = null)
        {
            var firm = _context.Firms.FirstOrDefault(x => (x.SubscriptionId == subscriptionId && x.CustomerId == customerId));
            if (firm == null)
                return AddFirm(subscriptionId, customerId);
            return firm.Id;
        }

        /// <summary>
        /// Returns the internal user Id for the user's Guid, inserting the user when missing. An
        /// existing user gets a subscription only if it had none, so a stored subscription is never
        /// replaced by a different incoming one. In both branches a firm row for the incoming
        /// subscription is ensured, so firm-level settings can later be resolved.
        /// </summary>
        public int GetUserId(UserData userData, string customerId = null)
        {
            var insertedId = 0;

            var user = _context.Users.FirstOrDefault(x => x.Guid == userData.Id);
            if (user != null)
            {
                insertedId = user.Id;

                if (string.IsNullOrWhiteSpace(user.SubscriptionId) && !string.IsNullOrWhiteSpace(userData.SubscriptionId))
                {
                    // Firm does not exist, create firm record and insert subscription into user.
                    // ReSharper disable once UnusedVariable
                    var aFirmId = CheckFirmDoesExist(userData.SubscriptionId, customerId);
                    // Runs after the firm check, so the subscription written to the user already
                    // has a firm row.
                    UpdateUser(insertedId, userData.SubscriptionId);
                }
            }
            else
            {
                // AddUser stores the incoming subscription directly, so this branch needs no
                // UpdateUser call.
                insertedId = AddUser(userData);

                if (!string.IsNullOrWhiteSpace(userData.SubscriptionId))
                {
                    // Check logout user subscription firm exists, if not create
                    // ReSharper disable once UnusedVariable
                    var aFirmId = CheckFirmDoesExist(userData.SubscriptionId, customerId);
                }
            }
            return insertedId;
        }

        /// <summary>
        /// Returns the stored user's subscription, or an empty string when the user row is missing
        /// or has none; unlike GetUserId it only reads.
        /// </summary>
        public string GetUserSubscription(UserData user)
        {
            var subscriptionId = String.Empty;

            var userRecord = _context.Users.FirstOrDefault(x => x.Guid == user.Id);
            if (userRecord != null && userRecord.SubscriptionId != null)
            {
                subscriptionId = userRecord.SubscriptionId;
            }

            return subscriptionId;
        }

        /// <summary>
        /// A non-null filter keeps users whose Guid contains it as a substring, and null returns
        /// every user; the projection runs in the query, so only Guid and SubscriptionId are
        /// fetched.
        /// </summary>
        public List<UserData> GetUsers(string filter = null)
        {
            var users = filter != null
                ? _context.Users.Where(x => x.Guid.Contains(filter))
                : _context.Users;

            return users.Select(x => new UserData
            {
                Id = x.Guid,
                SubscriptionId = x.SubscriptionId
            }).ToList();
        }

        /// <summary>
        /// Matches on subscription only; customerId is used just when a new firm has to be created.
        /// </summary>
        public int GetFirmId(string subscriptionId, string customerId = null)
        {
            var insertedId = 0;

            var firm = _context.Firms.FirstOrDefault(x => x.SubscriptionId == subscriptionId);
            if (firm != null)
            {
                insertedId = firm.Id;
            }
            else
            {
                insertedId = AddFirm(subscriptionId, customerId);
            }
            return insertedId;
        }

        /// <summary>
        /// Maps a user to a profile GUID: GetUserId finds or creates the user, and a user-owned
        /// profile is added when none exists. When several profiles belong to the user, the first
        /// one the query returns is used.
        /// </summary>
        public string GetProfileIdByUser(UserData user)
        {
            var userId = GetUserId(user);

            var profile = _context.Profiles.FirstOrDefault(x => x.UserId == userId);
            if (profile == null)
                return AddProfileByUser(userId);
            return profile.Guid;
        }

        /// <summary>
        /// Finds the firm by subscription and returns its profile GUID, adding a firm-owned profile
        /// when the firm has none; when no firm has that subscription, nothing is created and an
        /// empty string is returned.
        /// </summary>
        public string GetProfileIdByFirm(string id)
        {
            var profileId = String.Empty;

            var firm = _context.Firms.FirstOrDefault(z => z.SubscriptionId == id);
            if (firm != null)
            {
                var profile = _context.Profiles.FirstOrDefault(x => x.FirmId == firm.Id);
                profileId = profile != null ? profile.Guid : AddProfileByFirm(firm.Id);
            }

            return profileId;
        }

        /// <summary>
        /// Returns 0 when no category has exactly this name; InsertAddendum and
        /// ReplaceExistingAddendums store that 0 as the category id.
        /// </summary>
        public int GetCategoryId(string category)
        {
            var categoryId = 0;

            var aCategory = _context.Categories.FirstOrDefault(x => x.CategoryName == category);
            if (aCategory != null)
            {
                categoryId = aCategory.Id;
            }
            return categoryId;
        }

        /// <summary>
        /// Returns 0 when no resource type has exactly this name.
        /// </summary>
        public int GetResourceTypeId(string resourceType)
        {
            var resourceTypeId = 0;

            var aResourceType = _context.ResourceTypes.FirstOrDefault(x => x.ResourceTypeName == resourceType);
            if (aResourceType != null)
            {
                resourceTypeId = aResourceType.Id;
            }
            return resourceTypeId;
        }

        /// <summary>
        /// Returns 0 for an unknown description; ReplaceExistingDefinedTermSettings stores that 0
        /// as the group id.
        /// </summary>
        public int GetGroupId(string groupDescription)
        {
            var groupId = 0;

            var group = _context.DefinedTermDescriptionGroups.FirstOrDefault(x => x.Description == groupDescription);
            if (@group != null)
            {
                groupId = group.Id;
            }
            return groupId;
        }

        public int GetLiveLinkWaitTime()
        {
            // Get LiveLink wait time from database. 
            int waitTime = 0;

            // A missing LiveLinkWaitTime row or a value that is not an integer both give 0.
            var setting = _context.TileSettings.FirstOrDefault(x => x.Name == "LiveLinkWaitTime");
            if (setting != null && !int.TryParse(setting.Value, out waitTime))
            {
                waitTime = 0;
            }
            return waitTime;
        }
        /// <summary>
        /// Scans version history newest first and returns the first VersionNumber that starts with
        /// a digit, which passes over customization names added by AddCustomization. For example,
        /// when the newest entry is a customization name and the next starts with a digit, the next
        /// one is returned. If no entry starts with a digit, the loop finishes holding the oldest
        /// entry's value, and an empty table gives an empty string.
        /// </summary>
        public string GetDatabaseVersion()
        {
            var versionNumber = string.Empty;

            try
            {
                var versions = _context.VersionHistories.OrderByDescending(x => x.UpdatedDate).ToList();
                if (versions.Any())
                {
                    for (var i = 0; i < versions.Count; i++)
                    {
                        versionNumber = versions[i].VersionNumber;

                        // Return the first version number starting with a digit.
                        if (!String.IsNullOrEmpty(versionNumber)
                            && versionNumber.Length > 0
                            && char.IsDigit(versionNumber[0]))
                        {
                            break;
                        }
                    }
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException)
            {
                // Supress this message. Only happens if database table is not there.
                versionNumber = string.Empty;   // Return as something to check for, but not valid.
            }

            return versionNumber;
        }

        /// <summary>
        /// Reports whether any version-history entry equals the name exactly (ordinal,
        /// case-sensitive); an EntityCommandExecutionException from the query is reported as false.
        /// </summary>
        public bool CheckCustomization(string customizationName)
        {
            // Need to check if a customization has been installed.
            var match = false;

            try
            {
                var versions = _context.VersionHistories.OrderByDescending(x => x.UpdatedDate).ToList();
                foreach (var aVersion in versions)
                {
                    if (string.CompareOrdinal(aVersion.VersionNumber, customizationName) == 0)
                    {
                        match = true;
                        break;
                    }
                }
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException)
            {
                // Supress this message. Only happens if database table is not there.
                match = false;  // Return a valid value to check.
            }

            return match;
        }

        /// <summary>
        /// Records a customization as a new version-history row whose Id is set here to one more
        /// than the highest existing Id, or 1 for an empty table; for example, a highest Id of 7
        /// gives 8. Only EntityCommandExecutionException is turned into false, and any other
        /// exception from the query or SaveChanges propagates.
        /// </summary>
        public bool AddCustomization(string customizationName)
        {
            var success = true;

            try
            {
                // Sorting by Id descending puts the current highest Id at index 0.
                var versions = _context.VersionHistories.OrderByDescending(x => x.Id).ToList();
                var id = 1;
                if (versions.Any())
                {
                    id = id + versions[0].Id;
                }

                var aVersion = new VersionHistory
                {
                    Id = id,
                    VersionNumber = customizationName,
                    UpdatedDate = DateTime.Now,
                };

                _context.VersionHistories.Add(aVersion);
                _context.SaveChanges();
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException)
            {
                // Supress this message. Only happens if database table is not there.
                success = false; 
            }
            return success;
        }

        /// <summary>
        /// Inserts a user with the incoming Guid and subscription and returns the generated Id; it
        /// inserts unconditionally, so callers look the Guid up first, as GetUserId does.
        /// </summary>
        public int AddUser(UserData userData)
        {
            var aUser = new User
            {
                Guid = userData.Id,
                SubscriptionId = userData.SubscriptionId,
                CreatedDateTime = DateTime.Now,
            };

            // DbSet.Add returns the same entity instance, and its Id is filled in by SaveChanges.
            var insertedUser = _context.Users.Add(aUser);
            _context.SaveChanges();

            return insertedUser.Id;

        }

        /// <summary>
        /// Creates a profile owned by the user, with FirmId null, and returns its new GUID string,
        /// which Resources, MasterLists and DefinedTermFormats use as their ProfileId.
        /// </summary>
        public string AddProfileByUser(int id)
        {
            var guid = Guid.NewGuid().ToString();
            var profile = new Profile
            {
                Guid = guid,
                UserId = id,
                FirmId = null,
                CreatedDateTime = DateTime.Now,
                ModifiedDateTime = DateTime.Now,
            };

            _context.Profiles.Add(profile);
            _context.SaveChanges();

            return guid;
        }

        /// <summary>
        /// Firm-owned counterpart of AddProfileByUser: UserId is null and FirmId is set.
        /// </summary>
        public string AddProfileByFirm(int id)
        {
            var guid = Guid.NewGuid().ToString();
            var profile = new Profile
            {
                Guid = guid,
                UserId = null,
                FirmId = id,
                CreatedDateTime = DateTime.Now,
                ModifiedDateTime = DateTime.Now
            };

            _context.Profiles.Add(profile);
            _context.SaveChanges();

            return guid;
        }

        /// <summary>
        /// Inserts a firm and returns its generated Id; CheckFirmDoesExist and GetFirmId call it
        /// only after their lookup finds no firm.
        /// </summary>
        public int AddFirm(string subscriptionId, string customerId = null)
        {
            var firm = new Firm
            {
                SubscriptionId = subscriptionId,
                CustomerId = customerId,
                CreatedDateTime = DateTime.Now,
                ModifiedDateTime = DateTime.Now,
            };

            _context.Firms.Add(firm);
            _context.SaveChanges();

            return firm.Id;
        }

        /// <summary>
        /// Sets the user's subscription, or clears it when the default null is passed; returns
        /// false when no user has that Id.
        /// </summary>
        public bool UpdateUser(int id, string subscriptionId = null)
        {
            var updated = false;

            var user = _context.Users.FirstOrDefault(x => x.Id == id);

            if (user != null)
            {
                user.SubscriptionId = subscriptionId;
                _context.SaveChanges();
                updated = true;
            }

            return updated;
        }

        /// <summary>
        /// Returns the CustomerId of the first EnvironmentValues row, with no ordering applied, or
        /// an empty string when the table is empty.
        /// </summary>
        public string GetCustomerId()
        {
            var customerId = String.Empty;

            var customer = _context.EnvironmentValues.FirstOrDefault();
            if (customer != null)
            {
                customerId = customer.CustomerId;
            }

            return customerId;
        }

        /// <summary>
        /// Returns true when the customer id is already stored; otherwise tries to add it and
        /// returns whether that worked.
        /// </summary>
        public bool CheckCustomerId(string customerId)
        {
            bool success = false;

            var customer = _context.EnvironmentValues.FirstOrDefault(x => x.CustomerId == customerId);
            if (customer != null)
            {
                success = true;
            }
            else
            {
                success = AddCustomerId(customerId);
            }

            return success;
        }

        /// <summary>
        /// Any exception while adding or saving is turned into false instead of propagating.
        /// </summary>
        public bool AddCustomerId(string customerId)
        {
            bool success;

            try
            {
                var aCustomerId = new EnvironmentValue
                {
                    CustomerId = customerId,
                    CreatedDateTime = DateTime.Now,
                    ModifiedDateTime = DateTime.Now,
                };

                _context.EnvironmentValues.Add(aCustomerId);
                _context.SaveChanges();
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes each part of the settings on its own: a null or empty list leaves that part of
        /// the stored settings untouched, and false comes back only when neither part has entries.
        /// </summary>
        public bool ReplaceUserSettings(UserData user, UserSettings newSettings)
        {
            // Make sure we have something to insert.
            if (newSettings == null)
                return false;

            if ((newSettings.DefinedTermSettings == null || newSettings.DefinedTermSettings.Count == 0) && (newSettings.Addendums == null || newSettings.Addendums.Count == 0))
                return false;

            if (newSettings.DefinedTermSettings != null && newSettings.DefinedTermSettings.Count > 0)
                ReplaceExistingDefinedTermSettings(user, newSettings.DefinedTermSettings);

            if (newSettings.Addendums != null && newSettings.Addendums.Count > 0)
                ReplaceExistingAddendums(user, newSettings.Addendums);

            return true;
        }

        /// <summary>
        /// Executes the text as one raw SQL command on the context's connection; database errors
        /// propagate, otherwise true is returned.
        /// </summary>
        public bool RunScript(string script)
        {
            _context.Database.ExecuteSqlCommand(script);
            return true;
        }
        /// <summary>
        /// Defined terms fall back to DEFAULT when the user has none, but addendums are read from
        /// the user's own profile only, with no default fallback.
        /// </summary>
        public UserSettings ReadUserSettings(UserData user)
        {
            return UserSettings.Create(GetDefinedTermSettings(user), GetUserSpecificAddendums(user));
        }

        #region settings: private
        #region settings: private: save
        /// <summary>
        /// Replaces the profile's defined-term formats. The old values of each format are removed
        /// before the formats themselves, one new format with its values is added per setting, and
        /// everything is committed in one SaveChanges. Nothing is removed or added when no profile
        /// row has the resolved GUID.
        /// </summary>
        private void ReplaceExistingDefinedTermSettings(UserData user, List<DefinedTermSetting> definedTermSettings)
        {
            if (definedTermSettings == null) return;

            var profileId = GetProfileIdByUser(user);

            var existingDefinedTermFormats =
                _context.Profiles.Include(x => x.DefinedTermFormats).Where(x => x.Guid == profileId).FirstOrDefault();

            if (existingDefinedTermFormats != null && existingDefinedTermFormats.DefinedTermFormats != null)
            {
                foreach (var format in existingDefinedTermFormats.DefinedTermFormats)
                {
                    // Values are loaded and removed per format so that the deleted formats leave
                    // no value rows behind.
                    var values = _context.DefinedTermFormatValues.Where(x => x.DefinedTermId == format.Id).ToList();
                    _context.DefinedTermFormatValues.RemoveRange(values);
                }
                // ToList takes a snapshot of the profile's formats before they are marked for
                // removal.
                _context.DefinedTermFormats.RemoveRange(existingDefinedTermFormats.DefinedTermFormats.ToList());

                foreach (var aSettings in definedTermSettings)
                {
                    var aDefinedTermFormat = new DefinedTermFormat
                    {
                        ProfileId = profileId,
                        CreatedDate = DateTime.Now,
                    };

                    // The new format has no Id until SaveChanges, so its values link through the
                    // DefinedTermFormat navigation property and get their foreign key on save.
                    var newFormat = _context.DefinedTermFormats.Add(aDefinedTermFormat);
                    foreach (var setting in aSettings.Settings)
                    {
                        var groupId = GetGroupId(setting.Description);
                        _context.DefinedTermFormatValues.Add(new DefinedTermFormatValue
                        {
                            DefinedTermFormat = newFormat,
                            GroupId = groupId,
                            Value = setting.Value,
                            CreatedDateTime = DateTime.Now,
                        });
                    }
                }
                _context.SaveChanges();
            }
        }
        /// <summary>
        /// Uses the same replace pattern for addendum resources: every resource of the profile is
        /// removed, one new resource per request is added, and all of it is committed in one
        /// SaveChanges.
        /// </summary>
        private void ReplaceExistingAddendums(UserData user, List<DictionaryRequest> insertionRequests)
        {
            if (insertionRequests == null) return;

            var profileId = GetProfileIdByUser(user);
            var profile = _context.Profiles.Include(x => x.Resources).Where(aProfile => aProfile.Guid == profileId).FirstOrDefault();
            if (profile != null && profile.Resources != null)
            {
                var oldResources = profile.Resources.ToList();
                _context.Resources.RemoveRange(oldResources);

                foreach (var request in insertionRequests)
                {
                    var categoryId = GetCategoryId(request.CategoryName);
                    var resourceTypeId = GetResourceTypeId(request.ResourceType);
                    // One timestamp per resource keeps Created and Modified identical on each new
                    // row.
                    var dates = DateTime.Now;
                    var aResource = new Resource
                    {
                        ProfileId = profileId,
                        CategoryId = categoryId,
                        ResourceTypeId = resourceTypeId,
                        Value = request.Value,
                        CreatedDateTime = dates,
                        ModifiedDateTime = dates
                    };
                    _context.Resources.Add(aResource);
                }
                _context.SaveChanges();
            }
        }
        #endregion
        #region settings: private: read
        /// <summary>
        /// Rows under the DEFAULT profile id are the fallback defined-term formats.
        /// </summary>
        private List<DefinedTermSetting> GetDefaultDefinedTermSettings()
        {
            return CreateDefinedTermSettingsFromFormats(_context.DefinedTermFormats.Where(x => x.ProfileId == DefaultProfileId).ToList());
        }
        private List<DefinedTermSetting> GetUserSpecificDefinedTermSettings(UserData user)
        {
            var profileId = GetProfileIdByUser(user);
            return CreateDefinedTermSettingsFromFormats(_context.DefinedTermFormats.Where(x => x.ProfileId == profileId).ToList());
        }

        /// <summary>
        /// Passes the flag that reports every default entry's Id as 0.
        /// </summary>
        private List<DictionarySetting> GetDefaultAddendums()
        {
            return CreateDictionarySettingsFromResources(_context.Resources.Where(x => x.ProfileId == DefaultProfileId).ToList(), true);
        }

        private List<DictionarySetting> GetUserSpecificAddendums(UserData user)
        {
            var profileId = GetProfileIdByUser(user);
            return CreateDictionarySettingsFromResources(_context.Resources.Where(x => x.ProfileId == profileId).ToList());
        }

        /// <summary>
        /// Returns null, not an empty list, when no DEFAULT master lists exist, and the public
        /// callers test for both; Include loads each list's values in the same query.
        /// </summary>
        private List<MasterListSetting> GetDefaultMasterList()
        {
            List<MasterListSetting> settings = null;
            var defaultMasterLists = _context.MasterLists.Where(x => x.ProfileId == DefaultProfileId).Include(x => x.MasterListValues).ToList();
            if (defaultMasterLists.Any())
            {
                settings = CreateMasterListSettingsFromLists(defaultMasterLists);
            }

            return settings;
        }

        /// <summary>
        /// Returns null when the profile owns no master lists.
        /// </summary>
        private List<MasterListSetting> GetUserSpecificMasterList(string profileId)
        {
            List<MasterListSetting> settings = null;
            var lists = _context.MasterLists.Where(x => x.ProfileId == profileId).Include(x => x.MasterListValues).ToList();
            if (lists.Any())
            {
                settings = CreateMasterListSettingsFromLists(lists);
            }
            return settings;
        }

        /// <summary>
        /// Resolves the firm's profile first, and that lookup can add a profile for an existing
        /// firm that has none.
        /// </summary>
        private List<MasterListSetting> GetFirmSpecificMasterList(string firmKey)
        {
            List<MasterListSetting> settings = null;
            var profileId = GetProfileIdByFirm(firmKey);

            var lists = _context.MasterLists.Where(x => x.ProfileId == profileId).Include(x => x.MasterListValues).ToList();
            if (lists.Any())
            {
                settings = CreateMasterListSettingsFromLists(lists);
            }

            return settings;
        }

        /// <summary>
        /// Unlike the master-list readers, this query has no Include, so phrase groups and their
        /// values are reached through navigation properties during conversion.
        /// </summary>
        private List<PhraseGroupListSetting> GetDefaultPhraseGroupList()
        {
            List<PhraseGroupListSetting> settings = null;
            var defaultPhraseGroupLists = _context.PhraseGroupLists.Where(x => x.ProfileId == DefaultProfileId).ToList();
            if (defaultPhraseGroupLists.Any())
            {
                settings = CreatePhraseGroupListSettingsFromLists(defaultPhraseGroupLists);
            }

            return settings;
        }

        private List<PhraseGroupListSetting> GetUserSpecificPhraseGroupList(string profileId)
        {
            List<PhraseGroupListSetting> settings = null;
            var lists = _context.PhraseGroupLists.Where(x => x.ProfileId == profileId).ToList();
            if (lists.Any())
            {
                settings = CreatePhraseGroupListSettingsFromLists(lists);
            }

            return settings;
        }

        /// <summary>
        /// Resolves the firm's profile the same way as GetFirmSpecificMasterList, then reads that
        /// profile's phrase group lists.
        /// </summary>
        private List<PhraseGroupListSetting> GetFirmSpecificPhraseGroupList(string firmKey)
        {
            List<PhraseGroupListSetting> settings = null;
            var profileId = GetProfileIdByFirm(firmKey);

            var lists = _context.PhraseGroupLists.Where(x => x.ProfileId == profileId).ToList();
            if (lists.Any())
            {
                settings = CreatePhraseGroupListSettingsFromLists(lists);
            }
            return settings;
        }
        #endregion
        #region settings: private: helper methods
        /// <summary>
        /// Builds one setting per format, whose Id is the stored format Id, and pairs each value
        /// with its description group's Description.
        /// </summary>
        private static List<DefinedTermSetting> CreateDefinedTermSettingsFromFormats(List<DefinedTermFormat> definedTermFormats)
        {
            var retval = new List<DefinedTermSetting>();
            foreach (var format in definedTermFormats)
            {
                List<DefinedTermSettingValue> settingValues = new List<DefinedTermSettingValue>();
                foreach (var value in format.DefinedTermFormatValues)
                {
                    settingValues.Add(new DefinedTermSettingValue
                    {
                        Description = value.DefinedTermDescriptionGroup.Description,
                        Value = value.Value
                    });
                }
                retval.Add(new DefinedTermSetting { Id = format.Id, Settings = settingValues });
            }

            return retval;
        }

        /// <summary>
        /// Maps resources to dictionary settings by category and resource type name; when
        /// isDefaultResourceList is true, every Id is reported as 0.
        /// </summary>
        private static List<DictionarySetting> CreateDictionarySettingsFromResources(List<Resource> resources, bool isDefaultResourceList = false)
        {
            var retval = new List<DictionarySetting>();
            foreach (var resource in resources)
            {
                retval.Add(new DictionarySetting
                {
                    Id = isDefaultResourceList ? 0 : resource.Id,
                    Category = resource.Category.CategoryName,
                    ResourceName = resource.Value,
                    ResourceType = resource.ResourceType.ResourceTypeName
                });
            }
            return retval;
        }

        /// <summary>
        /// Converts master lists and their abbreviation values to settings; the Created and
        /// Modified times on the result are the time of conversion, not the stored timestamps.
        /// </summary>
        private static List<MasterListSetting> CreateMasterListSettingsFromLists(List<MasterList> lists, bool isDefaultResourceList = false)
        {
            var retval = new List<MasterListSetting>();
            foreach (var list in lists)
            {
                var abbreviations = new List<MasterListValueSetting>();
                foreach (var value in list.MasterListValues)
                {
                    abbreviations.Add(new MasterListValueSetting
                    {
                        Id = value.Id,
                        MasterListId = value.MasterListId,
                        AbbreviatedForm = value.AbbreviatedForm,
                        ExpandedForm = value.ExpandedForm,
                        LoaRule = value.LoaRule,
                        ExpandRule = value.ExpandRule,
                        CreatedDateTime = DateTime.Now,
                        ModifiedDateTime = DateTime.Now
                    });
                }
                retval.Add(new MasterListSetting
                {
                    Id = list.Id,
                    ProfileId = list.ProfileId,
                    Name = list.Name,
                    MinimumAbbrOccurCount = list.MinimumAbbrOccurCount,
                    Abbreviations = abbreviations,
                    CreatedDateTime = DateTime.Now,
                    ModifiedDateTime = DateTime.Now
                });
            }
            return retval;
        }

        /// <summary>
        /// Converts phrase group lists to settings three levels deep: list, then group, then
        /// phrase.
        /// </summary>
        private static List<PhraseGroupListSetting> CreatePhraseGroupListSettingsFromLists(List<PhraseGroupList> lists, bool isDefaultResourceList = false)
        {
            var retval = new List<PhraseGroupListSetting>();
            foreach (var list in lists)
            {
                var phraseGroupSettings = new List<PhraseGroupSetting>();
                foreach (var aPhraseGroup in list.PhraseGroups)
                {
                    var phrases = new List<PhraseValueSetting>();
                    foreach (var phraseValue in aPhraseGroup.PhraseValues)
                    {
                        // As in the master-list conversion, the timestamps are set to the
                        // conversion time.
                        phrases.Add(new PhraseValueSetting
                        {
                            Id = phraseValue.Id,
                            PhraseGroupId = phraseValue.PhraseGroupId,
                            Value = phraseValue.Phrase,
                            IsProper = phraseValue.IsProper,
                            CreatedDateTime = DateTime.Now,
                            ModifiedDateTime = DateTime.Now
                        });
                    }

                    // ReSharper disable once UseObjectOrCollectionInitializer
                    var aPhraseSetting = new PhraseGroupSetting();
                    aPhraseSetting.Id = aPhraseGroup.Id;
                    aPhraseSetting.PhraseGroupListId = list.Id;
                    // The stored Settings number is cast straight to EProperPhraseSetting, so a
                    // value with no named member passes through unchanged.
                    aPhraseSetting.Settings = (EProperPhraseSetting)aPhraseGroup.Settings;
                    aPhraseSetting.Phrases = phrases;
                    phraseGroupSettings.Add(aPhraseSetting);
                }

                retval.Add(new PhraseGroupListSetting
                {
                    Id = list.Id,
                    Name = list.Name,
                    PhraseGroupSettings = phraseGroupSettings
                });
            }
            return retval;
        }
        #endregion
        #endregion
    }
}
