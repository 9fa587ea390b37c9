/*
 * Fetches offer images by URL, keeping decoded textures in memory and a copy on disk under the
 * app's persistent data folder. GetImage looks in the memory cache first, then in the disk file
 * named after the URL's last path segment. Only if both miss does it start a download coroutine,
 * which retries up to MAX_ATTEMPT times before saving, caching and calling back. RemoveFromCache
 * frees a texture and stamps its URL with the release time. These stamps are persisted as JSON,
 * and on construction every file whose stamp is older than IMAGE_COOLDOWN_HOURS is deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeDragons;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public partial class CRMImageDownloader
{
    private const string PERSISTENCY_KEY__LAST_USAGE = "crm_images_last_usages";
    private const int MAX_ATTEMPT = 3;
    private const string IMAGE_FOLDER_PATH = "/CRMImages/";
    /// <summary>
    /// Age in hours, counted from a URL's last recorded use, after which the constructor deletes
    /// its file; 96 hours is four days.
    /// </summary>
    private const int IMAGE_COOLDOWN_HOURS = 96;

    private IPersistencyService persistencyService;
    private readonly Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Maps each URL to the UTC time of its last use and is loaded from persistence; it is keyed by
    /// full URL, while files are keyed by the last path segment.
    /// </summary>
    private Dictionary<string, DateTime> lastUsages;
    /// <summary>
    /// Retry counter per image name, read by DownloadImage; GetImage resets it to zero before each
    /// load, so every uncached request gets a fresh set of attempts.
    /// </summary>
    private Dictionary<string, int> downloadAttempts = new Dictionary<string, int>();

    public CRMImageDownloader(IPersistencyService persistencyService)
    {
        this.persistencyService = persistencyService;

        this.lastUsages = LoadLastUsageDictionary();
        // Purging runs once, at construction, against the stamps just loaded.
        DeleteUnusedTextures();
    }

    public void GetImage(string url, Action<Texture2D> success)
    {
        // A cache hit answers synchronously, before any disk or network work.
        if (textureCache.ContainsKey(url))
        {
            if (success != null)
            {
                success(textureCache[url]);
            }
            return;
        }

        // URLs that end in the same segment share one file on disk, e.g. "a/pic.png" and
        // "b/pic.png" both map to "/CRMImages/pic.png".
        string imageName = GetImageNameFromURL(url);
        string imagePath = GetImagePath(imageName);

        if (!downloadAttempts.ContainsKey(imageName))
        {
            downloadAttempts.Add(imageName, 0);
        }
        else
        {
            downloadAttempts[imageName] = 0;
        }

        if (GGFileHandler.Exists(imagePath))
        {
            Texture2D texture2D = LoadImageFromDisk(imagePath);
            // If the read yields null, success is not called and nothing is cached.
            if (texture2D != null)
            {
                AddToCache(url, texture2D);
                if (success != null)
                {
                    success(texture2D);
                }
            }
        }
        else
        {
            // Runs only after a successful decode. It passes textureCache[url] rather than the new
            // texture because AddToCache destroys the new one when another request cached this URL
            // first.
            Action<Texture2D> callback = delegate(Texture2D texture)
            {
                string imageName2 = GetImageNameFromURL(url);
                SaveImageToDisk(GetImagePath(imageName2), texture);
                AddToCache(url, texture);
                if (success != null)
                {
                    success(textureCache[url]);
                }
            };
            // If every attempt fails, this callback never runs, so success is never called.
            SceneAttachment.AttachCoroutine(DownloadImage(url, callback));
        }
    }

    public void RemoveFromCache(string imageURL)
    {
        if (!textureCache.ContainsKey(imageURL))
        {
            return;
        }

        Texture2D objectToDestroy = textureCache[imageURL];
        GameObject.Destroy(objectToDestroy);
        textureCache.Remove(imageURL);

        // The stamp marks when the image was released, so the cooldown counts from the last
        // release, not from the download.
        if (lastUsages.ContainsKey(imageURL))
        {
            lastUsages[imageURL] = DateTime.UtcNow;
        }
        else
        {
            lastUsages.Add(imageURL, DateTime.UtcNow);
        }

        // Stamps reach storage only here; AddToCache updates them in memory alone.
        PersistLastUsageDictionary();
    }

    private IEnumerator DownloadImage(string url, Action<Texture2D> callback)
    {
        string imageName = GetImageNameFromURL(url);

        // With MAX_ATTEMPT at 3, the loop sends at most three requests and exits without calling
        // back once the counter reaches 3.
        while (downloadAttempts[imageName] < MAX_ATTEMPT)
        {
            downloadAttempts[imageName]++;

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (!request.isNetworkError && !request.isHttpError)
                {
                    Texture2D texture2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    // A response that does not decode as an image is treated like a network
                    // failure: the texture is destroyed and the next attempt follows.
                    if (texture2D.LoadImage(request.downloadHandler.data))
                    {
                        callback(texture2D);
                        yield break;
                    }
                    GameObject.Destroy(texture2D);
                }

                Debug.LogWarning(string.Format("CRMImageDownloader: attempt {0} to download {1} failed: {2}", downloadAttempts[imageName], url, request.error));
            }
        }
    }


    private void AddToCache(string url, Texture2D texture2D)
    {
        if (!textureCache.ContainsKey(url))
        {
            textureCache.Add(url, texture2D);
        }
        else
        {
            GameObject.Destroy(texture2D);
        }

        if (lastUsages.ContainsKey(url))
        {
            lastUsages[url] = DateTime.UtcNow;
        }
        else
        {
            lastUsages.Add(url, DateTime.UtcNow);
        }
    }


    private Dictionary<string, DateTime> LoadLastUsageDictionary()
    {
        string jsonString = persistencyService.GetString(PERSISTENCY_KEY__LAST_USAGE, string.Empty);
        // An empty or missing stored value starts an empty dictionary.
        Dictionary<string, DateTime> result = !string.IsNullOrEmpty(jsonString) ? JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(jsonString) : new Dictionary<string, DateTime>();
        return result;
    }

    private void PersistLastUsageDictionary()
    {
        string jsonString = JsonConvert.SerializeObject(lastUsages);
        persistencyService.SetString(PERSISTENCY_KEY__LAST_USAGE, jsonString, true);
    }

    private void DeleteUnusedTextures()
    {
        List<string> urlsToRemove = new List<string>();

        foreach (var usage in lastUsages)
        {
            // Example: an image last released 100 hours ago exceeds 96 and its file is deleted;
            // one released 95 hours ago is kept.
            if ((DateTime.UtcNow - usage.Value).TotalHours > IMAGE_COOLDOWN_HOURS)
            {
                string imageName = GetImageNameFromURL(usage.Key);
                DeleteImageFromDisk(GetImagePath(imageName));

                urlsToRemove.Add(usage.Key);
            }
        }

        // Removal happens in a second pass because a dictionary cannot be changed while it is
        // being enumerated.
        foreach (string url in urlsToRemove)
        {
            lastUsages.Remove(url);
        }

        urlsToRemove.Clear();
    }



    private string GetImageNameFromURL(string url)
    {
        // Returns the text after the last '/', e.g. "img/offer/pic.png" gives "pic.png"; with no
        // '/', the whole string is returned.
        string[] urlSplitted = url.Split('/');
        return urlSplitted[urlSplitted.Length - 1];
    }
    private string GetImageFolder()
    {
        return string.Format("{0}{1}", Application.persistentDataPath, IMAGE_FOLDER_PATH);
    }

    private string GetImagePath(string fileName)
    {
        return string.Format("{0}{1}", GetImageFolder(), fileName);
    }

    private void SaveImageToDisk(string path, Texture2D texture2D)
    {
        bool exist = GGFileHandler.ExistsFolder(GetImageFolder());
        if (!exist)
        {
            GGFileHandler.CreateFolder(GetImageFolder());
        }

        // The encoding is chosen from the file name's extension, not from the downloaded bytes.
        ImageExtension extension = GetExtensionOfImage(path);

        switch (extension)
        {
            case ImageExtension.PNG:
                {
                    GGFileHandler.Write(path, texture2D.EncodeToPNG());
                    break;
                }
            case ImageExtension.JPG:
                {
                    GGFileHandler.Write(path, texture2D.EncodeToJPG());
                    break;
                }
            // Images with other extensions are not written, so they are downloaded again on every
            // request that misses the memory cache.
            default:
                {
                    return;
                }
        }
    }

    private ImageExtension GetExtensionOfImage(string path)
    {
        string imageName = GetImageNameFromURL(path);

        string[] urlSplitted = imageName.Split('.');
        string extension = urlSplitted[urlSplitted.Length - 1];

        // The match ignores case: "pic.JPG" gives JPG, while "pic.jpeg" or a name without a dot
        // gives Unknown.
        return extension.ToLower().Equals("png") ? ImageExtension.PNG : extension.ToLower().Equals("jpg") ? ImageExtension.JPG : ImageExtension.Unknown;
    }

    private void DeleteImageFromDisk(string path)
    {
        bool exist = GGFileHandler.Exists(path);
        if (exist)
        {
            GGFileHandler.Delete(path);
        }
    }

    private Texture2D LoadImageFromDisk(string path)
    {
        // Returns null when the file is missing or the read returns null.
        bool exist = GGFileHandler.Exists(path);
        if (exist)
        {
            byte[] bytes = GGFileHandler.Read(path);

            if (bytes == null)
            {
                return null;
            }

            Texture2D texture2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture2D.LoadImage(bytes);

            return texture2D;
        }

        return null;
    }

}
