/*
 * Resolves where each database file lives under Unity's persistent data folder, and builds the
 * connection string that SqliteDatabase opens.
 */
using UnityEngine;

using System.IO;
using Mono.Data.Sqlite;

namespace BrataRen.Framework.Services.SQLite {

	public static class SqliteUtilities {
		public static string GetSqliteVersion() {
			return SqliteConnection.SQLiteVersion;
		}

		public static string GetConnectionString(string dbName) {
			return "URI=file:" + GetPathToDatabaseFile(dbName);
		}

		public static string GetPathToDatabaseFile(string dbName) {
			// For dbName save, this gives the persistent data path, the platform separator and
			// save.db.
			return Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + dbName + ".db";
		}

		public static void DeleteDatabaseFile(string dbName) {
			string dbPath = GetPathToDatabaseFile(dbName);
			if (File.Exists(dbPath)) {
				File.Delete(dbPath);
				Debug.LogWarning("[SQLITE] deleted database file: " + dbPath);
			}
			else {
				Debug.Log("[SQLITE] database file does not exist: " + dbPath);
			}
		}
	}
}
