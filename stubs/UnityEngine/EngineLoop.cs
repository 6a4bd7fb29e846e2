// Stand-in for the Unity engine: the frame loop (Unity's player loop), scene loading, Time,
// and the renderer stand-in that prints what a person would see.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> sRoots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly Dictionary<int, Action> sSceneBuilders = new Dictionary<int, Action>();
		private static readonly List<Action> sPosted = new List<Action>();
		internal static int sBuilding;
		internal static int sSceneToLoad = -1;
		internal static bool sIsQuitting;
		public static int sFramesPerSecond = 30;

		public static bool IsQuitting
		{
			get { return sIsQuitting; }
		}

		// The roots of the live objects (templates excluded): where the user's clicks find their component.
		public static GameObject[] Roots()
		{
			return sRoots.ToArray();
		}

		// The builder creates scene _index's objects and wires their fields, as Unity loads a scene.
		public static void RegisterScene(int _index, Action _builder)
		{
			sSceneBuilders[_index] = _builder;
		}

		// Creates objects (a scene's or a prefab's) without waking them, then wakes what is active.
		public static void Build(Action _builder)
		{
			sBuilding++;
			try
			{
				_builder();
			}
			finally
			{
				sBuilding--;
			}
			foreach (GameObject root in sRoots.ToArray())
				root.RefreshActivation();
		}

		// Marks an object as an asset: a template that is never live, only instantiated.
		public static GameObject Prefab(GameObject _object)
		{
			_object.mIsAsset = true;
			sRoots.Remove(_object);
			return _object;
		}

		// Forgets every object, scene and quit request: a fresh start for the next program run in this process.
		public static void Reset()
		{
			foreach (GameObject root in sRoots.ToArray())
				root.DestroyNow();
			sRoots.Clear();
			sBehaviours.Clear();
			sSceneBuilders.Clear();
			sSceneToLoad = -1;
			sIsQuitting = false;
			lock (sPosted)
				sPosted.Clear();
			NetworkClient.ShutdownAll();
			Time.Restart();
		}

		// Runs _action at the start of the next frame: how a service's answer reaches the main thread.
		public static void Post(Action _action)
		{
			lock (sPosted)
				sPosted.Add(_action);
		}

		//------------------------------------------------------------------------------

		// One frame: scene load, network messages, Start, Update, coroutines, LateUpdate, destruction.
		public static void Tick()
		{
			Time.NextFrame();
			if (sSceneToLoad >= 0)
				LoadScene();
			NetworkClient.DispatchAll();
			Action[] posted;
			lock (sPosted)
			{
				posted = sPosted.ToArray();
				sPosted.Clear();
			}
			foreach (Action action in posted)
				action();
			MonoBehaviour[] behaviours = sBehaviours.ToArray();
			foreach (MonoBehaviour b in behaviours)
			{
				if (!b.mIsStarted && IsRunning(b))
				{
					b.mIsStarted = true;
					b.CallLife("Start");
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.mIsStarted && IsRunning(b))
					b.CallLife("Update");
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (IsRunning(b))
				{
					foreach (Coroutine c in b.mCoroutines.ToArray())
					{
						c.Step();
						if (c.mIsDone)
							b.mCoroutines.Remove(c);
					}
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.mIsStarted && IsRunning(b))
					b.CallLife("LateUpdate");
			}
		}

		private static bool IsRunning(MonoBehaviour _behaviour)
		{
			return !_behaviour.mIsDestroyed && _behaviour.mEnabled && _behaviour.mGameObject.activeInHierarchy;
		}

		// Runs frames, about sFramesPerSecond a second, until Application.Quit or _stop says so.
		public static void Run(Func<bool> _stop = null)
		{
			Stopwatch watch = Stopwatch.StartNew();
			long frame = 0;
			while (!sIsQuitting && (_stop == null || !_stop()))
			{
				Tick();
				frame++;
				long wait = frame * 1000 / sFramesPerSecond - watch.ElapsedMilliseconds;
				if (wait > 0)
					Thread.Sleep((int)wait);
			}
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (!b.mIsDestroyed)
					b.CallLife("OnApplicationQuit");
			}
			sIsQuitting = true;
		}

		private static void LoadScene()
		{
			int index = sSceneToLoad;
			sSceneToLoad = -1;
			foreach (GameObject root in sRoots.ToArray())
			{
				if (!root.mIsDontDestroyOnLoad)
					root.DestroyNow();
			}
			Build(sSceneBuilders[index]);
		}

		//------------------------------------------------------------------------------

		// What a person would see: every active Text on the screen (its object's name, then its text), in the
		// hierarchy's order. A panel moved off the screen is not seen.
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in sRoots.ToArray())
			{
				foreach (UI.Text text in root.GetComponentsInChildren<UI.Text>())
				{
					if (text.enabled && !string.IsNullOrEmpty(text.text) && IsOnScreen(text.transform))
						sb.AppendLine(text.gameObject.name + ": " + text.text.Replace("\n", " / "));
				}
			}
			return sb.ToString();
		}

		public static bool IsOnScreen(Transform _transform)
		{
			for (Transform t = _transform; t != null; t = t.mParent)
			{
				RectTransform rect = t as RectTransform;
				if (rect != null && (Math.Abs(rect.anchoredPosition.x) >= UnityEngine.Screen.width || Math.Abs(rect.anchoredPosition.y) >= UnityEngine.Screen.height))
					return false;
			}
			return true;
		}
	}

	//------------------------------------------------------------------------------

	public static class Time
	{
		private static Stopwatch sWatch = Stopwatch.StartNew();
		private static float sLastRealTime;
		public static float time;
		public static float timeScale = 1;
		internal static int frameCount;

		internal static void NextFrame()
		{
			float now = (float)sWatch.Elapsed.TotalSeconds;
			time += (now - sLastRealTime) * timeScale;
			sLastRealTime = now;
			frameCount++;
		}

		internal static void Restart()
		{
			sWatch = Stopwatch.StartNew();
			sLastRealTime = 0;
			time = 0;
			frameCount = 0;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Unity loads the scene on a later frame: here, at the start of the next one.
		public static AsyncOperation LoadSceneAsync(int _index)
		{
			EngineLoop.sSceneToLoad = _index;
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
	}
}
