/*
 * Holds three booster prefab ID constants and public swap-selection fields, and logs a deprecation
 * error on Awake.
 */
using UnityEngine;

using MergeDragons = BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGBoostersController : Singleton<GGBoostersController>
    {
        public const string ShovelPrefabID = "ScorePuzzle_Booster_Shovel";
        public const string BombPrefabID = "ScorePuzzle_Booster_Bomb";
        public const string SwapperPrefabID = "ScorePuzzle_Booster_Swapper";

        public GGBoosterType state;
        public DrawnObject firstSelectionForSwap;
        /// <summary>
        /// The second swap selection holds a definition rather than a board object.
        /// </summary>
        public global::MatchObjectDefinition secondSelectionForSwap;

        private void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
}
