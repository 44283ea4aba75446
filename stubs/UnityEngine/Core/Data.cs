// Stand-in for UnityEngine: Time, Debug, Application, PlayerPrefs, Resources, WWW, Screen, Cursor, QualitySettings, ScreenCapture, StackTraceUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
namespace UnityEngine
{
	public static class Time
	{
		internal static double mTime, mUnscaled;
		public static float time => (float)mTime;
		public static float unscaledTime => (float)mUnscaled;
		public static float deltaTime { get; internal set; } = Headless.FrameStep;
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		internal static void Reset()
		{
			mTime = mUnscaled = 0; frameCount = 0; timeScale = 1; deltaTime = Headless.FrameStep;
		}
	}

	public static class Debug
	{
		static string S(object o) => o == null ? "Null" : o.ToString();
		public static void Log(object pMsg) => Headless.Out.WriteLine("[log] " + S(pMsg));
		public static void LogFormat(string pFormat, params object[] pArgs) => Log(string.Format(pFormat, pArgs));
		public static void LogWarning(object pMsg) => Headless.Out.WriteLine("[warning] " + S(pMsg));
		public static void LogError(object pMsg) => Headless.Out.WriteLine("[error] " + S(pMsg));
		public static void LogErrorFormat(string pFormat, params object[] pArgs) => LogError(string.Format(pFormat, pArgs));
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public static class Application
	{
		/// <summary>
		/// Unlike Unity's per-product folder, the path comes from GAME_DATA_DIR or else the
		/// userdata folder under the current directory, and the folder is created on every read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
				Directory.CreateDirectory(d);
				return d;
			}
		}
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// Always reports a Linux player, whatever the host is.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform => false;
		// set by Quit; the headless host has no window to close
		internal static bool mQuit;
		public static void Quit() { mQuit = true; }
		/// <summary>
		/// Does nothing here, where Unity opens the link in a browser.
		/// </summary>
		public static void OpenURL(string pUrl) { }
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
		static Store sStore;
		static string FilePath => Path.Combine(Application.persistentDataPath, "unity_prefs.json");
		static Store S { get { if (sStore == null) Load(); return sStore; } }
		internal static void Load() => sStore = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
		public static int GetInt(string k, int d = 0) => S.ints.TryGetValue(k, out int v) ? v : d;
		public static string GetString(string k, string d = "") => S.strings.TryGetValue(k, out string v) ? v : d;
		static void Clear(string k) { S.ints.Remove(k); S.strings.Remove(k); }
		/// <summary>
		/// Every SetInt, SetString and DeleteKey writes the whole store to unity_prefs.json at
		/// once, while Unity keeps changes in memory until Save or quit.
		/// </summary>
		public static void SetInt(string k, int v) { Clear(k); S.ints[k] = v; Save(); }
		public static void SetString(string k, string v) { Clear(k); S.strings[k] = v; Save(); }
		public static bool HasKey(string k) => S.ints.ContainsKey(k) || S.strings.ContainsKey(k);
		public static void DeleteKey(string k) { Clear(k); Save(); }
	}

	public static class Resources
	{
		// first Assets/Resources of the project folder (the current folder), where the level editor
		// saves, as Unity's editor reads it; then the resources shipped with the build
		static string Base(string pPath)
		{
			foreach (string d in new[] { Path.Combine("Assets", "Resources"), Path.Combine(AppContext.BaseDirectory, "Resources") })
				foreach (string e in new[] { ".json", ".txt", ".bytes" })
				{
					string f = Path.Combine(d, pPath + e);
					if (File.Exists(f)) return f;
				}
			return null;
		}
		static string Last(string pPath) => pPath.TrimEnd('/').Substring(pPath.TrimEnd('/').LastIndexOf('/') + 1);
		public static Object Load(string pPath)
		{
			string f = Base(pPath);
			return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Last(pPath) };
		}
		// art and sound with no file are blank placeholders named after the path's last part
		static Object Load(string pPath, Type pType)
		{
			if (pType == typeof(TextAsset) || pType == typeof(Object)) return Load(pPath);
			// Sprites and textures are made up even when no asset file exists, whereas Unity's
			// Load returns null for a missing asset.
			if (pType == typeof(Sprite)) return Sprite.Blank(Last(pPath));
			if (pType == typeof(Texture2D) || pType == typeof(Texture)) return new Texture2D(2, 2) { name = Last(pPath) };
			if (pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType)) return null;
			Object o = (Object)Activator.CreateInstance(pType, true);
			o.name = Last(pPath);
			return o;
		}
		public static T Load<T>(string pPath) where T : Object => (T)Load(pPath, typeof(T));
		public static T[] LoadAll<T>(string pPath) where T : Object
		{
			Object o = Load(pPath, typeof(T));
			return o == null ? new T[0] : new[] { (T)o };
		}
	}

	public class WWW : CustomYieldInstruction
	{
		readonly string mUrl;
		public byte[] bytes { get; }
		public string error { get; }
		public override bool keepWaiting => false;
		public WWW(string pUrl)
		{
			mUrl = pUrl;
			try
			{
				if (!pUrl.StartsWith("file://")) throw new IOException("Cannot resolve destination host");
				bytes = File.ReadAllBytes(new Uri(pUrl).LocalPath);
			}
			catch (Exception e) { error = e.Message; bytes = new byte[0]; }
		}
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public Texture2D texture => new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(new Uri(mUrl).LocalPath) };
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
		public static bool fullScreen { get; set; } = true;
		// the headless screen stays 1920x1080
		public static void SetResolution(int pWidth, int pHeight, bool pFullScreen) { fullScreen = pFullScreen; }
		public static void SetResolution(int pWidth, int pHeight, FullScreenMode pMode) { fullScreen = pMode != FullScreenMode.Windowed; }
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() => Environment.StackTrace;
	}

	public enum CursorMode { Auto, ForceSoftware }
	public static class Cursor
	{
		public static void SetCursor(Texture2D pTexture, Vector2 pHotspot, CursorMode pMode) { }
	}

	public static class QualitySettings
	{
		// nothing is drawn headless
		public static void SetQualityLevel(int pLevel) { }
	}

	public static class ScreenCapture
	{
		// nothing is drawn headless, so there is no picture to save
		public static void CaptureScreenshot(string pFile) { }
	}
}
