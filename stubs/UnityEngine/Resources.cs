// Stands in for the Unity engine: Resources (assets read from JSON/text files in a Resources
// folder) and SceneManagement (scenes read from Resources/Scenes/<name>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>();
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes" };

		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void ClearCache() { s_Cache.Clear(); }

		internal static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim().Trim('/');
		}

		internal static string FindFile(string path, bool anyExtension)
		{
			string basePath = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			foreach (string ext in s_TextExtensions)
				if (File.Exists(basePath + ext)) return basePath + ext;
			if (!anyExtension) return null;
			string dir = Path.GetDirectoryName(basePath);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(basePath) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(basePath)) return f;
			return null;
		}

		static JsonDocument Parse(string file)
		{
			return JsonDocument.Parse(File.ReadAllBytes(file).AsMemory(), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = Normalize(path);
			List<Object> cached;
			if (s_Cache.TryGetValue(path, out cached))
			{
				foreach (Object o in cached)
				{
					if (Object.IsNull(o)) continue;
					if (type.IsInstanceOfType(o)) return o;
					GameObject go = o as GameObject;
					if (go != null && typeof(Component).IsAssignableFrom(type))
					{
						Component c = go.GetComponent(type);
						if (c != null) return c;
					}
				}
			}
			Object result = LoadUncached(path, type);
			if (result == null) return null;
			Object store = result is Component ? ((Component)result).gameObject : result;
			if (cached == null) { cached = new List<Object>(); s_Cache[path] = cached; }
			cached.Add(store);
			return result;
		}

		static Object LoadUncached(string path, Type type)
		{
			string name = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
			bool wantsText = type == typeof(TextAsset);
			string file = FindFile(path, wantsText || type == typeof(Object));
			if (file == null)
			{
				// A missing file for a non-abstract art type gives a new blank asset in this stub,
				// whereas Unity's Resources.Load returns null when nothing is found at the path.
				if (Serializer.IsArtType(type) && !type.IsAbstract) return Serializer.CreateBlankAsset(type, name);
				return null;
			}
			bool isJson = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
			if (wantsText || (!isJson && type == typeof(Object)))
				return new TextAsset(name, File.ReadAllBytes(file));
			if (!isJson)
			{
				if (Serializer.IsArtType(type) && !type.IsAbstract) return Serializer.CreateBlankAsset(type, name);
				return null;
			}
			try
			{
				using (JsonDocument doc = Parse(file))
				{
					JsonElement root = doc.RootElement;
					bool isObject = root.ValueKind == JsonValueKind.Object;
					if (type == typeof(Object))
					{
						if (isObject && root.TryGetProperty("$type", out _)) return BuildTyped(root, name);
						if (isObject && (root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _)))
							return Serializer.BuildPrefab(root, name);
						Type inferred = isObject ? Serializer.InferAssetType(root) : null;
						if (inferred != null) return Serializer.BuildAsset(root, inferred, name);
						return new TextAsset(name, File.ReadAllBytes(file));
					}
					if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
					{
						GameObject go = Serializer.BuildPrefab(root, name);
						if (type == typeof(GameObject)) return go;
						return go.GetComponent(type);
					}
					return Serializer.BuildAsset(root, type, name);
				}
			}
			catch (JsonException e)
			{
				Debug.WarnData("Resources/" + path + ": " + e.Message);
				return null;
			}
		}

		static Object BuildTyped(JsonElement root, string name)
		{
			Type t = Serializer.ResolveType(root.GetProperty("$type").GetString());
			if (t == null || !typeof(Object).IsAssignableFrom(t)) return null;
			return Serializer.BuildAsset(root, t, name);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			List<Object> result = new List<Object>();
			string dir = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				HashSet<string> seen = new HashSet<string>();
				foreach (string f in files)
				{
					string rel = Path.GetRelativePath(Root, f).Replace(Path.DirectorySeparatorChar, '/');
					rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					if (!seen.Add(rel)) continue;
					Object o = Load(rel, systemTypeInstance);
					if (o != null) result.Add(o);
				}
			}
			else
			{
				Object single = Load(path, systemTypeInstance);
				if (single != null) result.Add(single);
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		/// <summary>
		/// The load runs synchronously, in one step, when the next frame starts, while Unity loads
		/// in the background and may take several frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest req = new ResourceRequest();
			req.m_Action = () => { req.m_Asset = Load(path, type); };
			Runtime.QueueOperation(req);
			return req;
		}

		/// <summary>
		/// Nothing is unloaded in this stub; the returned operation only completes on the next
		/// frame, whereas Unity frees unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			Runtime.QueueOperation(op);
			return op;
		}

		/// <summary>
		/// An empty body here: Unity unloads the asset from memory, while this stub keeps both the
		/// object and its cache entry.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		/// <summary>
		/// The scene is built and the old roots are destroyed at once in this stub, whereas Unity's
		/// LoadScene finishes loading in the next frame.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			string path = "Scenes/" + sceneName;
			string file = Resources.FindFile(Resources.Normalize(path), false);
			if (file == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded (no " + path + ".json under Resources)");
				return;
			}
			GameObject template;
			using (JsonDocument doc = JsonDocument.Parse(System.IO.File.ReadAllBytes(file).AsMemory(), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				template = Serializer.BuildPrefab(doc.RootElement, sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in new List<GameObject>(Runtime.s_Roots))
					if (!root.m_DontDestroyOnLoad) Object.DestroyImmediate(root);
			}
			List<GameObject> roots = new List<GameObject>();
			foreach (Transform child in template.m_Transform.m_Children) roots.Add(child.m_GameObject);
			Cloner.InstantiateScene(roots);
			Object.DestroyImmediate(template);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Action = () => LoadScene(sceneName, mode);
			Runtime.QueueOperation(op);
			return op;
		}
	}
}
