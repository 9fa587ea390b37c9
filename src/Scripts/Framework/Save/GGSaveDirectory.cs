using System.IO;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	// The folder under persistentDataPath that holds the local binary save files. Its name is kept in PlayerPrefs.
	public static class GGSaveDirectory
	{
		const string PREFS_KEY = "save_directory";
		const string DEFAULT_DIRECTORY = "Saves";

		public static string current
		{
			get { return PlayerPrefs.GetString(PREFS_KEY, DEFAULT_DIRECTORY); }
			private set
			{
				PlayerPrefs.SetString(PREFS_KEY, value);
				PlayerPrefs.Save();
			}
		}

		// Older builds kept the full path of the folder, which breaks when the app's data path moves: keep only the folder name.
		public static void FixPersistedSaveDirectoryFullPaths()
		{
			string directory = current;
			if (Path.IsPathRooted(directory))
			{
				current = Path.GetFileName(directory.TrimEnd('/', '\\'));
			}
		}

		// Deletes the save folder and goes back to the default one, empty (the local saves read and delete its files)
		public static void Clear()
		{
			string path = Path.Combine(Application.persistentDataPath, current);
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
			PlayerPrefs.DeleteKey(PREFS_KEY);
			PlayerPrefs.Save();
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, current));
		}
	}
}
