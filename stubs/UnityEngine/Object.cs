// Stand-in for the Unity engine: objects, the transform hierarchy, components and the
// MonoBehaviour life (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, coroutines, Invoke).
// The frame loop that drives them is EngineLoop (EngineLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's objects. A GameObject keeps its Transform as component 0, and parent and
	/// child links live in the Transform. RefreshActivation and RefreshLife send Awake, OnEnable,
	/// OnDisable and OnDestroy as activation changes, while EngineLoop's frames run Start, Update
	/// and coroutines. Instantiate deep-copies a hierarchy and repoints fields that reference
	/// objects inside it to the copy. A destroyed object compares equal to null, as in Unity.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool mIsDestroyed;

		public static implicit operator bool(Object _object)
		{
			return !ReferenceEquals(_object, null) && !_object.mIsDestroyed;
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = ReferenceEquals(_a, null) || _a.mIsDestroyed;
			bool bNull = ReferenceEquals(_b, null) || _b.mIsDestroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public override bool Equals(object _other)
		{
			if (_other != null && !(_other is Object))
				return false;
			return this == (Object)_other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Gives the bare name in this stub, while Unity's ToString appends the type in
		/// parentheses.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		//------------------------------------------------------------------------------

		public static void DestroyImmediate(Object _object)
		{
			if (_object == null)
				return;
			_object.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			mIsDestroyed = true;
		}

		public static void DontDestroyOnLoad(Object _object)
		{
			GameObject go = _object as GameObject ?? (_object as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.mIsDontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Clone(_original, null);
		}

		public static T Instantiate<T>(T _original, Transform _parent) where T : Object
		{
			return (T)Clone(_original, _parent);
		}

		public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object
		{
			// _worldPositionStays is ignored in this stub, so the copy keeps its local position;
			// Unity keeps the world position when it is true.
			return (T)Clone(_original, _parent);
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
		{
			T copy = (T)Clone(_original, null);
			GameObject go = copy as GameObject ?? (copy as Component).gameObject;
			go.transform.position = _position;
			go.transform.rotation = _rotation;
			return copy;
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object
		{
			T copy = (T)Clone(_original, _parent);
			GameObject go = copy as GameObject ?? (copy as Component).gameObject;
			go.transform.position = _position;
			go.transform.rotation = _rotation;
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject root in EngineLoop.sRoots.ToArray())
			{
				// Passing true includes inactive objects, unlike Unity's FindObjectOfType, which
				// skips them by default.
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
				{
					if (c is T)
						return (T)(Object)c;
				}
			}
			return null;
		}

		// A deep copy of the hierarchy and its components: references inside the copy point at the copy.
		private static Object Clone(Object _original, Transform _parent)
		{
			if (!(_original is GameObject) && !(_original is Component))
				return (Object)_original.MemberwiseClone();
			GameObject source = _original as GameObject ?? ((Component)_original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Value is Component && !(pair.Value is Transform))
					RemapFields(pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			EngineLoop.sBuilding++;
			copy.transform.SetParent(_parent, false);
			EngineLoop.sBuilding--;
			if (_parent == null)
				EngineLoop.sRoots.Add(copy);
			copy.RefreshActivation();
			return _original is GameObject ? copy : map[_original];
		}

		private static GameObject CopyObject(GameObject _source, Dictionary<Object, Object> _map)
		{
			Transform st = _source.transform;
			Transform ct = (Transform)st.MemberwiseClone();
			ct.mChildren = new List<Transform>();
			ct.mParent = null;
			GameObject copy = new GameObject(_source.name, false, ct);
			copy.mActiveSelf = _source.mActiveSelf;
			copy.layer = _source.layer;
			_map[_source] = copy;
			_map[st] = ct;
			foreach (Component c in _source.mComponents)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)c.MemberwiseClone();
				cc.mGameObject = copy;
				if (cc is MonoBehaviour)
					((MonoBehaviour)cc).ResetLife();
				copy.mComponents.Add(cc);
				_map[c] = cc;
			}
			foreach (Transform child in st.mChildren)
			{
				GameObject childCopy = CopyObject(child.gameObject, _map);
				childCopy.transform.mParent = ct;
				ct.mChildren.Add(childCopy.transform);
			}
			return copy;
		}

		private static void RemapFields(object _target, Dictionary<Object, Object> _map)
		{
			for (Type t = _target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(_target);
					if (value is Object)
					{
						Object mapped;
						if (_map.TryGetValue((Object)value, out mapped))
							f.SetValue(_target, mapped);
					}
					else if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
					{
						Array copy = (Array)((Array)value).Clone();
						for (int i = 0; i < copy.Length; ++i)
						{
							Object item = copy.GetValue(i) as Object;
							Object mapped;
							if (item != null && _map.TryGetValue(item, out mapped))
								copy.SetValue(mapped, i);
						}
						f.SetValue(_target, copy);
					}
					else if (value is IList && value.GetType().IsGenericType && !f.IsInitOnly)
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							Object mapped;
							copy.Add(item is Object && _map.TryGetValue((Object)item, out mapped) ? mapped : item);
						}
						f.SetValue(_target, copy);
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------------

	public class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsDontDestroyOnLoad;
		internal bool mIsAsset;
		public int layer;

		public GameObject(string _name) : this(_name, true)
		{
		}

		public GameObject(string _name, params Type[] _components) : this(_name, true, Array.IndexOf(_components, typeof(RectTransform)) >= 0 ? new RectTransform() : null)
		{
			foreach (Type t in _components)
			{
				if (!typeof(Transform).IsAssignableFrom(t))
					AddComponent(t);
			}
		}

		internal GameObject(string _name, bool _isRoot, Transform _transform = null)
		{
			name = _name;
			Transform t = _transform ?? new Transform();
			t.mGameObject = this;
			t.name = _name;
			mComponents.Add(t);
			if (_isRoot)
				EngineLoop.sRoots.Add(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return (Transform)mComponents[0]; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (mIsDestroyed || mIsAsset || !mActiveSelf)
					return false;
				Transform parent = transform.mParent;
				return parent == null ? !transform.root.gameObject.mIsAsset : parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool _value)
		{
			if (mActiveSelf == _value)
				return;
			mActiveSelf = _value;
			RefreshActivation();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _type)
		{
			Component c = (Component)Activator.CreateInstance(_type);
			c.mGameObject = this;
			c.name = name;
			mComponents.Add(c);
			if (c is MonoBehaviour)
				RefreshActivation();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mIsDestroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mIsDestroyed)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool _includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(_includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, _includeInactive);
			return list.ToArray();
		}

		internal void CollectInChildren<T>(List<T> _list, bool _includeInactive)
		{
			if (!_includeInactive && !activeInHierarchy)
				return;
			_list.AddRange(GetComponents<T>());
			foreach (Transform child in transform.mChildren.ToArray())
				child.gameObject.CollectInChildren(_list, _includeInactive);
		}

		public void SendMessage(string _method)
		{
			foreach (Component c in mComponents.ToArray())
			{
				// A method that no behaviour has gives no error in this stub, unlike Unity, whose
				// default logs one for a missing receiver.
				if (c is MonoBehaviour)
					((MonoBehaviour)c).CallLife(_method);
			}
		}

		// Sends Awake, OnEnable and OnDisable as the object and its children become active or inactive.
		internal void RefreshActivation()
		{
			if (EngineLoop.sBuilding > 0 || mIsDestroyed)
				return;
			bool active = activeInHierarchy;
			foreach (Component c in mComponents.ToArray())
			{
				if (c is MonoBehaviour)
					((MonoBehaviour)c).RefreshLife(active);
			}
			foreach (Transform child in transform.mChildren.ToArray())
				child.gameObject.RefreshActivation();
		}

		internal override void DestroyNow()
		{
			if (mIsDestroyed)
				return;
			foreach (Transform child in transform.mChildren.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in mComponents.ToArray())
				c.DestroyNow();
			mIsDestroyed = true;
			Transform parent = transform.mParent;
			if (parent != null)
				parent.mChildren.Remove(transform);
			EngineLoop.sRoots.Remove(this);
		}
	}

	//------------------------------------------------------------------------------

	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool _includeInactive = false)
		{
			return mGameObject.GetComponentInChildren<T>(_includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren<T>(_includeInactive);
		}

		public void SendMessage(string _method)
		{
			mGameObject.SendMessage(_method);
		}

		internal override void DestroyNow()
		{
			if (mIsDestroyed)
				return;
			if (this is MonoBehaviour)
				((MonoBehaviour)this).RefreshLife(false, true);
			mIsDestroyed = true;
			if (!(this is Transform))
				mGameObject.mComponents.RemoveAll(c => ReferenceEquals(c, this));
		}
	}

	//------------------------------------------------------------------------------

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				if (this is MonoBehaviour && !mIsDestroyed)
					((MonoBehaviour)this).RefreshLife(mGameObject.activeInHierarchy);
			}
		}
	}

	//------------------------------------------------------------------------------

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> sLifeMethods = new Dictionary<string, MethodInfo>();

		internal bool mIsAwaken;
		internal bool mIsEnableSent;
		internal bool mIsStarted;
		internal List<Coroutine> mCoroutines = new List<Coroutine>();

		internal void ResetLife()
		{
			mIsAwaken = false;
			mIsEnableSent = false;
			mIsStarted = false;
			mCoroutines = new List<Coroutine>();
		}

		internal void RefreshLife(bool _isActive, bool _isDestroying = false)
		{
			if (_isActive && !mIsAwaken)
			{
				mIsAwaken = true;
				EngineLoop.sBehaviours.Add(this);
				CallLife("Awake");
			}
			if (mIsDestroyed)
				return;
			bool shouldEnable = _isActive && mEnabled && !_isDestroying;
			if (shouldEnable && !mIsEnableSent)
			{
				mIsEnableSent = true;
				CallLife("OnEnable");
			}
			else if (!shouldEnable && mIsEnableSent)
			{
				mIsEnableSent = false;
				mCoroutines.Clear();
				CallLife("OnDisable");
			}
			if (_isDestroying && mIsAwaken)
			{
				CallLife("OnDestroy");
				EngineLoop.sBehaviours.Remove(this);
			}
		}

		internal bool CallLife(string _method)
		{
			MethodInfo m = FindLifeMethod(GetType(), _method);
			if (m == null)
				return false;
			try
			{
				object result = m.Invoke(this, null);
				if (result is IEnumerator)
					StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		private static MethodInfo FindLifeMethod(Type _type, string _method)
		{
			string key = _type.FullName + ":" + _method;
			MethodInfo m;
			lock (sLifeMethods)
			{
				if (sLifeMethods.TryGetValue(key, out m))
					return m;
				for (Type t = _type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
					m = t.GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				sLifeMethods[key] = m;
			}
			return m;
		}

		//------------------------------------------------------------------------------

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			Coroutine c = new Coroutine(_routine);
			mCoroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mCoroutines)
				c.mIsDone = true;
			mCoroutines.Clear();
		}
	}

	//------------------------------------------------------------------------------

	public class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator mRoutine;
		private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool mIsDone;
		private float mWaitUntil;
		private int mLastFrame = -1;

		internal Coroutine(IEnumerator _routine)
		{
			mRoutine = _routine;
			mStack.Push(_routine);
		}

		// Runs the routine up to its next yield, when what it waits for has come.
		internal void Step()
		{
			if (mIsDone || Time.time < mWaitUntil || mLastFrame == Time.frameCount)
				return;
			mLastFrame = Time.frameCount;
			while (mStack.Count > 0)
			{
				IEnumerator top = mStack.Peek();
				if (!top.MoveNext())
				{
					mStack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is WaitForSeconds)
				{
					mWaitUntil = Time.time + ((WaitForSeconds)current).mSeconds;
					return;
				}
				if (current is IEnumerator)
				{
					mStack.Push((IEnumerator)current);
					continue;
				}
				// Any other yielded value resumes on the next frame, including a Coroutine, for
				// which Unity instead waits until that coroutine finishes.
				return;
			}
			mIsDone = true;
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float _seconds)
		{
			mSeconds = _seconds;
		}
	}

	//------------------------------------------------------------------------------

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string _tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string _header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The attribute is ignored: AddComponent in this stub adds no required component, unlike
		/// Unity, which adds it.
		/// </summary>
		public RequireComponent(Type _type)
		{
		}
	}
}
