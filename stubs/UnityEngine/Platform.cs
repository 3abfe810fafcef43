// Stand-in for Unity: time, screen, input, saved preferences, resources, sound, text and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Material
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetTexture(string name, Texture t) { properties[name] = t; }
		public void SetColor(string name, Color c) { properties[name] = c; }
		public Texture GetTexture(string name) { object t; return properties.TryGetValue(name, out t) ? (Texture)t : null; }
		public Color GetColor(string name) { object c; return properties.TryGetValue(name, out c) ? (Color)c : Color.white; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public bool compressed;
		public void Compress(bool highQuality) { compressed = true; }
	}

	public static class Resources
	{
		// The file Resources/<path>.<any extension> in the program's folder
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			bool found = Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0;
			return found ? new Texture2D { name = Path.GetFileName(path) } : null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public class WWW : IDisposable
	{
		string url;
		public WWW(string url) { this.url = url; }
		// Each read makes a new texture, as Unity's does
		public Texture2D texture { get { return new Texture2D { name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath) }; } }
		public void Dispose() { }
	}

	public class GUIText : Component { public string text = ""; }
	public class TextMesh : Component { }

	public class AudioSource : Component
	{
		/// <summary>
		/// Prints the object's name instead of playing a clip.
		/// </summary>
		public void Play() { Console.WriteLine("sound: " + name); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
	}

	public static class Screen
	{
		public static int width, height, sleepTimeout;
		public static bool autorotateToPortrait, autorotateToLandscapeLeft;
		static ScreenOrientation turned;

		// Turning the device swaps width and height
		public static ScreenOrientation orientation
		{
			get { return turned; }
			set
			{
				turned = value;
				if ((value == ScreenOrientation.Portrait) == (width > height) && value != ScreenOrientation.AutoRotation)
				{
					int w = width; width = height; height = w;
				}
			}
		}
	}

	public struct Touch { public Vector2 position; }

	// Fed by the program that plays the device
	public static class Input
	{
		public static KeyCode key;
		public static bool mouseDown, mouseUp, mouseHeld;
		public static Vector3 mousePosition, acceleration;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKeyDown(KeyCode k) { return key == k; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
	}

	// Kept in a file in the working directory, a line "key=value" each
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> all
		{
			get
			{
				if (prefs == null)
					prefs = !File.Exists(file) ? new Dictionary<string, string>()
						: File.ReadAllLines(file).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
				return prefs;
			}
		}

		/// <summary>
		/// The file is rewritten on every set, whereas Unity writes on quit or on Save.
		/// </summary>
		static void save() { File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return all.TryGetValue(key, out v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int i; return int.TryParse(GetString(key), out i) ? i : defaultValue; }
		public static void SetString(string key, string value) { all[key] = value; save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void DeleteAll() { all.Clear(); save(); }
	}

	public static class Application
	{
		public static void Quit()
		{
			foreach (GameObject o in PlayerLoop.objects.ToList()) o.SendMessage("OnApplicationQuit");
			PlayerLoop.running = false;
		}
	}

	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { }
		/// <summary>
		/// Always returns a new default T, whatever the field; Unity reads the Java field.
		/// </summary>
		public T GetStatic<T>(string field) where T : new() { return new T(); }
	}

	// The Android activity: what it receives is printed
	public class AndroidJavaObject
	{
		/// <summary>
		/// Only prints the call, where Unity would invoke the Java method.
		/// </summary>
		public void Call(string method, params object[] args)
		{
			Console.WriteLine(("activity: " + method + " " + string.Join(" ", args)).TrimEnd());
		}
	}
}
