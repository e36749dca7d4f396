// Stand-in for UnityEngine.Resources and TextAsset: Load reads files under the Resources root by path without
// extension; an art path with no file gives a blank placeholder of the asked type (nothing if untyped) and a warning.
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
			if (file != null && file.EndsWith(".prefab") && type.IsAssignableFrom(typeof(GameObject)))
				return Prefabs.Read(File.ReadAllText(file), Path.GetFileName(full));
			if (file != null && !file.EndsWith(".prefab") && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
			if (file != null || type == typeof(TextAsset))
				return null;
			if (type == typeof(Object))
			{
				// Untyped, the art's type is unknown: nothing, as for a path with no asset.
				Debug.LogWarning("Resources: no file for '" + path + "'.");
				return null;
			}
			return Placeholder(path, type);
		}

		// Missing art: a blank object of the asked type.
		static Object Placeholder(string path, Type type)
		{
			Debug.LogWarning("Resources: no file for " + type.Name + " '" + path + "', using a blank placeholder.");
			Object blank;
			if (type == typeof(GameObject))
				blank = new GameObject(Path.GetFileName(path)) { isAsset = true };
			else if (type == typeof(Material))
				blank = new Material((Shader)null);
			else if (type == typeof(Texture2D) || type == typeof(Texture))
				blank = new Texture2D(1, 1);
			else
				blank = (Object)Activator.CreateInstance(type, true);
			blank.name = Path.GetFileName(path);
			return blank;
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

		public override string ToString() { return content; }
	}
}
