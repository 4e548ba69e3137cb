// The engine's part at the start: builds the scenes from host/Scenes with their data from 001_part/Resources/Data,
// runs the frame loop in real time (the game reads the device clock), delivers the player's commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class GameHost
{
	public const string FIRST_SCENE = "Loading";
	// The player settings' bundle version: the newest version the code knows (TutorialManager.TUTORIAL_REWORK_VERSION).
	public const string APP_VERSION = "2.34";
	const float FRAME_SECONDS = 1f / 30f;
	const float START_TIMEOUT_SECONDS = 120f;
	// What a touch calls on a widget of the NGUI stand-in: with the game's own methods, all a typed command reaches.
	static readonly Dictionary<Type, string> TOUCH_HANDLERS = new Dictionary<Type, string> { { typeof(UIButton), "OnClick" }, { typeof(UIToggle), "OnClick" }, { typeof(UIInput), "set_value" } };

	readonly string m_data_dir;
	readonly Stopwatch m_clock = Stopwatch.StartNew();
	double m_last_frame;

	public GameHost(string data_dir)
	{
		m_data_dir = data_dir;
	}

	public bool IsQuit { get; private set; }

	public static string ScenesPath
	{
		get { return Path.Combine(Path.GetDirectoryName(Resources.RootPath.TrimEnd('/')), "..", "host", "Scenes"); }
	}

	// Starts the game as the engine would and runs it until it is playable; TYCOON_DEBUG_BUILD (1 or true) makes it a development build.
	public string start()
	{
		string debug_build = Environment.GetEnvironmentVariable("TYCOON_DEBUG_BUILD");
		UnityEngine.Debug.isDebugBuild = debug_build == "1" || string.Equals(debug_build, "true", StringComparison.OrdinalIgnoreCase);
		Application.persistentDataPath = m_data_dir;
		Application.version = APP_VERSION;
		SceneManager.scene_builder = build_scene;
		build_scene(FIRST_SCENE);
		double deadline = m_clock.Elapsed.TotalSeconds + START_TIMEOUT_SECONDS;
		while (!Main.IsGamePlayable && m_clock.Elapsed.TotalSeconds < deadline)
		{
			frame();
		}
		return Main.IsGamePlayable ? "playable\n" : "not playable after " + START_TIMEOUT_SECONDS + " s\n";
	}

	// One command line: click, press, release, wait, show, pause, resume, quit; returns what it prints.
	public string command(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return "";
		}
		try
		{
			switch (words[0])
			{
				case "click": return click(words.Skip(1).ToArray(), null);
				case "press": return click(words.Skip(1).ToArray(), true);
				case "release": return click(words.Skip(1).ToArray(), false);
				case "wait": return wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				case "show": return show();
				case "pause": EngineLoop.pause(true); return "paused\n";
				case "resume": EngineLoop.pause(false); frame(); return "";
				case "quit": EngineLoop.quit(); IsQuit = true; return "quit\n";
			}
			return "unknown command: " + words[0] + "\n";
		}
		catch (Exception e)
		{
			Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
			return "error: " + inner.GetType().Name + ": " + inner.Message + "\n";
		}
	}

	// Builds a scene: its objects from host/Scenes/<name>.json, each component's serialized fields from Data/<Type>.json.
	void build_scene(string name)
	{
		JsonNode scene = JsonNode.Parse(File.ReadAllText(Path.Combine(ScenesPath, name + ".json")));
		add_data(scene);
		PrefabLoader.build_scene(scene.ToJsonString());
	}

	static void add_data(JsonNode node)
	{
		if (node is JsonArray array)
		{
			foreach (JsonNode item in array)
			{
				add_data(item);
			}
			return;
		}
		if (!(node is JsonObject obj))
		{
			return;
		}
		if (obj["components"] is JsonArray components)
		{
			foreach (JsonNode component in components)
			{
				string path = Path.Combine(Resources.RootPath, "Data", (string)component["type"] + ".json");
				if (!File.Exists(path))
				{
					continue;
				}
				JsonObject fields = component["fields"] as JsonObject ?? new JsonObject();
				foreach (KeyValuePair<string, JsonNode> field in JsonNode.Parse(File.ReadAllText(path)).AsObject())
				{
					if (!fields.ContainsKey(field.Key))
					{
						fields[field.Key] = field.Value?.DeepClone();
					}
				}
				component["fields"] = fields;
			}
		}
		if (obj["children"] is JsonArray children)
		{
			add_data(children);
		}
	}

	// Runs one frame of the real time passed since the last one, at most a tenth of a second.
	void frame()
	{
		double now = m_clock.Elapsed.TotalSeconds;
		double wait = m_last_frame + FRAME_SECONDS - now;
		if (wait > 0)
		{
			Thread.Sleep(TimeSpan.FromSeconds(wait));
			now = m_clock.Elapsed.TotalSeconds;
		}
		EngineLoop.tick((float)Math.Min(now - m_last_frame, 0.1));
		m_last_frame = now;
		if (Application.QuitRequested)
		{
			IsQuit = true;
		}
	}

	// Runs frames until that much game time has passed: at least as much real time, more on a busy machine.
	string wait(float seconds)
	{
		double end = Time.unscaledTime + seconds;
		do
		{
			frame();
		}
		while (Time.unscaledTime < end && !IsQuit);
		return "";
	}

	// `click Type.method [@object-name|@path/end|#index] [argument ...]`: calls the handler a button's onClick would call
	// (a method of the game's own, or a widget's touch handler); `press`/`release` hold a finger down on (or lift it from)
	// the object first, and call its press handler.
	string click(string[] words, bool? pressed)
	{
		int dot = words[0].LastIndexOf('.');
		Type type = find_type(words[0].Substring(0, dot));
		string method_name = words[0].Substring(dot + 1);
		List<string> args = words.Skip(1).ToList();
		object target = null;
		MethodInfo method = find_method(type, method_name, args.Count(a => !a.StartsWith("@") && !a.StartsWith("#")));
		if (!method.IsStatic)
		{
			List<Object> live = Object.FindObjectsOfType(type).Where(o => ((Component)o).gameObject.activeInHierarchy).ToList();
			string pick = args.FirstOrDefault(a => a.StartsWith("@") || a.StartsWith("#"));
			if (pick != null)
			{
				args.Remove(pick);
				live = pick.StartsWith("@") ? live.Where(o => ("/" + path(((Component)o).transform, null)).EndsWith("/" + pick.Substring(1))).ToList()
				                            : live.Skip(int.Parse(pick.Substring(1))).Take(1).ToList();
			}
			if (live.Count == 0)
			{
				return "no active " + type.Name + "\n";
			}
			target = live[0];
		}
		if (pressed.HasValue)
		{
			UICamera.deliver_press(target is Component component ? component.gameObject : null, pressed.Value);
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			values[i] = i < args.Count ? parse(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
		}
		object result = method.Invoke(target, values);
		frame();
		return result == null ? "" : result + "\n";
	}

	static object parse(string text, Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static MethodInfo find_method(Type type, string name, int arg_count)
	{
		const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo found = t.GetMethods(ALL).Where(m => m.Name == name && !m.IsGenericMethodDefinition
			                    && (m.DeclaringType.Assembly == typeof(Main).Assembly || (TOUCH_HANDLERS.TryGetValue(m.DeclaringType, out string handler) && handler == name)))
			                    .OrderBy(m => Math.Abs(m.GetParameters().Length - arg_count)).FirstOrDefault();
			if (found != null)
			{
				return found;
			}
		}
		throw new MissingMethodException(type.Name, name);
	}

	static Type find_type(string name)
	{
		Type found = typeof(Main).Assembly.GetType(name) ?? TOUCH_HANDLERS.Keys.FirstOrDefault(t => t.FullName == name);
		if (found == null)
		{
			throw new TypeLoadException("no type " + name);
		}
		return found;
	}

	// What the screen shows: every active screen, popup, toast, tutorial and HUD, with the text of its active labels.
	string show()
	{
		StringBuilder text = new StringBuilder();
		foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			MonoBehaviour ui = (MonoBehaviour)o;
			if (!is_section(ui) || !ui.gameObject.activeInHierarchy)
			{
				continue;
			}
			text.Append('[').Append(ui.GetType().Name).Append("]\n");
			foreach (UILabel label in ui.GetComponentsInChildren<UILabel>(false))
			{
				if (!string.IsNullOrEmpty(label.text) && section_of(label.transform) == ui)
				{
					text.Append("  ").Append(path(label.transform, ui.transform)).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
				}
			}
		}
		return text.ToString();
	}

	// A toast is shown as its own part, also where it sits in another part (the toaster).
	static bool is_section(MonoBehaviour ui)
	{
		return ui is ToastBase || (ui is UIBase && section_of(ui.transform.parent) == null);
	}

	static MonoBehaviour section_of(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			MonoBehaviour ui = (MonoBehaviour)t.GetComponent<ToastBase>() ?? t.GetComponent<UIBase>();
			if (ui != null && (ui is ToastBase || section_of(t.parent) == null))
			{
				return ui;
			}
		}
		return null;
	}

	static string path(Transform t, Transform root)
	{
		string result = t.name;
		for (t = t.parent; t != null && t != root; t = t.parent)
		{
			result = t.name + "/" + result;
		}
		return result;
	}
}
