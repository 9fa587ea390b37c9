using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.Services.SQLite;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DataTests : EngineTest
	{
		[Fact]
		public void ExcelTextDatabaseReadsTheRowsAndCellsOfAGameTable()
		{
			var goals = new ExcelTextDatabase("_Data_Goals");
			Assert.Equal(13, goals.NumColumns);
			Assert.Equal("Level ID", goals.Headers[0]);
			int rows = 0;
			foreach (string line in File.ReadAllLines(Path.Combine(Frames.ResourcesPath, "_Data_Goals.txt")))
				if (line.StartsWith("ROW:")) rows++;
			Assert.Equal(rows, goals.Rows.Count);
			ExcelRow first = goals.Rows[0];
			Assert.Equal("Level_1_Goal_1", first["Goal ID"].String());
			Assert.Equal(5, first["Skip Cost"].Int32());
			Assert.False(first["Chain"].HasValue); // an "e:" run of empty cells

			var globals = new ExcelTextDatabase("_Data_Globals").GetTwoColumnDictionary("Variable", "Value");
			Assert.Equal(500, globals["Base Coin Storage"].Int32());
		}

		[Fact]
		public void DragonBreedsLoadFromTheMainAndTheEventTableTogether()
		{
			// the shipped tables, as the boot's LoadBreeds step reads them, each row a breed
			var breeds = DragonBreedLoader.Load(DragonBreedLoader.FILE_MAIN, DragonBreedLoader.FILE_EVENT);
			int rows = 0;
			foreach (string file in new[] { DragonBreedLoader.FILE_MAIN, DragonBreedLoader.FILE_EVENT })
				foreach (string line in File.ReadAllLines(Path.Combine(Frames.ResourcesPath, file + ".txt")))
					if (line.StartsWith("ROW:")) rows++;
			Assert.Equal(rows, breeds.Length);
			Assert.Equal("Chains/Dragon_Crimson", breeds[0].id);
			Assert.Equal((MonsterTypeID.Harvester, RarityID.Common, 1, "Breeds/Crimson_Short"), (breeds[0].type, breeds[0].rarity, breeds[0].sortOrder, breeds[0].shortNameKey));
		}

		class Host : MonoBehaviour { }

		static GGSyncManagerSQLite StartSaveManager()
		{
			Services.LoadCore();
			var manager = new GGSyncManagerSQLite();
			GGSyncManager.CreateInstance(manager, new GameObject("sync").AddComponent<Host>());
			return manager;
		}

		static bool Flushed(GGSyncManager manager)
		{
			bool? result = null;
			manager.Flush(ok => result = ok);
			Assert.True(Frames.RunUntil(() => result.HasValue, 100));
			Assert.Empty(Frames.Exceptions);
			return result.Value;
		}

		[Fact]
		public void SaveFilesGoToSqliteAndAFreshEngineLoadsThemBack()
		{
			GGSyncManagerSQLite manager = StartSaveManager();
			Assert.True(manager.IsEmpty());
			var camera = new SaveData_Camera { m_position = new Vector3(1, 2, -10), m_orthographicSize = 4 };
			Assert.True(manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("_camera", camera.Export())));
			Assert.True(manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Level_7", new GGSyncObject("{\"0\":{\"0\":\"x\"}}"))));
			Assert.True(Flushed(manager));
			Assert.False(manager.IsEmpty());

			Frames.Reset();
			manager = StartSaveManager();
			bool? loaded = null;
			manager.LoadGameState(ok => loaded = ok);
			Assert.True(Frames.RunUntil(() => loaded.HasValue, 100));
			Assert.True(loaded.Value);
			var read = new SaveData_Camera();
			read.Import(manager.GetGameState("_camera"));
			Assert.Equal(camera.m_position, read.m_position);
			Assert.Equal("{\"0\":{\"0\":\"x\"}}", manager.GetGameState("Level_7").WriteToJson());

			// a file cleared is gone from the database too
			Assert.True(manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile("Level_7")));
			Assert.True(Flushed(manager));
			Frames.Reset();
			manager = StartSaveManager();
			Assert.True(manager.LoadFileImmediate("Level_7"));
			Assert.False(manager.GameStateHasData("Level_7"));
		}

		[Fact]
		public void SaveManagerRefusesToClearAProtectedFile()
		{
			GGSyncManagerSQLite manager = StartSaveManager();
			Assert.True(manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Level_Home", new GGSyncObject("{\"0\":1}"))));
			Assert.True(Flushed(manager));

			string error = null;
			manager.OnSyncErrorEvent += (code, message) => error = code;
			manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile("Level_Home"));
			Assert.False(Flushed(manager));
			Assert.Equal("CLEARFILE_DENIED", manager.ErrorCode);
			Frames.Run(2); // the update task stops and reports the error
			Assert.Equal("CLEARFILE_DENIED", error);
			Assert.False(manager.IsConnected());
		}

		[Fact]
		public void SqliteQueryBuildersProduceSqlThatTheDatabaseRuns()
		{
			var dragons = new SqliteTable("dragons", "id", SqliteFieldType.Int);
			dragons.AddField("name", SqliteFieldType.String);
			dragons.AddField("level", SqliteFieldType.Int);
			var owned = new SqliteTable("owned", "dragon", SqliteFieldType.Int);
			var schema = new SqliteSchema("test_db", dragons);
			schema.AddTable(owned);
			var db = new SqliteDatabase(schema);

			List<SqliteField> Dragon(int id, string name, int level) => new List<SqliteField> { new SqliteField("id", SqliteFieldType.Int, id), new SqliteField("name", SqliteFieldType.String, name), new SqliteField("level", SqliteFieldType.Int, level) };
			Assert.Equal(3, db.ReplaceRowsInTable("dragons", new List<List<SqliteField>> { Dragon(1, "Ruby", 3), Dragon(2, "Jade", 5), Dragon(3, "Onyx", 4) }));
			Assert.Equal(1, db.ReplaceRowInTable("dragons", Dragon(2, "Jade", 6))); // replaced, not added
			Assert.Equal(2, db.ReplaceRowsInTable("owned", new List<List<SqliteField>> { new List<SqliteField> { new SqliteField("dragon", SqliteFieldType.Int, 2) }, new List<SqliteField> { new SqliteField("dragon", SqliteFieldType.Int, 3) } }));

			var query = new SqliteQueryBuilder().Select("dragons", "d").Fields("d.name", "d.level")
				.Where("d.level > 1").OrderBy("d", "level", OrderType.DESC).Limit(5);
			var sub = new SqliteSubQueryBuilder<SqliteQueryBuilder>(query, "IN", "id", "d");
			sub.Select("owned");
			sub.Fields().Field("dragon");
			sub.End();
			SqliteQueryResult result = db.Query(query);
			var names = result.rows.ConvertAll(r => { foreach (var f in r.fields) if (f.Key.name == "name") return (string)f.Value; return null; });
			Assert.Equal(new[] { "Jade", "Onyx" }, names);

			Assert.Equal(1, db.DeleteRowInTable("dragons", new SqliteField("id", SqliteFieldType.Int, 1)));
			Assert.Equal(2, db.Query(new SqliteQuery("dragons")).rows.Count);
			db.CloseConnectionImmediately();
		}

		[Fact]
		public void SqliteWritesSeveralRowsAllOrNone()
		{
			var table = new SqliteTable("storage", "file", SqliteFieldType.String);
			table.AddField("data", SqliteFieldType.String);
			var db = new SqliteDatabase(new SqliteSchema("rows_db", table));
			List<SqliteField> Row(string file, string data) => new List<SqliteField> { new SqliteField("file", SqliteFieldType.String, file), new SqliteField("data", SqliteFieldType.String, data) };

			Assert.Equal(-1, db.ReplaceRowsInTable("storage", new List<List<SqliteField>> { Row("a", "{}"), Row("b", null) })); // data may not be null
			Assert.Empty(db.Query(new SqliteQuery("storage")).rows); // "a" was rolled back with it
			Assert.Equal(2, db.ReplaceRowsInTable("storage", new List<List<SqliteField>> { Row("a", "{}"), Row("b", "{}") }));

			db.CloseConnectionImmediately();
			Assert.Equal(-1, db.ReplaceRowInTable("storage", Row("c", "{}")));
			Assert.Null(db.Query(new SqliteQuery("storage")));
		}
	}
}
