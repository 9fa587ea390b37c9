/*
 * Keeps one shared instance holding named contexts, each its own key-value container, so separate
 * parts of the app can exchange values; the asset bundle code reads its endpoint from here.
 * GetInstance builds and initializes the instance on first use. A context has to be created with
 * CreateContext before PutData stores into it; reads and writes naming a missing context do
 * nothing and yield null or false.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Context
{
	//A simple key-value based context system used for performing global reads/writes for transferring 
	//context between upper and lower application layers/modules.
	public class Context
	{
		private static Context s_instance;
		/// <summary>
		/// Maps each context key to its own container of data keys and values.
		/// </summary>
		private Dictionary<string, KeyValueContainer<string, object>> contextMap;
		private bool initialized = false;

		private Context()
		{
			contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
		}

		#region "Context Manager Implementation"
		public static Context GetInstance()
		{
			if (s_instance == null)
			{
				s_instance = new Context();
				s_instance.Init();
			}

			return s_instance;
		}

		/// <summary>
		/// Only drops the static reference; the next GetInstance builds a fresh, empty instance.
		/// </summary>
		public static void Destroy()
		{
			if (s_instance != null)
			{
				s_instance = null;
			}
		}

		public void Init()
		{
			// Recreates the map only when it is missing, so existing contexts survive a repeated
			// Init.
			if (this.contextMap == null)
			{
				this.contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
			}

			if (!initialized)
			{
				initialized = true;
			}
		}

		public bool IsInitialized() {
			return initialized;
		}

		public bool CreateContext(string i_contextKey)
		{
			return CreateContext(i_contextKey, false);
		}

		public bool CreateContext(string i_contextKey, bool i_forceOverrideFlag)
		{
			bool returnVal = false;

			if (this.contextMap == null) {
				this.contextMap = new Dictionary<string, KeyValueContainer<string, object>>();
			}

			if (!(string.IsNullOrEmpty(i_contextKey))) {
				if (!(this.contextMap.ContainsKey(i_contextKey))) {
					this.contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));
				} else if (i_forceOverrideFlag) {
					this.contextMap.Remove(i_contextKey);
					this.contextMap.Add(i_contextKey, new KeyValueContainer<string, object>(i_contextKey));
				}
			}

			returnVal = true;

			return returnVal;
		}

		public bool HasContext(string i_contextKey)
		{
			// False before Init and for unknown keys.
			return initialized && (contextMap != null) && contextMap.ContainsKey(i_contextKey);
		}

		public object GetData(string i_contextKey, string i_dataKey)
		{
			object returnValue = null;

			// Returns null for an empty key or an unknown context.
			if (!(string.IsNullOrEmpty(i_contextKey)) && 
				!(string.IsNullOrEmpty(i_dataKey)) && 
				this.contextMap.ContainsKey(i_contextKey)) {

				returnValue = this.contextMap [i_contextKey].Get(i_dataKey);
			}

			return returnValue;
		}

		public bool PutData(string i_contextKey, string i_dataKey, object i_dataValue, bool i_updateIfExists = false)
		{
			bool returnVal = false;

			// False when not initialized, when a key is empty or when the context was never
			// created; the update flag is handed on to the container.
			if (initialized) {
				if (!(string.IsNullOrEmpty(i_contextKey)) && 
					!(string.IsNullOrEmpty(i_dataKey)) && 
					this.contextMap.ContainsKey(i_contextKey)) {

					this.contextMap [i_contextKey].Put(i_dataKey, i_dataValue, i_updateIfExists);
					returnVal = true;
				}
				else {
					returnVal = false;
				}
			}

			return returnVal;
		}

		public void RemoveData(string i_contextKey, string i_dataKey)
		{
			if (initialized) {
				if (!(string.IsNullOrEmpty (i_contextKey)) && 
					!(string.IsNullOrEmpty(i_dataKey)) && 
					this.contextMap.ContainsKey(i_contextKey)) {

					this.contextMap [i_contextKey].Remove(i_dataKey);
				}
			}
		}

		public bool ContainsData(string i_contextKey, string i_dataKey)
		{
			bool returnVal = false;

			if (initialized && 
				!(string.IsNullOrEmpty(i_contextKey)) && 
				!(string.IsNullOrEmpty(i_dataKey)) && 
				this.contextMap.ContainsKey(i_contextKey) && 
				contextMap[i_contextKey].Contains(i_dataKey)) {

				returnVal = true;
			} else {
				returnVal = false;
			}

			return returnVal;
		}
		#endregion
	}
}
