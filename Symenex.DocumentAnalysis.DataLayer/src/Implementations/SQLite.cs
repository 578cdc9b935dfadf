/*
 * Implements the data store on a single SQLite file. Every public method opens its own pooled
 * connection from the string built in Initialize, runs its SQL against the users, firms, profiles,
 * resources, defined-term, phrase, master-list, tile and version tables, and disposes the
 * connection before returning. Settings reads first turn the caller into a profile GUID, inserting
 * Users, Firms and Profiles rows on the way when they are missing. They then fall back to the rows
 * whose ProfileId is the literal 'DEFAULT', and for phrases and master lists they try the firm's
 * profile before that. List, phrase, master-list and settings writes run in a transaction on one
 * command whose parameters are reused, rolling back and rethrowing on any exception; user, firm,
 * profile, customer and customization inserts run without one. The private ExecDbCmd_ helpers take
 * an already open command, so the caller chooses the connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.DataLayer.Interfaces;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using System.IO;

namespace Symenex.DocumentAnalysis.DataLayer.Implementations
{
    /// <summary>
    /// Holds no state besides the connection string. Lookups that one method needs from another
    /// (profile, category, resource type, group ids) run on separate connections of their own. They
    /// are not part of the caller's transaction, even when called from inside one.
    /// </summary>
    public class SQLite : IDataStore
    {
        /// <summary>
        /// Built by Initialize and read by every method to open a fresh connection; it is the only
        /// field the class has.
        /// </summary>
        private string _connString;

        /// <summary>
        /// Construction fails, through Initialize, when the expanded path names no existing file,
        /// so no instance exists without a connection string.
        /// </summary>
        public SQLite( string filePath )
        {
            Initialize( filePath );
        }

        /// <summary>
        ///     Initializes the Data Store
        /// </summary>
        /// <param name="filePath">the path to the database file; environment variables are expanded</param>
        public void Initialize( string filePath )
        {
            string dbPath = string.Empty;
            
            var path = filePath;
            // Variables written as %NAME% are replaced by their values, for example
            // %TEMP%\store.db becomes the full temporary-folder path, and names that are not
            // defined are left as written. A null filePath makes this call throw
            // ArgumentNullException before the existence check.
            path = Environment.ExpandEnvironmentVariables(path);

            // Checking here turns a wrong path into an immediate error at construction rather than
            // a failure at the first query; dbPath is only ever assigned after this check passes,
            // so an empty Data Source never reaches the connection string.
            if ( File.Exists(path) )
            {
                dbPath = path;
            }
            else
            {
                throw new Exception( "Database not found." );
            }

            // Version=3 selects the SQLite 3 file format, and Pooling with Max Pool Size=100 lets
            // the connection each method opens and disposes be taken from and returned to a shared
            // pool instead of reopening the file on every call.
            _connString = string.Format( "Data Source={0};Version=3; Pooling=True; Max Pool Size=100", dbPath );
        }

        #region IDataStore Members

        /// <summary>
        /// Gets addendums based on the specified user settings and configuration
        /// </summary>
        /// <param name="user">Optional. The user on whose behalf the addendums are being requested</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<DictionarySetting> GetAllAddendums( UserData user )
        {
            List<DictionarySetting> existingAddendums;
            try
            {
                // GetProfileIdByUser is not read-only: it may insert the user, the firm and the
                // profile rows, so even this read can write. A null user fails inside it and
                // surfaces as the wrapped exception below.
                string profileId = GetProfileIdByUser( user );

                //addendum helpers
                existingAddendums = GetUserSpecificAddendums( profileId );

                //if there were none of those defined for that user, get the default
                if( existingAddendums == null || existingAddendums.Count == 0 )
                {
                    // The default list is used only when the profile has no addendums at all; the
                    // user's rows are never merged with the default ones, and unlike phrases and
                    // master lists there is no firm-level step between them.
                    existingAddendums = GetDefaultAddendums();
                }
            }
            catch ( Exception err )
            {
                // Every failure, including one from the profile lookup, is rethrown as a plain
                // Exception whose message carries the original message and stack trace; the
                // original exception is not attached as InnerException, so callers cannot catch
                // the specific type.
                throw new Exception( string.Format( "An error occurred retrieving addendums: {0}. {1}", err.Message, err.StackTrace ) );
            }

            return existingAddendums;
        }

        /// <summary>
        /// Gets defined term settings based on the specified user settings and configuration
        /// </summary>
        /// <param name="user">Optional. The user on whose behalf the defined term settings are being requested</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<DefinedTermSetting> GetDefinedTermSettings( UserData user )
        {
            // Unlike GetAllAddendums, failures here propagate unwrapped, and a null user throws on
            // the first member access inside the profile lookup.
            string profileId = GetProfileIdByUser( user );

            List<DefinedTermSetting> definedTermSettings = GetUserSpecificDefinedTermSettings( profileId );

            // The user's formats replace the 'DEFAULT' ones entirely once at least one exists; a
            // profile with none, including a profile created a moment ago by the lookup above,
            // gets the whole default set.
            if( definedTermSettings == null || definedTermSettings.Count == 0 )
            {
                definedTermSettings = GetDefaultDefinedTermSettings();
            }

            return definedTermSettings;
        }

        /// <summary>
        /// Gets phrase settings based on the specified user settings and configuration
        /// </summary>
        /// <param name="user">Optional. The user on whose behalf the phrase settings are being requested</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<PhraseGroupListSetting> GetPhraseSettings( UserData user = null )
        {
            // Three steps, each run only when the one before produced nothing: the user's own
            // profile, then the profile of the firm for the subscription, then the 'DEFAULT' rows.
            List<PhraseGroupListSetting> phraseGroupListSettings = new List<PhraseGroupListSetting>();

            // With no user, or a user carrying neither an Id nor a SubscriptionId, the empty list
            // is returned at once and even the defaults are not read.
            if( user == null || ( string.IsNullOrWhiteSpace( user.Id ) && string.IsNullOrWhiteSpace( user.SubscriptionId ) ) )
            {
                return phraseGroupListSettings;
            }

            // A caller with only a SubscriptionId skips this step, so no Users or user Profiles
            // rows are created for it; the firm step below can still create a Firms row and a firm
            // profile.
            if( !string.IsNullOrWhiteSpace( user.Id ) )
            {
                string profileId = GetProfileIdByUser( user );

                phraseGroupListSettings = GetUserSpecificPhraseSettings( profileId );
            }

            if ( phraseGroupListSettings == null || phraseGroupListSettings.Count == 0 )
            {
                // With an Id, the subscription comes from the stored Users row, which the profile
                // step has just ensured exists, not from the caller's object; without one, the
                // caller's value is used. Example: Id "u1" stored with "s9" uses "s9" even when
                // user.SubscriptionId is "s2".
                string subscriptionId = string.IsNullOrWhiteSpace(user.Id) ? user.SubscriptionId : GetUserSubscription(user);
                // GetUserSubscription gives null only when the stored column is NULL; an empty
                // column yields an empty string, which is not null and so still goes on to the
                // firm lookup.
                if( subscriptionId != null )
                {
                    // GetProfileIdByFirm inserts the Firms row and a firm profile when the
                    // subscription has none, so a new firm reads as empty and falls through to the
                    // defaults.
                    phraseGroupListSettings = GetFirmSpecificPhraseGroupLists( subscriptionId );
                }
            }

            if( phraseGroupListSettings == null || phraseGroupListSettings.Count == 0 )
            {
                // The defaults are read only after both the user and the firm steps came back
                // empty.
                phraseGroupListSettings = GetDefaultPhraseSettings();
            }
            
            return phraseGroupListSettings;
        }

        /// <summary>
        /// Gets master list settings based on the specified user settings and configuration
        /// </summary>
        /// <param name="user">Optional. The user on whose behalf the master list settings are being requested</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<MasterListSetting> GetMasterList( UserData user = null )
        {
            // Same three-step resolution as GetPhraseSettings, applied to master lists, with the
            // same early empty return when the caller gives neither an Id nor a SubscriptionId.
            List<MasterListSetting> masterListSettings = new List<MasterListSetting>();

            if( user == null || ( string.IsNullOrWhiteSpace( user.Id ) && string.IsNullOrWhiteSpace( user.SubscriptionId ) ) )
            {
                return masterListSettings;
            }

            if( !string.IsNullOrWhiteSpace( user.Id ) )
            {
                string profileId = GetProfileIdByUser( user );

                masterListSettings = GetUserSpecificMasterList( profileId );
            }

            if ( masterListSettings == null || masterListSettings.Count == 0 )
            {
                // The subscription source follows the same rule as for phrases: the stored Users
                // row when the caller has an Id, the caller's own SubscriptionId otherwise.
                string subscriptionId = string.IsNullOrWhiteSpace(user.Id) ? user.SubscriptionId : GetUserSubscription(user);
                if( subscriptionId != null )
                {
                    // The firm's lists are read with their abbreviations through
                    // GetFirmSpecificMasterList, in the same shape as the user's lists, so callers
                    // cannot tell which step supplied them.
                    masterListSettings = GetFirmSpecificMasterList( subscriptionId );
                }
            }

            if( masterListSettings == null || masterListSettings.Count == 0 )
            {
                // Reached only when neither the user's profile nor the firm's profile has any
                // master list, including lists that exist but hold no abbreviations.
                masterListSettings = GetDefaultMasterList();
            }
            
            return masterListSettings;
        }

        /// <summary>
        /// Gets tiles from the given tile collection
        /// </summary>
        /// <param name="tileCollectionId">the ID of the tile collection from which to get tiles; the table name in the database</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<MicroEngineTile> GetTiles( string tileCollectionId )
        {
            // Keyed by TileName: the table returns one row per tile-and-group pair, and every row
            // with the same name folds into one tile. Two rows with TileId 3 and 8 but the same
            // TileName become a single tile with id 3 when the row with id 3 is read first.
            Dictionary<string, MicroEngineTile> newTiles = new Dictionary<string, MicroEngineTile>();

            using( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    //grab the tiles from the specified tile collection
                    cmd.CommandText = string.Format( "SELECT * FROM \"{0}\";", ( tileCollectionId ?? string.Empty ).Replace( "\"", "\"\"" ) );

                    // The collection id becomes the table name inside double quotes, with each
                    // embedded quote doubled, so the id a"b is read as the identifier a"b; a null
                    // id becomes the empty identifier.
                    using( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while( r.Read() )
                        {
                            // TileId, FileId, GroupId and the four display flags are converted
                            // without a NULL check, so a NULL in any of them makes Convert throw
                            // and ends the whole read, not just that row.
                            int tileId = Convert.ToInt32( r["TileId"] );

                            //e.g. Disclaimers
                            string tileSetName = r["TileSetId"] as string;
                            // Rows without a text TileSetId or TileName are skipped, group and
                            // all.
                            if( tileSetName == null ) continue;

                            string tileName = r["TileName"] as string;
                            if( tileName == null ) continue;

                            //e.g. Learning Areas
                            string tileName2 = r["TileName2"] as string;
                            string tooltip = r["Tooltip"] as string;

                            //e.g. DOUBT!
                            string tileAbbreviation = r["TileAbbreviation"] as string;

                            //for custom tiles
                            string helpUrl = r["HelpUrl"] as string;

                            // TileIndex only parses when the column holds text; a NULL, an
                            // unparsable string or a value stored as a number makes the cast yield
                            // null and the index 0.
                            Int32.TryParse( r["TileIndex"] as string, out int tileIndex );

                            //this is the type of tile, e.g. NORMAL vs NEW_UNCHECKED
                            string type = r["Type"] as string;

                            // The type starts as the enum's zero value, and Enum.TryParse also
                            // sets that zero value when the text matches no member, so an unknown
                            // type string reads the same as an empty one.
                            ETitleType tileType = 0;
                            if ( !string.IsNullOrEmpty( type ) )
                            {
                                Enum.TryParse( type, out tileType );
                            }

                            // NULL sort columns fall back, in the tile built below, to the names
                            // of ESortName.NumTimesEncountered and ESortOrder.Descending.
                            string sortName = r["SortName"] as string;
                            string sortOrder = r["SortOrder"] as string;

                            string fileName = r["FileName"] as string;
                            int fileId = Convert.ToInt32( r["FileId"] );

                            //these are the settings for the MicroEngine(s) that are tied to this tile
                            string groupName = r["GroupName"] as string;
                            string engineName = r["EngineName"] as string;
                            int groupId = Convert.ToInt32( r["GroupId"] );
                            bool showSeverity = Convert.ToBoolean( r["ShowSeverity"] );
                            bool sortWarningsFirst = Convert.ToBoolean( r["SortWarningsFirst"] );
                            bool visibleOnDashboard = Convert.ToBoolean( r["VisibleOnDashboard"] );
                            bool showBackButton = Convert.ToBoolean( r["ShowBackButton"] );

                            //these can be null depending on the tile type
                            if( !Enum.TryParse( r["RiskObjectToCount"] as string, out ERiskObjectType riskObjectType ) )
                            {
                                // A NULL or unrecognised RiskObjectToCount falls back to
                                // OCCURRENCE instead of failing the row.
                                riskObjectType = ERiskObjectType.OCCURRENCE;
                            }

                            if( !Enum.TryParse( r["RiskType"] as string, out Severity riskType ) )
                            {
                                // A NULL or unrecognised RiskType falls back to Critical in the
                                // same way.
                                riskType = Severity.Critical;
                            }

                            // A NULL RiskCorrection becomes 0, while a stored text that is not a
                            // number makes Convert throw.
                            var temp = r["RiskCorrection"] == DBNull.Value ? 0 : Convert.ToInt32( r["RiskCorrection"] );

                            if ( !Int32.TryParse( temp.ToString(), out int riskCorrection ) )
                            {
                                riskCorrection = 0;
                            }

                            // InTotal reads as true when NULL, whereas AllowForget on the next
                            // line has no default and throws on NULL.
                            bool inTotal = r["InTotal"] == DBNull.Value || Convert.ToBoolean( r["InTotal"] );
                            bool allowForget = Convert.ToBoolean( r["AllowForget"] );
                            bool doubleHighlight = false;

                            // DoubleHighlight is read in its own try, so a NULL, an unconvertible
                            // value or a table without that column leaves it false without
                            // stopping the tile read.
                            try
                            {
                                doubleHighlight = Convert.ToBoolean( r["DoubleHighlight"] );
                            }
                            catch { } //this shouldn't blow up

                            string reportGroup = r["ReportGroup"] as string;
                            string reportPrefix = r["ReportPrefix"] as string;

                            //first check to see if we've put this tile in the dictionary yet
                            if ( !newTiles.ContainsKey( tileName ) )
                            {
                                //since we haven't seen this tile yet, we'll go ahead and add it to our list so that we can populate it further later on
                                MicroEngineTile newTile = new MicroEngineTile
                                {
                                    Id = tileId.ToString(),
                                    Title = tileName,
                                    Title2 = tileName2,
                                    TileAbbreviation = tileAbbreviation,
                                    TileHelpUrl = helpUrl,
                                    TileIndex = tileIndex,
                                    Type = tileType,
                                    Sort = sortName ?? ESortName.NumTimesEncountered.ToString(),
                                    SortOrder = sortOrder ?? ESortOrder.Descending.ToString(),
                                    Graphics = new MicroEngineGraphics
                                    {
                                        FileName = fileName,
                                        FileId = fileId.ToString(),
                                    },
                                    ReportPrefix = reportPrefix,
                                    TileSetId = tileSetName,
                                    SortWarningsFirst = sortWarningsFirst,
                                    VisibleOnDashboard = visibleOnDashboard,
                                    ShowBackButton = showBackButton,
                                    Tooltip = tooltip
                                };

                                //add it to the list...but only the first time we see it
                                newTiles[tileName] = newTile;
                            }

                            // Fetched again so that later rows for the same name extend the first
                            // row's tile; the title, graphics, sort and flag values from those
                            // later rows are not used.
                            MicroEngineTile tile = newTiles[tileName];

                            //now add a group to the tile
                            if ( !string.IsNullOrEmpty( groupName ) )
                            {
                                //since a tile could contain no engines, check to see if it needs to be initialized
                                if ( tile.Groups == null )
                                {
                                    tile.Groups = new List<MicroEngineGroup>();
                                }

                                // Each group takes the tile's Type, which came from the first row
                                // for that name, so all groups of one tile share it even if later
                                // rows stored another type.
                                tile.Groups.Add( new MicroEngineGroup
                                {
                                    EngineName = engineName,
                                    GroupName = groupName,
                                    RiskCorrection = riskCorrection,
                                    RiskObjectToCount = riskObjectType,
                                    RiskType = riskType,
                                    InTotal = inTotal,
                                    Id = groupId.ToString(),
                                    ShowSeverity = showSeverity,
                                    AllowForget = allowForget,
                                    DoubleHighlight = doubleHighlight,
                                    TileType = tile.Type,
                                    ReportGroup = reportGroup
                                } );
                            }
                        }

                        r.Close();
                    }
                }

                // Closing here returns the connection to the pool before the using block disposes
                // it; disposal alone would also close it.
                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            //now return the list of tiles as a list, instead of a dictionary (the easier structure to populate)
            return newTiles.Values.ToList();
        }

        /// <summary>
        /// Gets the dependency (DLL name) for a given tile collection
        /// </summary>
        /// <param name="tileSetId">The ID of the tile collection for which to get the dependencies</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<string> GetExeMap( string tileSetId )
        {
            // Each EXE_MAPS row for the tile set adds its Dep_EngineName in query order; an
            // unknown tile set id gives an empty list.
            List<string> dependencies = new List<string>();

            using( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM EXE_MAPS WHERE TileSetId = @TileSetId";
                    cmd.Parameters.AddWithValue( "@TileSetId", tileSetId );

                    using( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while( r.Read() )
                        {
                            string exeName = r["Dep_EngineName"] as string;
                            // Rows with a NULL or non-text engine name are skipped, while
                            // duplicate names are all kept.
                            if( exeName != null )
                            {
                                dependencies.Add( exeName );
                            }
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Inserts an addendum for the requesting user
        /// </summary>
        /// <param name="user"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int InsertAddendum(UserData user, DictionaryRequest request)
        {
            //will be the id of the new addendum, if one gets added
            int id = 0;

            //show that we've retrieved an existing addendum or are inserting a new one
            bool insertRequired = true;

            // Trimming before both lookups and the write makes " Acme " and "Acme" the same value;
            // a null Value throws here, before any connection is opened.
            string addendumValue = request.Value.Trim();

            // These lookups each run on their own connection outside the transaction below, so
            // rows that GetProfileIdByUser inserts stay even if the write later rolls back; an
            // unknown category or resource type name yields 0 instead of an error.
            string profileId = GetProfileIdByUser(user);
            int categoryId = GetCategoryId(request.CategoryName);
            int resourceTypeId = GetResourceTypeId(request.ResourceType);
            
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                // The lookup by id, the lookup by value, the staged update or the insert, and the
                // id read-back all run in this one transaction.
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            //Check for insertion requests that are trying to update an existing value (e.g. resource type is correct, but category and profile ID are wrong)
                            cmd.CommandText = string.Format("SELECT * FROM Resources WHERE Id = @RequestId LIMIT 1");
                            // Step one matches on the primary key alone: when request.Id names an
                            // existing row, that row's resource type and value are updated while
                            // its ProfileId and CategoryId are left as stored.
                            cmd.Parameters.AddWithValue("@RequestId", request.Id);

                            using (SQLiteDataReader r = cmd.ExecuteReader())
                            {
                                if (r.HasRows)
                                {
                                    while (r.Read())
                                    {
                                        // Column 0 of the SELECT * result is taken as the row id;
                                        // with LIMIT 1 the loop runs at most once.
                                        id = r.GetInt32(0);
                                    }

                                    insertRequired = false;
                                }

                                r.Close();

                                // The UPDATE is only staged here, text and parameters; it runs
                                // later in the shared !insertRequired branch, after this reader
                                // has closed.
                                if (id > 0)
                                {
                                    cmd.CommandText = string.Format("UPDATE Resources SET ResourceTypeId = @ResourceTypeId, Value = @Value, ModifiedDateTime = @ModifiedDateTime WHERE Id = @RowId");
                                    cmd.Parameters.AddWithValue("@ResourceTypeId", resourceTypeId);
                                    cmd.Parameters.AddWithValue("@Value", addendumValue);
                                    cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                                    cmd.Parameters.AddWithValue("@RowId", id);
                                }
                            }

                            if (insertRequired)
                            {
                                // Step two runs only when no row had that id: the same trimmed
                                // value under the same category and profile is updated instead of
                                // duplicated. Example: "Acme" already stored with id 42 for this
                                // profile and category makes the method update row 42 and return
                                // 42.
                                cmd.CommandText = string.Format("SELECT * FROM Resources WHERE Value = @Value AND CategoryId = @CategoryId AND ProfileId = @ProfileId LIMIT 1");
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@Value", addendumValue);
                                cmd.Parameters.AddWithValue("@CategoryId", categoryId);
                                cmd.Parameters.AddWithValue("@ProfileId", profileId);

                                using (SQLiteDataReader r = cmd.ExecuteReader())
                                {
                                    if (r.HasRows)
                                    {
                                        while (r.Read())
                                        {
                                            id = r.GetInt32(0);
                                        }

                                        insertRequired = false;
                                    }

                                    r.Close();

                                    if (id > 0)
                                    {
                                        cmd.CommandText = string.Format("UPDATE Resources SET ResourceTypeId = @ResourceTypeId, Value = @Value, ModifiedDateTime = @ModifiedDateTime WHERE Id = @Id");
                                        cmd.Parameters.AddWithValue("@ResourceTypeId", resourceTypeId);
                                        cmd.Parameters.AddWithValue("@Value", addendumValue);
                                        cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                                        cmd.Parameters.AddWithValue("@Id", id);
                                    }
                                }
                            }

                            // Runs whichever UPDATE step one or step two staged.
                            if (!insertRequired)
                            {
                                cmd.ExecuteNonQuery();
                            }

                            if (insertRequired)
                            {
                                // Step three: nothing matched by id or by value, so a new row is
                                // written with both timestamps from the local clock.
                                cmd.CommandText = string.Format("INSERT INTO Resources (ProfileId, CategoryId, ResourceTypeId, Value, CreatedDateTime, ModifiedDateTime) VALUES(@ProfileId, @CategoryId, @ResourceTypeId, @Value, @CreatedDateTime, @ModifiedDateTime)");
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@ProfileId", profileId);
                                cmd.Parameters.AddWithValue("@CategoryId", categoryId);
                                cmd.Parameters.AddWithValue("@ResourceTypeId", resourceTypeId);
                                cmd.Parameters.AddWithValue("@Value", addendumValue);
                                cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                                cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);

                                cmd.ExecuteNonQuery();

                                cmd.CommandText = string.Format("SELECT last_insert_rowid()");

                                // last_insert_rowid is read on the same connection and
                                // transaction, so it is the row just inserted; the long it returns
                                // is narrowed by Convert.ToInt32, which throws above
                                // Int32.MaxValue.
                                id = Convert.ToInt32(cmd.ExecuteScalar());
                            }
                        }

                        // Any exception from the three steps rolls back the staged update or the
                        // insert and is rethrown unchanged.
                        trans.Commit();
                    }
                    catch(Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            // The id of the updated or newly inserted row.
            return id;
        }

        /// <summary>
        /// Deletes the requesting user's addendum
        /// </summary>
        /// <param name="user"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool DeleteAddendum(UserData user, DictionaryRequest request)
        {
            // Runs without a transaction: the lookup and the delete are separate statements on one
            // connection.
            bool success = false;

            // Same three lookups as InsertAddendum, each on its own connection; unknown category
            // or resource type names resolve to 0.
            string profileId = GetProfileIdByUser(user);
            int categoryId = GetCategoryId(request.CategoryName);
            int resourceTypeId = GetResourceTypeId(request.ResourceType);

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    string deleteCommand = string.Empty;
                    bool deletionRequired = false;

                    //Since we're basing deletion off user actions in UI (even when duplicate) we need to be sure 'value' is trimmed
                    request.Value = request.Value.Trim();

                    // All four columns must match, so an addendum stored under another category or
                    // resource type is not found and nothing is deleted; the trim above has also
                    // written the trimmed text back into the caller's request object.
                    cmd.CommandText = string.Format("Select * FROM Resources WHERE ProfileId = @ProfileId AND CategoryId = @CategoryId AND ResourceTypeId = @ResourceTypeId AND Value = @Value LIMIT 1");
                    cmd.Parameters.AddWithValue("@ProfileId", profileId);
                    cmd.Parameters.AddWithValue("@CategoryId", categoryId);
                    cmd.Parameters.AddWithValue("@ResourceTypeId", resourceTypeId);
                    cmd.Parameters.AddWithValue("@Value", request.Value.Trim());
                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        if (r.HasRows)
                        {
                            while (r.Read())
                            {
                                int rowId = r.GetInt32(0);

                                // The delete is built from the integer id just read, and it runs
                                // only after the reader closes, because the command's text cannot
                                // be changed while its reader is active.
                                deleteCommand = string.Format("Delete FROM Resources WHERE Id = {0}", rowId);
                            }
                            deletionRequired = true;

                            success = true; 
                            //give the benefit of the doubt but set it properly above. We may not be able to delete
                            //but we did find the resource, so we have valid state and no other action is needed.
                        }

                        r.Close();
                    }


                    if (deletionRequired)
                    {
                        cmd.CommandText = deleteCommand;
                        // Removes only the single row found, by its id.
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            // true means a matching row was found and its delete issued; false means nothing
            // matched, including when a name resolved to 0.
            return success;
        }

        /// <summary>
        /// Inserts the defined term settings
        /// </summary>
        /// <param name="user"></param>
        /// <param name="definedTermSettings"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool InsertDefinedTermSettings(UserData user, List<DefinedTermSetting> definedTermSettings)
        {
            // Replaces rather than appends: the helper first deletes every defined-term format of
            // the profile, so an empty list clears them all, while a null list returns before
            // deleting anything.
            string profileId = GetProfileIdByUser(user);

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            // The helper works on this command inside the transaction, so its
                            // deletes and inserts commit or roll back together.
                            ExecDbCmd_ReplaceDefinedTermSettings(profileId, definedTermSettings, cmd);
                        }

                        trans.Commit();
                    }
                    catch(Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            // Returns true whenever no exception escaped; failures reach the caller as the
            // rethrown exception.
            return true;
        }

        /// <summary>
        /// Inserts the phrase settings
        /// </summary>
        /// <param name="profileId"></param>
        /// <param name="phraseGroupListSetting"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int InsertPhraseSettings(string profileId, PhraseGroupListSetting phraseGroupListSetting)
        {
            // Writes only the PhraseGroupLists row with its name under the given profile; groups
            // and phrases are added afterwards through InsertPhraseGroupByFirm, which takes the id
            // returned here.
            int phraseGroupListId = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = string.Format("INSERT INTO PhraseGroupLists(ProfileId, Name, CreatedDateTime, ModifiedDateTime) VALUES (@ProfileId, @Name, @CreatedDateTime, @ModifiedDateTime)");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@ProfileId", profileId);
                            cmd.Parameters.AddWithValue("@Name", phraseGroupListSetting.Name);
                            cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                            
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = string.Format("SELECT last_insert_rowid()");

                            // Read on the same connection inside the transaction, so it is the id
                            // of the list row just inserted.
                            phraseGroupListId = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return phraseGroupListId;
        }

        /// <summary>
        /// Deletes the master list abbreviations
        /// </summary>
        /// <param name="masterListId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int DeleteMasterListAbbreviations(int masterListId)
        {
            // Removes every MasterListValues row of the list and leaves the MasterLists row
            // itself, so the list can be refilled through InsertAbbreviationByFirm under the same
            // id.
            int nrows = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            // One statement removes all values of the list; an id with no values
                            // deletes nothing and still commits.
                            cmd.CommandText = string.Format("DELETE FROM MasterListValues WHERE MasterListId = @MasterListId");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@MasterListId", masterListId);
                            
                            cmd.ExecuteNonQuery();
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return nrows;
        }

        /// <summary>
        /// Deletes the given phrase group list from the database
        /// </summary>
        /// <param name="phraseGroupListId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int DeletePhraseGroupList(int phraseGroupListId)
        {
            int nrows = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            //don't forget to delete all the dependent rows in other tables before you delete the row you're referencing in your subquery or you'll leave orphans behind
                            cmd.Parameters.AddWithValue("@PhraseGroupListId", phraseGroupListId);
                            // Values are removed first because this subquery finds them through
                            // the PhraseGroups rows that the next statement deletes.
                            cmd.CommandText = string.Format("DELETE FROM PhraseValues WHERE PhraseGroupId IN (SELECT Id FROM PhraseGroups WHERE PhraseGroupListId=@PhraseGroupListId)");
                            
                            cmd.ExecuteNonQuery();

                            // The @PhraseGroupListId parameter added above is still bound, since
                            // changing CommandText leaves the Parameters collection as it was.
                            cmd.CommandText = string.Format("DELETE FROM PhraseGroups WHERE PhraseGroupListId=@PhraseGroupListId");

                            cmd.ExecuteNonQuery();
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return nrows;
        }

        /// <summary>
        /// Inserts an abbreviation by firm
        /// </summary>
        /// <param name="firmKey"></param>
        /// <param name="masterListId"></param>
        /// <param name="abbreviation"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int InsertAbbreviationByFirm(string firmKey, int masterListId, AbbreviationModel abbreviation)
        {
            // Adds one MasterListValues row to the given list and returns its new id.
            int masterListValueId = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = string.Format("INSERT INTO MasterListValues (MasterListId, AbbreviatedForm, ExpandedForm, LoaRule, ExpandRule, CreatedDateTime, ModifiedDateTime) VALUES(@MasterListId, @AbbreviatedForm, @ExpandedForm, @LoaRule, @ExpandRule, @CreatedDateTime, @ModifiedDateTime)");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@MasterListId", masterListId);
                            // Abbreviation is stored as AbbreviatedForm and Definition as
                            // ExpandedForm.
                            cmd.Parameters.AddWithValue("@AbbreviatedForm", abbreviation.Abbreviation);
                            cmd.Parameters.AddWithValue("@ExpandedForm", abbreviation.Definition);
                            cmd.Parameters.AddWithValue("@LoaRule", abbreviation.LoaRule);
                            cmd.Parameters.AddWithValue("@ExpandRule", abbreviation.ExpandRule);
                            cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);

                            cmd.ExecuteNonQuery();

                            cmd.CommandText = string.Format("SELECT last_insert_rowid()");

                            masterListValueId = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return masterListValueId;
        }

        /// <summary>
        /// Inserts a phrase group by firm
        /// </summary>
        /// <param name="firmKey"></param>
        /// <param name="phraseGroupListId"></param>
        /// <param name="phraseGroup"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int InsertPhraseGroupByFirm(string firmKey, int phraseGroupListId, PhraseGroupSetting phraseGroup)
        {
            // Inserts the group and then all of its phrases in one transaction, so a failure on
            // any phrase also removes the group row.
            int phraseGroupId = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            //first insert the group to get the id
                            cmd.CommandText = string.Format("INSERT INTO PhraseGroups (PhraseGroupListId, Settings, CreatedDateTime, ModifiedDateTime) VALUES(@PhraseGroupListId, @Settings, @CreatedDateTime, @ModifiedDateTime)");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@PhraseGroupListId", phraseGroupListId);
                            cmd.Parameters.AddWithValue("@Settings", phraseGroup.Settings);
                            cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);

                            cmd.ExecuteNonQuery();

                            cmd.CommandText = string.Format("SELECT last_insert_rowid()");

                            // Needed before the phrase rows because each of them stores this group
                            // id.
                            phraseGroupId = Convert.ToInt32(cmd.ExecuteScalar());

                            //then the values
                            cmd.Parameters.Clear();
                            // The phrase parameters are built once after clearing; "" and false
                            // are placeholders that every loop pass overwrites, and all phrases
                            // share the one timestamp taken here before the loop.
                            cmd.Parameters.AddWithValue("@PhraseGroupId", phraseGroupId);
                            cmd.Parameters.AddWithValue("@Phrase", "");
                            cmd.Parameters.AddWithValue("@IsProper", false);
                            cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                            // A null Phrases list throws here and rolls back the group row too; an
                            // empty list leaves a group without phrases, which
                            // ExecDbCmd_GetPhraseGroupsById's inner join does not return on a
                            // later read.
                            foreach (PhraseValueSetting phrase in phraseGroup.Phrases)
                            {
                                // Only the values change on each pass; the CommandText set below
                                // is the same text every time.
                                cmd.Parameters["@Phrase"].Value = phrase.Value;
                                cmd.Parameters["@IsProper"].Value = phrase.IsProper;

                                cmd.CommandText = string.Format("INSERT INTO PhraseValues (PhraseGroupId, Phrase, IsProper, CreatedDateTime, ModifiedDateTime) VALUES(@PhraseGroupId, @Phrase, @IsProper, @CreatedDateTime, @ModifiedDateTime)");

                                cmd.ExecuteNonQuery();
                            }
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return phraseGroupId;
        }

        /// <summary>
        /// Inserts a master list by firm
        /// </summary>
        /// <param name="profileId"></param>
        /// <param name="name"></param>
        /// <param name="minimumAbbrOccurCount"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int InsertMasterList(string profileId, string name, int minimumAbbrOccurCount)
        {
            // Creates an empty list header; abbreviations are added afterwards with
            // InsertAbbreviationByFirm using the id returned here.
            int masterListId = 0;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            // The parameter is named @MinimumAbbreviationOccurCount while the
                            // column is MinimumAbbrOccurCount; only the parameter name in the text
                            // and in the AddWithValue call below have to match.
                            cmd.CommandText = string.Format("INSERT INTO MasterLists (ProfileId, Name, CreatedDateTime, ModifiedDateTime, MinimumAbbrOccurCount) VALUES(@ProfileId, @Name, @CreatedDateTime, @ModifiedDateTime, @MinimumAbbreviationOccurCount)");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@ProfileId", profileId);
                            cmd.Parameters.AddWithValue("@Name", name);
                            cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@MinimumAbbreviationOccurCount", minimumAbbrOccurCount);

                            cmd.ExecuteNonQuery();

                            cmd.CommandText = string.Format("SELECT last_insert_rowid()");

                            masterListId = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return masterListId;
        }

        /// <summary>
        /// Updates a master list
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="minimumAbbrOccurCount"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool UpdateMasterList(int id, string name, int minimumAbbrOccurCount = 1)
        {
            // The default of 1 overwrites the stored minimum whenever a caller leaves the argument
            // out.
            bool success = false;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = string.Format("UPDATE MasterLists SET Name = @Name, ModifiedDateTime = @ModifiedDateTime, MinimumAbbrOccurCount = @MinimumAbbrOccurCount WHERE Id = @Id");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@Id", id);
                            cmd.Parameters.AddWithValue("@Name", name);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);
                            cmd.Parameters.AddWithValue("@MinimumAbbrOccurCount", minimumAbbrOccurCount);

                            cmd.ExecuteNonQuery();

                            // success only says the UPDATE ran: the affected-row count is not
                            // read, so an id matching no row still returns true.
                            success = true;
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Updates a phrase group list
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool UpdatePhraseGroupList(int id, string name)
        {
            // Renames the list and refreshes ModifiedDateTime.
            bool success = false;
            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = string.Format("UPDATE PhraseGroupLists SET Name = @Name, ModifiedDateTime = @ModifiedDateTime WHERE Id = @Id");
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@Id", id);
                            cmd.Parameters.AddWithValue("@Name", name);
                            cmd.Parameters.AddWithValue("@ModifiedDateTime", DateTime.Now);

                            cmd.ExecuteNonQuery();

                            // As in UpdateMasterList, true is set once the statement runs, whether
                            // or not a row had that id.
                            success = true;
                        }

                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Check if the firm exists, and if not, add it as a record
        /// </summary>
        /// <param name="subscriptionId"></param>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int CheckFirmDoesExist( string subscriptionId, string customerId = null )
        {
            // Matches a firm on both subscription and customer, unlike GetFirmId, which matches on
            // subscription alone; the same subscription under two customer ids therefore gets two
            // Firms rows.
            int firmID = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    string customerIdParam;
                    // A comparison with NULL never matches in SQL, so a null customerId switches
                    // the condition to IS NULL; AddFirm stores a null customerId as NULL, so a
                    // firm created without one is found again here.
                    if ( customerId == null )
                    {
                        customerIdParam = "IS NULL";
                    }
                    else
                    {
                        customerIdParam = "= @CustomerId";
                        cmd.Parameters.AddWithValue( "@CustomerId", customerId );
                    }

                    // Only one of the two fixed condition texts is placed into the query; the ids
                    // themselves are bound as parameters.
                    string query = string.Format( "SELECT * FROM Firms WHERE SubscriptionId = @SubscriptionId AND CustomerId {0} LIMIT 1", customerIdParam );
                    cmd.CommandText = query;
                    cmd.Parameters.AddWithValue( "@SubscriptionId", subscriptionId );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        if ( r.HasRows )
                        {
                            while ( r.Read() )
                            {
                                firmID = r.GetInt32( 0 );
                            }
                        }
                        else
                        {
                            // AddFirm opens its own connection and inserts while this reader is
                            // still open, and its new id is returned directly.
                            firmID = AddFirm( subscriptionId, customerId );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return firmID;
        }

        /// <summary>
        /// Gets a User Id and creates the User record if it's not there
        /// </summary>
        /// <param name="user"></param>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetUserId( UserData user, string customerId = null )
        {
            int userId = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM Users WHERE Guid = @Guid LIMIT 1";
                    // The caller's Id is what is stored in the Guid column; a null user throws
                    // here before any query runs.
                    cmd.Parameters.AddWithValue( "@Guid", user.Id );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        string subscriptionId = string.Empty;
                        if ( r.HasRows )
                        {
                            while ( r.Read() )
                            {
                                userId = r.GetInt32( 0 );
                                subscriptionId = r["SubscriptionId"] as string;
                            }

                            // A stored subscription is filled in only when it is blank and the
                            // caller brings one; a stored non-blank subscription is never
                            // overwritten, even by a different value.
                            if ( string.IsNullOrWhiteSpace(subscriptionId) && !string.IsNullOrWhiteSpace( user.SubscriptionId ) )
                            {
                                CheckFirmDoesExist( user.SubscriptionId, customerId );

                                UpdateUser( userId, user.SubscriptionId );
                            }
                        }
                        else
                        {
                            // AddUser stores the caller's SubscriptionId as given, so the firm
                            // check below is only needed when that value is non-blank.
                            userId = AddUser( user );

                            // customerId only reaches CheckFirmDoesExist, which uses it to match
                            // or create the firm; the user row does not store it.
                            if ( !string.IsNullOrWhiteSpace( user.SubscriptionId ) )
                            {
                                CheckFirmDoesExist( user.SubscriptionId, customerId );
                            }
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return userId;
        }

        /// <summary>
        /// Gets the subscription ID stored for the given user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetUserSubscription(UserData user)
        {
            // Read-only, unlike GetUserId: no row is created. Returns the empty string when no
            // user row matches and null when the stored column is NULL.
            string subscriptionId = string.Empty;

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Users WHERE Guid = @Guid LIMIT 1";
                    cmd.Parameters.AddWithValue("@Guid", user.Id);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        if (r.HasRows)
                        {
                            while (r.Read())
                            {
                                subscriptionId = r["SubscriptionId"] as string;
                            }
                        }

                        r.Close();
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return subscriptionId;
        }

        /// <summary>
        /// Gets all users
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public List<UserData> GetUsers(string filter = null)
        {
            // Returns every user when filter is null, otherwise only users whose Guid ends with
            // the filter.
            List<UserData> users = new List<UserData>();

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = filter == null
                        ? "SELECT * FROM Users"
                        : "SELECT * FROM Users WHERE Guid LIKE @Filter";

                    if (filter != null)
                    {
                        // Only a leading % is added, so "ab12" matches a Guid ending in "ab12" but
                        // not one starting with it; SQLite's LIKE ignores ASCII case, and a % or _
                        // inside the filter acts as a wildcard.
                        cmd.Parameters.AddWithValue("@Filter", "%" + filter);
                    }

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        if (r.HasRows)
                        {
                            while (r.Read())
                            {
                                // Only Id and SubscriptionId are filled; the other members of
                                // UserData keep their default values.
                                users.Add(new UserData
                                {
                                    Id = r["Guid"] as string,
                                    SubscriptionId = r["SubscriptionId"] as string,
                                });
                            }
                        }

                        r.Close();
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return users;
        }

        /// <summary>
        /// Gets a firm ID and crates the firm
        /// </summary>
        /// <param name="subscriptionId"></param>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetFirmId( string subscriptionId, string customerId = null )
        {
            // Matches on SubscriptionId alone and uses customerId only when the firm has to be
            // created; when several firms share a subscription, the first row SQLite returns wins.
            int firmId = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM Firms WHERE SubscriptionId = @SubscriptionId LIMIT 1";
                    cmd.Parameters.AddWithValue( "@SubscriptionId", subscriptionId );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        if ( r.HasRows )
                        {
                            while ( r.Read() )
                            {
                                firmId = r.GetInt32( 0 );
                            }
                        }
                        else
                        {
                            // GetProfileIdByFirm calls this method without a customer id, so firms
                            // created through that path store CustomerId as NULL.
                            firmId = AddFirm( subscriptionId, customerId );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return firmId;
        }

        /// <summary>
        /// Gets a profile Id (GUID) and creates the profile
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetProfileIdByUser( UserData user )
        {
            string profileId = string.Empty;

            //First, we need to get the user_id for the existing (or new) user
            int userId = GetUserId( user );

            //Second, we need to check if that user has a profile already, and if not, create one for them
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // Runs after GetUserId has resolved or created the user, possibly with its
                    // firm; the profile GUID read here, not the integer id, is what the settings
                    // tables store in ProfileId.
                    cmd.CommandText = "SELECT * FROM Profiles WHERE UserId = @UserId LIMIT 1";
                    cmd.Parameters.AddWithValue( "@UserId", userId );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        if ( r.HasRows )
                        {
                            while ( r.Read() )
                            {
                                // A NULL Guid column would give a null id, which the ExecDbCmd_
                                // readers treat as blank and so as the 'DEFAULT' profile.
                                profileId = r["Guid"] as string;
                            }
                        }
                        else
                        {
                            // AddProfileByUser opens its own connection while this reader is open
                            // and returns the GUID it generated.
                            profileId = AddProfileByUser( userId );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return profileId;
        }

        /// <summary>
        /// Gets a profile Id (GUID) and creates the profile
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetProfileIdByFirm( string id )
        {
            //Store in a variable so it can be returned
            string profileId = string.Empty;

            //First, we need to get the firm_id for the existing (or new) firm
            int firmId = GetFirmId( id );

            //Second, we need to check if that firm has a profile already, and if not, create one for it
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                // id is the subscription id; GetFirmId has already resolved or created the firm
                // without a customer id, and its Profiles row is read or created here.
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM Profiles WHERE FirmId = @FirmId LIMIT 1";
                    cmd.Parameters.AddWithValue( "@FirmId", firmId );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        if ( r.HasRows )
                        {
                            while ( r.Read() )
                            {
                                profileId = r["Guid"] as string;
                            }
                        }
                        else
                        {
                            // Mirrors the user path: AddProfileByFirm generates the GUID and
                            // stores the firm id with a NULL UserId.
                            profileId = AddProfileByFirm( firmId );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return profileId;
        }

        /// <summary>
        /// Gets a category ID
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetCategoryId( string category )
        {
            // Returns 0 when no category has that name; the insert methods store that 0 as
            // CategoryId instead of failing.
            int categoryId = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM Categories WHERE CategoryName = @CategoryName LIMIT 1";
                    cmd.Parameters.AddWithValue( "@CategoryName", category );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            // Column 0 of the SELECT * result is taken as the category id.
                            categoryId = r.GetInt32( 0 );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return categoryId;
        }

        /// <summary>
        /// Gets the category name, given a category ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetCategoryName( int id )
        {
            // Returns the empty string when the id is unknown.
            string category = string.Empty;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM Categories WHERE Id = @Id LIMIT 1";
                    cmd.Parameters.AddWithValue( "@Id", id );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            // The name is read by position as the second column; GetString throws
                            // if that column is NULL or not text.
                            category = r.GetString( 1 );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return category;
        }

        /// <summary>
        /// Gets the group description given a description group ID 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetGroupDescription(int id)
        {
            // Returns the empty string when no group has that id.
            string groupDescription = string.Empty;

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM DefinedTermDescriptionGroups WHERE Id = @Id";
                    cmd.Parameters.AddWithValue("@Id", id);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            // Without LIMIT, the last row read would win if several rows shared
                            // the id; the description is read by position as column 1.
                            groupDescription = r.GetString(1);
                        }

                        r.Close();
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return groupDescription;
        }

        /// <summary>
        /// Gets a resource ID, given a resource type (e.g. FIRST_NAME)
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetResourceTypeId( string resourceType )
        {
            // Returns 0 for an unknown resource type name, the same value callers then store as
            // ResourceTypeId.
            int resourceTypeId = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM ResourceTypes WHERE ResourceTypeName = @ResourceTypeName LIMIT 1";
                    cmd.Parameters.AddWithValue( "@ResourceTypeName", resourceType );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            resourceTypeId = r.GetInt32( 0 );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return resourceTypeId;
        }

        /// <summary>
        /// Gets a resource name, given a resource type ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetResourceTypeName( int id )
        {
            // Returns the empty string for an unknown id; the name is read by position as column
            // 1.
            string resourceType = string.Empty;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM ResourceTypes WHERE Id = @Id LIMIT 1";
                    cmd.Parameters.AddWithValue( "@Id", id );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            resourceType = r.GetString( 1 );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return resourceType;
        }

        /// <summary>
        /// Gets the Defined Term Description Group ID for a given group name
        /// </summary>
        /// <param name="groupDescription">the name of the group, e.g. COMPANY_NAME</param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetGroupId(string groupDescription)
        {
            // Called for every value while defined-term settings are rewritten; a description with
            // no matching group yields 0, which is then stored as that value's GroupId.
            int groupId = 0;

            using (SQLiteConnection conn = new SQLiteConnection(_connString))
            {
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM DefinedTermDescriptionGroups WHERE Description = @Description LIMIT 1";
                    cmd.Parameters.AddWithValue("@Description", groupDescription);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            groupId = r.GetInt32(0);
                        }

                        r.Close();
                    }
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return groupId;
        }

        /// <summary>
        /// Gets the LiveLink wait time, from the MicroEngine.db
        /// </summary>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int GetLiveLinkWaitTime()
        {
            //If not found, we'll return 0
            int waitTime = 0;

            // Returns 0 when the setting row is missing.
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM TileSettings WHERE Name == 'LiveLinkWaitTime'";

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            // Only the first matching row is looked at, since both branches break;
                            // the value has to be stored as text, because a number stored as an
                            // integer makes the cast null and the result 0.
                            if ( int.TryParse( r["Value"] as string, out waitTime ) )
                            {
                                break;
                            }
                            else
                            {
                                waitTime = 0;
                                break;
                            }
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return waitTime;
        }

        /// <summary>
        /// Gets the version or null if has not been inserted or if it's not a valid string format
        /// </summary>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetDatabaseVersion()
        {
            //This value will be returned as a last step
            string version = string.Empty;

            // A SQLite error, such as a missing VersionHistory table, returns the empty string;
            // other exception types propagate.
            try
            {
                using( SQLiteConnection conn = new SQLiteConnection( _connString ) )
                {
                    conn.Open();

                    using( SQLiteCommand cmd = conn.CreateCommand() )
                    {
                        // Newest first, so the loop stops at the most recent row whose
                        // VersionNumber starts with a digit; rows that start otherwise, which can
                        // include names written by AddCustomization into this same table, are
                        // passed over.
                        cmd.CommandText = "SELECT * FROM VersionHistory Order By UpdatedDate Desc";

                        using( SQLiteDataReader r = cmd.ExecuteReader() )
                        {
                            if( r.HasRows )
                            {
                                while( r.Read() )
                                {
                                    version = r["VersionNumber"] as string;

                                    // When no row qualifies, the loop runs to the end and version
                                    // keeps the oldest row's value, which may be null or
                                    // non-numeric; an empty table leaves the empty string.
                                    if( !string.IsNullOrEmpty( version ) && version.Length > 0 && Char.IsDigit( version[0] ) )
                                    {
                                        break;
                                    }
                                }
                            }
                            r.Close();
                        }
                    }

                    if( conn.State != ConnectionState.Closed )
                    {
                        conn.Close();
                    }
                }
            }
            catch( System.Data.SQLite.SQLiteException )
            {
                //looks like the table doesn't exist to hold the data. catch and move along
                //this is acceptable.
                version = string.Empty;
            }

            return version;
        }

        /// <summary>
        /// Verifies a given customization name against the table
        /// </summary>
        /// <param name="customizationName"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool CheckCustomization( string customizationName )
        {
            bool result = false;

            // A SQLite error such as a missing table reads as false rather than propagating.
            try
            {
                using( SQLiteConnection conn = new SQLiteConnection( _connString ) )
                {
                    conn.Open();

                    using( SQLiteCommand cmd = conn.CreateCommand() )
                    {
                        cmd.CommandText = "SELECT * FROM VersionHistory where VersionNumber = @VersionNumber";
                        // Exact match against the same column AddCustomization writes; a null name
                        // is compared as the empty string, so it only matches a stored empty name.
                        cmd.Parameters.AddWithValue( "@VersionNumber", customizationName ?? string.Empty );

                        using( SQLiteDataReader r = cmd.ExecuteReader() )
                        {
                            if( r.HasRows )
                            {
                                result = true;
                            }

                            r.Close();
                        }
                    }

                    if( conn.State != ConnectionState.Closed )
                    {
                        conn.Close();
                    }
                }
            }
            catch( System.Data.SQLite.SQLiteException )
            {
                //looks like the table doesn't exist to hold the data. catch and move along
                //this is acceptable.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Writes the given customization to the database
        /// </summary>
        /// <param name="customizationName"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool AddCustomization( string customizationName )
        {
            // Adds one VersionHistory row per call, with no check for an existing name;
            // CheckCustomization is the read that finds it again.
            bool returnValue = true;

            try
            {
                using( SQLiteConnection conn = new SQLiteConnection( _connString ) )
                {
                    conn.Open();

                    using( SQLiteCommand cmd = conn.CreateCommand() )
                    {
                        // datetime('now') is evaluated by SQLite in UTC, unlike the DateTime.Now
                        // local times the other inserts bind, and this value is what
                        // GetDatabaseVersion orders by.
                        cmd.CommandText = "INSERT INTO [VersionHistory] (VersionNumber, UpdatedDate) VALUES (@VersionNumber, datetime('now'));";
                        cmd.Parameters.AddWithValue( "@VersionNumber", customizationName ?? string.Empty );

                        int numRowsAffected = cmd.ExecuteNonQuery();

                        // check if inserted
                        if( numRowsAffected == 0 )
                        {
                            // false when nothing was inserted; the catch below also gives false
                            // for any SQLiteException, for example a missing table.
                            returnValue = false;
                        }
                    }

                    if( conn.State != ConnectionState.Closed )
                    {
                        conn.Close();
                    }
                }
            }
            catch( System.Data.SQLite.SQLiteException )
            {
                //looks like the table doesn't exist to hold the data. catch and move along
                //this is acceptable.
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Inserts a user and returns the Id (primary key) of the new record
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int AddUser( UserData user )
        {
            // Runs without a transaction and returns the new row's id.
            int id = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // The INSERT and the last_insert_rowid SELECT share one command, so the id is
                    // read on the same connection right after the insert.
                    cmd.CommandText = "INSERT INTO Users (Guid, SubscriptionId, CreatedDateTime) VALUES(@Guid, @SubscriptionId, @CreatedDateTime); SELECT last_insert_rowid();";
                    cmd.Parameters.AddWithValue( "@Guid", user.Id );
                    cmd.Parameters.AddWithValue( "@CreatedDateTime", DateTime.Now );
                    cmd.Parameters.AddWithValue( "@SubscriptionId", user.SubscriptionId );

                    // ExecuteScalar returns the rowid boxed as a long, which has to be unboxed as
                    // long before it can be cast to int.
                    id = (int) (long) cmd.ExecuteScalar();
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return id;
        }

        /// <summary>
        /// Adds a profile by the given User ID and returns the profile ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string AddProfileByUser( int id )
        {
            //this will be the GUID we'll assign to the profile
            string newGuid = string.Empty;

            // The profile key is a GUID made in code, not a database id, so it is known without
            // any read-back; AddProfileByFirm fills the opposite column.
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "INSERT INTO Profiles (Guid, UserId, FirmId, CreatedDateTime, ModifiedDateTime) VALUES(@Guid, @UserId, @FirmId, @CreatedDateTime, @ModifiedDateTime);";
                    // Guid.ToString() gives the 36-character hyphenated form, which is the text
                    // that every ProfileId lookup later compares against.
                    string id2 = Guid.NewGuid().ToString();
                    cmd.Parameters.AddWithValue( "@Guid", id2 );
                    cmd.Parameters.AddWithValue( "@UserId", id );
                    cmd.Parameters.AddWithValue( "@FirmId", DBNull.Value );
                    cmd.Parameters.AddWithValue( "@CreatedDateTime", DateTime.Now );
                    cmd.Parameters.AddWithValue( "@ModifiedDateTime", DateTime.Now );

                    cmd.ExecuteNonQuery();

                    newGuid = id2;
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return newGuid;
        }

        /// <summary>
        /// Adds a profile by the given Firm ID and returns the profile ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string AddProfileByFirm( int id )
        {
            //this will be the GUID we'll assign to the profile
            string newGuid = string.Empty;

            // Mirror of AddProfileByUser for firms; GetProfileIdByFirm finds this row again by
            // FirmId.
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "INSERT INTO Profiles (Guid, UserId, FirmId, CreatedDateTime, ModifiedDateTime) VALUES(@Guid, @UserId, @FirmId, @CreatedDateTime, @ModifiedDateTime);";
                    string id2 = Guid.NewGuid().ToString();
                    cmd.Parameters.AddWithValue( "@Guid", id2 );
                    // UserId is stored as NULL, so GetProfileIdByUser's lookup by UserId never
                    // returns this firm profile.
                    cmd.Parameters.AddWithValue( "@UserId", DBNull.Value );
                    cmd.Parameters.AddWithValue( "@FirmId", id );
                    cmd.Parameters.AddWithValue( "@CreatedDateTime", DateTime.Now );
                    cmd.Parameters.AddWithValue( "@ModifiedDateTime", DateTime.Now );

                    cmd.ExecuteNonQuery();

                    newGuid = id2;
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return newGuid;
        }

        /// <summary>
        /// Adds a firm by subscription ID and customer ID
        /// </summary>
        /// <param name="subscriptionId"></param>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public int AddFirm( string subscriptionId, string customerId = null )
        {
            // Callers in this class look the firm up first and only call this when no row matched.
            int firmId = 0;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // Same single-command insert and rowid read as AddUser.
                    cmd.CommandText = "INSERT INTO Firms (SubscriptionId, CustomerId, CreatedDateTime, ModifiedDateTime) VALUES(@SubscriptionId, @CustomerId, @CreatedDateTime, @ModifiedDateTime); SELECT last_insert_rowid();";
                    cmd.Parameters.AddWithValue( "@SubscriptionId", subscriptionId );
                    cmd.Parameters.AddWithValue( "@CreatedDateTime", DateTime.Now );
                    cmd.Parameters.AddWithValue( "@ModifiedDateTime", DateTime.Now );

                    // A null customerId is bound as DBNull so the column is SQL NULL, which is the
                    // form CheckFirmDoesExist's IS NULL branch matches.
                    if ( customerId == null )
                    {
                        cmd.Parameters.AddWithValue( "@CustomerId", DBNull.Value );
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue( "@CustomerId", customerId );
                    }

                    // Unboxed as long first, exactly as in AddUser.
                    firmId = (int) (long) cmd.ExecuteScalar();
                }

                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return firmId;
        }

        /// <summary>
        /// Updates a user in the database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="subscriptionId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool UpdateUser( int id, string subscriptionId = null )
        {
            // Sets SubscriptionId on the user row with that integer id; a null subscriptionId
            // clears the stored one.
            bool success = false;
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                try
                {
                    using ( SQLiteCommand cmd = conn.CreateCommand() )
                    {
                        cmd.CommandText = "UPDATE Users SET SubscriptionId = @SubscriptionId WHERE Id = @Id";
                        cmd.Parameters.AddWithValue( "@SubscriptionId", subscriptionId );
                        cmd.Parameters.AddWithValue( "@Id", id );

                        cmd.ExecuteNonQuery();
                    }

                    // The catch below sets false and then rethrows, so the method returns true or
                    // throws and never returns false.
                    success = true;
                }
                catch ( Exception error )
                {
                    // just for debug
                    success = false;
                    throw error;
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Gets the Customer ID from the database
        /// </summary>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public string GetCustomerId()
        {
            // Returns the empty string when EnvironmentValues is empty.
            string customerId = string.Empty;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // Without ORDER BY, LIMIT 1 does not fix which row is returned when the table
                    // holds several.
                    cmd.CommandText = "SELECT * FROM EnvironmentValues LIMIT 1";

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        while ( r.Read() )
                        {
                            // The customer id is read by position as the second column; GetString
                            // throws if it is NULL.
                            customerId = r.GetString( 1 );
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return customerId;
        }

        /// <summary>
        /// Checks if the given customer ID exists in the database, and inserts it if not
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool CheckCustomerId( string customerId )
        {
            // true when the id was already stored or when AddCustomerId inserted it.
            bool success = false;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "SELECT * FROM EnvironmentValues WHERE CustomerId = @CustomerId LIMIT 1";
                    cmd.Parameters.AddWithValue( "@CustomerId", customerId );

                    using ( SQLiteDataReader r = cmd.ExecuteReader() )
                    {
                        if ( !r.HasRows )
                        {
                            // AddCustomerId runs on its own connection while this reader is still
                            // open.
                            success = AddCustomerId( customerId );
                        }
                        else
                        {
                            success = true;
                        }

                        r.Close();
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Adds a customer ID to the database
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool AddCustomerId( string customerId )
        {
            // Appends a row without checking for an existing one; CheckCustomerId is the method
            // that checks first.
            bool success = false;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = "INSERT INTO EnvironmentValues (CustomerId, CreatedDateTime, ModifiedDateTime) VALUES(@CustomerId, @CreatedDateTime, @ModifiedDateTime)";
                    cmd.Parameters.AddWithValue( "@CustomerId", customerId );
                    cmd.Parameters.AddWithValue( "@CreatedDateTime", DateTime.Now );
                    cmd.Parameters.AddWithValue( "@ModifiedDateTime", DateTime.Now );

                    cmd.ExecuteNonQuery();

                    // true whenever ExecuteNonQuery did not throw.
                    success = true;
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Given the new set of changes (delete/insert) to both defined terms and addendums, do update
        /// </summary>
        /// <param name="user"></param>
        /// <param name="newSettings"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool ReplaceUserSettings( UserData user, UserSettings newSettings )
        {
            // false when there is nothing to write, so a null or empty settings object never
            // clears stored rows.
            if ( newSettings == null )
            {
                return false;
            }
            else if ( ( newSettings.DefinedTermSettings == null || newSettings.DefinedTermSettings.Count == 0 ) && ( newSettings.Addendums == null || newSettings.Addendums.Count == 0 ) )
            {
                return false;
            }

            // Resolved before the transaction opens; rows this creates stay even if the
            // replacement below rolls back.
            string profileId = GetProfileIdByUser( user );

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteTransaction trans = conn.BeginTransaction() )
                {
                    try
                    {
                        using ( SQLiteCommand cmd = conn.CreateCommand() )
                        {
                            // Each kind is replaced only when its list is non-empty, leaving the
                            // other kind as stored; an empty list here clears nothing, unlike
                            // passing an empty list to InsertDefinedTermSettings.
                            if ( newSettings.DefinedTermSettings != null && newSettings.DefinedTermSettings.Count > 0 )
                            {
                                ExecDbCmd_ReplaceDefinedTermSettings( profileId, newSettings.DefinedTermSettings, cmd );
                            }

                            if ( newSettings.Addendums != null && newSettings.Addendums.Count > 0 )
                            {
                                // The addendum helper clears the shared command's parameters
                                // before adding its own, so running it after the defined-term
                                // helper does not collide with the parameters that helper left
                                // behind.
                                ExecDbCmd_ReplaceAddendums( profileId, newSettings.Addendums, cmd );
                            }
                        }

                        // Both replacements commit together, or both roll back on any exception.
                        trans.Commit();
                    }
                    catch ( Exception )
                    {
                        trans.Rollback();
                        throw;
                    }
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            // true once anything was written; failures reach the caller as the rethrown exception.
            return true;
        }

        /// <summary>
        /// Runs the given script (only used by ITs)
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        /// <seealso cref="IDataStore"/>
        public bool RunScript( string script )
        {
            // Runs the text as given, with no parameters and no transaction; the method returns
            // true or throws.
            bool success = true;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    cmd.CommandText = script;

                    // ExecuteNonQuery executes the whole text, the same way AddUser's command runs
                    // an INSERT and a SELECT together.
                    cmd.ExecuteNonQuery();
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Deprecated: Combines the defined terms and addendums found in the Defined Term package file into a UserSettings object
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public UserSettings ReadUserSettings( UserData user )
        {
            // for now we are assuming we want to retrieve Defined Terms and addendums

            string profileId = GetProfileIdByUser( user );

            // Defined terms go through GetDefinedTermSettings and so fall back to 'DEFAULT', while
            // addendums are read for the profile alone with no fallback; the profile is resolved
            // twice, once above and once inside GetDefinedTermSettings.
            UserSettings userSettings = UserSettings.Create
            (
                // Read defined term settings here
                GetDefinedTermSettings( user ),

                // Read addendums here
                GetUserSpecificAddendums( profileId )
            );

            //return our (hopefully) populated wrapper
            return userSettings;
        }
        #endregion

        #region Defined Terms

        /// <summary>
        /// Gets the defined term settings for the 'DEFAULT' profile ID
        /// </summary>
        /// <returns></returns>
        private List<DefinedTermSetting> GetDefaultDefinedTermSettings()
        {
            // An empty profile id is what makes the shared reader query the 'DEFAULT' rows.
            return GetUserSpecificDefinedTermSettings( string.Empty );
        }

        /// <summary>
        /// Gets the defined term settings specific to a profile
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private List<DefinedTermSetting> GetUserSpecificDefinedTermSettings( string profileId )
        {
            // The shared reader returns an empty list, never null, when the profile has no
            // formats.
            List<DefinedTermSetting> settings;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // The command is fresh, so the reader's @ProfileId parameter is the only one
                    // bound.
                    settings = ExecDbCmd_GetDefinedTermSettings( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return settings;
        }
        #endregion

        #region Phrase Settings

        /// <summary>
        /// Gets the phrase settings for the 'DEFAULT' profile ID
        /// </summary>
        /// <returns></returns>
        private List<PhraseGroupListSetting> GetDefaultPhraseSettings()
        {
            // An empty profile id selects the 'DEFAULT' lists, groups and phrases.
            return GetUserSpecificPhraseSettings( string.Empty );
        }

        /// <summary>
        /// Reads the profile's phrase group lists together with their groups and phrases; a blank
        /// profileId reads 'DEFAULT'.
        /// </summary>
        private List<PhraseGroupListSetting> GetUserSpecificPhraseSettings( string profileId )
        {
            List<PhraseGroupListSetting> phraseGroups;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // Lists, groups and phrases are all read on this one command, one query after
                    // another.
                    phraseGroups = GetPhraseGroups( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return phraseGroups;
        }
        #endregion

        #region Addendums

        /// <summary>
        /// Gets the addendums for the 'DEFAULT' profile ID
        /// </summary>
        /// <returns></returns>
        private List<DictionarySetting> GetDefaultAddendums()
        {
            // An empty profile id selects the 'DEFAULT' addendums.
            return GetUserSpecificAddendums( string.Empty );
        }

        /// <summary>
        /// Gets the addendums specific to a given profile
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private List<DictionarySetting> GetUserSpecificAddendums( string profileId )
        {
            // Returns an empty list when the profile has no Resources rows; ReadUserSettings calls
            // this directly and so gets no default fallback.
            List<DictionarySetting> existingAddendums;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    existingAddendums = ExecDbCmd_GetAddendums( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return existingAddendums;
        }
        #endregion

        #region Master List

        /// <summary>
        /// Gets the master list settings for the 'DEFAULT' profile ID
        /// </summary>
        /// <returns></returns>
        private List<MasterListSetting> GetDefaultMasterList()
        {
            // An empty profile id selects the 'DEFAULT' master lists.
            return GetUserSpecificMasterList( string.Empty );
        }

        /// <summary>
        /// Gets the user-specific master list settings
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private List<MasterListSetting> GetUserSpecificMasterList( string profileId )
        {
            // Returns lists together with their abbreviations, including lists that have none.
            List<MasterListSetting> masterList;

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();
                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    masterList = ExecDbCmd_GetMasterList( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return masterList;
        }

        /// <summary>
        /// Gets the master list settings that belong to a given firm
        /// </summary>
        /// <param name="firmKey"></param>
        /// <returns></returns>
        private List<MasterListSetting> GetFirmSpecificMasterList( string firmKey )
        {
            // firmKey is the subscription id.
            List<MasterListSetting> masterList;
            // The firm and its profile are created here when missing, so a new firm reads as an
            // empty list and its caller then falls back to 'DEFAULT'.
            string profileId = GetProfileIdByFirm( firmKey );

            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    masterList = ExecDbCmd_GetMasterList( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return masterList;
        }

        /// <summary>
        /// Firm counterpart of GetUserSpecificPhraseSettings; firmKey is the subscription id, and
        /// the firm and its profile are created when missing.
        /// </summary>
        private List<PhraseGroupListSetting> GetFirmSpecificPhraseGroupLists( string firmKey )
        {
            List<PhraseGroupListSetting> phraseGroups;

            string profileId = GetProfileIdByFirm( firmKey );
            using ( SQLiteConnection conn = new SQLiteConnection( _connString ) )
            {
                conn.Open();

                using ( SQLiteCommand cmd = conn.CreateCommand() )
                {
                    // ExecDbCmd_GetPhraseGroupLists already attaches each list's groups, so no
                    // further pass is needed here.
                    phraseGroups = ExecDbCmd_GetPhraseGroupLists( profileId, cmd );
                }

                if ( conn.State != ConnectionState.Closed )
                {
                    conn.Close();
                }
            }

            return phraseGroups;
        }
        #endregion

        #region Private Queries

        /// <summary>
        /// Both branches select the same columns, inner-joined to ResourceTypes and Categories, so
        /// a resource whose CategoryId or ResourceTypeId has no matching row is left out, including
        /// a 0 stored for an unknown name unless a row with id 0 exists.
        /// </summary>
        private static List<DictionarySetting> ExecDbCmd_GetAddendums( string profileId, SQLiteCommand cmd )
        {
            List<DictionarySetting> existingAddendums = new List<DictionarySetting>();
            // A blank id, empty or whitespace, selects the literal 'DEFAULT' profile instead of
            // being bound as a parameter.
            if ( !string.IsNullOrWhiteSpace( profileId ) )
            {
                cmd.Parameters.AddWithValue( "@ProfileId", profileId );
                cmd.CommandText = "SELECT rsrc.Id, CategoryName, CategoryId, rsrc.Value, ResourceTypeName, ResourceTypeId FROM Resources AS rsrc " +
                    "JOIN ResourceTypes AS rsrcTypes ON rsrc.ResourceTypeId = rsrcTypes.Id " +
                    "JOIN Categories As cat ON rsrc.CategoryId = cat.Id " +
                    "WHERE rsrc.ProfileId = @ProfileId;";
            }
            else
            {
                cmd.CommandText = "SELECT rsrc.Id, CategoryName, CategoryId, rsrc.Value, ResourceTypeName, ResourceTypeId FROM Resources AS rsrc " +
                    "JOIN ResourceTypes AS rsrcTypes ON rsrc.ResourceTypeId = rsrcTypes.Id " +
                    "JOIN Categories As cat ON rsrc.CategoryId = cat.Id " +
                    "WHERE rsrc.ProfileId = 'DEFAULT';";
            }

            // Every matching row becomes one setting; the ids are converted with Convert and throw
            // if NULL.
            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    existingAddendums.Add( new DictionarySetting
                    {
                        Id = Convert.ToInt32( r["Id"] ),
                        Category = r["CategoryName"] as string,
                        CategoryId = Convert.ToInt32( r["CategoryId"] ),
                        ResourceName = r["Value"] as string,
                        ResourceType = r["ResourceTypeName"] as string,
                        ResourceTypeId = Convert.ToInt32( r["ResourceTypeId"] )
                    } );
                }

                r.Close();
            }

            return existingAddendums;
        }

        /// <summary>
        /// Each format is joined to its values and their description group, so one format spans
        /// several rows; a format without values, or whose values point at no group, does not
        /// appear.
        /// </summary>
        private static List<DefinedTermSetting> ExecDbCmd_GetDefinedTermSettings( string profileId, SQLiteCommand cmd )
        {
            Dictionary<int, DefinedTermSetting> definedTermSettingsDict = new Dictionary<int, DefinedTermSetting>();
            // Whitespace-only ids take the 'DEFAULT' branch, the same as empty ones.
            if ( !string.IsNullOrWhiteSpace( profileId ) )
            {
                cmd.Parameters.AddWithValue( "@ProfileId", profileId );
                cmd.CommandText = "SELECT fmt.Id, Value, Description FROM DefinedTermFormats AS fmt " +
                    "JOIN DefinedTermFormatValues As val ON fmt.Id = val.DefinedTermId " +
                    "JOIN DefinedTermDescriptionGroups As descGroup ON val.GroupId = descGroup.Id " +
                    "WHERE fmt.ProfileId = @ProfileId;";
            }
            else
            {
                cmd.CommandText = "SELECT fmt.Id, Value, Description FROM DefinedTermFormats AS fmt " +
                    "JOIN DefinedTermFormatValues As val ON fmt.Id = val.DefinedTermId " +
                    "JOIN DefinedTermDescriptionGroups As descGroup ON val.GroupId = descGroup.Id " +
                    "WHERE fmt.ProfileId = 'DEFAULT';";
            }

            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    int settingId = Convert.ToInt32( r["Id"] );
                    // Rows are grouped by format id: rows (7, "x", "A") and (7, "y", "B") become
                    // one setting with id 7 holding two values.
                    if ( !definedTermSettingsDict.ContainsKey( settingId ) )
                    {
                        definedTermSettingsDict.Add( settingId, new DefinedTermSetting
                        {
                            Id = settingId,
                            Settings = new List<DefinedTermSettingValue>(),
                        } );
                    }
                    // Values keep the order the query returned them in within their format.
                    definedTermSettingsDict[settingId].Settings.Add( new DefinedTermSettingValue
                    {
                        Description = r["Description"] as string,
                        Value = r["Value"] as string
                    } );
                }

                r.Close();
            }

            return definedTermSettingsDict.Values.ToList();
        }

        /// <summary>
        /// Loads the profile's lists, then queries each list's groups and phrases again and assigns
        /// them to that list.
        /// </summary>
        private static List<PhraseGroupListSetting> GetPhraseGroups( string profileId, SQLiteCommand cmd )
        {
            List<PhraseGroupListSetting> allPhraseGroupLists = ExecDbCmd_GetPhraseGroupLists( profileId, cmd );

            Dictionary<int, PhraseGroupSetting> phraseGroupsDict = new Dictionary<int, PhraseGroupSetting>();

            foreach ( PhraseGroupListSetting phraseGroupListSetting in allPhraseGroupLists )
            {
                // Each call runs another query on the same command; the list headers' reader is
                // already closed by then.
                var dict = ExecDbCmd_GetPhraseGroupsById( phraseGroupListSetting, cmd );
                foreach ( var setting in dict.Values )
                {
                    if ( !phraseGroupsDict.ContainsKey( setting.Id ) )
                    {
                        phraseGroupsDict.Add( setting.Id, setting );
                    }
                }

                phraseGroupListSetting.PhraseGroupSettings = dict.Values.ToList();
            }

            return allPhraseGroupLists;
        }

        /// <summary>
        /// Reads all list headers and closes the reader before the per-list group queries, because
        /// the shared command cannot start another query while its reader is open.
        /// </summary>
        private static List<PhraseGroupListSetting> ExecDbCmd_GetPhraseGroupLists( string profileId, SQLiteCommand cmd )
        {
            List<PhraseGroupListSetting> allPhraseGroupLists = new List<PhraseGroupListSetting>();

            // A blank profile id selects 'DEFAULT'; only the other branch binds @ProfileId.
            if ( string.IsNullOrWhiteSpace( profileId ) )
            {
                cmd.CommandText = "SELECT * FROM PhraseGroupLists AS pgl WHERE pgl.ProfileId = 'DEFAULT';";
            }
            else
            {
                cmd.Parameters.AddWithValue( "@ProfileId", profileId );
                cmd.CommandText = "SELECT * FROM PhraseGroupLists AS pgl WHERE pgl.ProfileId = @ProfileId;";
            }

            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    int id = Convert.ToInt32( r["Id"] );
                    string name = r["Name"] as string;

                    allPhraseGroupLists.Add( new PhraseGroupListSetting
                    {
                        Id = id,
                        Name = name,
                    } );
                }

                r.Close();
            }

            // Lists with no groups, or whose groups have no phrases, end up with an empty
            // PhraseGroupSettings list.
            foreach ( PhraseGroupListSetting phraseGroupListSetting in allPhraseGroupLists )
            {
                phraseGroupListSetting.PhraseGroupSettings = ExecDbCmd_GetPhraseGroupsById( phraseGroupListSetting, cmd ).Values.ToList();
            }

            return allPhraseGroupLists;
        }

        /// <summary>
        /// Inner join from PhraseGroups to PhraseValues gives one row per phrase, folded here by
        /// group id; a group without phrases never appears.
        /// </summary>
        private static Dictionary<int, PhraseGroupSetting> ExecDbCmd_GetPhraseGroupsById( PhraseGroupListSetting phraseGroupListSetting, SQLiteCommand cmd )
        {
            Dictionary<int, PhraseGroupSetting> phraseGroupsDict = new Dictionary<int, PhraseGroupSetting>();

            cmd.Parameters.AddWithValue( "@PhraseGroupListId", phraseGroupListSetting.Id );
            cmd.CommandText = "SELECT pg.Id as PhraseGroupId, pg.Settings, pv.Id as PhraseId, pv.Phrase, pv.IsProper, pv.CreatedDateTime, pv.ModifiedDateTime " +
                    "FROM PhraseGroups AS pg JOIN PhraseValues AS pv ON (pv.PhraseGroupId = pg.Id) WHERE pg.PhraseGroupListId=@PhraseGroupListId;";

            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    /*
                     * Phrase Groups section
                     */
                    int phraseGroupId = Convert.ToInt32( r["PhraseGroupId"] );
                    // Settings is stored as an integer and cast straight to EProperPhraseSetting,
                    // so a number with no named member is kept as that number.
                    int settings = Convert.ToInt32( r["Settings"] );

                    /*
                     * Phrase (value) section
                     */
                    int pvId = Convert.ToInt32( r["PhraseId"] );
                    string phrase = r["Phrase"] as string;
                    bool isProper = Convert.ToBoolean( r["IsProper"] );
                    // Ordinals 5 and 6 are pv.CreatedDateTime and pv.ModifiedDateTime in the
                    // select list; reordering its columns would change which values these read.
                    DateTime cDate = r.GetDateTime( 5 );
                    DateTime mDate = r.GetDateTime( 6 );

                    PhraseValueSetting phraseValueSetting = new PhraseValueSetting
                    {
                        Id = pvId,
                        Value = phrase,
                        IsProper = isProper,
                        CreatedDateTime = cDate,
                        ModifiedDateTime = mDate,
                    };

                    PhraseGroupSetting phrasePgSetting;
                    // The first phrase of a group creates the setting and fixes its Settings
                    // value; later rows for that group only add phrases.
                    if ( phraseGroupsDict.TryGetValue( phraseGroupId, out phrasePgSetting ) )
                    {
                        phrasePgSetting.Phrases.Add( phraseValueSetting );
                    }
                    else
                    {
                        phrasePgSetting = new PhraseGroupSetting
                        {
                            Id = phraseGroupId,
                            Phrases = new List<PhraseValueSetting> { phraseValueSetting },
                            Settings = (EProperPhraseSetting) settings,
                            PhraseGroupListId = phraseGroupListSetting.Id
                        };
                        phraseGroupsDict.Add( phraseGroupId, phrasePgSetting );
                    }
                }

                r.Close();
            }

            return phraseGroupsDict;
        }

        /// <summary>
        /// Two passes on one command: the first loads every list header of the profile, so lists
        /// without abbreviations are still returned with an empty Abbreviations list; the second
        /// joins values and attaches each to its list.
        /// </summary>
        private static List<MasterListSetting> ExecDbCmd_GetMasterList( string profileId, SQLiteCommand cmd )
        {
            Dictionary<int, MasterListSetting> masterListDict = new Dictionary<int, MasterListSetting>();

            // A blank profile id selects 'DEFAULT' in both passes.
            if ( !string.IsNullOrWhiteSpace( profileId ) )
            {
                cmd.Parameters.AddWithValue( "@ProfileId", profileId );
                cmd.CommandText = "SELECT Id, ProfileId, Name, CreatedDateTime, ModifiedDateTime, MinimumAbbrOccurCount FROM MasterLists WHERE ProfileId = @ProfileId;";
            }
            else
            {
                cmd.CommandText = "SELECT Id, ProfileId, Name, CreatedDateTime, ModifiedDateTime, MinimumAbbrOccurCount FROM MasterLists WHERE ProfileId = 'DEFAULT';";
            }

            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    /*
                     * Master List section
                     */
                    int masterListId = Convert.ToInt32( r["Id"] );

                    if ( !masterListDict.ContainsKey( masterListId ) )
                    {
                        // Ordinals 3 and 4 are CreatedDateTime and ModifiedDateTime in this select
                        // list.
                        masterListDict.Add( masterListId, new MasterListSetting()
                        {
                            Id = masterListId,
                            ProfileId = r["ProfileId"] as string,
                            Name = r["Name"] as string,
                            Abbreviations = new List<MasterListValueSetting>(),
                            CreatedDateTime = r.GetDateTime( 3 ),
                            ModifiedDateTime = r.GetDateTime( 4 ),
                            MinimumAbbrOccurCount = Convert.ToInt32( r["MinimumAbbrOccurCount"] ),
                        } );
                    }
                }

                r.Close();
            }

            // The second pass must come after the first reader closes, since the command runs one
            // reader at a time.
            if ( !string.IsNullOrWhiteSpace( profileId ) )
            {
                cmd.Parameters.AddWithValue( "@ProfileId", profileId );
                cmd.CommandText = "SELECT ml.Id AS ListId, ml.ProfileId, ml.Name as ListName, ml.CreatedDateTime AS ListCreatedDateTime, ml.ModifiedDateTime AS ListModifiedDateTime, ml.MinimumAbbrOccurCount AS ListMinimumAbbrOccurCount, mlv.Id AS ValueId, MasterListId, AbbreviatedForm, ExpandedForm, LoaRule, ExpandRule, mlv.CreatedDateTime, mlv.ModifiedDateTime FROM MasterLists AS ml " +
                    "JOIN MasterListValues as mlv ON ml.Id = mlv.MasterListId WHERE ml.ProfileId = @ProfileId;";
            }
            else
            {
                cmd.CommandText = "SELECT ml.Id AS ListId, ml.ProfileId, ml.Name as ListName, ml.CreatedDateTime AS ListCreatedDateTime, ml.ModifiedDateTime AS ListModifiedDateTime, ml.MinimumAbbrOccurCount AS ListMinimumAbbrOccurCount, mlv.Id AS ValueId, MasterListId, AbbreviatedForm, ExpandedForm, LoaRule, ExpandRule, mlv.CreatedDateTime, mlv.ModifiedDateTime FROM MasterLists AS ml " +
                    "JOIN MasterListValues as mlv ON ml.Id = mlv.MasterListId WHERE ml.ProfileId = 'DEFAULT';";
            }

            using ( SQLiteDataReader r = cmd.ExecuteReader() )
            {
                while ( r.Read() )
                {
                    /*
                     * Master List section
                     */
                    int masterListId = Convert.ToInt32( r["ListId"] );

                    // A list is only created here when the first pass did not already load it.
                    if ( !masterListDict.ContainsKey( masterListId ) )
                    {
                        masterListDict.Add( masterListId, new MasterListSetting()
                        {
                            Id = masterListId,
                            ProfileId = r["ProfileId"] as string,
                            Name = r["Name"] as string,
                            Abbreviations = new List<MasterListValueSetting>(),
                            CreatedDateTime = r.GetDateTime( 3 ),
                            ModifiedDateTime = r.GetDateTime( 4 ),
                            MinimumAbbrOccurCount = Convert.ToInt32( r["MinimumAbbrOccurCount"] ),
                        } );
                    }

                    /*
                     * Master List Value section
                     */
                    int masterListValueId = Convert.ToInt32( r["ValueId"] );
                    // Read from the value row; the join condition makes it equal ListId.
                    int newMasterListId = Convert.ToInt32( r["MasterListId"] );
                    // Ordinals 12 and 13 are mlv.CreatedDateTime and mlv.ModifiedDateTime,
                    // counting from ListId at 0.
                    DateTime cDate = r.GetDateTime( 12 );
                    DateTime mDate = r.GetDateTime( 13 );

                    // Each value is attached to its list in the order the join returns it.
                    masterListDict[newMasterListId].Abbreviations.Add( new MasterListValueSetting
                    {
                        Id = masterListValueId,
                        MasterListId = newMasterListId,
                        AbbreviatedForm = r["AbbreviatedForm"] as string,
                        ExpandedForm = r["ExpandedForm"] as string,
                        LoaRule = r["LoaRule"] as string,
                        ExpandRule = r["ExpandRule"] as string,
                        CreatedDateTime = cDate,
                        ModifiedDateTime = mDate,
                    } );
                }

                r.Close();
            }

            return masterListDict.Values.ToList();
        }
        #endregion

        #region Private Commands

        /// <summary>
        /// Runs on the caller's command and transaction. A null list returns before any delete; an
        /// empty list deletes all of the profile's formats and inserts none.
        /// </summary>
        private void ExecDbCmd_ReplaceDefinedTermSettings( string profileId, List<DefinedTermSetting> definedTermSettings, SQLiteCommand cmd )
        {
            if ( definedTermSettings == null )
            {
                return;
            }

            // delete all formats (Value's and child items are deleted before parent)
            cmd.CommandText = "DELETE FROM DefinedTermFormatValues WHERE Id IN (SELECT fmtValue.Id " +
                "FROM DefinedTermFormatValues AS fmtValue JOIN DefinedTermFormats AS fmt ON fmtValue.DefinedTermId = fmt.Id " +
                "WHERE fmt.ProfileId = @ProfileId)";
            // @ProfileId is added here and stays bound for every later statement on this command,
            // including the inserts below.
            cmd.Parameters.AddWithValue( "@ProfileId", profileId );
            cmd.ExecuteNonQuery();

            // Formats are deleted after their values, because the first delete finds the values
            // through a join on these formats.
            cmd.CommandText = "Delete FROM DefinedTermFormats WHERE ProfileId = @ProfileId";
            cmd.ExecuteNonQuery();

            // insert new settings, don't allow the same description
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@CreatedTime" } );
            // Parameters are added once without values and set per statement, since the collection
            // outlives each change of CommandText.
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@FormatId" } );
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@GroupId" } );
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@FormatValue" } );
            foreach ( DefinedTermSetting definedTermSetting in definedTermSettings )
            {
                cmd.CommandText = "INSERT INTO DefinedTermFormats( ProfileId, CreatedDate ) VALUES( @ProfileId, @CreatedTime )";
                cmd.Parameters["@CreatedTime"].Value = DateTime.Now;
                cmd.ExecuteNonQuery();

                cmd.CommandText = "SELECT last_insert_rowid()";
                // The rowid is read on the same connection and stored straight into @FormatId, so
                // every value inserted next points at this format.
                cmd.Parameters["@FormatId"].Value = cmd.ExecuteScalar();

                foreach ( DefinedTermSettingValue definedTermTermSettingValue in definedTermSetting.Settings )
                {
                    cmd.CommandText = "INSERT INTO DefinedTermFormatValues (DefinedTermId, GroupId, Value, CreatedDateTime) VALUES( @FormatId, @GroupId, @FormatValue, @CreatedTime )";
                    // GetGroupId opens its own connection for each value, outside the caller's
                    // transaction; an unknown description stores GroupId 0, which
                    // ExecDbCmd_GetDefinedTermSettings's inner join then leaves out unless a group
                    // with id 0 exists.
                    cmd.Parameters["@GroupId"].Value = GetGroupId( definedTermTermSettingValue.Description );
                    cmd.Parameters["@FormatValue"].Value = definedTermTermSettingValue.Value;
                    // @CreatedTime is refreshed for each value, so every value row and the next
                    // format get their own timestamp.
                    cmd.Parameters["@CreatedTime"].Value = DateTime.Now;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs on the caller's command and transaction; a null list returns before anything is
        /// deleted, while an empty list deletes every addendum of the profile and inserts none.
        /// </summary>
        private void ExecDbCmd_ReplaceAddendums( string profileId, List<DictionaryRequest> insertionRequests, SQLiteCommand cmd )
        {
            if ( insertionRequests == null )
            {
                return;
            }

            // delete existing addendums
            cmd.CommandText = "DELETE FROM Resources WHERE ProfileId = @ProfileId";
            // Clearing first drops parameters an earlier step left on the shared command, such as
            // the defined-term replacement in ReplaceUserSettings.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue( "@ProfileId", profileId );
            cmd.ExecuteNonQuery();

            // insert new addendums
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@CategoryId" } );
            // Added once without values and set per request, alongside the @ProfileId bound above.
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@ResourceTypeId" } );
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@AddendumValue" } );
            cmd.Parameters.Add( new SQLiteParameter { ParameterName = "@CreatedTime" } );
            foreach ( DictionaryRequest insertionRequest in insertionRequests )
            {
                // @CreatedTime fills both CreatedDateTime and ModifiedDateTime, so each new row
                // starts with equal timestamps.
                cmd.CommandText = "INSERT INTO Resources (ProfileId, CategoryId, ResourceTypeId, Value, CreatedDateTime, ModifiedDateTime) VALUES( @ProfileId, @CategoryId, @ResourceTypeId, @AddendumValue, @CreatedTime, @CreatedTime )";
                // Category and resource type names are resolved for each request on separate
                // connections, and unknown names store 0.
                cmd.Parameters["@CategoryId"].Value = GetCategoryId( insertionRequest.CategoryName );
                cmd.Parameters["@ResourceTypeId"].Value = GetResourceTypeId( insertionRequest.ResourceType );
                // Values are trimmed as in InsertAddendum and DeleteAddendum, so later lookups by
                // value match; a null Value throws and rolls back the whole replacement, including
                // the delete above.
                cmd.Parameters["@AddendumValue"].Value = insertionRequest.Value.Trim();
                cmd.Parameters["@CreatedTime"].Value = DateTime.Now;
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
