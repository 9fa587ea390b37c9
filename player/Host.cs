using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The host's part, as the Unity player does it: the first scene's objects, the frame loop, and the device's input.
	/// Typed lines: a ConsoleCommands method and its arguments (help lists them), tap &lt;object&gt;, drag &lt;object&gt; &lt;target&gt;,
	/// type &lt;input&gt; &lt;text&gt;, pause, resume, screen, frames &lt;n&gt;, quit.
	/// </summary>
	public class Host
	{
		public const string FirstScene = "Scene__GameLoader";
		public bool Quit { get; private set; }

		/// <summary>A fresh engine, the first scene's objects created and awake.</summary>
		public void Start()
		{
			Frames.Reset();
			Frames.SceneNames = new[] { FirstScene, SceneID.Scene_WorldMap.ToString(), SceneID.Scene_Level.ToString(), "Scene_Camp" };
			UnityEngine.SceneManagement.SceneManager.SetFirstScene(FirstScene);
			Frames.OnLoadScene = LoadSceneObjects;
			gmTerminator.gm.Activity = AndroidActivity.Receive;
			CreateFirstScene();
		}

		/// <summary>A scene's objects, from its description src/Resources/Scenes/&lt;scene&gt;.prefab.json (a root whose children are the scene's objects).</summary>
		static void LoadSceneObjects(string scene)
		{
			var content = Resources.Load<GameObject>("Scenes/" + scene);
			if (content == null) { CreateCamera(); return; }
			var root = UnityEngine.Object.Instantiate(content);
			root.name = scene;
		}

		/// <summary>Each scene has its main camera.</summary>
		static void CreateCamera()
		{
			var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraObject.AddComponent<Camera>();
		}

		static void CreateFirstScene()
		{
			CreateCamera();

			// Created inactive, wired, then woken: Awake sees its fields set, as in a loaded scene.
			var loaderObject = new GameObject("GameLoader");
			loaderObject.SetActive(false);
			var loader = loaderObject.AddComponent<GameLoader>();
			loader.m_progressBarContainer = new GameObject("ProgressBar");
			loader.m_progressBarContainer.transform.parent = loaderObject.transform;
			loader.m_loadProgressBar = loader.m_progressBarContainer.AddComponent<UISlider>();
			loader.m_label_loadProgress = Label(loaderObject, "LoadProgressLabel");
			loader.m_debugLoadText = Label(loaderObject, "DebugLoadText");
			loader.m_loadingText = Label(loaderObject, "LoadingText");
			var logging = new GameObject("StartupLogging");
			logging.transform.parent = loaderObject.transform;
			loader.GGStartupLoggingUI = logging.AddComponent<GGStartupLoggingUI>();
			loader.GGStartupLoggingUI.UserIdLabel = Label(logging, "UserId");
			loader.GGStartupLoggingUI.VersionLabel = Label(logging, "Version");
			loader.GGStartupLoggingUI.LogLabel = Label(logging, "Log");

			var gameObject = new GameObject("Game");
			gameObject.SetActive(false);
			var game = gameObject.AddComponent<Game>();
			gameObject.AddComponent<Component_SurvivesBetweenScenes>();
			var fatalFailurePopup = new GameObject("FatalFailurePopup");
			fatalFailurePopup.transform.parent = gameObject.transform;
			fatalFailurePopup.SetActive(false);
			typeof(Game).GetField("fatalFailurePopup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, fatalFailurePopup);
			game.stepLabel = Label(gameObject, "StepLabel");
			game.userIdLabel = Label(gameObject, "UserIdLabel");
			game._enableAfterLoading = new GameObject[0];

			gameObject.SetActive(true);
			loaderObject.SetActive(true);
		}

		static UILabel Label(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<UILabel>();
		}

		/// <summary>Runs one typed line; returns what it prints.</summary>
		public string Execute(string line)
		{
			string[] words = (line ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			switch (words[0])
			{
				case "quit":
					Frames.Quit();
					Quit = true;
					return "bye";
				case "frames":
					int frames = 1;
					if (words.Length > 1 && !int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out frames)) return "failed: not a number: " + words[1];
					Frames.Run(frames);
					return "";
				case "pause":
				case "resume":
					Frames.Pause(words[0] == "pause");
					Frames.Run(1);
					return words[0] == "pause" ? "paused" : "resumed";
				case "screen":
					return Screen();
				case "tap":
					return Tap(string.Join(" ", words.Skip(1)));
				case "drag":
					return Drag(words.Skip(1).ToArray());
				case "type":
					return Type(words.Length > 1 ? words[1] : "", string.Join(" ", words.Skip(2)));
				case "help":
					return "host: tap <object>, drag <object> <target object or Cell_x_y>, type <input object> <text>, pause, resume, screen, frames <n>, quit\ncommands:\n" + string.Join("\n", Commands()
						.Select(m => "  " + m.Name + " " + string.Join(" ", m.GetParameters().Select(p => "<" + p.Name + ">"))).Distinct());
				default:
					return Command(words[0], words.Skip(1).ToArray());
			}
		}

		static IEnumerable<MethodInfo> Commands() =>
			typeof(ConsoleCommands).GetMethods(BindingFlags.Public | BindingFlags.Static).OrderBy(m => m.Name);

		static string Command(string name, string[] args)
		{
			MethodInfo method = Commands().FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length);
			if (method == null) return "unknown command: " + name + " (help lists them)";
			ParameterInfo[] parameters = method.GetParameters();
			var values = new object[args.Length];
			try
			{
				for (int i = 0; i < args.Length; i++)
					values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
				object result = method.Invoke(null, values);
				return result == null ? "ok" : result.ToString();
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return "failed: " + e.InnerException.Message;
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				return "failed: " + e.Message;
			}
		}

		static GameObject Find(string name) => Active(name).FirstOrDefault();

		static IEnumerable<GameObject> Active(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.Where(go => go.name == name && go.activeInHierarchy);

		static Vector3 ScreenPoint(GameObject target) => Camera.main is Camera camera ? camera.WorldToScreenPoint(target.transform.position) : Input.mousePosition;

		/// <summary>The tap a finger makes on an object: the screen is pressed and released there, and NGUI's camera sends it OnClick.
		/// "&lt;object&gt; &lt;n&gt;" taps the n-th active object of that name, as screen lists several alike (a list's items).</summary>
		static string Tap(string name)
		{
			GameObject target = Find(name);
			int space = name.LastIndexOf(' '), n;
			if (target == null && space > 0 && int.TryParse(name.Substring(space + 1), out n) && n > 0)
				target = Active(name = name.Substring(0, space)).Skip(n - 1).FirstOrDefault();
			if (target == null) return "no active object named " + name;
			UICamera.hoveredObject = target.layer == 5 ? target : null; // a finger on a button is over the UI: the board under it takes no tap
			Frames.Tap(ScreenPoint(target));
			var clickHandlers = target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>(); // a UI (uGUI) object: the event system clicks it, NGUI's camera does not
			if (clickHandlers.Length > 0) foreach (var handler in clickHandlers) handler.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
			else target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			Frames.Run(2);
			UICamera.hoveredObject = null;
			return "tapped " + name;
		}

		/// <summary>What the device's keyboard types into a text field: the named object's UIInput (or UI InputField) takes the text as its value.</summary>
		static string Type(string name, string text)
		{
			UIInput input = Find(name)?.GetComponent<UIInput>();
			if (Find(name)?.GetComponent<UnityEngine.UI.InputField>() is UnityEngine.UI.InputField field) { field.text = text; Frames.Run(2); return "typed into " + name; }
			if (input == null) return "no active text field named " + name;
			try { input.value = text; }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); } // as the engine logs what an input's handler throws
			Frames.Run(2);
			return "typed into " + name;
		}

		/// <summary>A finger's drag: pressed on the object, moved to the target (an object, a cell's being Cell_x_y) over ten frames, let go there.
		/// Names may hold spaces ("Flower_1 [3]"): the words are split where both sides name an active object.</summary>
		static string Drag(string[] words)
		{
			for (int k = 1; k < words.Length; k++)
			{
				GameObject from = Find(string.Join(" ", words.Take(k))), to = Find(string.Join(" ", words.Skip(k)));
				if (from == null || to == null) continue;
				Vector3 start = ScreenPoint(from), end = ScreenPoint(to);
				Frames.Press(start);
				for (int i = 1; i <= 10; i++) Frames.Move(Vector3.Lerp(start, end, i / 10f));
				Frames.Release(end);
				Frames.Run(14);
				return "dragged " + from.name + " to " + to.name;
			}
			return "drag <object> <target>: no two active objects named so";
		}

		/// <summary>The active objects, indented under their parents, with their labels' text.</summary>
		public static string Screen()
		{
			var text = new StringBuilder();
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
				Print(root, 0, text);
			return text.ToString();
		}

		static void Print(Transform t, int depth, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy) return;
			text.Append(' ', depth * 2).Append(t.gameObject.name);
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(": \"").Append(label.text).Append('"');
			text.Append('\n');
			for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, text);
		}
	}
}
