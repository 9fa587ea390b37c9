/*
 * Stores named byte blobs as files in a folder under Application.persistentDataPath, with each
 * name mapped to name.txt and a name_TEMP.txt companion. A save writes the temp file first, then
 * removes the main file and moves the temp file into its place, so an interrupted save leaves the
 * data in one of the two files. Loading and listing treat a leftover temp file as a recoverable
 * save: single loads promote it to the main file, and bulk loads read it under the plain name.
 * Files ending in _BACKUP are skipped when listing, loading and backing up, but not when counting
 * or deleting all files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nakama.TinyJson;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGLocalSaveManager
	{
		/// <summary>
		/// Folder name relative to Application.persistentDataPath. Every path this class builds
		/// sits under it, and DeleteFolder does nothing when it is empty.
		/// </summary>
		public readonly string saveDirectory;

        /// <summary>
        /// The extension is stored without the leading dot, because AddExtension and HasExtension
        /// add the dot themselves. Both fields are public and mutable, and every path helper reads
        /// them on each call.
        /// </summary>
        public string EXTENSION = "txt";
        public string SUFFIX_TEMP = "_TEMP";

		public GGLocalSaveManager(string saveDirectory)
		{
			this.saveDirectory = saveDirectory;
		}
		
		/// <summary>
		/// Returns true only when the data ends up at the main path. False means either the temp
		/// write or the final move failed.
		/// </summary>
		public bool SaveBinaryData(byte[] data, string name)
		{
            if (!GGFileHandler.ExistsFolder(GetSavePath()))
            {
                Debug.Log("[Local Save] Creating save folder.");
                GGFileHandler.CreateFolder(GetSavePath());
            }

            string tempPath = GetTempPath(name);
            string path = GetFilePath(name);
            bool exists = GGFileHandler.Exists(path);
            bool existsTemp = GGFileHandler.Exists(tempPath);
            // When the main file is missing but a temp file exists, the data is written straight
            // to the main path and the temp file is left in place.
            if (exists == false && existsTemp)
            {
                Debug.Log("[Local Save] There is no save file or temp. Saving directly.");
                return GGFileHandler.Write(path, data);
            }

            // Ensure empty temp file
            GGFileHandler.Delete(tempPath);

            // Write to temp
            bool result = GGFileHandler.Write(tempPath, data);
            // A failed temp write returns before the main file is touched, so the previous save
            // stays intact.
            if (result == false)
            {
                Debug.LogError("[Local Save] Save operation failed for " + name + ".");
                return false;
            }
            // Delete the original save file
            GGFileHandler.Delete(path);

            // Move from temp to path
            bool moveResult = GGFileHandler.Move(tempPath, path);
            // If the move fails after the main file was deleted, the new data exists only in the
            // temp file, which LoadBinaryData and the bulk loaders pick up.
            if (moveResult == false)
            {
                Debug.LogError("[Local Save] Move operation failed for " + name + ".");
                return false;
            }
            return true;
		}
		
		/// <summary>
		/// Prefers the main file. It falls back to the temp file when the main file is missing or
		/// Read returned null, and then tries to promote the temp file to the main path. It returns
		/// null when neither file exists.
		/// </summary>
		public byte[] LoadBinaryData(string name)
		{
			string path = GetFilePath(name);

            byte[] data;
            if (GGFileHandler.Exists(path)) {
                data = GGFileHandler.Read(path);
                if (data != null)
                {
                    return data;
                }
            }

            string tempPath = GetTempPath(name);
            if (GGFileHandler.Exists(tempPath) == false)
            {
                return null;
            }
                
            byte[] tempData = GGFileHandler.Read(tempPath);

            // File.Move fails when the destination already exists, so if the main file exists but
            // could not be read, the move fails and is only logged.
            bool result = GGFileHandler.Move(tempPath, path);
            if (result == false)
            {
                Debug.LogError("[Local Save] Moving operation failed while loading for " + name + ".");
            }


            // The temp bytes are returned even when the move failed, and they are null if reading
            // the temp file failed.
            return tempData;
		}

        /// <summary>
        /// Returns save names without extension or temp suffix. Example: a.txt, a_TEMP.txt and
        /// b_TEMP.txt give ["a", "b"], and c_BACKUP.txt is left out.
        /// </summary>
        public List<string> LoadAllFilenames()
        {
            string folder = GetSavePath();
            // GetAllFiles runs once here. The Where is lazy, so each of the two queries below
            // re-filters the same array.
            IEnumerable<string> allJsons =
                GGFileHandler.GetAllFiles(folder).Where(p => GGFileUtilities.HasExtension(p, EXTENSION));

            List<string> normal = allJsons
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();
            List<string> temp = allJsons
                .Where(p => GGFileUtilities.HasSuffix(p, SUFFIX_TEMP))
                .ToList();

            // SAVE SAFETY MEASURES
            List<string> result = normal.Select(p => GGFileUtilities.GetFilename(p).Replace(SUFFIX_TEMP, string.Empty)).ToList();
            // Temp files add only names that have no main file, so each name appears once.
            foreach (string path in temp)
            {
                string filename = GGFileUtilities.GetFilename(path).Replace(SUFFIX_TEMP, string.Empty);
                if (result.Contains(filename) == false)
                {
                    result.Add(filename);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns a map from name to bytes for every save, reading a temp file in place of its
        /// main file when the main file is missing. Temp files are neither moved nor deleted here.
        /// </summary>
        public Dictionary<string, byte[]> LoadAllBinaryData()
        {
            string folder = GetSavePath();
            IEnumerable<string> allJsons =
                GGFileHandler.GetAllFiles(folder).Where(p => GGFileUtilities.HasExtension(p, EXTENSION));

            List<string> normal = allJsons
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();
            List<string> temp = allJsons
                .Where(p => GGFileUtilities.HasSuffix(p, SUFFIX_TEMP))
                .ToList();

            foreach (string t in temp)
            {
                // Stripping the suffix from the full path gives the main file's path
                // (.../a_TEMP.txt becomes .../a.txt), which is compared with the listed paths.
                string destinationPath = t.Replace(SUFFIX_TEMP, string.Empty);
                if (normal.Contains(destinationPath) == false)
                {
                    GuiManager.ErrorMessage("Found temp file without save file: " + GGFileUtilities.GetFilename(t));
                    // The temp path itself is queued for reading, and its key is taken without the
                    // suffix below.
                    normal.Add(t);
                }
            }

		    Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
            foreach (string p in normal)
            {
                // A failed read stores null under that name instead of skipping it.
                byte[] data = GGFileHandler.Read(p);
                string filename = GGFileUtilities.GetFilename(p).Replace(SUFFIX_TEMP, string.Empty);
                // Keys stay unique, and the first path read for a given name wins.
                if (result.ContainsKey(filename)==false)
                {
                    result.Add(filename, data);
                }
            }

            return result;
        }
        
        /// <summary>
        /// A save counts as present if either the main or the temp file exists, which matches what
        /// LoadBinaryData can recover.
        /// </summary>
        public bool HasBinaryFile(string fileId)
        {
            return GGFileHandler.Exists(GetFilePath(fileId)) || GGFileHandler.Exists(GetTempPath(fileId));
        }

        /// <summary>
        /// Both files are removed so that a leftover temp file cannot bring the save back on the
        /// next load.
        /// </summary>
        public void DeleteBinaryFile(string name)
        {
		    Debug.Log("[Local Save] Deleting " + name);
			GGFileHandler.Delete(GetFilePath(name));
			GGFileHandler.Delete(GetTempPath(name));
		}

		/// <summary>
		/// Counts every .txt file in the folder, including temp and _BACKUP files.
		/// </summary>
		public int GetBinaryFileCount()
		{
            return GGFileHandler.GetAllFiles(GetSavePath()).Count(p => GGFileUtilities.HasExtension(p, EXTENSION));
		}

        /// <summary>
        /// Removes every .txt file, including temp and _BACKUP ones, but leaves the folder and any
        /// other files.
        /// </summary>
        public void DeleteAllBinaryFiles()
        {
            Debug.LogWarning("[Local Save] Deleting all saves.");
            IEnumerable<string> allJsons = GGFileHandler.GetAllFiles(GetSavePath()).Where(p => GGFileUtilities.HasExtension(p, EXTENSION));
            foreach (string json in allJsons)
            {
                GGFileHandler.Delete(json);
            }
            GGAnalyticsHelper.SendSaveEvent("delete_binary");
        }

		/// <summary>
		/// With an empty saveDirectory, GetSavePath would be persistentDataPath itself, so this
		/// guard keeps the call from deleting that whole folder. Returns false when skipped or when
		/// the deletion fails.
		/// </summary>
		public bool DeleteFolder(bool recursive)
		{
            if (string.IsNullOrEmpty(saveDirectory) == false)
            {
                Debug.Log("[Local Save] Deleting save folder: " + GetSavePath());
                return GGFileHandler.DeleteFolder(GetSavePath(), recursive);
            }
            return false;
		}

        private string GetSavePath()
        {
            return Path.Combine(Application.persistentDataPath, saveDirectory);
        }

        /// <summary>
        /// "slot" becomes &lt;persistentDataPath&gt;/&lt;saveDirectory&gt;/slot.txt.
        /// </summary>
        private string GetFilePath(string filename)
        {
          string fileName = GGFileUtilities.AddExtension(filename, EXTENSION);
          return Path.Combine(GetSavePath(), fileName);
        }

        private string GetTempPath(string filename)
        {
            // "slot" becomes slot_TEMP.txt in the same folder, which HasSuffix recognises because
            // the suffix sits before the extension.
            string fileName = GGFileUtilities.AddExtension(filename + SUFFIX_TEMP, EXTENSION);
            return Path.Combine(GetSavePath(), fileName);
        }
        
        /// <summary>
        /// Copies main save files (not temp or _BACKUP files) into pathToBackup, overwriting files
        /// with the same name. It calls File.Copy directly, so unlike GGFileHandler.Copy, any
        /// failure throws to the caller and stops the remaining copies.
        /// </summary>
        public void BackupAllSaveFiles(string pathToBackup)
        {
            string folder = GetSavePath();
            IEnumerable<string> allJsons = GGFileHandler.GetAllFiles(folder).Where(p => GGFileUtilities.HasExtension(p, EXTENSION));
            List<string> normal = allJsons
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();
            
            foreach (string path in normal)
            {
                File.Copy(path, pathToBackup + "/" + Path.GetFileName(path), true);
            }
        }
	}
}
