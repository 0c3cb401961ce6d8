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

		/// <summary>
		/// Each setter writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save is called or the player quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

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

		internal static void ResetState()
		{
			s_QuitRequested = false;
		}

		internal static void SetPersistentDataPath(string path)
		{
			s_PersistentDataPath = string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
			Directory.CreateDirectory(persistentDataPath);
		}

		/// <summary>The writable data folder: set by the host (Engine.Reset), else "persistent" beside the assembly.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "persistent"));
					Directory.CreateDirectory(s_PersistentDataPath);
				}
				return s_PersistentDataPath;
			}
		}

		/// <summary>The application's own data folder; here the same writable folder as persistentDataPath.</summary>
		public static string dataPath { get { return persistentDataPath; } }

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>
		/// The value is dropped, while Unity uses it to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { set { } }

		/// <summary>
		/// Unity closes the player, but here the process goes on. Every call is logged, and only
		/// the first one broadcasts OnApplicationQuit.
		/// </summary>
		public static void Quit()
		{
			Console.Error.WriteLine("[Application] Quit");
			if (s_QuitRequested) return;
			s_QuitRequested = true;
			Runtime.Broadcast("OnApplicationQuit", null);
		}

		/// <summary>
		/// Only logs the address, while Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.Error.WriteLine("[Application] OpenURL " + url);
		}
	}

	// ---------------------------------------------------------------- Debug

	public interface ILogger
	{
		bool logEnabled { set; }
	}

	internal sealed class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		static readonly Logger s_Logger = new Logger();
		static readonly HashSet<string> s_DataWarnings = new HashSet<string>();

		internal static void ResetState() { s_Logger.logEnabled = true; }

		public static ILogger unityLogger { get { return s_Logger; } }

		internal static void Write(string prefix, object message)
		{
			if (!s_Logger.logEnabled) return;
			Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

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
		/// <summary>
		/// The size stays fixed at a portrait phone size until SetResolution changes it, and dpi is
		/// fixed too, while Unity reports the real display.
		/// </summary>
		static int s_Width = 1080, s_Height = 1920;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get; } = 420f;
		/// <summary>
		/// Setting orientation only stores it, while Unity turns the screen.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
		}
	}

	public static class SystemInfo
	{
		// The device's model; the environment variable UNITY_DEVICE_MODEL may name another.
		public static string deviceModel { get; } = Environment.GetEnvironmentVariable("UNITY_DEVICE_MODEL") ?? "StandIn Phone";
		public static string graphicsDeviceName { get; } = "StandIn GPU";
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Both members discard their argument, while Unity applies vertical sync and the quality
		/// level.
		/// </summary>
		public static int vSyncCount { set { } }
		public static void SetQualityLevel(int index) { }
	}

	// ---------------------------------------------------------------- JsonUtility

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return Serializer.ToJson(obj, false); }

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return Serializer.FromJson(json, type, null);
		}
	}

	// ---------------------------------------------------------------- Android bridge (no Java here)

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }

		/// <summary>
		/// No Java is reached. Every call and static field gives an empty string for string, a new
		/// blank object for AndroidJavaObject, and the default value for any other type.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }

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
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }

	/// <summary>
	/// These attribute constructors discard their arguments, while Unity's attributes keep them for
	/// the Inspector.
	/// </summary>
	public sealed class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute(float height) { }
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip) { }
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
