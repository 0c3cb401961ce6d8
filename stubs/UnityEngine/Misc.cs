// Stands in for the Unity engine: PlayerPrefs, Application, Debug, Screen, SystemInfo,
// QualitySettings, JsonUtility, AndroidJavaClass/AndroidJavaObject, and the attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	// ---------------------------------------------------------------- PlayerPrefs

	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		internal static void ResetCache() { s_Values = null; s_LoadedFrom = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path))
				{
					try
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								string kind = p.Value.GetProperty("type").GetString();
								JsonElement v = p.Value.GetProperty("value");
								if (kind == "int") s_Values[p.Name] = v.GetInt32();
								else if (kind == "float") s_Values[p.Name] = v.GetSingle();
								else s_Values[p.Name] = v.GetString();
							}
						}
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("[PlayerPrefs] could not read " + path + ": " + e.Message);
					}
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			Dictionary<string, object> values = Values;
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in values)
					{
						w.WriteStartObject(kv.Key);
						if (kv.Value is int) { w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value); }
						else if (kv.Value is float) { w.WriteString("type", "float"); w.WriteNumber("value", (float)kv.Value); }
						else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
						w.WriteEndObject();
					}
					w.WriteEndObject();
				}
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllBytes(FilePath, ms.ToArray());
			}
		}
	}

	// ---------------------------------------------------------------- Application

	public static class Application
	{
		static string s_PersistentDataPath;
		internal static bool s_QuitRequested;
		internal static readonly List<string> s_OpenedUrls = new List<string>();

		internal static void ResetState()
		{
			s_QuitRequested = false;
			s_OpenedUrls.Clear();
			targetFrameRate = -1;
		}

		internal static void SetPersistentDataPath(string path)
		{
			s_PersistentDataPath = string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
			Directory.CreateDirectory(persistentDataPath);
		}

		/// <summary>The writable data folder: set by the host, else $UNITY_PERSISTENT_DATA_PATH, else "persistent" beside the assembly.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					s_PersistentDataPath = Path.GetFullPath(!string.IsNullOrEmpty(env) ? env : Path.Combine(AppContext.BaseDirectory, "persistent"));
					Directory.CreateDirectory(s_PersistentDataPath);
				}
				return s_PersistentDataPath;
			}
		}

		/// <summary>The application's own data folder; here the same writable folder as persistentDataPath.</summary>
		public static string dataPath { get { return persistentDataPath; } }

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static void Quit()
		{
			Console.Error.WriteLine("[Application] Quit");
			if (s_QuitRequested) return;
			s_QuitRequested = true;
			Runtime.Broadcast("OnApplicationQuit", null);
		}

		public static void OpenURL(string url)
		{
			s_OpenedUrls.Add(url);
			Console.Error.WriteLine("[Application] OpenURL " + url);
		}
	}

	// ---------------------------------------------------------------- Debug

	public interface ILogger
	{
		bool logEnabled { get; set; }
		void Log(object message);
	}

	internal sealed class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public void Log(object message) { Debug.Write("", message); }
	}

	public static class Debug
	{
		static readonly Logger s_Logger = new Logger();
		static readonly HashSet<string> s_DataWarnings = new HashSet<string>();

		internal static void ResetState() { s_Logger.logEnabled = true; }

		public static ILogger unityLogger { get { return s_Logger; } }
		public static ILogger logger { get { return s_Logger; } }
		public static bool isDebugBuild { get { return false; } }

		internal static void Write(string prefix, object message)
		{
			if (!s_Logger.logEnabled) return;
			Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }

		/// <summary>An exception thrown out of a message or coroutine: always reported, the frame goes on.</summary>
		internal static void ReportException(Exception e, Object context)
		{
			string where = Object.IsNull(context) ? "" : " (in " + context.GetType().Name + " on '" + context.name + "')";
			Console.Error.WriteLine("Exception" + where + ": " + e);
		}

		/// <summary>A problem in the data files: reported once each.</summary>
		internal static void WarnData(string message)
		{
			if (s_DataWarnings.Add(message)) Console.Error.WriteLine("[Resources] " + message);
		}
	}

	// ---------------------------------------------------------------- Screen, SystemInfo, QualitySettings

	public static class Screen
	{
		static int s_Width = 1080, s_Height = 1920;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get; set; } = 420f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		// The device's model; the environment variable UNITY_DEVICE_MODEL may name another.
		public static string deviceModel { get; set; } = Environment.GetEnvironmentVariable("UNITY_DEVICE_MODEL") ?? "StandIn Phone";
		public static string deviceName { get; set; } = "StandIn";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
		public static int systemMemorySize { get; set; } = 4096;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int processorCount { get; set; } = 8;
	}

	public static class QualitySettings
	{
		static int s_Level;
		public static int vSyncCount { get; set; }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { s_Level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
	}

	// ---------------------------------------------------------------- JsonUtility

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return Serializer.ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint) { return Serializer.ToJson(obj, prettyPrint); }

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return Serializer.FromJson(json, type, null);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			Serializer.FromJson(json, objectToOverwrite.GetType(), objectToOverwrite);
		}
	}

	// ---------------------------------------------------------------- Android bridge (no Java here)

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(); }
		public T Get<T>(string fieldName) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		public void Dispose() { }

		static T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("");
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// ---------------------------------------------------------------- attributes

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;
		public SpaceAttribute() { height = 8f; }
		public SpaceAttribute(float height) { this.height = height; }
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}
}

namespace AOT
{
	// Stands in for the Unity engine's AOT marker for native callbacks; nothing to do here.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : System.Attribute
	{
		public MonoPInvokeCallbackAttribute(System.Type type) { }
	}
}
