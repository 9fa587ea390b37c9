/*
 * Stores the game's save files as rows of a single SQLite table, one row per file name holding its
 * serialized text, and maps the sync manager's commands and load requests onto that table. DoStart
 * builds the schema and opens the connection, and every query, save and delete after that goes
 * through the shared _database object. Incoming sync commands are dispatched by type into clear,
 * save and sequence handlers that report through a (ResponseStatus, ErrorStatus) callback; patch
 * commands are answered with an error. Loading reads every row into one offline replace action, or
 * builds a fresh new-user state when the table is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.SQLite;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Subclass of GGSyncManager whose base drives DoStart, DoReconnect and ExecuteSyncCommand;
    /// this class only decides how each of those reaches the database.
    /// </summary>
    public class GGSyncManagerSQLite : GGSyncManager
    {
        /// <summary>
        /// Used both as the schema name when opening and as the file name passed to
        /// DeleteDatabaseFile, so the two must stay the same value.
        /// </summary>
        public const string DB_NAME = "md_db";
        
        /// <summary>
        /// The column name doubles as the key looked up in each result row, and is written
        /// literally in the query condition of LoadFileImmediate.
        /// </summary>
        private const string DB_PRIMARY_KEY = "file";
        private const string DB_TABLE_NAME = "storage";
        private const string DB_DATA_FIELD = "data";
        
        /// <summary>
        /// Carries no value; it only supplies the name and type from which each keyed SqliteField
        /// for deletes and saves is built.
        /// </summary>
        private SqliteField _primaryKey = new SqliteField(DB_PRIMARY_KEY, SqliteFieldType.String, null);
        private SqliteDatabase _database;
        private SqliteSchema _schema;

        /// <summary>
        /// Shared instances handed to every callback, so a receiver that modified one would affect
        /// all later responses.
        /// </summary>
        private readonly ResponseStatus OK_RESPONSE_STATUS = new ResponseStatus()
        {
            returnCode = ReturnCode.Success,
            response = "ok"
        };

        private readonly ResponseStatus ERROR_RESPONSE_STATUS = new ResponseStatus()
        {
            returnCode = ReturnCode.ERROR,
            response = null
        };

        /// <summary>
        /// Default-constructed status passed alongside OK_RESPONSE_STATUS to mean no error.
        /// </summary>
        private readonly ErrorStatus NO_ERROR_STATUS = new ErrorStatus();

        public GGSyncManagerSQLite()
        {
            
        }

        /// <summary>
        /// The table is keyed by the file column (string) with one extra string column for the
        /// data; the same layout is rebuilt in DEBUG_QueryPlayerDatabase.
        /// </summary>
        protected override void DoStart()
        {
            SqliteTable table = new SqliteTable(DB_TABLE_NAME, _primaryKey.name, _primaryKey.type);
            table.AddField(DB_DATA_FIELD, SqliteFieldType.String);
            
            _schema = new SqliteSchema(DB_NAME);
            _schema.AddTable(table);

            _database = new SqliteDatabase(_schema);

            // Constructing SqliteDatabase is expected to open the connection, which is why the
            // state is checked right after without an explicit OpenConnection call.
            if (!_database.IsConnectionOpen())
            {
                Debug.LogError("Failed to open database!");
                ThrowInternalError("DB_OPEN_FAILED", "Failed to open the database");
            }
        }

        /// <summary>
        /// Returns at once; the close-and-reopen work runs as a coroutine on Game.Instance, so
        /// commands issued meanwhile may meet a closed connection.
        /// </summary>
        protected override void DoReconnect()
        {
            Debug.LogWarning("[GGSyncManager] Reconnecting to database...");
            Game.Instance.StartCoroutine(ReconnectTask());
        }

        /// <summary>
        /// Each case casts the command with "as" to the class matching its ActionID, so a command
        /// whose type does not match its ID reaches the handler as null.
        /// </summary>
        protected override void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            var action = serverAction.ActionID;
            
            switch (action)
            {
                case SyncCommandType.clear_file:
                    DoActionClearFile(serverAction as ClearFileServerAction, callback);
                    break;

                case SyncCommandType.save:
                    DoActionSave(serverAction as SaveServerAction, callback);
                    break;

                case SyncCommandType.patch:
                    DoActionPatch(serverAction as PatchServerAction, callback);
                    break;

                case SyncCommandType.unsafe_patch:
                    DoActionUnsafePatch(serverAction as UnsafePatchServerAction, callback);
                    break;

                case SyncCommandType.sequence:
                    DoActionSequence(serverAction as SequenceServerAction, callback);
                    break;

                // The unhandled case answers through the callback rather than throwing, so a
                // caller waiting on it is still released.
                default:
                    Debug.LogError("Unhandled action type: " + serverAction.ActionID);
                    callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                    {
                        code = "UNHANDLED_ACTION",
                        message = "unhandled server action: " + serverAction.ActionID
                    });
                    break;
            }
        }

        /// <summary>
        /// Reloads a single file by name: false means the query failed or the row was malformed,
        /// true with nothing applied means no row exists, otherwise the result of applying the
        /// replace action.
        /// </summary>
        public bool LoadFileImmediate(string name)
        {
            SqliteQuery query = new SqliteQuery(DB_TABLE_NAME);
            // Single quotes are doubled to fit inside the SQL literal, e.g. a name o'k becomes the
            // condition file = 'o''k'; a null name matches an empty key.
            query.condition = string.Format("file = '{0}'", (name ?? string.Empty).Replace("'", "''"));

            SqliteQueryResult result = _database.QueryTable(query);
            
            if (result == null)
            {
                return false;
            }

            if (result.rows.Count == 0)
            {
                return true;
            }

            // Only the first row is used; the file column is the table key, so at most one row is
            // expected.
            var row = result.rows[0];
            
            if (row.fields == null || row.fields.Count == 0)
            {
                Debug.LogError("[GGSyncManager] Invalid row while loading");
                return false;
            }

            // The row is keyed by column name, so rowData[DB_DATA_FIELD] throws if the data column
            // is absent from a non-empty row.
            var rowData = row.fields.ToDictionary(f => f.Key.name, f => f.Value.ToString());
            string jsonData = rowData[DB_DATA_FIELD];

            GGSyncAction loadAction = new GGSyncAction(SyncType.Offline);
            loadAction.Add(new SyncAction_ReplaceFile(name, new GGSyncObject(jsonData)));

            return ApplyActionToGameState(loadAction);
        }

        /// <summary>
        /// A query failure reports false, an empty table starts the new-user path, and otherwise
        /// every stored file is applied together before Flush hands the callback its final result.
        /// </summary>
        public override void LoadGameState(Action<bool> callback)
        {
            SqliteQuery query = new SqliteQuery(DB_TABLE_NAME);

            SqliteQueryResult result = _database.QueryTable(query);

            if (result == null)
            {
                Debug.LogError("[GGSyncManager] LOAD GAME STATE: query failed!");
                callback.Invoke(false);
                return;
            }

            if (result.rows.Count == 0)
            {
                Debug.LogWarning("[GGSyncManager] LOAD GAME STATE: no data found in database! Is this a new user?");
                LoadNewUserGameState(callback);
                return;
            }

            // create all items as a single action
            GGSyncAction loadAction = new GGSyncAction(SyncType.Offline);

            // Rows missing either a key or data are logged and skipped instead of failing the
            // whole load.
            for (int i = 0; i < result.rows.Count; i++)
            {
                var row = result.rows[i];
                
                string key = string.Empty;
                string value = string.Empty;

                foreach (var field in row.fields)
                {
                    if (field.Key.name == DB_PRIMARY_KEY)
                    {
                        key = field.Value.ToString();
                    }
                    else if (field.Key.name == DB_DATA_FIELD)
                    {
                        value = field.Value.ToString();
                    }
                }

                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                {
                    Debug.LogError("[GGSyncManager] Found empty data in database??");
                    continue;
                }

                GGSyncObject syncObject = new GGSyncObject(value);
                
                // disable protection so we don't crash if it's an old save file that doesn't have non-empty protected files in it
                EnableFileProtection = false;
                loadAction.Add(new SyncAction_ReplaceFile(key, syncObject));
                // Protection is switched back on before the next row, so it is off only while each
                // replace action is added.
                EnableFileProtection = true;
            }

            // All files go in as one action, so the game state sees the whole save at once rather
            // than file by file.
            bool success = ApplyActionToGameState(loadAction);

            if (!success)
            {
                callback.Invoke(false);
                return;
            }

            // during loading, make sure protected files are not empty. If they are empty, we should log some more info in case this happens again
            foreach (var protectedFile in ProtectedFiles)
            {
                if (!GameStateHasData(protectedFile))
                {
                    string msg = "Protected file is empty after loading the game state: " + protectedFile;
                    Debug.LogWarning(msg);
                    Fabric.Crashlytics.Crashlytics.Log(msg);
                }
            }

            // The callback is answered by Flush, not here, so success depends on the flush as well
            // as on applying the action.
            Flush(callback);
        }

        /// <summary>
        /// Diagnostic dump of every stored row through DEBUG_PrintRow; it changes no state.
        /// </summary>
        public override void QueryAllData()
        {
            Debug.LogWarning("[GGSyncManager] ====================== QUERY ALL DATA:");

            SqliteQuery query = new SqliteQuery(DB_TABLE_NAME);
            SqliteQueryResult result = _database.QueryTable(query);
            
            if (result != null)
            {
                Debug.LogWarningFormat("[GGSyncManager] Query result: found {0} files", result.rows.Count);

                for (int i = 0; i < result.rows.Count; i++)
                {
                    DEBUG_PrintRow(result.rows[i]);
                }
            }
            else
            {
                Debug.LogError("[GGSyncManager] Query failed!");
            }
        }

        /// <summary>
        /// Order matters: the connection is closed before the database file is deleted, and DoStart
        /// then recreates the schema and opens a fresh, empty database.
        /// </summary>
        public override void ClearAllData()
        {
            base.ClearAllData();
            _database.CloseConnectionImmediately();
            SqliteUtilities.DeleteDatabaseFile(DB_NAME);
            DoStart();
        }

        /// <summary>
        /// Unlike the other readers, this one throws when the query returns null instead of
        /// reporting false.
        /// </summary>
        public bool IsEmpty()
        {
            SqliteQuery query = new SqliteQuery(DB_TABLE_NAME);
            SqliteQueryResult result = _database.QueryTable(query);
            if (result == null)
            {
                throw new Mono.Data.Sqlite.SqliteException("no active connection");
            }
            return result.rows.Count == 0;
        }

        /// <summary>
        /// All protected keys are checked before any row is deleted, so a denied request deletes
        /// nothing; a delete that fails partway leaves the earlier rows deleted.
        /// </summary>
        private void DoActionClearFile(ClearFileServerAction clearAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (clearAction.Data == null || clearAction.Data.Length == 0)
            {
                callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                {
                    code = "CLEARFILE_INVALID",
                    message = "clear file command has an empty payload"
                });
                return;
            }

            // With protection disabled, protected files may be cleared like any other.
            if (EnableFileProtection)
            {
                foreach (var file in clearAction.Data)
                {
                    if (ProtectedFiles.Contains(file.key))
                    {
                        callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                        {
                            code = "CLEARFILE_DENIED",
                            message = "tried to clear a protected file: " + file.key
                        });
                        return;
                    }
                }
            }

            foreach (var file in clearAction.Data)
            {
                // A negative return from DeleteRowInTable is treated as failure; deleting a key
                // that has no row does not stop the loop.
                int result = _database.DeleteRowInTable(DB_TABLE_NAME, new SqliteField(_primaryKey.name, _primaryKey.type, file.key));

                if (result < 0)
                {
                    callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                    {
                        code = "CLEARFILE_FAILED",
                        message = "failed to clear file: " + file.key
                    });
                    return;
                }
            }

            callback.Invoke(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
        }

        /// <summary>
        /// Every row is validated and built before the single write, so a protected-file denial
        /// leaves the database untouched.
        /// </summary>
        private void DoActionSave(SaveServerAction saveAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (saveAction.Data == null || saveAction.Data.Length == 0)
            {
                callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                {
                    code = "SAVE_INVALID",
                    message = "save command has an empty payload"
                });
                return;
            }

            List<List<SqliteField>> rows1 = new List<List<SqliteField>>();

            foreach (var file in saveAction.Data)
            {
                // Only empty data is refused for protected files; non-empty data for them saves
                // normally.
                if (EnableFileProtection && ProtectedFiles.Contains(file.key) && string.IsNullOrEmpty(file.value))
                {
                    callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                    {
                        code = "SAVE_DENIED",
                        message = "tried to save empty data to a protected file: " + file.key
                    });
                    return;
                }

                List<SqliteField> fields = new List<SqliteField>();
                fields.Add(new SqliteField(_primaryKey.name, _primaryKey.type, file.key));
                fields.Add(new SqliteField(DB_DATA_FIELD, SqliteFieldType.String, file.value));

                rows1.Add(fields);
            }

            // All files are written in one ReplaceRowsInTable call, so an existing key is
            // overwritten and a new key is inserted.
            int result = _database.ReplaceRowsInTable(DB_TABLE_NAME, rows1);

            if (result < 0)
            {
                callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                {
                    code = "SAVE_FAILED",
                    message = "failed to save files!"
                });
                return;
            }

            callback.Invoke(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
        }

        /// <summary>
        /// Patch commands are always answered with an error and change nothing.
        /// </summary>
        private void DoActionPatch(PatchServerAction patchAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            Debug.LogError("PATCH action not yet supported!");
            callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
            {
                code = "PATCH_UNSUPPORTED",
                message = "patch command is not yet supported"
            });
        }
        
        private void DoActionUnsafePatch(UnsafePatchServerAction unsafePatchAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            Debug.LogError("UNSAFE_PATCH action not yet supported!");
            callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
            {
                code = "UNSAFE_PATCH_UNSUPPORTED",
                message = "unsafe_patch command is not yet supported"
            });
        }

        /// <summary>
        /// Runs sub-commands in index order, stops at the first failure, and reports success once
        /// all have run.
        /// </summary>
        private void DoActionSequence(SequenceServerAction sequenceAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (sequenceAction.Items == null || sequenceAction.Items.Count == 0)
            {
                callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                {
                    code = "SEQUENCE_INVALID",
                    message = "sequence command has an empty payload"
                });
                return;
            }

            bool didSucceed = true;

            // The loop ends at the first index with no entry, so items must be keyed contiguously
            // from index zero; at most 1000 items run.
            for (int i = 0; i < 1000; i++)
            {
                ISyncCommand item;

                if (sequenceAction.Items.TryGetValue(IntToString.Get(i), out item))
                {
                    // Sub-commands here recurse through ExecuteSyncCommand; the shown handlers
                    // invoke their callbacks before returning, which is why didSucceed can be
                    // tested right after the call.
                    ExecuteSyncCommand(item, (response, error) =>
                    {
                        if (response.returnCode != ReturnCode.Success)
                        {
                            didSucceed = false;
                            // On failure the error goes to the outer callback from inside the
                            // handler, and didSucceed being false keeps the success callback below
                            // from also firing.
                            callback.Invoke(ERROR_RESPONSE_STATUS, new ErrorStatus()
                            {
                                code = "SEQUENCE_FAILED",
                                message = "sequence command failed"
                            });
                        }
                    });

                    if (didSucceed == false)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            if (didSucceed)
            {
                callback.Invoke(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
            }
        }

        /// <summary>
        /// Polls TryCloseConnection once per second; after more than 10 seconds of game time it
        /// forces the close, then reopens regardless of which path closed it.
        /// </summary>
        private IEnumerator ReconnectTask()
        {
            // wait until connection is closed...
            float startTime = Time.time;

            Debug.LogWarning("Closing database connection...");

            while (!_database.TryCloseConnection())
            {
                // Time.time is scaled game time, so a paused or slowed game stretches the real
                // wait.
                if (Time.time - startTime > 10)
                {
                    Debug.LogError("Timed out while closing database connection!");
                    _database.CloseConnectionImmediately();
                    break;
                }
                
                yield return new WaitForSeconds(1);
            }

            Debug.LogWarning("Database connection closed. Reconnecting...");

            // ...then open connection
            _database.OpenConnection();
            // A failed reopen is raised through ThrowInternalError, matching how DoStart handles a
            // failed first open.
            if (!_database.IsConnectionOpen())
            {
                Debug.LogError("Failed to reconnect to database!");
                ThrowInternalError("DB_CNX_FAILED", "Failed to reconnect to database");
            }
        }

        /// <summary>
        /// Builds the two starting files, the world map and the player data, applies each
        /// asynchronously, and lets Flush persist them and answer the callback.
        /// </summary>
        private void LoadNewUserGameState(Action<bool> callback)
        {
            SaveData_Map_World mapData = new SaveData_Map_World()
            {
                m_cameraData = new SaveData_Camera()
                {
                    m_position = new Vector3(2.56f, 21.41f, -10f),
                    m_orthographicSize = 3.0f
                }
            };
            
            var mapSyncObject = mapData.Export();
            // The level metadata is set to an empty object so the map file holds that key from the
            // start.
            mapSyncObject.SetValue(SyncData_WorldMap.Keys.LevelMetadata, new GGSyncObject());
            
            SyncAction_ReplaceFile createMapFile = new SyncAction_ReplaceFile("_WorldMap", mapSyncObject);
            ApplyActionToGameState(SyncType.Asynchronous, createMapFile);
            
            // Runs before the player data is exported, so the exported object reflects the
            // new-game currency state.
            Currencies.SetNewGameData();

            var userDataSyncObject = new SyncData_Player(SaveData_PlayerData.GetSaveDataObject().Export());
            // Marks the profile as new and sets its starting spawn point before it is stored as
            // _playerData.
            userDataSyncObject.SetValue(SyncData_Player.KEY_IS_NEW_USER, true);
            userDataSyncObject.SetValue(SyncData_Player.KEY_SPAWN_POINT, "Level_Start_1");
            
            SyncAction_ReplaceFile createUserFile = new SyncAction_ReplaceFile("_playerData", userDataSyncObject);
            ApplyActionToGameState(SyncType.Asynchronous, createUserFile);

            Flush(callback);
        }

        #region Debug

        /// <summary>
        /// With a running game and a live instance, the dump goes through that instance; otherwise
        /// it opens a separate connection with the same table layout, prints the rows and closes
        /// it.
        /// </summary>
        public static void DEBUG_QueryPlayerDatabase()
        {
            Debug.LogWarning(" ====================== QUERY PLAYER DB:");
            
            if (GGSyncManager.Instance != null && Application.isPlaying)
            {
                GGSyncManager.Instance.QueryAllData();
            }
            else
            {
                SqliteTable table = new SqliteTable(DB_TABLE_NAME, DB_PRIMARY_KEY, SqliteFieldType.String);
                table.AddField(DB_DATA_FIELD, SqliteFieldType.String);

                SqliteSchema schema = new SqliteSchema(DB_NAME, table);
                SqliteDatabase database = new SqliteDatabase(schema);
                
                if (!database.IsConnectionOpen())
                {
                    Debug.LogError("Failed to open database!");
                    return;
                }

                SqliteQuery query = new SqliteQuery(DB_TABLE_NAME);
                SqliteQueryResult result = database.QueryTable(query);

                // A null result here means the query failed, not that the table is empty; an empty
                // table prints a count of zero.
                if (result == null)
                {
                    Debug.LogError("Player database is empty!");
                    return;
                }

                Debug.LogFormat("Query result: found {0} files in database", result.rows.Count);
                for (int i = 0; i < result.rows.Count; i++)
                {
                    DEBUG_PrintRow(result.rows[i]);
                }
                
                database.TryCloseConnection();
            }
        }

        /// <summary>
        /// Picks out the key and data columns by name and skips the row with an error if either is
        /// empty, matching the skip rule in LoadGameState.
        /// </summary>
        private static void DEBUG_PrintRow(SqliteQueryResultRow row)
        {
            string key = string.Empty;
            string value = string.Empty;

            foreach (var field in row.fields)
            {
                if (field.Key.name == DB_PRIMARY_KEY)
                {
                    key = field.Value.ToString();
                }
                else if (field.Key.name == DB_DATA_FIELD)
                {
                    value = field.Value.ToString();
                }
            }

            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                Debug.LogError("Found empty data in database??");
                return;
            }

            Debug.LogWarningFormat("   [{0}] {1}", key, value);
        }

        #endregion
    }
}
