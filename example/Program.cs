// Plays Unity's scene and the Android activity for the game's scripts, from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Reads until the input ends or the game stops the loop itself. If the input ends first,
	/// Application.Quit still runs, so the scripts get OnApplicationQuit as they would on a real
	/// quit.
	/// </summary>
	public static void Main()
	{
		scene();
		string line;
		while (PlayerLoop.running && (line = Console.ReadLine()) != null) command(line);
		if (PlayerLoop.running) Application.Quit();
	}

	/// <summary>
	/// Makes a named primitive at a world position and scale. It comes with a renderer and a box
	/// collider, and raycasts hit it by that box.
	/// </summary>
	static GameObject make(string name, PrimitiveType type, Vector3 position, Vector3 scale)
	{
		GameObject o = GameObject.CreatePrimitive(type);
		o.name = name;
		o.transform.position = position;
		o.transform.localScale = scale;
		return o;
	}

	static GameObject child(string name, GameObject parent)
	{
		GameObject o = new GameObject(name);
		o.transform.parent = parent.transform;
		return o;
	}

	/// <summary>
	/// Makes a camera 30 units above the origin, turned 90 degrees about x. It looks straight down,
	/// with screen right along world +x and screen up along world +z.
	/// </summary>
	static GameObject camera(string name)
	{
		GameObject o = new GameObject(name);
		o.AddComponent<Camera>();
		o.transform.position = new Vector3(0, 30, 0);
		o.transform.eulerAngles = new Vector3(90, 0, 0);
		return o;
	}

	// The scene: the objects that the scripts look up or that demo's fields hold; then Awake and Start
	public static demo scene()
	{
		// A portrait screen, 600 by 1000 pixels; the screen coordinates in commands and tests are
		// in these pixels.
		Screen.width = 600;
		Screen.height = 1000;
		GameObject plane = make("Plane", PrimitiveType.Plane, Vector3.zero, new Vector3(2, 1, 3));
		GameObject rollCamera = camera("Main Camera");
		// Camera.main looks for this tag, so this camera is the main one; the second camera stays
		// untagged.
		rollCamera.tag = "MainCamera";
		camera("Camera");
		make("plus", PrimitiveType.Cube, new Vector3(-5, 0.5f, -13), new Vector3(3, 1, 2)).tag = "button";
		make("minus", PrimitiveType.Cube, new Vector3(5, 0.5f, -13), new Vector3(3, 1, 2)).tag = "button";
		GameObject pausdPanel = new GameObject("pausdPanel"), menuPanel = new GameObject("menuPanel");
		child("_removeadsBtn", menuPanel);
		GameObject menu = new GameObject("diceMenu");
		menu.tag = "diceMenu";
		diceMenu dm = menu.AddComponent<diceMenu>();
		(dm.btnFreeze = child("btnFreeze", menu)).AddComponent<UILabel>();
		(dm.btnRoll = child("btnRoll", menu)).AddComponent<UIButton>();
		(dm.btnColor = child("btnColor", menu)).AddComponent<UIButton>();
		// These objects are deactivated after their children exist, so the children go inactive
		// too. GameObject.Find misses them until something activates them.
		foreach (GameObject o in new[] { pausdPanel, menuPanel, menu }) o.SetActiveRecursively(false);
		GameObject total = new GameObject("total");
		total.AddComponent<GUIText>();
		total.AddComponent<guitext>();

		// demo and Dice sit on one object, so a send to demo reaches methods of both components.
		GameObject game = new GameObject("demo");
		demo d = game.AddComponent<demo>();
		d.dice = game.AddComponent<Dice>();
		d.dm = dm;
		d.plane = plane;
		d.rollCamera = rollCamera;
		d.pausdPanel = pausdPanel;
		d.menuPanel = menuPanel;
		d.wall1 = make("wall1", PrimitiveType.Cube, Vector3.zero, Vector3.one);
		d.wall2 = make("wall2", PrimitiveType.Cube, Vector3.zero, Vector3.one);
		d.wall3 = make("wall3", PrimitiveType.Cube, Vector3.zero, Vector3.one);
		d.wall4 = make("wall4", PrimitiveType.Cube, Vector3.zero, Vector3.one);
		d.floor = make("floor", PrimitiveType.Cube, Vector3.zero, new Vector3(20, 1, 30));
		// Awake runs here for every behaviour at once, after all fields are set, because
		// AddComponent calls Awake only once the loop is running. Start then runs for the active
		// behaviours.
		PlayerLoop.Start();
		return d;
	}

	/// <summary>
	/// Runs frames for that many seconds of game time at the fixed step, at least one. At 0.02,
	/// wait 1 gives 50 frames and wait 0.1 gives 5.
	/// </summary>
	static void frames(float seconds)
	{
		for (int i = 0; i < Math.Max(1, Math.Round(seconds / PlayerLoop.step)); i++) frame();
	}

	static void frame()
	{
		PlayerLoop.Frame();
		// Key and button edges last exactly one frame, as GetKeyDown and GetMouseButtonDown
		// expect. mouseHeld, the mouse position and the acceleration stay as they are.
		Input.key = KeyCode.None;
		Input.mouseDown = Input.mouseUp = false;
	}

	// Press at a, move to b over the time held, release at b
	static void press(Vector3 a, Vector3 b, float seconds)
	{
		Input.mousePosition = a;
		Input.mouseDown = Input.mouseHeld = true;
		frame();
		// One frame down at a, then n moving frames ending exactly at b, then one release frame. A
		// 0.1 s tap is 5 moving frames and 7 frames in all; a 0.2 s drag moves a tenth of the way
		// each frame.
		int n = (int)Math.Max(1, Math.Round(seconds / PlayerLoop.step));
		for (int i = 1; i <= n; i++)
		{
			Input.mousePosition = a + (b - a) * ((float)i / n);
			frame();
		}
		Input.mouseHeld = false;
		Input.mouseUp = true;
		frame();
	}

	public static void command(string line)
	{
		// The split keeps at most three words, so w[2] holds the rest of the line, spaces
		// included, for send. n reads every word after the command as an invariant-culture number,
		// with 0 for words that are not numbers.
		string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		float[] n = line.Split(' ').Skip(1).Select(s => { float f; return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0; }).ToArray();
		// An empty line falls to the default case and prints the help text.
		switch (w.Length == 0 ? "" : w[0])
		{
			case "tap": press(new Vector3(n[0], n[1], 0), new Vector3(n[0], n[1], 0), 0.1f); break;
			case "hold": press(new Vector3(n[0], n[1], 0), new Vector3(n[0], n[1], 0), n[2]); break;
			case "drag": press(new Vector3(n[0], n[1], 0), new Vector3(n[2], n[3], 0), 0.2f); break;
			// The name must match a KeyCode member exactly; the single frame lets the scripts see
			// the press.
			case "key": Input.key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]); frame(); break;
			// A tilt lasts until it is changed. A shake holds its value for one frame and then
			// restores the tilt, so scripts see a one-frame jump in acceleration.
			case "tilt": Input.acceleration = new Vector3(n[0], n[1], n[2]); break;
			case "shake":
				Vector3 before = Input.acceleration;
				Input.acceleration = new Vector3(n[0], n[1], n[2]);
				frame();
				Input.acceleration = before;
				break;
			// Scripts only react to the new size on later frames, which a following wait provides.
			case "screen": Screen.width = (int)n[0]; Screen.height = (int)n[1]; break;
			case "send":
				// With an argument, the whole rest of the line goes as one string, so only methods
				// whose first parameter takes a string receive it.
				if (w.Length > 2) GameObject.Find("demo").SendMessage(w[1], w[2]);
				else GameObject.Find("demo").SendMessage(w[1]);
				break;
			case "wait": frames(n[0]); break;
			case "look": look(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("commands: tap, hold, drag, key, tilt, shake, screen, send, wait, look, quit"); break;
		}
	}

	/// <summary>
	/// Prints what a player would see: mode, table, background, total and die menu, then each
	/// active die's value, frozen flag and screen pixel position through the main camera.
	/// </summary>
	static void look()
	{
		Material bg = GameObject.Find("Plane").renderer.material;
		diceMenu dm = GameObject.Find("demo").GetComponent<demo>().dm;
		Console.WriteLine("mode " + demo.mode + ", table " + demo.table + ", background " + bg.mainTexture.name + " " + bg.color);
		Console.WriteLine("total " + guitext.total + ", die menu " + (dm.isActive() ? "open: " + dm.btnFreeze.GetComponent<UILabel>().text : "closed"));
		foreach (RollingDie d in Dice.diceList.Values.Where(d => d.die.gameObject.active))
		{
			Vector3 p = Camera.main.WorldToScreenPoint(d.die.transform.position);
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}{2} at {3:F0} {4:F0}", d.die.name, d.die.getVal, d.die.isFrozen ? " frozen" : "", p.x, p.y));
		}
	}
}
