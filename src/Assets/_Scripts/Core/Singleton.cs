using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T s_instance;

	public static bool Exists {
		get {
			if ( s_instance == null )
				s_instance = FindObjectOfType<T>();
			return s_instance != null;
		}
	}

	public static T Instance {
		get {
			if ( s_instance == null ) {
				s_instance = FindObjectOfType<T>();
				if ( s_instance == null )
					s_instance = new GameObject( typeof( T ).Name ).AddComponent<T>();
			}
			return s_instance;
		}
	}
}
