// The example plays the engine: it boots the parts as the engine would, runs frames, and passes on
// a person's input read from standard input, one line each:
//   <Device>/control value   set an input control (e.g. "<Gamepad>/select 1")
//   wait N                   run N frames
//   click path/to/object     the pointer events of a click on that UI object
//   dump                     print the active objects (paths) and the text they show
// At the end of input it runs the rest of the frames given as the argument (default 300), then
// quits as the engine does (OnApplicationQuit). Application.Quit ends it earlier. It exits with 1 if
// an error or exception was logged.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
	static int s_limit, s_frame;
	static bool s_quit, s_ready;

	static int Main(string[] args)
	{
		s_limit = args.Length > 0 ? int.Parse(args[0]) : 300;
		Application.quitting += () => s_quit = true;
		var parts = new[] { "RensarenCore", "RensarenGameFrame", "RensarenToolDataTable", "App" };
		Console.WriteLine("boot: " + string.Join(", ", parts));
		GameSetting();
		StandIn.Engine.Boot(parts.Select(Assembly.Load).ToArray());
		// Not asked before the first frame: the setting's cartridges are only added in GameFrame's Start.
		string line;
		while(s_frame < s_limit && !s_quit && (line = Console.ReadLine()) != null) {
			var w = line.Trim().Split(new[] { ' ' }, 2);
			if(w[0] == "" || w[0].StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			try {
				if(w[0] == "wait")
					Run(int.Parse(w[1]));
				else if(w[0] == "dump")
					foreach(var root in SceneRoots())
						Dump(root, root.name);
				else if(w[0] == "click")
					Click(Find(w[1]));
				else
					UnityEngine.InputSystem.InputSystem.SetControl(w[0], float.Parse(w[1], CultureInfo.InvariantCulture));
			} catch(Exception e) when(e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				Console.WriteLine("? " + e.Message);
			}
		}
		Run(s_limit);
		Console.WriteLine(s_frame + " frames run");
		if(!s_quit)
			Application.Quit();
		return StandIn.Engine.ErrorCount > 0 ? 1 : 0;
	}

	// The engine loads the game's own GameFrame setting (App's cartridges and chapters); this one output
	// folder also holds 003's default under the same name, so the game's is put in its place.
	static void GameSetting()
	{
		var setting = Resources.Load<Rensaren.GameFrame.RensarenGameFrameSetting>("RensarenGameFrameSetting");
		var game = Resources.Load<Rensaren.GameFrame.RensarenGameFrameSetting>("App/RensarenGameFrameSetting");
		setting.chapterScenes = game.chapterScenes;
		setting.firstCartridges = game.firstCartridges;
		setting.cartridges = game.cartridges;
	}

	static void Ready()
	{
		if(!s_ready && (s_ready = Rensaren.GameFrame.GameFrame.IsAllReady()))
			Console.WriteLine("frame " + s_frame + ": GameFrame ready, all cartridges entered");
	}

	static void Run(int count)
	{
		for(; count > 0 && s_frame < s_limit && !s_quit; --count, ++s_frame) {
			StandIn.Engine.Frame();
			Ready();
		}
	}

	static Transform[] SceneRoots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();

	// A name that repeats among siblings gets its rank, "name[1]", in paths.
	static string Rank(Transform t)
	{
		int k = 0;
		for(int i = 0; i < t.GetSiblingIndex(); ++i)
			if(t.parent.GetChild(i).name == t.name)
				++k;
		return k > 0 ? t.name + "[" + k + "]" : t.name;
	}

	static void Dump(Transform t, string path)
	{
		if(!t.gameObject.activeInHierarchy)
			return;
		var text = t.GetComponent<TMP_Text>();
		Console.WriteLine(text != null ? path + "  \"" + text.text.Replace("\n", "\\n") + "\"" : path);
		for(int i = 0; i < t.childCount; ++i)
			Dump(t.GetChild(i), path + "/" + Rank(t.GetChild(i)));
	}

	static GameObject Find(string path)
	{
		var names = path.Split('/');
		var t = SceneRoots().FirstOrDefault(r => r.name == names[0]);
		foreach(var name in names.Skip(1)) {
			if(t == null)
				break;
			var c = Enumerable.Range(0, t.childCount).Select(t.GetChild);
			t = c.FirstOrDefault(x => Rank(x) == name);
		}
		if(t == null)
			Console.WriteLine("no object " + path);
		return t?.gameObject;
	}

	// What the event system sends for a click: pointer down to the object or the nearest parent that
	// handles it, then pointer up to that one and the click likewise.
	static void Click(GameObject go)
	{
		if(go == null)
			return;
		var data = new PointerEventData(EventSystem.current);
		var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(pressed ?? go, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
	}
}
