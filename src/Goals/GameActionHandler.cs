using UnityEngine;

namespace BrataRen.MergeDragons.Goals {
	/// <summary>
	/// When a draw action happens this is where it is reported.
	/// </summary>
	public static class GameActionHandler {

		public delegate void ActionDelegate(GameActionTypeID id, DrawnObject target, int actionCount);

		public static event ActionDelegate OnAction;

		public static void RegisterAction(GameActionTypeID id, DrawnObject target, int actionCount = 1) {
			// With no subscribers the event is null, so the action is dropped without being
			// reported anywhere.
			if (OnAction == null) {
				return;
			}

			OnAction(id, target, actionCount);
		}
	}
}
