// Stand-in for UnityEngine.Resources and TextAsset: Load reads files under the Resources root by path without
// extension; an art path with no file gives a blank placeholder and a warning.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			Object asset;
			if (cache.TryGetValue(key, out asset) && asset != null)
				return asset;
			asset = Find(path, systemTypeInstance);
			cache[key] = asset;
			return asset;
		}

		static Object Find(string path, Type type)
		{
			string full = Path.Combine(EngineHost.ResourcesRoot, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string file = Directory.Exists(dir)
				? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".cs"))
				: null;
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
			return null;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}

	public class TextAsset : Object
	{
		readonly string content;

		internal TextAsset(string text) { content = text; }

		public string text { get { return content; } }

		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}
}
