/*
 * Holds a friend's saved level and monsters and builds their map from the home level XML plus
 * optional add-ons. Premium land 2 is added whenever the config does not mark it unused. Premium
 * land 3 is added only when some saved cell sits on a PL3 fog position. Those positions are read
 * from XML once and cached in a static set shared by every instance.
 */
using System.Collections.Generic;
using System;
using Nakama;

namespace BrataRen.MergeDragons {

	public class GGFriendCamp {
		public MapData map;
		public SaveData_Level level;
		public SaveData_OwnedMonsters monsters;

		static HashSet<GGIndex> pl3Indices;

		public GGFriendCamp(SaveData_Level campSaveData, SaveData_OwnedMonsters monsterSaveData) {
			level = campSaveData;
			monsters = monsterSaveData;
			map = LoadCampMapData();
		}

		private MapData LoadCampMapData() {
			LoadedXmlData baseLandXml = new LoadedXmlData("Levels/Level_Home");
			
			List<string> additons = new List<string>();
			if(MergeDragonsAppConfig.PREMIUM_LAND_2_STATE != LandConstants.PremiumLand2.UNUSED){
			additons.Add("Levels/Level_Home - Add PL2");

			}

			if(HasItemOverPremiumLand3()){
				additons.Add("Levels/Level_Home - Add PL3");
			}
			
			MapData mapData = new MapData(baseLandXml, additons);
			return mapData;
		}

		private bool HasItemOverPremiumLand3(){
			try{
				// A failed load leaves the cache null, so the next call tries again; any exception
				// is reported and treated as no PL3.
				if(pl3Indices == null){
					List<GGIndex> loadedIndices = LoadPremiumLand3Indices();
					if(loadedIndices == null){
						return false;
					}
					pl3Indices = new HashSet<GGIndex>(loadedIndices);
				}

				foreach(var cell in level.m_boardData.m_cellsData){
					var cellIndex = new GGIndex(cell.m_xIndex, cell.m_yIndex);
					if(pl3Indices.Contains(cellIndex)){
						return true;
					}
				}
			}catch(Exception e){
				GuiManager.ErrorMessage(e);
			}
			return false;
		}

		private List<GGIndex> LoadPremiumLand3Indices(){
			LoadedXmlData pl3XmlData = new LoadedXmlData("Levels/Level_Home - Add PL3");
			if(pl3XmlData.HadLoadError){
				return null;
			}

			MapData pl3MapData = new MapData(pl3XmlData, null);
			TiledTile[][] pl3Fog = pl3MapData.Fog;

			List<GGIndex> indices = new List<GGIndex>();
			for (int x = 0; x < pl3Fog.Length; x++) {
				TiledTile[] column = pl3Fog[x];
				for (int y = 0; y < column.Length; y++) {
					TiledTile tile = column[y];
					// Only fog tiles with a real fog group count, and Fog is indexed [x][y].
					if(tile != null && tile.FogGroup != FogGroupID.NONE){
						indices.Add(new GGIndex(x, y));
					}
				}
			}

			return indices;
		}

	}
}
