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
	/// Typed lines: a ConsoleCommands method and its arguments (help lists them), tap &lt;object&gt;, screen, frames &lt;n&gt;, quit.
	/// </summary>
	public class Host
	{
		public const string FirstScene = "Scene__GameLoader";
		public bool Quit { get; private set; }

		/// <summary>A fresh engine, the first scene's objects created and awake.</summary>
		public void Start()
		{
			Frames.Reset();
			Frames.SceneNames = new[] { FirstScene, SceneID.Scene_WorldMap.ToString(), SceneID.Scene_Level.ToString() };
			UnityEngine.SceneManagement.SceneManager.SetFirstScene(FirstScene);
			Frames.OnLoadScene = LoadSceneObjects;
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
					Frames.Run(words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
					return "";
				case "screen":
					return Screen();
				case "tap":
					return Tap(string.Join(" ", words.Skip(1)));
				case "help":
					return "host: tap <object>, screen, frames <n>, quit\ncommands:\n" + string.Join("\n", Commands()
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
			for (int i = 0; i < args.Length; i++)
				values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
			try
			{
				object result = method.Invoke(null, values);
				return result == null ? "ok" : result.ToString();
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return "failed: " + e.InnerException.Message;
			}
		}

		/// <summary>The tap a finger makes on an object (by name, or a button by the text on it): the screen is pressed and released there, and NGUI's camera sends it OnClick.</summary>
		static string Tap(string name)
		{
			GameObject target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
				.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
			if (target == null)
			{
				// Else the finger taps a text the screen shows: the button under that label.
				Transform shown = UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text == name && l.gameObject.activeInHierarchy).Select(l => l.transform).FirstOrDefault();
				while (shown != null && shown.GetComponent<UIButton>() == null) shown = shown.parent;
				target = shown?.gameObject;
			}
			if (target == null) return "no active object named " + name;
			Camera camera = Camera.main;
			Frames.Tap(camera != null ? camera.WorldToScreenPoint(target.transform.position) : Input.mousePosition);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Frames.Run(2);
			return "tapped " + name;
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
