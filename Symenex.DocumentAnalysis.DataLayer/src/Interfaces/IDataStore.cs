/*
 * Defines the storage operations the data layer relies on. These cover reading and replacing
 * per-user settings, managing master lists and phrase groups, loading tiles and exe maps, looking
 * up and adding users, firms and profiles, and reporting version and customization data.
 * SettingsHelper and TilesConfig reach storage only through this interface.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.DataLayer.Helpers;

namespace Symenex.DocumentAnalysis.DataLayer.Interfaces
{
    public interface IDataStore
    {
        void Initialize(string filePath);
        List<DictionarySetting> GetAllAddendums(UserData user);
        List<DefinedTermSetting> GetDefinedTermSettings(UserData user);
        List<MasterListSetting> GetMasterList(UserData user = null);
        List<PhraseGroupListSetting> GetPhraseSettings(UserData user);
        /// <summary>
        /// TilesConfig reads Graphics.FileName on every returned tile, so each tile needs a
        /// non-null Graphics object.
        /// </summary>
        List<MicroEngineTile> GetTiles(string tileCollectionId);
        /// <summary>
        /// TilesConfig calls this with the TileSetId of the first loaded tile.
        /// </summary>
        List<string> GetExeMap(string tileSetId);
        int InsertAddendum(UserData user, DictionaryRequest request);
        bool DeleteAddendum(UserData user, DictionaryRequest request);
        bool InsertDefinedTermSettings(UserData user, List<DefinedTermSetting> definedTermSettings);
        int DeleteMasterListAbbreviations(int masterListId);
        int DeletePhraseGroupList(int masterListId);
        int InsertAbbreviationByFirm(string firmKey, int masterListId, AbbreviationModel abbreviation);
        int InsertPhraseGroupByFirm(string firmKey, int phraseGroupListId, PhraseGroupSetting phraseGroup);
        int InsertMasterList(string profileId, string name, int minimumAbbreviationOccurCount = 1);
        int InsertPhraseSettings(string profileId, PhraseGroupListSetting phraseGroupListSetting);
        bool UpdateMasterList(int id, string name, int minimumAbbreviationOccurCount = 1);
        bool UpdatePhraseGroupList(int id, string name);
        /// <summary>
        /// SettingsHelper's Import returns this result directly and calls it only with non-null
        /// settings.
        /// </summary>
        bool ReplaceUserSettings(UserData user, UserSettings newSettings);
        bool RunScript(string script);
        /// <summary>
        /// SettingsHelper's export methods serialize this value exactly as it is returned.
        /// </summary>
        UserSettings ReadUserSettings(UserData user);
        int CheckFirmDoesExist(string subscriptionId, string customerId = null);

        int GetUserId(UserData user, string customerId = null);
        string GetUserSubscription(UserData user);
        List<UserData> GetUsers(string filter = null);
        int GetFirmId(string subscriptionId, string customerId = null);
        string GetProfileIdByUser(UserData user);
        string GetProfileIdByFirm(string id);
        int GetCategoryId(string category);
        int GetResourceTypeId(string resourceType);
        int GetGroupId(string groupDescription);
        int GetLiveLinkWaitTime();
        string GetDatabaseVersion();
        bool CheckCustomization(string customizationName);
        bool AddCustomization(string customizationName);
        int AddUser(UserData user);
        bool UpdateUser(int id, string subscriptionId = null);
        string AddProfileByUser(int id);
        string AddProfileByFirm(int id);
        string GetCustomerId();
        bool CheckCustomerId(string customerId);
        bool AddCustomerId(string customerId);
    }
}
