/*
 * Plain bag of public fields describing a single dragon; it has no behaviour and validates
 * nothing.
 */
using UnityEngine;
using Nakama;
using BrataRen.MergeDragons;
using BrataRen;
using BrataRen.Framework.Services.AssetBundles;

namespace BrataRen.MergeDragons {
	public class GGDragonInfo {
		public Monster monster;
		public string prefabName;
		public string firstName;
		public int level;
		public int power;
		public bool isSummoned;
		public string levelId;
	}
}
