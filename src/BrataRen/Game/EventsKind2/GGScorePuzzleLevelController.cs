/*
 * Declares constants, a per-play life cost and puzzle state for a score puzzle level singleton
 * whose Awake only logs a deprecation error.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

using MergeDragons = BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGScorePuzzleLevelController : Singleton<GGScorePuzzleLevelController>
    {
        public static int LifeCostPerPlay = 1;

        public const string EventLevelID = "Level_Event_ScorePuzzle_1";
        public const string GeneratorPrefabID = "ScorePuzzle_Generator";
        public const string BackgroundPrefabID= "GreekStadiumBackground";

        /// <summary>
        /// True only once the state reaches GameOver; PuzzleState starts at Playing, the enum's
        /// default.
        /// </summary>
        public bool FinishedTheLevel => PuzzleState == PuzzleStateID.GameOver;

        enum PuzzleStateID { Playing, NoMoves, GameOver }
        PuzzleStateID PuzzleState;

        bool isBoardSettled;

        List<Cell> playAreaCells;
        DrawnObject Generator;

        /// <summary>
        /// Item counts per definition for the main board and the queue; both dictionaries are
        /// created empty along with the singleton.
        /// </summary>
        Dictionary<MatchObjectDefinition, int> itemCounts_mainBoard = new Dictionary<MatchObjectDefinition, int>();
        Dictionary<MatchObjectDefinition, int> itemCounts_queue = new Dictionary<MatchObjectDefinition, int>();

        private void Awake()
        {
            UnityEngine.Debug.LogError("Competition events are deprecated!");
        }
    }
}
