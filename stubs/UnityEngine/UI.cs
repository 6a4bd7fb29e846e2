// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): the components with the
// fields the code reads and writes. Nothing is drawn; EngineLoop.Screen prints the active texts.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{

	public class UnityEvent<T>
	{
		private readonly List<System.Action<T>> mListeners = new List<System.Action<T>>();

		public void AddListener(System.Action<T> _call) { mListeners.Add(_call); }

		public void Invoke(T _value)
		{
			foreach (System.Action<T> call in mListeners.ToArray())
				call(_value);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		/// <summary>
		/// Does nothing in this stub, where Unity sizes the RectTransform to the sprite's pixel
		/// size.
		/// </summary>
		public void SetNativeSize()
		{
		}
	}

	public struct SpriteState
	{
		public Sprite pressedSprite;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public SpriteState spriteState;

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		private bool mIsOn;

		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value)
					return;
				mIsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		public float minValue;
		public float maxValue = 1;
		public SliderEvent onValueChanged = new SliderEvent();
		private float mValue;

		public float value
		{
			get { return mValue; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (mValue == v)
					return;
				mValue = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int>
		{
		}

		public DropdownEvent onValueChanged = new DropdownEvent();
		private int mValue;

		public int value
		{
			get { return mValue; }
			set
			{
				// Any int is taken here, negative too, where Unity first clamps the value to the
				// range of the option list.
				if (mValue == value)
					return;
				mValue = value;
				onValueChanged.Invoke(value);
			}
		}

		public void RefreshShownValue()
		{
		}
	}
}

namespace UnityEngine
{

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData _eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData _eventData);
	}
}
