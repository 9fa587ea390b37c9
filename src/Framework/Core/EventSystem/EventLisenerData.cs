namespace BrataRen.Framework.Core.EventSystem
{
	/// <summary>
	/// A listener registered with the EventDispatcher: the event it listens to, its callback,
	/// the reference that removes it, and whether it is removed after its first dispatch.
	/// </summary>
	public class EventLisenerData
	{
		public EventLisenerData(string i_eventType, EventDispatcher.EventDispatchAction i_dispatchCallback, string i_listenerRef, bool i_dispatchOnce)
		{
			EventType = i_eventType;
			DispatchCallback = i_dispatchCallback;
			ListenerRef = i_listenerRef;
			DispatchOnce = i_dispatchOnce;
		}

		public string EventType { get; private set; }
		public EventDispatcher.EventDispatchAction DispatchCallback { get; private set; }
		public string ListenerRef { get; private set; }
		public bool DispatchOnce { get; private set; }
	}
}
