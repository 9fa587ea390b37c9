using System.Collections.Generic;
using System.IO;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SaveTests : EngineTest
	{
		static SaveData_Board Board()
		{
			return new SaveData_Board
			{
				m_cellsData = new List<SaveData_Cell>
				{
					new SaveData_Cell { m_xIndex = 0, m_yIndex = 1 },
					new SaveData_Cell
					{
						m_xIndex = 2, m_yIndex = 3, m_exists_deathComponent = true,
						m_deathSaveData = new SaveData_DeathComponent { m_deadLevel = 2, m_HP_Target = 5, m_maxHP = 9, m_revivalPoints = 4, m_revivalPointsMultiplier = 1.5f },
						m_isKeyhole = true, m_isUnlocked = true, m_keyedFogGroupIdName = "Fog_2", m_keyObjectPrefabName = "Key_Cloud_Dungeon"
					},
				},
				m_fogMapData = new SaveData_FogMap { m_fogGroupIDMap = new[] { new[] { FogGroupID.NONE, FogGroupID.Fog_1 }, new[] { FogGroupID.CloudDungeon_1, FogGroupID.Fog_2 } } },
			};
		}

		static void AssertSameBoard(SaveData_Board expected, SaveData_Board actual)
		{
			Assert.Equal(expected.m_fogMapData.m_fogGroupIDMap, actual.m_fogMapData.m_fogGroupIDMap);
			Assert.Equal(expected.m_cellsData.Count, actual.m_cellsData.Count);
			foreach (SaveData_Cell e in expected.m_cellsData)
			{
				SaveData_Cell a = actual.m_cellsData.Find(c => c.GUID == e.GUID);
				Assert.NotNull(a);
				Assert.Equal((e.m_exists_deathComponent, e.m_isKeyhole, e.m_isUnlocked, e.m_keyedFogGroupIdName, e.m_keyObjectPrefabName),
					(a.m_exists_deathComponent, a.m_isKeyhole, a.m_isUnlocked, a.m_keyedFogGroupIdName, a.m_keyObjectPrefabName));
				if (e.m_exists_deathComponent)
				{
					SaveData_DeathComponent ed = e.m_deathSaveData, ad = a.m_deathSaveData;
					Assert.Equal((ed.m_deadLevel, ed.m_HP_Target, ed.m_maxHP, ed.m_revivalPoints, ed.m_revivalPointsMultiplier),
						(ad.m_deadLevel, ad.m_HP_Target, ad.m_maxHP, ad.m_revivalPoints, ad.m_revivalPointsMultiplier));
				}
				else Assert.Null(a.m_deathSaveData);
			}
		}

		static GGBinaryReader Bytes(System.Action<GGBinaryWriter> write)
		{
			var stream = new MemoryStream();
			var writer = new GGBinaryWriter(new BinaryWriter(stream));
			write(writer);
			writer.Save(false);
			return new GGBinaryReader(stream.ToArray());
		}

		[Fact]
		public void SyncObjectWritesJsonAndReadsItBack()
		{
			// the first commit's own GGSyncObject test suite: these values, this JSON
			var data = new GGSyncObject();
			data.SetValue(0, 3);
			data.SetValue(1, 3.14159f);
			data.SetValue(2, true);
			var nested = new GGSyncObject();
			nested.SetValue(SyncData_DeathComponent.Keys.DeadLevel, 345);
			nested.SetValue(SyncData_DeathComponent.Keys.HpTarget, 7.89f);
			nested.SetValue(SyncData_DeathComponent.Keys.HpMax, true);
			data.SetValue(3, nested);
			string json = data.WriteToJson();
			Assert.Equal("{\"0\":3,\"1\":3.14159,\"2\":true,\"3\":{\"0\":345,\"1\":7.89,\"2\":true}}", json);

			var read = new GGSyncObject(json);
			Assert.Equal(3, read.GetInt(0));
			Assert.Equal(3.14159f, read.GetFloat(1));
			Assert.True(read.GetBool(2));
			var readNested = read.GetSyncObject<SyncData_DeathComponent>(3);
			Assert.Equal(345, readNested.GetInt(SyncData_DeathComponent.Keys.DeadLevel));
			Assert.Equal(7.89f, readNested.GetFloat(SyncData_DeathComponent.Keys.HpTarget));
			Assert.True(readNested.GetBool(SyncData_DeathComponent.Keys.HpMax));

			// missing keys read as defaults; a value that is not an object reads as an empty object
			Assert.Equal(0, read.GetInt(4));
			Assert.Null(read.GetString(4));
			Assert.False(read.GetBool(4));
			Assert.False(read.TryGetSyncObject(4, out GGSyncObject none));
			Assert.True(read.GetSyncObject(0).IsEmpty());
			// text that is not JSON reads as an empty object
			Assert.True(new GGSyncObject("not json").IsEmpty());
		}

		[Fact]
		public void SyncObjectPatchMergesNestedObjectsAndEmptyPatchClears()
		{
			var target = new GGSyncObject("{\"0\":1,\"1\":{\"0\":\"a\",\"1\":\"b\"}}");
			target.ApplyPatch(new GGSyncObject("{\"1\":{\"1\":\"B\",\"2\":\"c\"},\"2\":5}"));
			Assert.Equal("{\"0\":1,\"1\":{\"0\":\"a\",\"1\":\"B\",\"2\":\"c\"},\"2\":5}", target.WriteToJson());

			target.InsertValue(9, 1, 3, 0);
			Assert.Equal(9, target.GetSyncObject(1).GetSyncObject(3).GetInt(0));
			Assert.Equal("a", target.GetSyncObject(1).GetString(0));

			target.ApplyPatch(new GGSyncObject());
			Assert.True(target.IsEmpty());
		}

		[Fact]
		public void BoardSaveRoundTripsThroughSyncJson()
		{
			SaveData_Board board = Board();
			string json = board.Export().WriteToJson();

			var syncData = new SyncData_Board();
			syncData.ReadFromJson(json);
			AssertSameBoard(board, new SaveData_Board(syncData));
		}

		[Fact]
		public void BoardSaveRoundTripsThroughBinary()
		{
			SaveData_Board board = Board();
			using (GGBinaryReader reader = Bytes(board.Write))
				AssertSameBoard(board, new SaveData_Board(reader));
		}

		[Fact]
		public void OlderCellFormatReadsWithoutKeyholeFields()
		{
			// format 1 had no keyhole fields: they read as unset
			using (GGBinaryReader reader = Bytes(w => { w.Write(1); w.Write(4); w.Write(5); w.Write(false); }))
			{
				var cell = new SaveData_Cell(reader);
				Assert.Equal("4_5", cell.GUID);
				Assert.False(cell.m_exists_deathComponent);
				Assert.False(cell.m_isKeyhole);
				Assert.Null(cell.m_keyObjectPrefabName);
			}
		}

		[Fact]
		public void PlayerDataRoundTripsThroughSyncJsonAndBinary()
		{
			var player = new SaveData_PlayerData { m_amounts = new[] { 95, 30, 200, 10, 5 }, m_caps = new[] { 100, 50, 250, 10, 5 }, eventCurrencyValue = 7, HasReceivedFreeTimeBoost = true };
			player.eventsData.Add(new SaveData_Event { m_eventId = "ev1", m_eventProgress = 12, m_timeOfEventEnd = 1796931042L, m_rewardIds = new[] { "Egg_1", "Chest_2" }, m_rewardProgressThresholds = new[] { 10, 25 }, m_eventAtlasName = "Atlas" });

			var fromJson = new SaveData_PlayerData();
			fromJson.Import(new GGSyncObject(player.Export().WriteToJson()));
			using (GGBinaryReader reader = Bytes(player.Write))
			{
				var fromBinary = new SaveData_PlayerData();
				fromBinary.Read(reader);
				foreach (SaveData_PlayerData read in new[] { fromJson, fromBinary })
				{
					Assert.Equal(player.m_amounts, read.m_amounts);
					Assert.Equal(player.m_caps, read.m_caps);
					Assert.Equal((7, true), (read.eventCurrencyValue, read.HasReceivedFreeTimeBoost));
					SaveData_Event ev = Assert.Single(read.eventsData);
					Assert.Equal(("ev1", 12, 1796931042L, "Atlas"), (ev.m_eventId, ev.m_eventProgress, ev.m_timeOfEventEnd, ev.m_eventAtlasName));
					Assert.Equal(new[] { "Egg_1", "Chest_2" }, ev.m_rewardIds);
					Assert.Equal(new[] { 10, 25 }, ev.m_rewardProgressThresholds);
					Assert.Null(read.m_dailyQuestData);
				}
			}
		}
	}
}
