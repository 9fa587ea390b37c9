using UnityEngine;
using BrataRen.MergeDragons;

/// <summary>
/// SyncData_Event
/// Just the event section of the UserData blob.
/// </summary>
public class SyncData_Event : GGSyncObject {
    public enum Keys {
        EventId,                        // string -- The currently active event -- one ID per event, older/finished events are overwritten
        EventProgress,                  // int -- progress towards rewards in the event.
        HasUserStartedEvent,            // bool -- Has the user sucessfully scored points? 
        TimeOfLastFreeGacha,            // string
        TimeOfEventEnd,                 // string
        HasTeaserBeenShown,             // bool
        HasEventStartedBeenShown,       // bool
        EventName,                      // string
        RewardIds,                      // list<string>
        RewardProgressThresholds,       // list<int>
        HasUserSeenEventUpSellPopup,    // bool
        HasUserSeenDoubleOffer,         // bool
        EventAtlasName,                 // string
        EventIconName,                  // string
        UserReceivedFinalMissionReward  // bool
    }
}
