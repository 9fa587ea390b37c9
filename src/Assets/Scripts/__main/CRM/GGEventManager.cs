/*
 * Manages a single live event fetched from a backend. Init builds the API client and subscribes
 * OnGameAction to game actions. LoadEvent requests the event, and OnEventSuccess parses it, stores
 * per-event save data, downloads images and loads the level's asset bundles, while
 * eventFetchStatus records where that pipeline stands. The static eventDefinition and the
 * userEventData list are shared by every query; OnLoad and OnSave swap userEventData in and out of
 * player data. During play, game actions become event currency through configured multipliers,
 * crossed tiers grant rewards as loot orbs or deferred bring-home items, and other methods decide
 * which popups to show and mark them as seen.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.DragonBook;
using SRF;

namespace BrataRen.MergeDragons
{
	public static class GGEventManager
	{
		#region Variables

		/// <summary>
		/// Lifecycle of one fetch: NotInitialized until the first LoadEvent, InProgress while the
		/// request or bundle load runs, and Success only after bundles loaded and every reward
		/// prefab exists. Error covers request and parse failures, and BundleFailed covers bundle
		/// or prefab failures.
		/// </summary>
		public enum EventFetchStatus {NotInitialized, InProgress, Success, Error, BundleFailed};

		/// <summary>
		/// Current stage of the fetch pipeline, read by IsEventLoaded, IsEventLoadedWithError,
		/// IsEventLoadInProgress and the ShouldTry methods.
		/// </summary>
		private static EventFetchStatus eventFetchStatus = EventFetchStatus.NotInitialized;

		/// <summary>
		/// Parsed definition of the latest accepted response. It stays null until the first parse
		/// succeeds and is replaced on each later one, so many methods dereference it only behind
		/// IsEventLoaded or a null check.
		/// </summary>
		private static GGEventDefinition eventDefinition;

		private static CRMImageDownloader imageDownloader;

		/// <summary>
		/// Save entries for every event seen, not only the current one. OnLoad adopts the loaded
		/// list and OnSave hands the same instance back, so edits made here are what gets saved.
		/// </summary>
		private static List<SaveData_Event> userEventData = new List<SaveData_Event>();
		private static GGEventApi eventApi;
		/// <summary>
		/// Counts refetches after a response whose end time had already passed; reset to zero
		/// whenever a response is accepted.
		/// </summary>
		private static int retry;

		/// <summary>
		/// Passed to the adapter in Init and not assigned anywhere in this class, so it stays null.
		/// </summary>
		private static string environment = null;

		// Persistence

		private static IPersistencyService _db;

		/// <summary>
		/// Persistence key for the flag behind RewardPopupAutoShown.
		/// </summary>
		private const string FINAL_REWARD_SHOWN = "FINAL_EVENT_REWARD_SHOWN";

		/// <summary>
		/// Cache of that flag; null means it has not been read from the DB yet.
		/// </summary>
		private static bool? _rewardShown = null;

		public static bool RewardPopupAutoShown
		{
			get
			{
				// After the first read, the cached value answers without touching the DB.
				if (_rewardShown != null) return (_rewardShown == true);

				// The DB handle is fetched lazily on first use by either accessor.
				if (_db == null) _db = LorraVex.GetDB();
				_rewardShown = _db.GetBool (FINAL_REWARD_SHOWN);

				return (_rewardShown == true);
			}

			set
			{
				// Skips the write when the value is unchanged. With a null cache the lifted
				// comparison is false, so the first set always writes.
				if (_rewardShown == value) return;

				if (_db == null) _db = LorraVex.GetDB();

				_rewardShown = value;
				_db.SetBool (FINAL_REWARD_SHOWN, value);
			}
		}

		// List of proper rewards the user has received but are not yet highlighted.

		private static readonly List<DrawnObject> _requiresHighlight = new List<DrawnObject>();

		// Update loop management

		private static float _lastWaitAndFetchTime = 0f;
		/// <summary>
		/// Minimum seconds of Time.time between fetch checks in WaitAndFetchEventData, i.e. 30
		/// minutes.
		/// </summary>
		private const float WAIT_AND_FETCH_INTERVAL = 1800f;

		#endregion

		#region INIT

		/// <summary>
		/// Must run before LoadEvent, since LoadEventFromEos uses eventApi. The handler is stored
		/// in buy so that the same delegate instance is the one added to
		/// GameActionHandler.OnAction.
		/// </summary>
		public static void Init()
		{
			WellezoEOSAdapter zAdapter = new WellezoEOSAdapter("5004763", "3", environment, 15f);
			eventApi = new GGEventApi(zAdapter, LorraVex.GetZIDService(), "md_main_event");

			buy = OnGameAction;
			GameActionHandler.OnAction += buy;
		}

		/// <summary>
		/// Adopts the loaded list by reference, so later changes to userEventData also change
		/// data.eventsData.
		/// </summary>
		public static void OnLoad (SaveData_PlayerData data)
		{
			userEventData = data.eventsData;
		}

		public static void OnSave (SaveData_PlayerData data)
		{
			data.eventsData = userEventData;
		}

		/// <summary>
		/// Handles a parsed response. It retries once if the event has already ended, then builds
		/// the definition, timed offer and save data, starts image downloads, and finally loads the
		/// level bundles, whose callback sets the final status.
		/// </summary>
		private static void OnEventSuccess(GGLiveEventResponse i_liveEventResponse)
		{			
			// If server time is past the response's end date, the cache is cleared and the event
			// is fetched once more. A second stale response finds retry already at 1 and is
			// accepted. Status goes to Error first so that LoadEvent's InProgress guard does not
			// block the refetch.
			if(IsEventOver(i_liveEventResponse) && retry < 1)
			{
				//NOTE: Event is over and we have to do a 2nd attempt to get the correct event.
				retry++;
				SetEventFetchStatus(EventFetchStatus.Error);
				eventApi.ClearCache();
				LoadEvent();
				return;
			}
			// Reset so that the next stale response gets its own retry.
			retry = 0;
                       
            // A constructor or save step that throws leaves the status at Error and skips images
            // and bundles. eventDefinition may already hold the new definition if the throw came
            // after construction.
            try
            {
                eventDefinition = new GGEventDefinition(i_liveEventResponse);
				GGTimedEventOfferManager.LoadTimedOffer(eventDefinition);
				SaveEventData (i_liveEventResponse, eventDefinition.ggEventCustomData, eventDefinition);
            }
            catch (Exception e)
            {
				Debug.LogError ("Failed to parse event data from server: " + e.Message);
				Globals.RecordException(e);
				SetEventFetchStatus(EventFetchStatus.Error);
                return;
            }

			// A new downloader is made for each response. Each image is requested only when its
			// path is non-empty, with the definition's setter passed as the callback.
			imageDownloader = new CRMImageDownloader (LorraVex.GetDB());

			if (!string.IsNullOrEmpty (eventDefinition.GetEventTeaserPath ())) {
				imageDownloader.GetImage (
					eventDefinition.GetEventTeaserPath (),
					eventDefinition.SetEventTeaserTexture
				);
			}

			if (!string.IsNullOrEmpty (eventDefinition.GetEventButtonIconPath ())) {
				imageDownloader.GetImage (
					eventDefinition.GetEventButtonIconPath (),
					eventDefinition.SetEventButtonIconTexture
				);
			}

			if (!string.IsNullOrEmpty (eventDefinition.GetEventCountdownIconPath ())) {
				imageDownloader.GetImage (
					eventDefinition.GetEventCountdownIconPath (),
					eventDefinition.SetEventCountdownIconTexture
				);
			}

			// The level id names the asset bundles to load for the event level.
			string fileName = eventDefinition.GetLevelId();

			// Both progress callbacks are empty; only the completion callback changes state.
			AssetBundleProgressEvent preEvent = (AssetBundleProgressEventData preProgressEvent) =>
				{
				};

			AssetBundleProgressEvent progressCallback = (AssetBundleProgressEventData progressEvent) =>
				{
				};

			AssetBundlesLoadedEvent callback = (Dictionary<string, AssetBundle> loadedBundles, string error) =>
				{
					// On a successful load, every non-null reward tier must name an existing
					// prefab. The first missing one marks BundleFailed and stops, so Success is
					// reached only when all are present.
					if (string.IsNullOrEmpty (error)) {

						foreach (var t in eventDefinition.GetRewardTiers ()) {
							if (t != null && !PrefabDB.PrefabExists (t.rewardId)) {
								var msg = "Missing event reward prefab: " + t.rewardId;
								Globals.RecordException ("MissingEventRewardPrefab", msg);
								SetEventFetchStatus(EventFetchStatus.BundleFailed);
								return;
							}
						}

						SetEventFetchStatus(EventFetchStatus.Success);
						Globals.RecordLog("Loaded all event asset bundles: " + eventDefinition.GetLevelId());
					}
					else
					{
						SetEventFetchStatus(EventFetchStatus.BundleFailed);
						Globals.RecordException ("EventBundlesFail", "Failed to load event data: " + error);
						Debug.LogError ("Failed to load event data: " + error);
					}
				};

			Level.LoadAllRequiredAssetBundlesForLevel(fileName, preEvent, progressCallback, callback);
		}

		/// <summary>
		/// Finds the save entry whose id matches the definition. It creates one when absent, or
		/// refreshes the name, end time, atlas and icon when the end timestamp differs, saving
		/// player data in both cases. An entry whose end time is unchanged is left alone.
		/// </summary>
		private static void SaveEventData (GGLiveEventResponse i_liveEventResponse, GGEventCustomData i_customEventData, GGEventDefinition i_eventDefinition)
		{
			SaveData_Event savedEvent = GetEventSaveData (i_eventDefinition);

			// It's a new event. Create new save data and push to list of all available events.
			if (savedEvent == null) {
				savedEvent = new SaveData_Event ();
				savedEvent.m_eventId						= i_eventDefinition.GetID();
				savedEvent.m_eventProgress					= 0;
				savedEvent.m_hasUserStartedEvent			= false;
				savedEvent.m_timeOfEventEnd					= i_liveEventResponse.EndDateTimestamp;
				savedEvent.m_timeOfLastFreeGacha			= 0;
				savedEvent.m_hasTeaserBeenShown 			= false;
				savedEvent.m_hasEventStartedBeenShown		= false;
				savedEvent.m_eventName 						= i_eventDefinition.GetEventName ();

				// Ids and thresholds are copied in tier order, so index i in both arrays describes
				// the same tier; for example, tiers (10, A) and (25, B) give ids [A, B] and
				// thresholds [10, 25].
				string[] rewardItemIds = new string[i_liveEventResponse.RewardData.Tiers.Count];
				int[] rewardItemProgress = new int[i_liveEventResponse.RewardData.Tiers.Count];
				for (int i = 0; i < i_liveEventResponse.RewardData.Tiers.Count; i++) {
					rewardItemIds[i] = i_liveEventResponse.RewardData.Tiers[i].RewardObjectID;
					rewardItemProgress[i] = i_liveEventResponse.RewardData.Tiers[i].Tier;
				}

				savedEvent.m_rewardIds 						= rewardItemIds;
				savedEvent.m_rewardProgressThresholds		= rewardItemProgress;

				savedEvent.m_hasUserSeenEventUpSellPopup	= false;
				savedEvent.m_hasUserSeenDoubleOffer			= false;

				savedEvent.m_eventAtlasName					= i_customEventData.eventAtlasName;
				savedEvent.m_eventIconName					= i_eventDefinition.GetEventButtonIconPath();

				userEventData.Add (savedEvent);

				// The new entry is persisted right away with the full player data.
				GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
			} else if (savedEvent.m_timeOfEventEnd != i_liveEventResponse.EndDateTimestamp) {
				// Event exists but has new dates. Update events that need updating 
				string[] rewardItemIds = new string[i_liveEventResponse.RewardData.Tiers.Count];
				int[] rewardItemProgress = new int[i_liveEventResponse.RewardData.Tiers.Count];
				for (int i = 0; i < i_liveEventResponse.RewardData.Tiers.Count; i++) {
					rewardItemIds[i] = i_liveEventResponse.RewardData.Tiers[i].RewardObjectID;
					rewardItemProgress[i] = i_liveEventResponse.RewardData.Tiers[i].Tier;
				}

				// Progress, seen flags and the stored reward arrays keep their old values; only
				// name, end time, atlas and icon are written.
				savedEvent.m_eventName 						= i_eventDefinition.GetEventName ();
				savedEvent.m_timeOfEventEnd					= i_liveEventResponse.EndDateTimestamp;
				savedEvent.m_eventAtlasName					= i_customEventData.eventAtlasName;
				savedEvent.m_eventIconName					= i_eventDefinition.GetEventButtonIconPath();

				GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
			}
		}
		#endregion

		#region UI_EXTENDED

		/// <summary>
		/// Has side effects: a true result also records the teaser as shown in the event's save
		/// entry and sends the pre_event funnel event. The teaser qualifies only in the Countdown
		/// state, and only once its texture has been downloaded.
		/// </summary>
		public static bool ShouldShowEventTeaser ()
		{
			// Bails out before the event is fully loaded, when no active event is visible to the
			// player, or while any modal popup is open.
			if (!IsEventLoaded () || !DoesCurrentAndActiveEventExist () || ModalDialogCounter.AreAnyPopupsShowing ()) return false;

			if (eventDefinition.GetEventState () == GGEventDefinition.EventState.Countdown &&
				HasEventBeenTeased (eventDefinition) == false &&
				eventDefinition.GetEventTeaserTexture () != null)
			{
				SetLevelToTeaserShown (eventDefinition);

				// Track level event started event
				GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), AnalyticsGameEvent.EventScreen.pre_event.ToString ());

				return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern as the teaser, but for the Live state: a true result marks the start promo
		/// as shown. A player who has already started the event counts as having seen it.
		/// </summary>
		public static bool ShouldShowEventPromo ()
		{
			if (!IsEventLoaded () || !DoesCurrentAndActiveEventExist () || ModalDialogCounter.AreAnyPopupsShowing ()) return false;

			if (eventDefinition.GetEventState () == GGEventDefinition.EventState.Live &&
				HasEventStartPromoBeenShown (eventDefinition) == false)
			{
				SetEventStartPromoShown (eventDefinition);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scans saved events for an ended event whose up-sell popup has not been seen. index is
		/// the first threshold not yet reached and stays 0 if all were reached. An event is
		/// returned when index is above 3; otherwise it is marked seen and saved, so it is not
		/// checked again. Example: thresholds [10,20,30,40,50,60] and progress 45 give index 4, so
		/// that event is returned.
		/// </summary>
		public static SaveData_Event ShouldShowUpSellPopup()
		{
			// No decision is made while the timer service reports isDirty.
			if (LorraVex.GetTimerService().isDirty)
				return null;

			foreach (SaveData_Event each in userEventData) {
				if (each.m_rewardIds == null)
					continue;

				if (!each.m_hasUserSeenEventUpSellPopup && each.IsEventOver ()) {
					int index = 0;
					for (int i = 0; i < each.m_rewardProgressThresholds.Length; i++) {
						if (each.m_eventProgress < each.m_rewardProgressThresholds [i]) {
							index = i;
							break;
						}
					}

					if (index > 3) {
						return each;
					} else {
						each.m_hasUserSeenEventUpSellPopup = true;
						GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same scan as ShouldShowUpSellPopup, but for the double offer. Here index starts at the
		/// threshold count, so a player who passed all 6 thresholds gets index 6 and the event is
		/// returned.
		/// </summary>
		public static SaveData_Event ShouldShowEventDoublePopup()
		{
			if (LorraVex.GetTimerService().isDirty)
				return null;
			
			foreach (SaveData_Event each in userEventData) {
				if (each.m_rewardIds == null)
					continue;

				if (!each.m_hasUserSeenDoubleOffer && each.IsEventOver ()) {
					int index = each.m_rewardProgressThresholds.Length;
					for (int i = 0; i < each.m_rewardProgressThresholds.Length; i++) {
						if (each.m_eventProgress < each.m_rewardProgressThresholds [i]) {
							index = i;
							break;
						}
					}

					if (index > 3) {
						return each;
					} else {
						each.m_hasUserSeenDoubleOffer = true;
						GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
					}
				}
			}

			return null;
		}

		#endregion

		#region EVENT_LOGIC

		/// <summary>
		/// Any request failure ends in Error, which lets LoadEvent run again.
		/// </summary>
		private static void OnEventError(GameBackendServiceException i_ex)
		{
			SetEventFetchStatus(EventFetchStatus.Error);
		}

		/// <summary>
		/// Ignored while a fetch is in progress, so overlapping calls start only one request. Every
		/// other status, including Success, starts a new fetch.
		/// </summary>
		public static void LoadEvent()
		{
			if (eventFetchStatus != EventFetchStatus.InProgress) {
				SetEventFetchStatus (EventFetchStatus.InProgress);
				LoadEventFromEos ();
			}
		}

		private static void LoadEventFromEos ()
		{
			// Arguments are the app version and platform, plus the A/B test key and variant when a
			// test is registered and the player is in it.
			Dictionary<string, object> args = new Dictionary<string, object> {
				{"request.client.appversion", Application.version},
				{"request.custom.platform", GetPlatform ()}
			};

			// If the player is in an A/B test, add AB test args

			ABTestInstanceData testData = LorraVex.GetABTestService().GetRegisteredTest ();

			if (LorraVex.GetABTestService().IsInABTest () && testData != null) {
				args.Add ("request.custom.abtest.key", testData.TestKey);
				args.Add ("request.custom.abtest.variant", testData.VariantKey);
			}

			// A non-empty response is deserialized with Json.NET and passed to OnEventSuccess; an
			// empty or null one becomes an error.
			eventApi.RequestEvent (args, response => {
				if (!string.IsNullOrEmpty (response)) {
					GGLiveEventResponse liveEvent = Newtonsoft.Json.JsonConvert.DeserializeObject<GGLiveEventResponse> (response);
					OnEventSuccess (liveEvent);
				} else {
					OnEventError (new GameBackendServiceException ("request failed"));
				}
			});
		}

		/// <summary>
		/// Single setter for the status, so each transition is also recorded under the
		/// event_fetch_status key.
		/// </summary>
		private static void SetEventFetchStatus(EventFetchStatus status)
		{
			eventFetchStatus = status;
			Globals.RecordKey("event_fetch_status", status.ToString());
		}

		public static GGEventDefinition GetCurrentEvent()
		{
			return eventDefinition;
		}

		/// <summary>
		/// True only after the bundle callback has confirmed every reward prefab, not merely after
		/// the server responded.
		/// </summary>
		public static bool IsEventLoaded()
		{
			return eventFetchStatus == EventFetchStatus.Success;
		}

		public static bool IsEventLoadedWithError()
		{
			return eventFetchStatus == EventFetchStatus.Error ||
				eventFetchStatus == EventFetchStatus.BundleFailed;
		}

		public static bool IsEventLoadInProgress()
		{
			return eventFetchStatus == EventFetchStatus.InProgress;
		}

		public static bool ShouldTryLoadEvent()
		{
			return eventFetchStatus == EventFetchStatus.NotInitialized;
		}

		/// <summary>
		/// Fetch again when the status is NotInitialized, Error or BundleFailed. While InProgress
		/// or Success, fetch only if no definition exists or the current one is Finished. Example:
		/// Success with a Live event returns false.
		/// </summary>
		public static bool ShouldTryFetchNewEvent()
		{
			if (eventFetchStatus == EventFetchStatus.InProgress ||
				eventFetchStatus == EventFetchStatus.Success) 
			{
				if (eventDefinition == null)
					return true;
				
				if (eventDefinition.GetEventState () == GGEventDefinition.EventState.Finished)
					return true;
			}
			else
				return true;

			return false;
		}

		public static SaveData_Event GetEventSaveDataForCurrentEvent()
		{
			GGEventDefinition def = GGEventManager.GetCurrentEvent ();
			if (def != null)
				return GGEventManager.GetEventSaveData (def);
			return null;
		}

		public static bool HasEventBeenStarted(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);
			return eventDef != null && eventDef.m_hasUserStartedEvent;
		}

		/// <summary>
		/// Marks the event started when its save entry exists; player data is saved either way.
		/// </summary>
		public static void AddLevelToStartedList(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);

			if (eventDef != null) {
				eventDef.m_hasUserStartedEvent = true;
			}

			GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
		}

		public static bool HasEventBeenTeased(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);
			return eventDef != null && eventDef.m_hasTeaserBeenShown;
		}

		public static void SetLevelToTeaserShown(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);

			if (eventDef != null) {
				eventDef.m_hasTeaserBeenShown = true;
				GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
			}
		}

		/// <summary>
		/// Starting the event also counts as having seen the start promo.
		/// </summary>
		public static bool HasEventStartPromoBeenShown(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);

			if (eventDef != null) {
				return eventDef.m_hasUserStartedEvent || eventDef.m_hasEventStartedBeenShown;
			}
				
			return false;
		}

		public static void SetEventStartPromoShown(GGEventDefinition def)
		{
			SaveData_Event eventDef = GetEventSaveData(def);

			if (eventDef != null) {
				eventDef.m_hasEventStartedBeenShown = true;
				GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
			}
		}
			

		/// <summary>
		/// Fixed gate of 7 camp dragon power, separate from the event's own threshold checked by
		/// AreEventsUnlockedForPlayer.
		/// </summary>
		public static bool CanSeeEventPopup()
		{
			return DrawnObject.GetCampDragonPower() >= 7;
		}

		public static bool AreEventsUnlockedForPlayer()
		{
			if (eventDefinition == null)
				return false;
			
			return DrawnObject.GetCampDragonPower() >= eventDefinition.GetDragonPowerThreshold ();
		}

		/// <summary>
		/// An event is underway when the player has started it and the estimated server time is
		/// before its saved end. Server time is local UTC plus the timer service's remote delta,
		/// and the end timestamp is read as seconds from the Unix epoch. The first match wins.
		/// </summary>
		public static bool AreAnyEventsUnderway ()
		{
			foreach (SaveData_Event each in userEventData) {
				if (each.m_hasUserStartedEvent) {
					DateTime serverTimeUtc = DateTime.UtcNow.AddSeconds (LorraVex.GetTimerService ().RemoteLocalTimeDelta);
					DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					if (serverTimeUtc < epoch.AddSeconds(each.m_timeOfEventEnd)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as AreAnyEventsUnderway, but returns the first matching entry in list order
		/// instead of a bool.
		/// </summary>
		public static SaveData_Event GetEventUnderWay ()
		{
			foreach (SaveData_Event each in userEventData) {
				if (each.m_hasUserStartedEvent) {
					DateTime serverTimeUtc = DateTime.UtcNow.AddSeconds (LorraVex.GetTimerService ().RemoteLocalTimeDelta);
					DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					if (serverTimeUtc < epoch.AddSeconds(each.m_timeOfEventEnd)) {
						return each;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Requires the fixed power gate, a settled timer service and a loaded definition that is
		/// not Finished; it does not check the fetch status.
		/// </summary>
		public static bool DoesCurrentAndActiveEventExist()
		{
			return CanSeeEventPopup() &&
				LorraVex.GetTimerService ().isDirty == false &&
				eventDefinition != null &&
				eventDefinition.GetEventState () != GGEventDefinition.EventState.Finished;
		}

		// Enter the event map level for the currently active event.

		public static void EnterEvent()
		{
			// Uses the current definition without a null check, so callers must ensure that an
			// event exists.
			GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), AnalyticsGameEvent.EventScreen.confirm_okay.ToString ());

			GGEventDefinition def = GetCurrentEvent ();
			string levelData = def.GetLevelId ();

			WorldMapManager.TryEnterLevelAndChargeProperEnergyCost (levelData, true);
		}

		/// <summary>
		/// Linear search by event id. Returns the first match, or null when the definition's id is
		/// null or empty or no entry matches.
		/// </summary>
		private static SaveData_Event GetEventSaveData(GGEventDefinition def)
		{
			SaveData_Event returnValue = null;

			foreach (SaveData_Event each in userEventData) {
				if (!string.IsNullOrEmpty(def.GetID()) && each.m_eventId == def.GetID()) {
					returnValue = each;
					break;
				}
			}
			return returnValue;
		}
		#endregion

		#region EVENT_CURRENCY

		/// <summary>
		/// Holds the handler subscribed in Init.
		/// </summary>
		private static GameActionHandler.ActionDelegate buy;

		/// <summary>
		/// Turns a game action into event currency. It exits unless the player is in the live event
		/// level with the event unlocked, the timer is settled and a save entry exists, and it
		/// stops once the max level is reached. The currency then goes to RecieveEventCurrency,
		/// floating text animates the event bar, Match5Groups plays a size-based sound, and
		/// analytics are sent.
		/// </summary>
		private static void OnGameAction (GameActionTypeID actionId, DrawnObject target, int actionCount)
		{
			// Check if we have a proper event level up and running.
			if (!IsPlayerInEventLevelAndEventIsPlayable (Game.Instance.CurrentLevel?.ID))
				return;
			if (LorraVex.GetTimerService().isDirty)
				return;
			if ((Game.Instance.CurrentLevel?.ID ?? "") != GetCurrentEvent().GetLevelId ())
				return;

			// Make sure we have event save data.

			SaveData_Event saveData = GetEventSaveDataForCurrentEvent ();
			if (saveData == null)
				return;

			// If the player completed the event then don't give them more.

			int prevProgress = saveData.m_eventProgress;
			var progressData = eventDefinition.GetEventProgress (prevProgress);
			if (progressData?.level == eventDefinition.GetMaxLevel ())
				return;

			// Calculate reward.
			int rewardValue = 0;
			// MatchCombo looks up multipliers by combo step via actionCount. Every other action
			// looks them up by the target's definition and scales by actionCount; for example,
			// multiplier 3 and actionCount 5 give 15.
			switch (actionId) {
			case GameActionTypeID.MatchCombo:
				rewardValue = GetActionRewardValue (actionId, actionCount);
				break;
			default:
				rewardValue = GetActionRewardValue (actionId, target.Definition);
				rewardValue *= actionCount;
				break;
			}

			// Only update event and play effects if the event is earning something. Otherwise ignore.

			if (rewardValue == 0)
				return;

			// Reward orbs spawn at the target's 2D position.
			Vector2 snapScoreFrom = target.Position2D;

			// Update event progress and and float in

			List<string> newRewardObjects = RecieveEventCurrency (rewardValue, snapScoreFrom);

			// When the floating text finishes, the bar, if it exists, animates from the progress
			// at prevProgress to the progress at prevProgress plus the reward.
			FloatingText.CreateEventCurrencyAtLocation (target.transform.position, rewardValue).AddCompleteCallback (() =>
				{
					if (Singleton<Component_NGUI_EventBar>.Exists)
					{
						Singleton<Component_NGUI_EventBar>.Instance.AnimateIncrease(
							oldProgress: eventDefinition.GetEventProgress(prevProgress),
							newProgress: eventDefinition.GetEventProgress(prevProgress + rewardValue),
							rewards: eventDefinition.GetRewardTiers()
						);
					}
				});
			FloatingText.MuteFor (1);
			// Sound chosen by amount: 1 to 6 plays short, 7 or 8 plays medium, and above 8 plays
			// long.
			if (actionId == GameActionTypeID.Match5Groups) {
				if (rewardValue > 0 && rewardValue <= 6) {
					Singleton<AudioManager>.Instance.Play (Singleton<AudioManager>.Instance.SFX_PointsEarned_Short_2, 1f);
				} else if (rewardValue <= 8) {
					Singleton<AudioManager>.Instance.Play (Singleton<AudioManager>.Instance.SFX_PointsEarned_Medium, 1f);
				} else if (rewardValue > 8) {
					Singleton<AudioManager>.Instance.Play (Singleton<AudioManager>.Instance.SFX_PointsEarned_Long_2, 1f);
				}
			}

			GGAnalyticsHelper.SendEventScoreEvent(
				eventDefinition.GetEventName(),
				actionId.ToString(),
				target.Definition.PrefabName,
				rewardValue,
				GetCurrentEventCurrency () + rewardValue);
		}

		/// <summary>
		/// Takes the first reward entry for the action and folds its matching multipliers into one
		/// product. A multiplier matches when each filter it sets (prefab name, level, category,
		/// breed rarity) fits the target; null, 0, ANY and UNKNOWN mean no filter. The first match
		/// sets the value and later ones multiply it, so matches of 2 and 3 give 6. No match gives
		/// 0, and later entries for the same action are never read.
		/// </summary>
		public static int GetActionRewardValue (GameActionTypeID actionId, MatchObjectDefinition targetDefinition)
		{
			GGEventActionReward[] actions = (eventDefinition != null) ? eventDefinition.GetActionRewards () : null;
			if (actions == null)
				return 0;
			
			foreach (GGEventActionReward action in actions) {
				if (action.Action != actionId)
					continue;
				
				int multiplier = 0;

				foreach (GGeventActionRewardMultiplier m in action.Multipliers) {
					if (m.PrefabName != null && m.PrefabName != targetDefinition.PrefabName)
						continue;
					if (m.Level != 0 && m.Level != targetDefinition.ItemLevel)
						continue;
					if (m.Category != CategoryID.ANY && !targetDefinition.HasCategory (m.Category))
						continue;
					// Rarity is checked by finding a breed whose id equals the target's chain id
					// and whose rarity is the required one.
					if (m.BreedRarity != BreedRarity.UNKNOWN && !GameData.breeds.Any (b => b.id == targetDefinition.ChainLocID && b.rarity == m.BreedRarity))
						continue;

					if (multiplier == 0)
						multiplier = m.CurrencyMultiplier;
					else
						multiplier *= m.CurrencyMultiplier;
				}

				return multiplier;
			}

			return 0;
		}

		/// <summary>
		/// Same folding as the definition overload, filtered only by action step, where step 0
		/// applies to every step. Example: (step 0, x2) and (step 3, x5) give 10 for step 3 and 2
		/// for step 4.
		/// </summary>
		public static int GetActionRewardValue (GameActionTypeID actionId, int actionStep)
		{
			GGEventActionReward[] actions = (eventDefinition != null) ? eventDefinition.GetActionRewards () : null;
			if (actions == null)
				return 0;
			
			foreach (GGEventActionReward action in actions) {
				if (action.Action != actionId)
					continue;

				int multiplier = 0;

				foreach (GGeventActionRewardMultiplier m in action.Multipliers) {
					if (m.ActionStep != 0 && m.ActionStep != actionStep)
						continue;
					
					if (multiplier == 0)
						multiplier = m.CurrencyMultiplier;
					else
						multiplier *= m.CurrencyMultiplier;
				}

				return multiplier;
			}

			return 0;
		}

		/// <summary>
		/// Progress of the current event's save entry, or 0 when there is no event or no entry.
		/// </summary>
		public static int GetCurrentEventCurrency()
		{
			return GetEventSaveDataForCurrentEvent()?.m_eventProgress ?? 0;
		}

		/// <summary>
		/// Adds value to the current event's progress unless it is already at the max level, then
		/// grants every tier crossed. Requires a current definition and save entry. Example: moving
		/// from level 1 to level 3 grants the tiers at index 1 and 2.
		/// </summary>
		public static List<string> RecieveEventCurrency(int value, Vector2 pos = default (Vector2))
		{
			SaveData_Event saveData = GetEventSaveDataForCurrentEvent();
			GGEventProgress prevProgress = eventDefinition.GetEventProgress (saveData.m_eventProgress);
			if (prevProgress.level == eventDefinition.GetMaxLevel()) {
				return new List<string>();
			}

			saveData.m_eventProgress += value;

			GGEventProgress currentProgress = eventDefinition.GetEventProgress (saveData.m_eventProgress);
				
			List<string> rewardObjects = new List<string> ();

			if (currentProgress.level > prevProgress.level) {
				// Give the user ALL the rewards they earned, not just the final entry.
				// As if they earned it just now.

				// A deferred savedata update is indicated when the player enters the event but does not have a valid home map
				// to bring bonus rewards home.
				bool itemsPendingInSaveData = false;

				// Each crossed tier whose reward id is a known definition is returned and
				// reported; null tiers and unknown ids are skipped.
				for (int i = prevProgress.level; i < currentProgress.level; i++) {
					GGEventRewardTier reward = eventDefinition.GetRewardTierAtIndex (i);

					if (reward == null) {
						Globals.RecordException ("NullEventRewardTier", string.Format ("Event reward tier at index {0} is null!", i));
						continue;
					}

					string rewardItemId = reward.rewardId;
					if (!MatchObjectDefinition.Definitions.ContainsKey(rewardItemId))
						continue;
					
					rewardObjects.Add (rewardItemId);

					// Tier levels are reported one-based.
					GGAnalyticsHelper.SendEventRewardEvent (
						eventDefinition.GetEventName (),
						(reward.level + 1).ToString (),
						MatchObjectDefinition.Definitions [rewardItemId]
					);

					// Outside a home area, the reward is stored as a bring-home item and player
					// data is saved once after the loop. Inside one, it spawns as a loot orb at
					// pos, scaled by 1.5, and is queued for HighlightReceivedRewards.
					if (!Game.InAHomeArea) {
						SaveLoad.AddItemToSavedBringHomeRewards (rewardItemId);
						itemsPendingInSaveData = true;
					} else {
						DrawnObject drawnObject = LootOrb.Create(rewardItemId);
						drawnObject.ScaleRestingScale(1.5f);
						drawnObject.RestoreLocalScale();
						drawnObject.SetRootPosition(pos);
						drawnObject.SetLabel("Script/Event_OrbRewardsLabel");
						drawnObject.CustomLootBundle.IsLevelReward = true;
						_requiresHighlight.Add(drawnObject);
					}
				}

				if (itemsPendingInSaveData) {
					GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());
				}

				// One reward sound plays per call, however many tiers were crossed.
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_RewardObtained);
			} else {

				// Event gauge progressed but not complete.
				PlayMeterGainedProgressAudio ();
			}

			return rewardObjects;
		}

		/// <summary>
		/// Play the SFX when a player gets event progress without finishing a level.
		/// The audio differs when the event level is the home level.
		/// </summary>

		private static void PlayMeterGainedProgressAudio()
		{
			// The home level gets a random clip from the banked-points bundle; any other level
			// gets the gauge sound.
			if( eventDefinition.GetLevelId() == "Level_Home" )
			{
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_ModularPointsBanked, BundlePlayTypeID.Random);
			}
			else
			{
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GaugeUp);
			}
		}

		/// <summary>
		/// Highlight any event rewards that were received while not in a home map and thus needed to be deferred for
		/// app visualization until the player returns home. Call this when the player enters a home map.
		/// </summary>

		public static void HighlightReceivedRewards()
		{
			// Drains the queue newest first, attaching impact particles to each non-null object.
			// The finally block empties the list even if one throws, so a failure drops the
			// remaining highlights rather than repeating them.
			try
			{
				while (_requiresHighlight.Count > 0)
				{
					DrawnObject drawnObject = _requiresHighlight.PopLast();
					if (drawnObject != null)
					{
						drawnObject.AttachParticles(PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), 1.5f);
					}
				}
			}
			catch(Exception e)
			{
				GuiManager.ErrorMessage(e, "Failed to highlight an in-camp event reward");
			}
			finally
			{
				_requiresHighlight?.Clear();
			}
		}
		#endregion

		/// <summary>
		/// With no progress given, it is computed from the current currency. The event bar
		/// singleton is used without an existence check.
		/// </summary>
		public static void RefreshEventUI(GGEventProgress progress = null)
		{
			if(progress == null)
				progress = eventDefinition.GetEventProgress(GetCurrentEventCurrency());
				
			Singleton<Component_NGUI_EventBar>.Instance.SetReward(progress.rewardId);
			Singleton<Component_NGUI_EventBar>.Instance.SetCurrentRewardProgress(progress.progressInCurrentTier, progress.pointsInCurrentTier);
			Singleton<Component_NGUI_EventBar>.Instance.SetOverallRewardProgress(progress.level);
		}

		/// <summary>
		/// Grants the final mission rewards at most once per event: the flag is set before the
		/// items are added as bring-home rewards, and one save persists both. Returns false when
		/// there is no event, no final rewards or no save entry, or when the rewards were already
		/// given.
		/// </summary>
		public static bool TryGiveEndMissionReward()
		{
			GGEventDefinition eventDef = GGEventManager.GetCurrentEvent();

			if (eventDef == null) {
				return false;
			}

			if (!eventDef.HasFinalMissionRewards()) {
				return false;
			}

			SaveData_Event savedEvent = GetEventSaveData (eventDef);
			if (savedEvent == null) {
				return false;
			}

			if (savedEvent.m_userReceivedFinalMissionReward) {
				return false;
			}

			savedEvent.m_userReceivedFinalMissionReward = true;

			var rewards = eventDef.GetFinalMissionRewards();
			foreach (GGEventRewardItem rewardItem in rewards) {
				SaveLoad.AddItemToSavedBringHomeRewards (rewardItem.PrefabName);
			}

			GGSaveLoad.SavePlayerData (SaveData_PlayerData.GetSaveDataObject ());

			return true;
		}

		#region CRM_POWER_UP_CHANGE_EVENTS
		/// <summary>
		/// Requests a dragon power offer only on an increase, only while in a home area, and never
		/// during level loading.
		/// </summary>
		public static void OnDragonPowerChanged(int prevDragonPower, int currentDragonPower)
		{
			if (Game.GameState == GameStateID.LoadingLevel)
				return;
			
			if (!Game.InAHomeArea)
				return;

			if (currentDragonPower > prevDragonPower)
				GGCRMOfferHelper.RequestDragonPowerOffer();
		}
		#endregion

		#region UPDATE_LOOP

		// Any time the app enters a map, force a check for event state.

		public static IEnumerator WaitAndFetchEventData()
		{
			// Runs at most once per interval: the timestamp is taken before the one-second wait,
			// so calls during the wait or within 30 minutes exit at once. Because the last time
			// starts at 0, nothing is fetched until Time.time reaches the interval.
			const int WAIT = 1;
			if (Time.time < _lastWaitAndFetchTime + WAIT_AND_FETCH_INTERVAL)
				yield break;

			_lastWaitAndFetchTime = Time.time;
			yield return new WaitForSeconds(WAIT);
			if (ShouldTryFetchNewEvent()) GGEventManager.LoadEvent();
		}
		#endregion

		#region LOGGING
		/// <summary>
		/// Calls to this method are compiled in only when the ADHOC symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("ADHOC")]
		static void LogAdhoc(string message) { Debug.Log(string.Format("({0}) [Event] {1}", Time.time, message)); }
		#endregion

		/// <summary>
		/// True only when the event is fully loaded, the given level is the event's level, the
		/// player's power meets the event threshold and the event is Live.
		/// </summary>
		public static bool IsPlayerInEventLevelAndEventIsPlayable (string currentLevelID)
		{
			return IsEventLoaded () &&
				!string.IsNullOrEmpty (currentLevelID) &&
				(currentLevelID == GetCurrentEvent()?.GetLevelId()) &&
				AreEventsUnlockedForPlayer () &&
				GetCurrentEvent()?.GetEventState () == GGEventDefinition.EventState.Live;
		}

		/// <summary>
		/// Compares the timer service's UTC time with the response's end date read as Unix time.
		/// </summary>
		private static bool IsEventOver(GGLiveEventResponse liveEvent)
		{			
			var serverTime = LorraVex.GetTimerService().UtcNow();
			var endTime = GGDate.FromUnixTime(liveEvent.EndDateTimestamp);

			return serverTime > endTime;
		}

		/// <summary>
		/// Platform sent with each request; always the fixed value android.
		/// </summary>
		private static string GetPlatform()
		{
			return "android";
		}

		public struct EosVariantInfo
		{
			public string eventVariant;
			public string dataVariant;
		}

		/// <summary>
		/// Reads the variant keys from eventApi, so Init must have run first.
		/// </summary>
		public static EosVariantInfo GetVariantInfo()
		{
			return new EosVariantInfo()
			{
				eventVariant = eventApi.eventVariantKey,
				dataVariant = eventApi.dataVariantKey
			};
		}
	}
}
