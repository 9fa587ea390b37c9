using System;
using System.Collections.Generic;
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Core.EventSystem
{
	/// <summary>
	/// Keeps listeners per event type in insertion order. Each registration gets its own GUID ref,
	/// so the same callback added twice makes two entries that can be removed separately by ref.
	/// </summary>
	public static class EventDispatcher
	{
		//An single dispatchCallback view delegate has multiple aliases like EventDispatchAction, 
		//ServiceDispatchCallback, EventBridgeDispatchAction etc. All depends on what they are used for and 
		//where they are used. Anyways they all are single dispatchCallback view aliases.
		public delegate void EventDispatchAction(string i_eventType, Dictionary<string, object> i_eventPayload);

		//A map storing event name as the mapKey and its listerLisners as its mapValue.
		private static readonly Dictionary<string, List<EventLisenerData>> eventBinderMap =
			new Dictionary<string, List<EventLisenerData>>();

		/// <summary>
		/// Adds a listener to the given event type map. The method also 
		/// creates an 128 unique string reference pointing to the eventListener
		/// data. The returned listener ref is useful when trying to remove the
		/// listener data. It removes the need to loop trough loads of registered
		/// dispatchCallback views for finding the specific callback.
		/// </summary>
		public static string AddEventListener
			(string i_eventType, EventDispatchAction i_dispatchCallbackAction, bool i_dispatchOnce = false)
		{
			// Stays null when the event type is empty or the callback is null; callers must treat
			// a null ref as "not registered".
			string returnString = null;

			if (!string.IsNullOrEmpty(i_eventType) && i_dispatchCallbackAction != null)
			{
				// The first listener for a type creates the list and later ones append to it. The
				// list is never removed, even when it becomes empty.
				if (!eventBinderMap.ContainsKey(i_eventType))
				{
					//Create a unique string reference for the given event type.
					Guid guid = Guid.NewGuid();
					returnString = guid.ToString();

					//Create the new list and add the event data to the
					//given eventTypeKey. 
					eventBinderMap[i_eventType] = new List<EventLisenerData>
					{
						new EventLisenerData(i_eventType, i_dispatchCallbackAction, returnString, i_dispatchOnce)
					};
				}
				else
				{
					//Create a unique string reference for the given event type.
					returnString = Guid.NewGuid().ToString();

					//Simply add the new eventData to the already existing list that 
					//is mapped to the given eventTypeKey.
					eventBinderMap[i_eventType].Add
						(new EventLisenerData(i_eventType, i_dispatchCallbackAction, returnString, i_dispatchOnce));
				}
			}

			return returnString;
		}

		/// <summary>
		/// Removes an eventlisener dispatchCallback view that uses the given listerRef.
		/// </summary>
		public static void RemoveEventListener(string i_eventType, string i_listenerRef)
		{
			//Check if the given event type is found from the events map.
			if (!string.IsNullOrEmpty(i_eventType) &&
			   !string.IsNullOrEmpty(i_listenerRef) &&
			   eventBinderMap.ContainsKey(i_eventType))
			{
				lock (eventBinderMap)
				{
					// -1 means no entry matched. Only the first entry with this ref is removed.
					int targetEventToRemove = -1;

					//Loop trough all the EventListenerData for finding the specific
					//eventData, which has the provided listenerRef.
					for (int i = 0; i < eventBinderMap[i_eventType].Count; i++)
					{
						//If a eventData is found with the provided i_listenerRef, 
						//break the loop and store the index to targetEvent variable.
						if (eventBinderMap[i_eventType][i].ListenerRef == i_listenerRef)
						{
							targetEventToRemove = i;
							break;
						}
					}

					//Remove if found in the loop until them.
					if (targetEventToRemove >= 0)
					{
						//Remove the reference from the event map.
						//The removal is based on the given index.
						eventBinderMap[i_eventType].RemoveAt(targetEventToRemove);
					}
				}
			}
		}

		/// <summary>
		/// Alternate method for removing an eventListener using the dispatchCallback view itself.
		/// </summary>
		public static void RemoveEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction)
		{
			// Matches by delegate equality, so where one callback is registered more than once,
			// only the earliest entry is removed.
			if (!string.IsNullOrEmpty(i_eventType) &&
			   i_dispatchCallbackAction != null &&
			   eventBinderMap.ContainsKey(i_eventType))
			{
				lock (eventBinderMap)
				{
					int targetEventToRemove = -1;

					//Loop trough all the EventListenerData for finding the specific
					//eventData, which has the provided dispatchCallback View.
					for (int i = 0; i < eventBinderMap[i_eventType].Count; i++)
					{
						//If a eventData is found with the provided dispatchCallback view, 
						//break the loop and store the index to targetEventToRemove variable.
						if (eventBinderMap[i_eventType][i].DispatchCallback.Equals(i_dispatchCallbackAction))
						{
							targetEventToRemove = i;
							break;
						}
					}

					//Remove if found in the loop until them.
					if (targetEventToRemove >= 0)
					{
						//Remove the reference from the event map.
						//The removal is based on the given index.
						eventBinderMap[i_eventType].RemoveAt(targetEventToRemove);
					}
				}
			}
		}

		/// <summary>
		/// Dispatches an event that has just been occured. It goes trough all the
		/// event callbacks that have been registered to the events map using the provided
		/// eventType and calls their DispatchCallback view, which is a destiny of all the 
		/// registered services for that particular event.
		/// </summary>
		public static void DispatchEvent(string i_eventType, Dictionary<string, object> i_eventPayload = null)
		{
			if (!string.IsNullOrEmpty(i_eventType) &&
			   eventBinderMap.ContainsKey(i_eventType) &&
			   eventBinderMap[i_eventType] != null)
			{
				// Walks from last to first so that removing the current entry during dispatch does
				// not shift entries not yet visited. The newest listeners are therefore called
				// first.
				for (int i = eventBinderMap[i_eventType].Count - 1; i >= 0; i--)
				{
					EventLisenerData eventData = eventBinderMap[i_eventType][i];

					if (eventData != null && eventData.DispatchCallback != null)
					{
						eventData.DispatchCallback.Invoke(eventData.EventType, i_eventPayload);

						if (eventData.DispatchOnce)
						{
							// A dispatch-once entry is removed by its callback rather than its
							// ref. This takes the first equal delegate in the list, which may be
							// an earlier registration of the same callback.
							RemoveEventListener(eventData.EventType, eventData.DispatchCallback);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 for an empty or unknown type. Entries with null callbacks still count.
		/// </summary>
		public static int EventListenerCountByType(string i_eventType)
		{
			int listenerCount = 0;

			if (!string.IsNullOrEmpty(i_eventType) &&
			   eventBinderMap.ContainsKey(i_eventType) &&
			   eventBinderMap[i_eventType] != null)
			{
				listenerCount = eventBinderMap[i_eventType].Count;
			}

			return listenerCount;
		}
	}
}
