// Stand-in for Unity's static services and the Android device: Input, Application, Time, Screen,
// Debug, PlayerPrefs (in memory), Resources (blank placeholders, TextAssets from src/Resources/),
// Handheld, LayerMask, and the Java bridge (only java/util/Locale, answered from .NET's culture).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Engine.InputState current = new Engine.InputState();
		public static bool GetMouseButtonDown(int button) { return button == 0 && current.down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && current.up; }
		public static bool GetKeyDown(KeyCode key) { return current.key == key && key != KeyCode.None; }
		public static int touchCount { get { return current.down || current.up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			return new Touch { phase = current.down ? TouchPhase.Began : TouchPhase.Ended };
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string loadedLevelName = "";
		/// <summary>Set by Quit; the host reads it.</summary>
		public static bool quitRequested;
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void Quit() { quitRequested = true; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)Engine.time; } }
		public static float timeScale = 1f;
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
		public static bool fullScreen;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { return values.TryGetValue(key, out var v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { return values.TryGetValue(key, out var v) && v is float f ? f : 0f; }
		public static string GetString(string key) { return values.TryGetValue(key, out var v) && v is string s ? s : ""; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// A TextAsset is read from the Resources folder beside the game; any other type is a blank
		/// placeholder named after the path, the same object for the same path and type.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (loaded.TryGetValue(key, out var found)) return found;
			Object asset;
			if (type == typeof(TextAsset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				if (!File.Exists(file)) return null;
				asset = new TextAsset { content = File.ReadAllText(file) };
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			loaded[key] = asset;
			return asset;
		}
	}

	public static class Handheld
	{
		public static int vibrations;
		public static void Vibrate() { vibrations++; }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Beam", "BarCheck", "NGUI", "2D" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	/// <summary>The device's Java bridge; only java/util/Locale is answered, from .NET's current culture.
	/// Off an Android player there is no Java VM, and making a bridge object throws.</summary>
	public class AndroidJavaObject
	{
		internal CultureInfo culture;
		internal AndroidJavaObject(CultureInfo culture)
		{
			if (Application.platform != RuntimePlatform.Android) throw new Exception("JNI: no Java VM off an Android player");
			this.culture = culture;
		}
		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "getLanguage") return (T)(object)culture.TwoLetterISOLanguageName;
			// Only the US locale is passed in, so the name is the English one.
			if (methodName == "getDisplayLanguage") return (T)(object)(culture.IsNeutralCulture || culture.Name == "" ? culture : culture.Parent).EnglishName;
			throw new NotSupportedException(methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		string className;
		public AndroidJavaClass(string className) : base(CultureInfo.CurrentCulture) { this.className = className; }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "java/util/Locale" && methodName == "getDefault") return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture);
			throw new NotSupportedException(className + "." + methodName);
		}
		public T GetStatic<T>(string fieldName)
		{
			if (className == "java/util/Locale" && fieldName == "US") return (T)(object)new AndroidJavaObject(CultureInfo.InvariantCulture);
			throw new NotSupportedException(className + "." + fieldName);
		}
	}

	/// <summary>Loads a file:// URL, or a loopback http URL, into a Texture2D.</summary>
	public class WWW
	{
		string url;
		string error;
		byte[] bytes;
		internal bool isDone;
		public WWW(string url)
		{
			this.url = url;
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
				else if (uri.IsLoopback) bytes = new System.Net.Http.HttpClient().GetByteArrayAsync(uri).Result;
				else error = "Unreachable host: " + uri.Host;
			}
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}
		public Texture2D texture {
			get {
				if (bytes == null) return null;
				return new Texture2D { bytes = bytes, name = url };
			}
		}
	}
}
