/*
 * Runs the world map scene: it collects the map's locations, links each one to the locations its
 * level unlocks, and tracks zomblin tower progress per tower type in static counters. The static
 * Init must run before Start, because InitZomblinTowers reads and extends the dictionaries that
 * Init creates; RefreshTowerActiveState recounts the active towers later. Start hides destroyed
 * towers, places the pawn and camera, loads friend pictures and plays the just-completed-level
 * reveal. Update polls for taps, and a third tap on a tower leads to the destroy coroutine, which
 * raises the counts and plays the unlock celebration for that type. Static helpers save and
 * restore camera state and the most recent level, and charge energy before loading a level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;

/// <summary>
/// The static members reach the scene instance through Singleton&lt;WorldMapManager&gt;.Instance,
/// so those that touch it need a world map to exist.
/// </summary>
public class WorldMapManager : Singleton<WorldMapManager>
{
	public CameraManager cameraManager;
	/// <summary>
	/// Its bounds are handed to cameraManager in Start.
	/// </summary>
	public BoxCollider2D boundsCollider;
	public GameObject kalasShip;
	/// <summary>
	/// Pawn tweens are skipped while this object is inactive; Start shows it only once Ezra's level
	/// has been completed.
	/// </summary>
	public GameObject markerPawn;

	public GameObject levelContainer;

	public GameObject friendNodePrefab;
	public GameObject kalaRescuePrefab;
	public GameObject campUnlockFxPrefab;

	public GameObject zomblinTowerArrowPrefab;
	public GameObject zomblinTowerPulsePrefab;
	public GameObject zomblinTowerTapFxPrefab;
	public GameObject zomblinTowerPulseHitFxPrefab;

	/// <summary>
	/// InitZomblinTowers keys each array by its first element's type, so each array must hold at
	/// least one tower. Towers are hidden and revealed in array order, so index i is the (i+1)th
	/// tower of that type to fall.
	/// </summary>
	public Component_ZomblinTower[] campZomblinTowers;
	public Component_ZomblinTower[] chestZomblinTowers;
	public Component_ZomblinTower[] starZomblinTowers;
	public Component_ZomblinTower[] kalaZomblinTowers;

	/// <summary>
	/// On the last levelrewards tower this chest flies to the HUD chest and is deactivated.
	/// </summary>
	public Component_LevelLootChest_InWorld levelLootChest;

	/// <summary>
	/// Maps a tower type string to its array; it is null until InitZomblinTowers runs in Start.
	/// </summary>
	private Dictionary<string, Component_ZomblinTower[]> zomblinTowers;

	/// <summary>
	/// Static per-type counts built by Init. Active counts completed levels that reveal a tower of
	/// that type, and destroyed counts towers already knocked down. Only
	/// PlayZomblinTowerDestroySequence raises destroyed, and RefreshTowerActiveState recomputes
	/// active, so active minus destroyed is the number of towers waiting for taps.
	/// </summary>
	static Dictionary<string, int> zomblinTowersActiveByType;
	static Dictionary<string, int> zomblinTowersDestroyedByType;

	private List<WorldMapLocation> worldMapLocations;
	// map Level_Id to worldMapLocation
	private Dictionary<string, WorldMapLocation> worldMapLocationById;
	/// <summary>
	/// Keyed by ActiveLevelID so friend pictures can be placed by a friend's BestLevelId.
	/// ToDictionary throws on a duplicate key, so both level IDs must be unique across locations.
	/// </summary>
	private Dictionary<string, WorldMapLocation> worldMapLocationByActiveId;

	/// <summary>
	/// Set when a level is first selected in LevelClicked; a second click on that level within
	/// k_DOUBLE_CLICK_TIME starts it.
	/// </summary>
	[HideInInspector]
	public float lastClickTime = 0.0f;

	const float k_newLevelSlideOutAndPawnMoveSeconds = 0.75f;
	const float k_DOUBLE_CLICK_TIME = 0.6f;

	/// <summary>
	/// Besides the reveal delay, this value is used as the punch-scale length for new locations and
	/// as the vertical lift of the pulse path's control points.
	/// </summary>
	const float k_LEVEL_COMPLETION_DELAY = 1.5f;

	/// <summary>
	/// Set when a level is entered and restored from save; while it is empty,
	/// PositionMarkerPawnAtMostRecentLevel leaves the pawn where it is.
	/// </summary>
	[HideInInspector]
	public string mostRecentLevelId = string.Empty;

	/// <summary>
	/// True only during the 3.7-second camp heal effect in PlayZomblinTowerDestroySequence.
	/// </summary>
	[HideInInspector]
	public bool IsCampHealing = false;

	/// <summary>
	/// Valid only after InitZomblinTowers, which makes sure both dictionaries hold a "camp" entry.
	/// </summary>
	public bool isWorldMapV2CampUnlocked
	{
		get { return zomblinTowersDestroyedByType["camp"] >= zomblinTowers["camp"].Length; }
	}

	public Bounds bounds
	{
		get { return boundsCollider.bounds; }
	}

	/// <summary>
	/// Compares against a fixed 3, not the kala array length, so it needs only the static counters
	/// and no scene instance. A "kala" entry must exist, added by Init or InitZomblinTowers.
	/// </summary>
	public static bool IsKalaRescued()
	{
		return zomblinTowersDestroyedByType["kala"] >= 3;
	}

	/// <summary>
	/// Rebuilds both counters by walking every level. Each level with a tower adds its type at 0,
	/// and each such level ever completed raises both counts. Example: three camp-tower levels with
	/// two completed give active 2 and destroyed 2, so every completed tower level counts as a
	/// destroyed tower at load.
	/// </summary>
	public static void Init()
	{
		zomblinTowersDestroyedByType = new Dictionary<string, int>();
		zomblinTowersActiveByType = new Dictionary<string, int>();

		foreach (LevelData lvl in LevelDataManager.LevelData.Values)
		{
			// Check if level has a zomblin tower
			if (lvl.HasZomblinTower)
			{
				string zomblinTowerID = lvl.ZomblinTowerID;

				// Both dictionaries always gain keys together, so checking one of them is enough.
				if (!zomblinTowersDestroyedByType.ContainsKey(zomblinTowerID))
				{
					zomblinTowersActiveByType.Add(zomblinTowerID, 0);
					zomblinTowersDestroyedByType.Add(zomblinTowerID, 0);
				}

				// Check if level is completed
				if (lvl.EverCompleted)
				{
					zomblinTowersActiveByType[zomblinTowerID]++;
					zomblinTowersDestroyedByType[zomblinTowerID]++;
				}
			}
		}
	}

	/// <summary>
	/// Resets every known type to 0 and recounts completed levels. Destroyed counts are left alone,
	/// so towers revealed since the last count become active, with active above destroyed. Tower
	/// types not already present are skipped rather than added.
	/// </summary>
	public static void RefreshTowerActiveState()
	{
		// Clear the active count of towers
		zomblinTowersActiveByType = zomblinTowersActiveByType.ToDictionary(p => p.Key, p => 0);

		// Iterate over the dictionary of all levels with towers and only increment if EverCompleted
		// (dictionary of levels is faster than all loaded levels from save data)
		foreach (LevelData lvl in LevelDataManager.LevelData.Values)
		{
			// skip this level if it doesn't have a zomblin tower
			if (!lvl.HasZomblinTower)
				continue;

			// Get zomblin tower id
			string zomblinTowerID = lvl.ZomblinTowerID;

			// Check if level with tower is completed
			if (zomblinTowersActiveByType.ContainsKey(zomblinTowerID) && lvl.EverCompleted)
				zomblinTowersActiveByType[zomblinTowerID]++;
		}
	}

	/// <summary>
	/// Only active children are collected, because includeInactive is false. Each location's Init
	/// runs before the ID maps are built, so ActiveLevelID is read after Init.
	/// </summary>
	void Awake()
	{
		// Get all registered world map locations
		worldMapLocations = levelContainer.GetComponentsInChildren<WorldMapLocation>(false).ToList();

		// Initialize world map locations
		foreach (WorldMapLocation location in worldMapLocations)
			location.Init();

		// Initialize world map locations by id
		worldMapLocationById = worldMapLocations.ToDictionary(l => l.m_levelID, l => l);
		worldMapLocationByActiveId = worldMapLocations.ToDictionary(l => l.ActiveLevelID, l => l);
		
		// Set up dependencies
		foreach (WorldMapLocation location in worldMapLocations)
		{
			// Every location's m_levelID must exist in LevelDataManager. Child levels that have no
			// location on this map are skipped, so m_unlockList holds only locations that can be
			// revealed here.
			List<LevelData> children = LevelDataManager.LevelData[location.m_levelID].Children;
			foreach (LevelData child in children)
			{
				if (worldMapLocationById.ContainsKey(child.LevelID))
				{
					location.m_unlockList.Add(worldMapLocationById[child.LevelID]);
				}
			}
		}
	}

	bool IsLevelCompleted(string levelId)
	{
		return LevelDataManager.LevelData[levelId].EverCompleted;
	}

	/// <summary>
	/// Using &gt;= keeps this true even if the destroyed count ever exceeds the array length.
	/// </summary>
	public bool AreAllTowersDestroyed(string type)
	{
		return zomblinTowersDestroyedByType[type] >= zomblinTowers[type].Length;
	}

	/// <summary>
	/// Example: 3 camp towers with 1 destroyed gives 2.
	/// </summary>
	int GetRemainingTowers(string type)
	{
		return zomblinTowers[type].Length - zomblinTowersDestroyedByType[type];
	}

	/// <summary>
	/// Example: 1 of 3 destroyed gives "1/3".
	/// </summary>
	string GetTowersDestroyedProgress(string type)
	{
		return zomblinTowersDestroyedByType[type] + "/" + zomblinTowers[type].Length;
	}

	/// <summary>
	/// Works as a toggle: a visible bubble is hidden, otherwise the quest bubble is shown. The
	/// sound plays in both cases.
	/// </summary>
	public void OnEzraHudTap()
	{
		GGEzraHud hud = Singleton<WorldMap_UIEventHandler>.Instance.ezraHud;
		if (hud.genericBubble.gameObject.activeSelf)
		{
			hud.HideGenericBubble();
		}
		else
		{
			ShowEzraQuestBubble();
		}

		hud.PlayRandomSound(GGEzraHud.Expression.Happy);
	}

	/// <summary>
	/// Shows the first unfinished goal in a fixed order: camp, level rewards, star, then kala. Kala
	/// is shown only once Level_Outskirts_1 is completed. When every goal is done, or only kala is
	/// left and that level isn't completed, the old bubble is hidden and nothing new appears.
	/// </summary>
	public void ShowEzraQuestBubble()
	{
		GGEzraHud hud = Singleton<WorldMap_UIEventHandler>.Instance.ezraHud;

		if (hud.genericBubble.gameObject.activeSelf)
		{
			hud.HideGenericBubble();
		}

		if (!AreAllTowersDestroyed("camp"))
		{
			// The camp text takes the remaining tower count as its format argument, while the
			// progress string shows destroyed/total.
			hud.ShowGenericBubble("Icon - Home", string.Format(ScriptLocalization.Script.ToUnlockCampV2, GetRemainingTowers("camp")),
				GetTowersDestroyedProgress("camp"));
		}
		else if (!AreAllTowersDestroyed("levelrewards"))
		{
			hud.ShowGenericBubble("Icon - Chest", ScriptLocalization.Script.ToUnlockRewards, GetTowersDestroyedProgress("levelrewards"));
		}
		else if (!AreAllTowersDestroyed("star"))
		{
			hud.ShowGenericBubble("Icon - Star - Full", string.Format(ScriptLocalization.Script.ToUnlockLevelQuests, GetRemainingTowers("star")), GetTowersDestroyedProgress("star"));
		}
		else if (!AreAllTowersDestroyed("kala") && IsLevelCompleted("Level_Outskirts_1"))
		{
			hud.ShowGenericBubble("RewardObjectKala", string.Format(ScriptLocalization.Script.ToSaveKala, GetRemainingTowers("kala")), GetTowersDestroyedProgress("kala"));
		}
	}

	/// <summary>
	/// Maps each type to its array, then adds zero counts for any type that no level data
	/// mentioned, so later lookups find every key. It then hides the first destroyed-count towers
	/// of each type in array order; for example, destroyed 2 hides indices 0 and 1. Every type
	/// counted from level data must also be the type of one of the four arrays, because the hide
	/// loop indexes zomblinTowers by each counter key.
	/// </summary>
	void InitZomblinTowers()
	{
		zomblinTowers = new Dictionary<string, Component_ZomblinTower[]>()
		{
			{campZomblinTowers[0].type, campZomblinTowers},
			{chestZomblinTowers[0].type, chestZomblinTowers},
			{starZomblinTowers[0].type, starZomblinTowers},
			{kalaZomblinTowers[0].type, kalaZomblinTowers}
		};

		// Initialize tower counts for all zomblin towers
		foreach (string type in zomblinTowers.Keys)
		{
			if (!zomblinTowersDestroyedByType.ContainsKey(type))
			{
				zomblinTowersActiveByType.Add(type, 0);
				zomblinTowersDestroyedByType.Add(type, 0);
			}
		}

		// Destroy all destroyed zomblin towers
		foreach (KeyValuePair<string, int> p in zomblinTowersDestroyedByType)
		{
			for (int i = 0; i < p.Value; i++)
			{
				// Hide tower
				zomblinTowers[p.Key][i].gameObject.SetActive(false);
			}
		}

		// Arrows appear one second later, through DelayedShowArrowsOverActiveTowers.
		StartCoroutine(DelayedShowArrowsOverActiveTowers());
	}

	/// <summary>
	/// Active towers sit at indices from destroyed up to active minus one. The loop walks them from
	/// the highest index down, marks each one tappable and places an arrow. Example: active 3 and
	/// destroyed 1 give remaining 2, marking indices 2 and 1. If active is not above destroyed,
	/// nothing happens.
	/// </summary>
	void ShowArrowsOverActiveTowers()
	{
		foreach (string type in zomblinTowers.Keys)
		{
			int activeCount = zomblinTowersActiveByType[type];
			int remainingTowerCount = activeCount - zomblinTowersDestroyedByType[type];

			// Show arrow over remaining tower
			for (int i = 0; i < remainingTowerCount; i++)
			{
				Component_ZomblinTower tower = zomblinTowers[type][activeCount - i - 1];
				tower.isActive = true;

				// Show arrow over active tower
				ShowArrowOnTower(tower);
			}
		}
	}

	/// <summary>
	/// InitZomblinTowers runs first so the tower dictionary exists before the rest of the scene can
	/// read it.
	/// </summary>
	void Start()
	{
		InitZomblinTowers();

		// show or hide ezra's marker pawn
		markerPawn.SetActive(Singleton<WorldMap_UIEventHandler>.Instance.EzrasLevel.m_regularLevelData.EverCompleted);
		// The pawn and the arrow over Ezra's level are opposites: the arrow shows only until that
		// level is completed.
		Singleton<WorldMap_UIEventHandler>.Instance.EzrasLevelArrow.SetActive(!Singleton<WorldMap_UIEventHandler>.Instance.EzrasLevel.m_regularLevelData.EverCompleted);
		// set the bounds
		cameraManager.bounds = bounds;

		// toggle the arrow on the camp button
		bool toggleArrowOnCampButton = Singleton<WorldMap_UIEventHandler>.Instance.CampLevelMarker.activeSelf
			&& Singleton<WorldMap_UIEventHandler>.Instance.Location_Home.m_regularLevelData.HomeStats == null;
		// The camp button arrow is shown only when the camp marker is visible and the home level
		// has no HomeStats yet.
		Singleton<WorldMap_UIEventHandler>.Instance.ToggleCampLevelButtonArrow(toggleArrowOnCampButton);

		// The friend list arrives through a callback, so the success handler checks Game.InWorld
		// and the location map again before touching the scene. Failures are ignored.
		if(LorraVex.GetFriendService().IsSocialModuleEnabled())
		{
            // update the display of the friend pics
            LorraVex.GetFriendService().GetFriendLists(
				// success
				i_activeFriendsList =>
				{
					if (!Game.InWorld)
						return;

					if (worldMapLocationByActiveId == null)
						return;

					// sort, group
					Dictionary<string, List<GGUserModel>> friendInfoDict = new Dictionary<string, List<GGUserModel>>();
					foreach (GGUserModel.Friend friend in i_activeFriendsList)
					{
						if (string.IsNullOrEmpty(friend.BestLevelId))
							continue;

						if (!friendInfoDict.ContainsKey(friend.BestLevelId))
							friendInfoDict.Add(friend.BestLevelId, new List<GGUserModel>());

						friendInfoDict[friend.BestLevelId].Add(friend);
					}

					// instantiate nodes
					foreach (string friendLevelId in friendInfoDict.Keys)
					{
						// A BestLevelId with no location on this map is logged and skipped.
						if (!worldMapLocationByActiveId.ContainsKey(friendLevelId))
						{
							Debug.LogWarning("[WorldMap] Couldn't find friend level " + friendLevelId);
							continue;
						}

						var level = worldMapLocationByActiveId[friendLevelId];
						if (level == null)
						{
							Debug.LogWarning("Tried to add friend pic to null world map location: " + friendLevelId);
							continue;
						}

						IEnumerable<string> profilePics =
							friendInfoDict[friendLevelId].Select(friend => friend.ProfilePicUrl);

						// SetParent keeps the world scale by default, so the local scale is reset
						// to one afterwards to make the node follow its location's scale. The node
						// sits 50 units below the location's origin.
						var node = Instantiate(friendNodePrefab).GetComponent<Component_NGUI_FriendNode>();
						node.transform.SetParent(level.transform);
						node.transform.localPosition = new Vector3(0, -50, 0);
						node.Init(profilePics.ToArray());
						node.transform.localScale = Vector3.one;
					}
				},
				// fail
				() =>
				{
                    // Don't worry about it
                });
		}

		// StartCoroutine runs OnLevelComplete up to its first yield before returning. When the
		// completed location unlocks nothing, the ID has already been cleared by the time the next
		// check runs, and no offer is requested.
		StartCoroutine(OnLevelComplete());

		if (!string.IsNullOrEmpty(Game.Instance.m_levelIDJustCompletedForFirstTime))
		{
			GGCRMOfferHelper.RequestLevelCompletedOffer(Game.Instance.m_levelIDJustCompletedForFirstTime);
		}
	}

	void Update()
	{
		CheckForZomblinTowerTap();
	}

	/// <summary>
	/// Polls the primary mouse button every frame and tests the 2D collider that
	/// Physics2D.OverlapPoint returns at that point. One hit can act as both a tower and a friend
	/// node. Friend nodes are tapped here only when enableNGUIInput is false.
	/// </summary>
	void CheckForZomblinTowerTap()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D hit = Physics2D.OverlapPoint(worldPosition);
			if (hit != null)
			{
				var tower = hit.GetComponent<Component_ZomblinTower>();
				if (tower != null && tower.isActive)
				{
					OnZomblinTowerTap(tower);
				}

				var node = hit.GetComponent<Component_NGUI_FriendNode>();
				if (node != null && !node.enableNGUIInput)
				{
					node.OnNodeTapped();
				}
			}
		}
	}

	/// <summary>
	/// Each tap raises tapCount. The first two taps shake the camera, play damage sounds, cycle the
	/// tap text and run a one-second tap effect. The third removes the arrow and starts
	/// destruction. Counts above 3 match neither branch, and the destroy sequence clears isActive
	/// straight away, which stops further taps.
	/// </summary>
	void OnZomblinTowerTap(Component_ZomblinTower tower)
	{
		tower.tapCount++;
		if (tower.tapCount == 3)
		{
			// Destroy arrow
			Destroy(tower.arrow);
			tower.arrow = null;
			tower.HideTapText();

			// Destroy tower
			Tween.ShakeCamera();
			StartCoroutine(PlayZomblinTowerDestroySequence(tower));
		}
		else if (tower.tapCount < 3)
		{
			// Play tap animation
			Tween.ShakeCamera();

			// Play sound fx
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_ZomblinTowerDamaged, BundlePlayTypeID.Random);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ZomblinTowerTappedByPlayer_Overlay1, 1.0f);

			tower.CycleTapText();

			StartCoroutine(PlayZomblinTowerTapFx(tower));
		}
	}

	/// <summary>
	/// The tap effect lives for one second at the tower's position, then is destroyed.
	/// </summary>
	IEnumerator PlayZomblinTowerTapFx(Component_ZomblinTower tower)
	{
		tower.animation.PlayTapAnim();
		var fx = (GameObject)Instantiate(zomblinTowerTapFxPrefab);
		fx.transform.position = tower.transform.position;

		yield return new WaitForSeconds(1.0f);

		Destroy(fx);
	}

	/// <summary>
	/// Counts the tower as destroyed first, then works out whether it finishes its type, meaning
	/// destroyed reaches the array length. The four flags are computed before any wait, so the
	/// celebration matches this tap even if another tower falls meanwhile.
	/// </summary>
	IEnumerator PlayZomblinTowerDestroySequence(Component_ZomblinTower tower)
	{
		zomblinTowersDestroyedByType[tower.type]++;

		int maxCount = zomblinTowers[tower.type].Length;
		int destroyedCount = zomblinTowersDestroyedByType[tower.type];

		bool isTowerAtCamp = tower.type == "camp" && destroyedCount >= maxCount;
		bool isTowerAtLevelRewards = tower.type == "levelrewards" && destroyedCount >= maxCount;
		bool isTowerAtKala = tower.type == "kala" && destroyedCount >= maxCount;
		bool isTowerAtLevelQuest = tower.type == "star" && destroyedCount >= maxCount;
		tower.isActive = false;

		tower.animation.PlayDestroyAnim();

		// Example of the camp step number: the second camp tower gives 1 + 2 + 0 = 3, and the
		// third gives 1 + 3 + 1 = 5.
		if (tower.type == "camp")
		{
			// camp has 1 green + 2 blue + another blue if ==3
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"camp_tower_" + destroyedCount,
				(1 + destroyedCount + (destroyedCount > 2 ? 1 : 0)).ToString()
				);
            
		}
		else if (tower.type == "star")
		{
			// Example: the second star tower reports step 13.
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"level_quests_tower_" + destroyedCount,
				(11 + destroyedCount).ToString()
				);
		}
		else if (tower.type == "levelrewards")
		{
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"level_rewards_tower_" + destroyedCount,
				"10"
				);
		}
		else if (tower.type == "kala")
		{
			// Example: the third kala tower reports step 18.
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"kala_tower_" + destroyedCount,
				(15 + destroyedCount).ToString()
				);
		}

		// The tower stays visible for three seconds after its destroy animation starts, then is
		// deactivated.
		yield return new WaitForSeconds(3.0f);

		tower.gameObject.SetActive(false);

		// if only one left, go there automatically
		if (zomblinTowersDestroyedByType["camp"] == 1)
		{
			TomeTip.ShowDialog("PEPPE_CampTower1_Destroyed");
		}
		else if (!isTowerAtCamp && !isTowerAtLevelRewards && !isTowerAtKala && !isTowerAtLevelQuest)
		{
			yield return new WaitForSeconds(0.4f);
			JumpToHighestUnlockedLevel();
		}

		// Tower at camp has special animation
		if (isTowerAtCamp)
		{
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"camp_unlocked",
				"8"
				);

			IsCampHealing = true;

			var healFx = (GameObject)Instantiate(campUnlockFxPrefab);
			healFx.transform.position = worldMapLocationById["Level_Home"].transform.position;

			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_CampNodeHeal, 1.0f);

			// Show UI up button
			worldMapLocationById["Level_Home"].ToggleLockedState(false);

			yield return new WaitForSeconds(3.7f);

			// Destroy healing fx
			Destroy(healFx);

			IsCampHealing = false;
			Singleton<WorldMap_UIEventHandler>.Instance.CampLevelArrow.SetActive(true);
            // Show the camp unlock dialog at camp unlock time
            Singleton<WorldMap_UIEventHandler>.Instance.victoryPopup.Show(
                ScriptLocalization.Script.Celebration_CampUnlocked_Header, null, null);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_CampUnlocked, 1f);
            yield return new WaitForSeconds(4.0f);
        }
        else if (isTowerAtLevelRewards)
        {
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"level_rewards_unlocked",
				"11"
				);

			// Play pulse animation
			var pulseHitFx = (GameObject)Instantiate(zomblinTowerPulseHitFxPrefab);
			pulseHitFx.transform.position = levelLootChest.transform.position;

			// The chest's own effect is removed before it moves.
			Destroy(levelLootChest.fx);

			yield return new WaitForSeconds(1.0f);

			Destroy(pulseHitFx);

			// Move chest to UI
			GameObject sendLootChestUITo = Singleton<WorldMap_UIEventHandler>.Instance.levelLootChest;
			Vector2 UILootChestPosition = GuiManager.GetWorldPositionOfGUI(sendLootChestUITo);
			// Over 0.3 seconds the chest flies to 0.1 below the HUD chest's world position and
			// shrinks to 0.29 scale on the Flying Objects sorting layer. After that the HUD chest
			// replaces it and a Treasure_Chest is added to the saved bring-home rewards.
			LTDescr moveLootChestTween
				= LeanTween.move(levelLootChest.gameObject, UILootChestPosition - new Vector2(0.0f, 0.1f), 0.3f);
			LeanTween.scale(levelLootChest.gameObject, Vector3.one * 0.29f, 0.3f);
			levelLootChest.GetComponent<SpriteRenderer>().sortingLayerName = "Flying Objects";

			yield return moveLootChestTween.Wait();

			levelLootChest.gameObject.SetActive(false);
			Singleton<WorldMap_UIEventHandler>.Instance.levelLootChest.SetActive(true);
			SaveLoad.AddItemToSavedBringHomeRewards("Treasure_Chest");

			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_LevelRewardsUnlocked, 1f);
			// Show dialog
			Singleton<WorldMap_UIEventHandler>.Instance.victoryPopup.Show(
				ScriptLocalization.Script.Celebration_RewardsUnlocked_Header,
				ScriptLocalization.Script.Celebration_RewardsUnlocked_Bullets,
				JumpToHighestUnlockedLevel);
			
			yield return new WaitForSeconds(8.0f);
		}
		else if (isTowerAtKala)
		{
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"kala_saved",
				"19"
				);

			// Starts a cinematic aimed 4 units left of the tower. Kala's ship is swapped for the
			// rescue effect for four seconds, then the cinematic ends and the camera returns to
			// Level_Home.
			Singleton<WorldMap_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(tower.transform.position - new Vector3(4,0), null, 
				true, 
				1f, 0f
				);
			
			var cageFx = (GameObject) Instantiate(kalaRescuePrefab);
			cageFx.transform.position = kalasShip.transform.position;
			kalasShip.SetActive(false);

			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_KalaSaved_AnimationAudio, 1f);

			yield return new WaitForSeconds(4f);

			// Destroy cage fx
			Destroy(cageFx);

			Singleton<WorldMap_UIEventHandler>.Instance.GGCinematicController.EndCinematic(0f);
			
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_KalaSaved_PostAnimation, 1f);
			Singleton<WorldMap_UIEventHandler>.Instance.CampLevelArrow.SetActive(true);

			// jump back to camp node
			MoveCameraTo("Level_Home");

			// show dialog
			Singleton<WorldMap_UIEventHandler>.Instance.victoryPopup.Show(
				ScriptLocalization.Script.Celebration_KalaUnlocked_Header,
				ScriptLocalization.Script.Celebration_KalaUnlocked_Bullets, null);
		}
		else if ( isTowerAtLevelQuest )
		{
			GGAnalyticsHelper.SendFirstStepsEvent(
				"world_map",
				"level_quests_unlocked",
				"15"
				);

			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Celebrate_QuestsUnlocked, 1.0f);

			Singleton<WorldMap_UIEventHandler>.Instance.victoryPopup.Show( ScriptLocalization.Script.Celebration_QuestsUnlocked_Header, ScriptLocalization.Script.Celebration_QuestsUnlocked_Bullets, JumpToHighestUnlockedLevel );
			// Level_Grasslands_8's visibility is refreshed only after the five-second wait, when
			// the quests popup has been up for that time.
			yield return new WaitForSeconds(5.0f);

			// unhide greenwall level
			worldMapLocationById["Level_Grasslands_8"].UpdateElementVisibility();
		}
	}

	/// <summary>
	/// Targets the tower at index active minus one, the most recently revealed one. For example,
	/// active 2 targets index 1. The pulse starts from the location of the level that
	/// LevelDataManager reports as destroying that tower. The active count for this type must be at
	/// least 1, so the caller must have raised it first, for example with RefreshTowerActiveState.
	/// </summary>
	public void ShootZomblinTowerPulse(string towerType)
	{
		// Get most right next tower
		int i = zomblinTowersActiveByType[towerType] - 1;
		Component_ZomblinTower tower = zomblinTowers[towerType][i];

		// Get level that destroys this tower
		var lvl = LevelDataManager.GetLevelThatDestroysZomblinTowerOfTypeAtIndex(towerType, i);

		// Get worldmaplocation
		WorldMapLocation location = worldMapLocationById[lvl.LevelID];

		// Stop showing the arrows on active towers
		StopCoroutine(DelayedShowArrowsOverActiveTowers());

		// Play pulse animation
		StartCoroutine(PlayZomblinTowerPulseSequence(location.transform, tower));
	}

	/// <summary>
	/// Marks the tower tappable at once, then sends a pulse along a two-second LeanTween Bezier
	/// path. LeanTween reads the points as start, end control, start control, end. When the tower
	/// is to the right (dir above 0), the tower's control point sits 1 unit left of it and the
	/// source's control point 1 unit right of it, both lifted k_LEVEL_COMPLETION_DELAY units, so
	/// the curve arcs upward between them.
	/// </summary>
	IEnumerator PlayZomblinTowerPulseSequence(Transform from, Component_ZomblinTower tower)
	{
		tower.isActive = true;

		// Spawn pulse
		GameObject pulse = (GameObject)Instantiate(zomblinTowerPulsePrefab);
		pulse.transform.position = (Vector2)from.position;

		// calculate relative movement direction
		float dir = (tower.transform.position.x - from.position.x);
		LTBezierPath path = new LTBezierPath(
				new Vector3[]{
					from.position,
					tower.transform.position
						+ new Vector3(2 * dir > 0 ? -1 : 1, k_LEVEL_COMPLETION_DELAY),
					from.position
						+ new Vector3(-2 * dir > 0 ? -1 : 1, k_LEVEL_COMPLETION_DELAY),
					tower.transform.position
				});
		LTDescr tween = LeanTween.move(pulse, path, 2.0f).setOrientToPath2d(true);

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ZomblinTowerHitByEnergyFull, 1.0f);

		// wait for pulse to reach tower
		yield return tween.Wait();

		// Destroy pulse
		Destroy(pulse);

		// Show hit animation
		GameObject hitFx = (GameObject)Instantiate(zomblinTowerPulseHitFxPrefab);
		hitFx.transform.position = tower.transform.position;

		yield return new WaitForSeconds(1.0f);

		// Destroy hit fx
		Destroy(hitFx);

		// Show arrows again
		ShowArrowsOverActiveTowers();
	}

	IEnumerator DelayedShowArrowsOverActiveTowers()
	{
		yield return new WaitForSeconds(1.0f);
		ShowArrowsOverActiveTowers();
	}

	/// <summary>
	/// Reuses the tower's existing arrow, so repeated calls never stack arrows. The arrow is placed
	/// 1.2 units above the tower in world space and has no parent, so it does not follow later
	/// tower moves.
	/// </summary>
	GameObject ShowArrowOnTower(Component_ZomblinTower tower)
	{
		if (tower.arrow == null)
		{
			var arrow = (GameObject)Instantiate(zomblinTowerArrowPrefab);
			tower.arrow = arrow;
		}

		tower.arrow.transform.position = tower.transform.position + new Vector3(0, 1.2f, 0);
		return tower.arrow;
	}

	/// <summary>
	/// Shows the first tip whose m_showInWorldMapAfterLevel matches the level and returns true.
	/// When several match, the dictionary's enumeration order decides which one.
	/// </summary>
	bool CheckForTomeTip(string levelId)
	{
		foreach (var item in TomeTip.Tips)
		{
			var tip = item.Value;
			if (tip.m_showInWorldMapAfterLevel == levelId)
			{
				TomeTip.ShowDialog(tip.ID);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Updates the player's BestLevelId on the friend service only when the camp profile exists and
	/// the stored value differs from the highest unlocked level; the result callbacks do nothing.
	/// Afterwards it loads CRM offers, raises the login counter and calls ShowOffer with null.
	/// </summary>
	public void OnWorldFinishedLoading()
	{
		// Start world track
		Singleton<MusicManager>.Instance.StartTrack();

		Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();

		Component_NGUI_VictoryChestsEntryButton.ShowChestHUD(false);

		// Jump to most recent level if off top
		ForcePawnToMostRecentLevel();

		if (LorraVex.GetFriendService().HasCampProfileBeenSet() && GetHighestUnlockedLevel() != null)
		{
			string highestLevelID = GetHighestUnlockedLevel().m_levelID;

			GGUserModel.Player userModel = LorraVex.GetFriendService().GetMyUserModel();

 			if (userModel.BestLevelId != highestLevelID)
			{
				LorraVex.GetFriendService().SetUserStats(userModel.DragonPower, userModel.StarCount, userModel.Score, userModel.DragonsDiscovered, highestLevelID, () =>
				{
					// Success, Do Nothing
				}, () =>
				{
					// Fail, Do Nothing  
				});
			}
		}
		ChecksForEventType2Leaderboard();

		//Load our list of server offers
		LorraVex.GetCRMOfferService().LoadOffers();
        //Increment the login counter!
        CRMOfferManager.Instance.UpdateLoginCounter();
		//auto play any login conditional offers
		LorraVex.GetCRMOfferService().ShowOffer(null);
	}

	private void ChecksForEventType2Leaderboard ()
	{
	}

	/// <summary>
	/// Acts only while the rightmost location is not yet completed: if the pawn is on a camp
	/// location, it is sent to the highest unlocked level rather than to mostRecentLevelId.
	/// </summary>
	private void ForcePawnToMostRecentLevel()
	{
		if (HasCompletedLevelPath() == false)
		{
			// if pawn is on the camp, jump to current location (most advanced level)
			foreach( WorldMapLocation location in worldMapLocations )
			{
				if (location.IsCamp && IsPawnAtLocation( location ))
				{
					JumpToHighestUnlockedLevel();
				}
			}
		}
	}

	/// <summary>
	/// Matches when both x and y are within 0.05 world units of the location; z is ignored.
	/// </summary>
	bool IsPawnAtLocation( WorldMapLocation location )
	{
		return Math.Abs(markerPawn.transform.position.x - location.transform.position.x) < 0.05f && Math.Abs(markerPawn.transform.position.y - location.transform.position.y) < 0.05f;
	}

	/// <summary>
	/// TeleportPawnTo also ignores IDs with no location, so an unknown saved ID leaves the pawn in
	/// place.
	/// </summary>
	void PositionMarkerPawnAtMostRecentLevel()
	{
		if (mostRecentLevelId != string.Empty)
			TeleportPawnTo(mostRecentLevelId);
	}

	/// <summary>
	/// The rewards dialog is tried for every win. If the first-time completed location unlocks
	/// nothing, its ID is cleared at once. Otherwise particles play, and after the delay the tips
	/// and unlock reveal run. If the scene has left the world during the wait, it stops without
	/// clearing the ID.
	/// </summary>
	IEnumerator OnLevelComplete()
	{
		TryShowRewardsDialog();

		string levelID = Game.Instance.m_levelIDJustCompletedForFirstTime;
		if (!string.IsNullOrEmpty(Game.Instance.m_levelIDJustCompletedForFirstTime))
		{
			TryShowRatingsDialog_AndClearLevelJustWonID();

			// Get location that was just completed
			WorldMapLocation justCompletedLocation = GetLocationForLevelID(levelID);
			if (justCompletedLocation.m_unlockList == null || justCompletedLocation.m_unlockList.Count == 0)
			{
				// Pretend the level was never just completed
				Game.Instance.m_levelIDJustCompletedForFirstTime = string.Empty;
			}
			else
			{
				bool tomeTipActive = false;	
				justCompletedLocation.AddNewlyCompletedParticles();

				// wait a couple seconds before seeing the newly-unlocked now!
				yield return new WaitForSeconds(k_LEVEL_COMPLETION_DELAY);

				// InGame scene can force switch to Deco scene, async loading and wait for the result
				if (!Game.InWorld)
					yield break;

				// Show tips
				tomeTipActive = CheckForTomeTip(levelID);

				// Make children appear
				TriggerLocationChildrenAppearance(justCompletedLocation, tomeTipActive);

				// we've done all the shenanigans when completing a level, so clear this variable
				Game.Instance.m_levelIDJustCompletedForFirstTime = string.Empty;
			}
		}
    }

	/// <summary>
	/// Shows a popup for the reward earned by the level just won, with {0} in the body replaced by
	/// the reward's definition name. It then clears RewardPrefabNameEarned so the popup appears
	/// only once. It leaves m_levelJustWon set for TryShowRatingsDialog_AndClearLevelJustWonID.
	/// </summary>
	private static void TryShowRewardsDialog()
	{
		if (String.IsNullOrEmpty(Game.Instance.m_levelJustWon))
		{
			return;
		}

		var justWonLevel = LevelDataManager.LevelData[Game.Instance.m_levelJustWon];
		if (justWonLevel.RewardPrefabNameEarned != String.Empty)
		{
			var def = MatchObjectDefinition.Definitions[justWonLevel.RewardPrefabNameEarned];
			string message = ScriptLocalization.Script.Level_MultiWinRewardGotten_Body;
			message = message.Replace("{0}", def.Name);
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                ScriptLocalization.Script.Level_MultiWinRewardGotten_Title, message,
                ScriptLocalization.Script.Button_Awesome, true, def), PopupAdditionMode.STACK);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_GotLevelProgressReward, 1.0f);
            justWonLevel.RewardPrefabNameEarned = string.Empty;
        }
    }

	/// <summary>
	/// Reached only when a level was completed for the first time. The rating dialog, or failing
	/// that the notification permission prompt, runs only while no popup is showing. m_levelJustWon
	/// is cleared either way, so this runs at most once per win.
	/// </summary>
	private void TryShowRatingsDialog_AndClearLevelJustWonID()
	{
		if (String.IsNullOrEmpty(Game.Instance.m_levelJustWon))
		{
			return;
		}

		if (!ModalDialogCounter.AreAnyPopupsShowing())
		{
			bool ratingDialogShown = Game.Instance.TryShowRatingDialog();
			if (!ratingDialogShown)
			{
				Game.Instance.TryAskForNotificationPermission();
			}
		}

		Game.Instance.m_levelJustWon = String.Empty;
	}

	private bool VerifyChildLocation(WorldMapLocation child, WorldMapLocation parent)
	{
		// A null child is reported through GuiManager.ErrorMessage naming the parent, and false is
		// returned.
		if (child == null)
		{
			GuiManager.ErrorMessage("Level Unlock is null in m_unlocks list for: " + parent);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Secret unlocks are skipped. Every other unlock is activated and snapped to the completed
	/// location. Non-camp locations then slide back to m_originalPosition over 0.75 seconds with a
	/// punch scale, while camp locations jump straight there. Only the first non-secret unlock
	/// moves the pawn and, unless a tome tip is showing, the camera: a camp gets a swoop and the
	/// home unlock event, and a level also gets its info panel and a sound.
	/// </summary>
	private void TriggerLocationChildrenAppearance(WorldMapLocation completedLocation, bool tomeTipActive)
	{
		// True until the first non-secret unlock has been handled.
		bool flightInProgressSlowly = true;

		// Iterate over all unlocks
		foreach (WorldMapLocation unlocked in completedLocation.m_unlockList)
		{
			if (unlocked.IsSecret)
				continue;

			// Activate lock and unlock graphic
			unlocked.gameObject.SetActive(true);
			unlocked.UpdateElementVisibility();

			// Set position of unlocked level panel to position of completed level
			unlocked.transform.position = completedLocation.transform.position;
			if (unlocked.IsCamp == false)
			{
				Tween.MoveTo(unlocked.gameObject, contextId: "NewLevelAppear_Slide", overrideExisting: false,
					seconds: k_newLevelSlideOutAndPawnMoveSeconds, x: unlocked.m_originalPosition.x,
					y: unlocked.m_originalPosition.y);
				Tween.PunchScale(unlocked.gameObject, contextId: "NewLevelAppear_PunchScale",
					seconds: k_LEVEL_COMPLETION_DELAY, amplitude: 0.5f);
			}
			else
			{
				unlocked.transform.position = unlocked.m_originalPosition;
			}

			if (flightInProgressSlowly)
			{
				MovePawnTo(unlocked.m_originalPosition.x, unlocked.m_originalPosition.y);
				flightInProgressSlowly = false;
				if (unlocked.IsCamp)
				{
					if (!tomeTipActive)
					{
						cameraManager.SwoopTo(unlocked.m_originalPosition.x, unlocked.m_originalPosition.y);
					}
					AdjustEvents.OnHomeUnlock();
				}
				else
				{
					if (!tomeTipActive)
					{
						MoveCameraTo(unlocked.ActiveLevelID);
						Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.ShowForLevel(unlocked.ActiveLevelID);
					}

					if (LevelDataManager.LevelData[unlocked.ActiveLevelID].IsSecret)
						Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SelectSecretLevel, 1.0f);
					else
						Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random );
				}
			}

			TriggerLocationChildrenAppearance_SpecialCases(unlocked);
		}

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WorldLevelUnlock, 1.0f);
	}

	/// <summary>
	/// Only the home location has a special case: it shows the camp arrow.
	/// </summary>
	void TriggerLocationChildrenAppearance_SpecialCases(WorldMapLocation location)
	{
		if (location == Singleton<WorldMap_UIEventHandler>.Instance.Location_Home)
		{
			Singleton<WorldMap_UIEventHandler>.Instance.CampLevelArrow.SetActive(true);
		}
	}

	/// <summary>
	/// Only locations that were active during Awake are in the list, so this cannot reveal the
	/// others.
	/// </summary>
	public void DEBUG_SHOW_ALL_LOCATIONS()
	{
		foreach (WorldMapLocation wml in worldMapLocations)
		{
			wml.gameObject.SetActive(true);
			wml.UpdateElementVisibility();
		}
	}

	/// <summary>
	/// Linear search that matches either the regular or the challenge level ID. The first match
	/// wins, and null is returned when none matches. MovePawnTo(string) and MoveCameraTo need an ID
	/// that matches.
	/// </summary>
	public WorldMapLocation GetLocationForLevelID(string levelID)
	{
		foreach (WorldMapLocation location in worldMapLocations )
		{
			if( location.m_levelID == levelID || location.m_challengeLevelID == levelID )
			{
				return location;
			}
		}

		return null;
	}

	public void LevelClicked( WorldMapLocation location )
	{
		LevelClicked( location.ActiveLevelID );
	}

	/// <summary>
	/// A click while the info panel is not showing this level records the time, moves the pawn and
	/// camera, opens the panel and plays a sound. A click while it already shows this level starts
	/// the level only within 0.6 seconds. That path doesn't update lastClickTime, so the time is
	/// always measured from the click that opened the panel.
	/// </summary>
	public void LevelClicked( string levelID )
	{
		LevelClicked_HandleSpecialCases( levelID );
        if (Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.IsShowingFor(levelID))
        {
            float timeSinceLastClick = Time.time - lastClickTime;
            if (timeSinceLastClick <= k_DOUBLE_CLICK_TIME)
                Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.PlayLevelButtonClicked();
        }
        else{
            lastClickTime = Time.time;
            MovePawnTo (levelID);
            MoveCameraTo( levelID );
            Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.ShowForLevel( levelID );
            if (LevelDataManager.LevelData[levelID].IsSecret)
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SelectSecretLevel, 1.0f);
            else
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
        }
	}

	/// <summary>
	/// Finds the rightmost location by world x, ignoring locations with no active data and test or
	/// secret levels, and reports whether it was ever completed. It returns false when none
	/// qualifies. On equal x the first one found wins, because the comparison is strict.
	/// </summary>
	bool HasCompletedLevelPath()
	{
		float maxX = System.Single.MinValue;
		WorldMapLocation furthestLocationAvailable = null;

		foreach( WorldMapLocation location in worldMapLocations )
		{
			if (location.ActiveLevelData == null ||
				location.ActiveLevelData.IsTest ||
				location.ActiveLevelData.IsSecret)
				continue;

			if( location.transform.position.x > maxX )
			{
				maxX = location.transform.position.x;
				furthestLocationAvailable = location;
			}
		}

		if( furthestLocationAvailable == null )
		{
			return false;
		}

		return furthestLocationAvailable.ActiveLevelData.EverCompleted;
	}

	/// <summary>
	/// Highest means furthest right in world x among unlocked, non-test, non-secret locations;
	/// returns null when none qualifies.
	/// </summary>
	public WorldMapLocation GetHighestUnlockedLevel()
	{
		float maxX = System.Single.MinValue;
		WorldMapLocation furthestLocationAvailable = null;

		foreach (WorldMapLocation location in worldMapLocations)
		{
			if (location.Unlocked == false)
				continue;

			if (location.ActiveLevelData.IsTest || location.ActiveLevelData.IsSecret)
				continue;

			if (location.transform.position.x > maxX)
			{
				maxX = location.transform.position.x;
				furthestLocationAvailable = location;
			}
		}

		return furthestLocationAvailable;
	}

	public void JumpToHighestUnlockedLevel()
	{
		WorldMapLocation location = GetHighestUnlockedLevel();
		if (location == null)
			return;

		MovePawnTo(location.ActiveLevelID);
		MoveCameraTo(location.ActiveLevelID);
		Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.ShowForLevel(location.ActiveLevelID);

		if (LevelDataManager.LevelData[location.ActiveLevelID].IsSecret)
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SelectSecretLevel, 1.0f);
		else
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
	}

	void LevelClicked_HandleSpecialCases( string levelID )
	{
		if( Singleton<WorldMap_UIEventHandler>.Instance.EzrasLevel.m_levelID == levelID )
		{
			Singleton<WorldMap_UIEventHandler>.Instance.EzrasLevelArrow.SetActive( false );
		} 
		else if( Singleton<WorldMap_UIEventHandler>.Instance.Location_Home.m_levelID == levelID )
		{
			Singleton<WorldMap_UIEventHandler>.Instance.CampLevelArrow.SetActive( false );
			Singleton<WorldMap_UIEventHandler>.Instance.ToggleCampLevelButtonArrow( false );
		}
	}

	void MovePawnTo( string levelID )
	{
		WorldMapLocation location = GetLocationForLevelID( levelID );
		MovePawnTo( location.transform.position.x, location.transform.position.y );
	}

	/// <summary>
	/// Passes overrideExisting true under the WorldPawnMoveToLevel context, unlike the new-location
	/// slide, which passes false.
	/// </summary>
	void MovePawnTo( float x, float y )
	{
		if (markerPawn.activeSelf)
		{
			Tween.MoveTo(markerPawn, contextId: "WorldPawnMoveToLevel", overrideExisting: true,
				seconds: k_newLevelSlideOutAndPawnMoveSeconds, x: x, y: y);
		}
	}

	void TeleportPawnTo( string levelID )
	{
		WorldMapLocation location = GetLocationForLevelID( levelID );
		if (location == null)
		{
			return;
		}

		// Keeps the pawn's own z so that only its map position changes.
		markerPawn.transform.position = new Vector3(location.transform.position.x, location.transform.position.y, markerPawn.transform.position.z);
	}

	/// <summary>
	/// Targets the location's m_originalPosition rather than its current position, which may still
	/// be mid-slide. The info panel marker's width is converted from GUI pixels to screen pixels,
	/// negated, truncated to int and passed as the fourth SwoopTo argument.
	/// </summary>
	void MoveCameraTo( string levelID )
	{
		WorldMapLocation location = GetLocationForLevelID( levelID );
		float levelInfoOffsetInPixels = GuiManager.GuiPixelsToScreenPixels(
				Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.CameraScreenOffsetWidthMarker.width );
		cameraManager.SwoopTo( location.m_originalPosition.x, location.m_originalPosition.y, 0, (int)-levelInfoOffsetInPixels, 0, 0 );
	}

	/// <summary>
	/// Saves only the camera state and mostRecentLevelId; tower progress is not saved here, because
	/// Init rebuilds it from level data.
	/// </summary>
	public static SaveData_Map_World GetSaveDataObject()
	{
		SaveData_Map_World data = new SaveData_Map_World();

		data.m_cameraData = Singleton<WorldMapManager>.Instance.cameraManager.GetSaveDataObject();
		data.m_mostRecentLevelID = Singleton<WorldMapManager>.Instance.mostRecentLevelId;

		return data;
	}

	public static void InitFromSaveData(SaveData_Map_World data)
	{
		// The ID must be set before PositionMarkerPawnAtMostRecentLevel runs, because that call
		// reads it.
		Singleton<WorldMapManager>.Instance.cameraManager.InitFromSaveData(data.m_cameraData);

		// keep track of which level was most recently played
		Singleton<WorldMapManager>.Instance.mostRecentLevelId = data.m_mostRecentLevelID;

		// pawn position can't be saved, it has to match the latest discovered level
		Singleton<WorldMapManager>.Instance.PositionMarkerPawnAtMostRecentLevel();
	}

	/// <summary>
	/// Returns false without charging when an outdated save of a non-home level is deleted, or when
	/// energy is short. Otherwise it charges, records the level, optionally adds the world map to
	/// the Android back path, and loads the level. An outdated camp save is only recorded as an
	/// exception, and entry continues.
	/// </summary>
	public static bool TryEnterLevelAndChargeProperEnergyCost(string levelID, bool addCurrentLevelToAndroidStack, Component_NGUI_UITransition uiTransitionerToHide = null, WorldMapLocation mapLocation = null)
	{
		LevelData destLevelData = LevelDataManager.LevelData[levelID];

		if (Level.LevelSaveFileExists(levelID))
		{
			int saveMapVersion = Level.GetSaveFileMapVersion_IfSaveExists(levelID);
			int currentlyShippingMapVersion = Level.GetMostCurrentMapVersionNumber(levelID);
			if (saveMapVersion != currentlyShippingMapVersion)
			{
				if (destLevelData.IsAHomeArea)
				{
					Globals.RecordException("UnexpectedLevelVersion", String.Format("Camp had unexpected version={0}, expected={1}", saveMapVersion, currentlyShippingMapVersion), null);
				}
				else
				{
					if (uiTransitionerToHide != null)
					{
						uiTransitionerToHide.Hide();
					}

					Level.DeleteSaveFileAndBackup(levelID);

					if (mapLocation != null)
					{
						mapLocation.HideInProgressText();
					}

					PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
							ScriptLocalization.Script.Dialog_LevelUpdated_Title,
							ScriptLocalization.Script.Dialog_LevelUpdated_Body
						), PopupAdditionMode.STACK);

					return false;
				}
			}
		}

		// Resuming a saved level costs its base energy plus TimesExitedWithoutEnd, capped at the
		// energy currency cap. Example: cost 5, exited 3 times and a cap of 100 give 8. Levels
		// with a cost of 0 skip charging entirely, whatever their exit count.
		if (destLevelData.EnergyCost > 0)
		{
			int energyToCharge = destLevelData.EnergyCost;

			if (Level.LevelSaveFileExists(levelID))
			{
				energyToCharge += destLevelData.TimesExitedWithoutEnd;
				if (energyToCharge > Currencies.CurrencyCaps[CurrencyID.Energy])
				{
					energyToCharge = Currencies.CurrencyCaps[CurrencyID.Energy];
				}
			}

			if (!Currencies.CanAfford(CurrencyID.Energy, energyToCharge))
			{
				Currencies.ShowNotEnoughEnergyDialog(energyToCharge);
				return false;
			}

			Currencies.Charge(CurrencyID.Energy, energyToCharge);
			GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Energy, EnumEconSpendType.PLAY_LEVEL, levelID, null, -1L, energyToCharge, null, null);
		}

		// remember the level so the world can restore the pawn position
		if (Singleton<WorldMapManager>.Exists)
		{
			Singleton<WorldMapManager>.Instance.mostRecentLevelId = levelID;
		}

		if (addCurrentLevelToAndroidStack)
		{
			AndroidBackPathItem.AddWorldMap();
		}

		Game.Instance.LoadLevel(levelID);

		return true;
	}
}
