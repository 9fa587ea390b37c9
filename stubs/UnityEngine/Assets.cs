// Stand-in for the Unity engine: the assets (text, art, sound, bundles). Art and sound have no content: they are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; } = "";
		public override string ToString() => text;
	}

	public class ScriptableObject : Object { }
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; name = source.name; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class AudioClip : Object { }
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}
	public enum TextureFormat { ARGB32 = 5 }
	public class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
		public byte[] EncodeToPNG() => Array.Empty<byte>();
		public byte[] EncodeToJPG() => Array.Empty<byte>();
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
	}

	/// <summary>A bundle file is a zip archive whose entries are its assets, each under its name with its extension; they load as
	/// text assets. UnityWebRequestAssetBundle reads it, from a server or from a file on this device.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> m_texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal static AssetBundle Read(string name, byte[] data)
		{
			var bundle = new AssetBundle { name = name };
			using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
			foreach (ZipArchiveEntry entry in zip.Entries)
			{
				using var reader = new StreamReader(entry.Open());
				bundle.m_texts[Path.ChangeExtension(entry.FullName, null)] = reader.ReadToEnd();
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object => m_texts.TryGetValue(name, out string text) ? new TextAsset(text) { name = name } as T : null;
		public void Unload(bool unloadAllLoadedObjects) { }
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { }
	}

	public static class Caching
	{
		public static bool ClearCache() => true;
		public static bool IsVersionCached(string url, int version) => false;
	}
}
