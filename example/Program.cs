// The start of the game: registers the scenes, loads scene 0 and runs the frame loop, as Unity does.
// Typed lines are the user's clicks, run on the main thread between frames:
//   Type.Method [args]  calls that public handler on the live component of that type, as its button would;
//                       args: numbers, true/false, text, enum names, or the index of a live component
//                       of the parameter's type (e.g. `GuiManager.OnGameSelect 0`)
//   input N text        sets the text of the N-th live InputField
//   toggle N            flips the N-th live Toggle, as a tap on it does
//   slider N value      sets the value of the N-th live Slider, as dragging it does
//   screen              prints what is visible: the active texts, then the clickable dominoes and table ends,
//                       then the shown input fields, toggles and sliders (with their N, name and value)
//   click N             clicks the N-th clickable domino or table end
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DOMINO.CLIENT;

namespace DOMINO.EXAMPLE
{
	public static class Program
	{
		private static bool sIsQuit;

		public static void Main()
		{
			Scenes.Register();
			SceneManager.LoadSceneAsync(0);
			Thread reader = new Thread(ReadLines);
			reader.IsBackground = true;
			reader.Start();
			EngineLoop.Run(() => sIsQuit);
		}

		private static void ReadLines()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string typed = line;
				EngineLoop.Post(() => Execute(typed));
			}
		}

		//------------------------------------------------------------------------------

		// Runs one typed line; an error is printed, the program goes on.
		public static void Execute(string _line)
		{
			string[] words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			try
			{
				if (words[0] == "quit")
				{
					sIsQuit = true;
				}
				else if (words[0] == "screen")
				{
					Console.Write(ScreenText());
				}
				else if (words[0] == "click")
				{
					Clickables()[int.Parse(words[1])].SendMessage("OnMouseDown");
				}
				else if (words[0] == "input")
				{
					((InputField)Live(typeof(InputField))[int.Parse(words[1])]).text = string.Join(" ", words, 2, words.Length - 2);
				}
				else if (words[0] == "toggle")
				{
					Toggle toggle = (Toggle)Live(typeof(Toggle))[int.Parse(words[1])];
					toggle.isOn = !toggle.isOn;
				}
				else if (words[0] == "slider")
				{
					((Slider)Live(typeof(Slider))[int.Parse(words[1])]).value = float.Parse(words[2], CultureInfo.InvariantCulture);
				}
				else
				{
					Call(words);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error: " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}

		// What a person would see: the active texts, then the dominoes and table ends that can be clicked, then the
		// input fields, toggles and sliders on the screen with the index that `input`, `toggle` and `slider` take.
		public static string ScreenText()
		{
			StringBuilder sb = new StringBuilder(EngineLoop.Screen());
			List<Component> clickables = Clickables();
			for (int i = 0; i < clickables.Count; i++)
			{
				DominoPrefab domino = clickables[i] as DominoPrefab;
				TableEndHelper end = clickables[i] as TableEndHelper;
				if (domino != null)
				{
					sb.AppendLine("click " + i + ": domino " + domino.mValue1 + "|" + domino.mValue2);
				}
				else
				{
					sb.AppendLine("click " + i + ": table end " + end.mEndId + " (" + GameDominoClient.Instance.mRules.mTableEnds[end.mEndId] + ")");
				}
			}
			string[] commands = { "input", "toggle", "slider" };
			Type[] types = { typeof(InputField), typeof(Toggle), typeof(Slider) };
			for (int k = 0; k < types.Length; k++)
			{
				List<Component> fields = Live(types[k]);
				for (int i = 0; i < fields.Count; i++)
				{
					InputField input = fields[i] as InputField;
					Toggle toggle = fields[i] as Toggle;
					if (fields[i].gameObject.activeInHierarchy && EngineLoop.IsOnScreen(fields[i].transform))
					{
						sb.AppendLine(commands[k] + " " + i + ": " + fields[i].gameObject.name + " " + (input != null ? "\"" + input.text + "\"" : toggle != null ? (toggle.isOn ? "on" : "off") : ((Slider)fields[i]).value.ToString(CultureInfo.InvariantCulture)));
					}
				}
			}
			return sb.ToString();
		}

		// The dominoes and table ends that a tap reaches: active, with their collider on.
		private static List<Component> Clickables()
		{
			List<Component> list = new List<Component>();
			foreach (Component c in Live(typeof(Component)))
			{
				if ((c is DominoPrefab || c is TableEndHelper) && c.gameObject.activeInHierarchy && c.GetComponent<BoxCollider>().enabled)
				{
					list.Add(c);
				}
			}
			return list;
		}

		// The components of _type in the live objects, shown or hidden, in the hierarchy's order.
		private static List<Component> Live(Type _type)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject root in EngineLoop.Roots())
			{
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
				{
					if (_type.IsInstanceOfType(c))
					{
						list.Add(c);
					}
				}
			}
			return list;
		}

		//------------------------------------------------------------------------------

		// `Type.Method args`: the handler on the live component of that type (a shown one first).
		private static void Call(string[] _words)
		{
			string[] name = _words[0].Split('.');
			Component target = null;
			foreach (Component c in Live(typeof(Component)))
			{
				if (IsA(c.GetType(), name[0]) && (target == null || (!target.gameObject.activeInHierarchy && c.gameObject.activeInHierarchy)))
				{
					target = c;
				}
			}
			if (target == null)
			{
				Console.WriteLine("No live " + name[0]);
				return;
			}
			foreach (MethodInfo method in target.GetType().GetMethods())
			{
				object[] args;
				if (method.Name == name[1] && TryArgs(method.GetParameters(), _words, out args))
				{
					method.Invoke(target, args);
					return;
				}
			}
			Console.WriteLine("No " + _words[0] + " taking " + (_words.Length - 1) + " arguments like these");
		}

		private static bool IsA(Type _type, string _name)
		{
			for (Type t = _type; t != null; t = t.BaseType)
			{
				if (t.Name == _name)
				{
					return true;
				}
			}
			return false;
		}

		private static bool TryArgs(ParameterInfo[] _parameters, string[] _words, out object[] _args)
		{
			_args = new object[_parameters.Length];
			if (_parameters.Length != _words.Length - 1)
			{
				return false;
			}
			try
			{
				for (int i = 0; i < _args.Length; i++)
				{
					Type type = _parameters[i].ParameterType;
					string word = _words[i + 1];
					if (typeof(Component).IsAssignableFrom(type))
					{
						_args[i] = Live(type)[int.Parse(word)];
					}
					else if (type.IsEnum)
					{
						_args[i] = Enum.Parse(type, word, true);
					}
					else
					{
						_args[i] = Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
