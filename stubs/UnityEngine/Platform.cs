// Stand-in for the Unity engine: the platform (Application, Screen, SystemInfo, PlayerPrefs kept in a
// file, Debug, Input, Handheld), Resources (text assets beside the program, registered prefabs, blank art)
// and the renderer-side components (Camera, Renderer, Collider, Mesh, audio, animation): blank stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		public static bool runInBackground;
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static RuntimePlatform platform = RuntimePlatform.Android;

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.Quit();
		}

		public static void CancelQuit()
		{
			EngineLoop.sIsQuitting = false;
		}

		public static void OpenURL(string _url)
		{
			// Only writes the address to the console in this stub; Unity opens it in the system's
			// browser or matching app.
			Debug.Log("Application.OpenURL " + _url);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		// Stable on this machine: derived from the machine's name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Debug.Log("Handheld.Vibrate");
		}
	}

	//------------------------------------------------------------------------------

	// Kept in a file: the setting DOMINO_PLAYERPREFS names it (default playerprefs.txt beside the program).
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> sValues;
		private static string sPath;

		private static Dictionary<string, string> Values
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("DOMINO_PLAYERPREFS");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
				if (sValues != null && sPath == path)
					return sValues;
				sPath = path;
				sValues = new Dictionary<string, string>();
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0)
							sValues[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
					}
				}
				return sValues;
			}
		}

		public static bool HasKey(string _key) { return Values.ContainsKey(_key); }
		public static void DeleteKey(string _key) { Values.Remove(_key); }
		public static void SetInt(string _key, int _value) { Values[_key] = _value.ToString(); }
		public static void SetString(string _key, string _value) { Values[_key] = _value ?? ""; }

		public static int GetInt(string _key, int _default = 0)
		{
			string v;
			int i;
			return Values.TryGetValue(_key, out v) && int.TryParse(v, out i) ? i : _default;
		}

		public static string GetString(string _key, string _default = "")
		{
			string v;
			return Values.TryGetValue(_key, out v) ? v : _default;
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
				sb.Append(pair.Key).Append('\t').Append(pair.Value.Replace("\n", "\\n")).Append('\n');
			File.WriteAllText(sPath, sb.ToString());
		}
	}

	//------------------------------------------------------------------------------

	public static class Debug
	{
		public static void Log(object _message)
		{
			Console.WriteLine(_message);
		}

		public static void LogError(object _message)
		{
			Console.WriteLine("Error: " + _message);
		}

		public static void LogException(Exception _exception)
		{
			Console.WriteLine("Exception: " + _exception);
		}
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// No touch screen, keyboard or mouse here: the user's clicks are the handlers the example calls.
	public static class Input
	{
		public static bool touchSupported;
		public static int touchCount;

		/// <summary>
		/// Any index gives a blank Touch (finger 0, phase Began, at the origin) in this stub, where
		/// Unity throws for an index that is not below touchCount.
		/// </summary>
		public static Touch GetTouch(int _index) { return new Touch(); }
		public static bool GetKeyDown(KeyCode _key) { return false; }
	}

	//------------------------------------------------------------------------------

	public class TextAsset : Object
	{
		public string text;
	}

	// Blank art: a placeholder with no pixels or sound.
	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int _width, int _height)
		{
			width = _width;
			height = _height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot)
		{
			return new Sprite { texture = _texture, rect = _rect };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
	}

	public class Mesh : Object
	{
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;
	}

	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();

		// The prefab that Resources.Load<GameObject>(_path) returns (the example registers them).
		public static void RegisterPrefab(string _path, GameObject _prefab)
		{
			sPrefabs[_path] = EngineLoop.Prefab(_prefab);
		}

		public static T Load<T>(string _path) where T : Object
		{
			return (T)Load(_path, typeof(T));
		}

		public static Object Load(string _path, Type _type)
		{
			if (_type == typeof(TextAsset) || _type == typeof(Object))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", _path + ".txt");
				if (File.Exists(file))
					return new TextAsset { name = Path.GetFileName(_path), text = File.ReadAllText(file) };
				if (_type == typeof(TextAsset))
					return null;
			}
			if (_type == typeof(GameObject) || _type == typeof(Object))
			{
				GameObject prefab;
				return sPrefabs.TryGetValue(_path, out prefab) ? prefab : null;
			}
			// Any type other than text assets and GameObjects, such as AudioClip or Material, gets
			// a new blank instance named after the path's last part, where Unity gives null for an
			// asset that is not there.
			Object blank = (Object)Activator.CreateInstance(_type);
			blank.name = Path.GetFileName(_path);
			return blank;
		}

		public static T[] LoadAll<T>(string _path) where T : Object
		{
			// Always one element, and that element is null when nothing matched, where Unity
			// returns every asset of the type under the folder and an empty array when there are
			// none.
			return new T[] { Load<T>(_path) };
		}

		public static void UnloadAsset(Object _asset)
		{
		}
	}

	// Fetches nothing off this machine: it ends at once with an error and a blank texture.
	public class WWW : IDisposable
	{
		public string url;
		public string error;
		public string text = "";
		public Texture2D texture = new Texture2D(1, 1);

		public WWW(string _url)
		{
			url = _url;
			error = "no network";
		}

		public bool isDone
		{
			get { return true; }
		}

		public void Dispose()
		{
		}
	}

	//------------------------------------------------------------------------------

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main
		{
			// Any camera found counts here, where Unity's main is the first enabled camera tagged
			// MainCamera.
			get { return FindObjectOfType<Camera>(); }
		}

		public Vector3 WorldToScreenPoint(Vector3 _position)
		{
			// No projection, rotation or field of view is used, only a shift by half the screen:
			// world (10, 0, 5) gives (650, 360, 5) at 1280 by 720, where Unity projects through
			// the camera.
			return new Vector3(Screen.width * 0.5f + _position.x, Screen.height * 0.5f + _position.y, _position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 _position)
		{
			return new Vector3(_position.x / Screen.width, _position.y / Screen.height, _position.z);
		}
	}

	public static class QualitySettings
	{
		public static int sLevel;

		public static void SetQualityLevel(int _level, bool _applyExpensiveChanges)
		{
			sLevel = _level;
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _camera, out Vector2 _localPoint)
		{
			_localPoint = _screenPoint - (Vector2)_rect.position;
			return true;
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		public bool enabled = true;

		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;

		public void PlayOneShot(AudioClip _clip)
		{
		}
	}

	public class Animation : Behaviour
	{
		public bool Play(string _name)
		{
			return true;
		}

		public void Stop()
		{
		}
	}
}
