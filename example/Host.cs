/*
 * Runs the game and hands it one player command at a time. Boot registers the scene builders,
 * resets the engine and runs frames until the main screen loads. Do parses a command into a button
 * message, simulated finger touches, keyboard or location state, then advances fixed 1/30 s
 * frames. The game's log and every reply go into one buffer, which Do returns and empties through
 * Take. Objects are found by name or path among the active ones in Engine.objects.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

// Runs the game's frames and hands it the player's commands, one line at a time.
public class Host
{
	/// <summary>
	/// One frame is 1/30 s, so "wait 1" runs 30 frames.
	/// </summary>
	public const float Dt = 1f / 30f;
	const string Usage = "commands: wait SECONDS | tap BUTTON | touch OBJECT [DX DY] | swipe left|right|up|down | type TEXT | cancel | gps LAT LON | gps off|fail|timeout | net off|on | show | quit";
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	readonly string _prefs;
	readonly StringBuilder _out = new StringBuilder();

	public Host(string prefsPath) { _prefs = prefsPath; }

	public void Boot()
	{
		// The game log shares the buffer with Say, so replies and log lines come back in the order
		// they happened.
		Engine.log = s => _out.Append(s).Append('\n');
		MenuScenes.Register();
		GameScenes.Register();
		Engine.Reset();
		tk2dButton.CanFire = true;
		PlayerPrefs.path = _prefs;
		Engine.LoadScene("GameDownloader");
		// Boot waits at most 300 frames (10 s) for MainScreen and then runs two more frames,
		// whether or not MainScreen has loaded.
		for (int i = 0; i < 300 && Engine.sceneName != "MainScreen"; i++) Frame();
		Frames(2);
	}

	/// <summary>What the game logged since the last call.</summary>
	public string Take()
	{
		string s = _out.ToString();
		_out.Clear();
		return s;
	}

	public string Do(string command)
	{
		string[] w = (command ?? "").Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// rest is everything after the first word, inner spaces kept, so "tap Level 3" gives
		// "Level 3".
		string rest = w.Length > 1 ? command.Trim().Substring(w[0].Length).Trim() : "";
		try
		{
			switch (w.Length > 0 ? w[0] : "")
			{
			case "wait":
				float s;
				if (w.Length != 2 || !float.TryParse(w[1], NumberStyles.Float, Inv, out s)) { Say(Usage); break; }
				// Seconds are rounded to frames with a minimum of one: "wait 0.5" runs 15 frames,
				// and "wait 0.01" runs 1.
				Frames(Math.Max(1, (int)Math.Round(s / Dt)));
				break;
			case "tap": Tap(rest); break;
			case "touch": TouchCmd(w); break;
			case "swipe": Swipe(rest); break;
			case "type":
			// Substring(5) drops "type "; when cancelling, the text is ignored.
			case "cancel": Keyboard(w[0] == "cancel", command.Trim().Length > 5 ? command.Trim().Substring(5) : ""); break;
			case "gps": Gps(w); break;
			case "show": Show(); break;
			// Only "net off" makes Facebook calls fail; any other argument clears that.
			case "net": FacebookManager.failing = rest == "off"; break;
			case "quit": break;
			default: Say(Usage); break;
			}
		}
		catch (Exception e)
		{
			Say("error: " + e);
		}
		return Take();
	}

	void Say(string s) { _out.Append(s).Append('\n'); }

	void Frame()
	{
		// A frame that throws is reported rather than rethrown, so later frames still run; a
		// TargetInvocationException is unwrapped to show its inner exception.
		try { Engine.Frame(Dt); }
		catch (Exception e) { Say("exception: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e)); }
	}

	void Frames(int n)
	{
		for (int i = 0; i < n; i++) Frame();
		// Level buttons are renamed after every batch of frames, so copies made during those
		// frames can be tapped by the next command.
		NameLevelButtons();
	}

	// Copies of the level button prefab are named "Level N" so a player can tap them.
	static readonly FieldInfo levelNumber = typeof(LevelSelectButton).GetField("_levelNumber", BindingFlags.NonPublic | BindingFlags.Instance);
	static void NameLevelButtons()
	{
		foreach (GameObject go in Engine.objects)
		{
			LevelSelectButton b = go.GetComponent<LevelSelectButton>();
			if (b == null) continue;
			int n = (int)levelNumber.GetValue(b);
			// A button whose number is still 0 keeps its name.
			if (n != 0) go.name = "Level " + n;
		}
	}

	static string PathOf(GameObject go)
	{
		Transform p = go.transform.parent;
		return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
	}

	/// <summary>The first active object named so (or whose path ends with "Parent/Child"), optionally one with a T.</summary>
	public static GameObject FindActive(string name, Type t)
	{
		foreach (GameObject go in Engine.objects)
		{
			if (go == null || !go.activeInHierarchy) continue;
			if (t != null && go.GetComponent(t) == null) continue;
			// A name containing "/" matches a path suffix: "Confirm/Yes" finds Yes under Confirm,
			// and the leading "/" stops "irm/Yes" from matching it.
			if (go.name == name || (name.Contains("/") && ("/" + PathOf(go)).EndsWith("/" + name))) return go;
		}
		return null;
	}

	void Tap(string name)
	{
		GameObject go = FindActive(name, typeof(tk2dButton));
		// A tap on an object without a button of its own lands on the active button inside it.
		if (go == null && (go = FindActive(name, null)) != null)
		{
			tk2dButton[] inside = go.GetComponentsInChildren<tk2dButton>();
			go = inside.Length > 0 ? inside[0].gameObject : null;
		}
		if (go == null) { Say("no active button \"" + name + "\""); return; }
		// Swiper's state decides whether buttons may fire, and that is checked right after.
		Swiper.SetCanFireButton(); // a finger coming down on a button re-arms buttons unless a swipe is under way
		if (!tk2dButton.CanFire) { Say("buttons can't fire now (a swipe is under way)"); return; }
		tk2dButton b = go.GetComponent<tk2dButton>();
		GameObject target = b.targetObject != null ? b.targetObject : go;
		if (!target.activeInHierarchy) Say("the button's target " + target.name + " is inactive");
		// The button's message is sent directly, without any touch input.
		target.SendMessage(b.messageName);
		Frames(3);
	}

	static Touch MakeTouch(Vector2 pos, TouchPhase phase)
	{
		Touch t = new Touch();
		t.fingerId = 0;
		t.position = pos;
		t.phase = phase;
		return t;
	}

	void Finger(Vector2 pos, TouchPhase phase)
	{
		Input.hostTouches.Clear();
		Input.hostTouches.Add(MakeTouch(pos, phase));
		Frame();
	}

	void TouchCmd(string[] w)
	{
		float dx = 0, dy = 0;
		// With four or more words, the last two must be numbers: "touch ItemWheel 0 0.7" names
		// ItemWheel with DX 0 and DY 0.7. With three words, both words after touch form the name,
		// as in "touch Level 3".
		if (w.Length < 2 || (w.Length >= 4 && !(float.TryParse(w[w.Length - 2], NumberStyles.Float, Inv, out dx) && float.TryParse(w[w.Length - 1], NumberStyles.Float, Inv, out dy))))
		{ Say(Usage); return; }
		string name = string.Join(" ", w, 1, w.Length >= 4 ? w.Length - 3 : w.Length - 1);
		GameObject go = FindActive(name, null);
		if (go == null) { Say("no active object \"" + name + "\""); return; }
		Camera cam = Camera.main;
		if (cam == null) { Say("no camera"); return; }
		Vector3 p = go.transform.position;
		// The offset is in world units and is projected to screen pixels through Camera.main.
		Vector3 s = cam.WorldToScreenPoint(new Vector3(p.x + dx, p.y + dy, p.z));
		Vector2 pos = new Vector2(s.x, s.y);
		// A touch is four frames, one each for Began, two Stationary phases and Ended, all at the
		// same spot.
		Finger(pos, TouchPhase.Began);
		Finger(pos, TouchPhase.Stationary);
		Finger(pos, TouchPhase.Stationary);
		Finger(pos, TouchPhase.Ended);
		Input.hostTouches.Clear();
		Frames(3);
	}

	void Swipe(string dir)
	{
		Vector2 d = dir == "left" ? new Vector2(-1, 0) : dir == "right" ? new Vector2(1, 0) : dir == "up" ? new Vector2(0, 1) : dir == "down" ? new Vector2(0, -1) : Vector2.zero;
		if (d == Vector2.zero) { Say(Usage); return; }
		// The drag starts 150 px from the screen centre, against the direction, and moves six 50
		// px steps to 150 px past the centre, where it ends: 300 px in all.
		Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f) - d * 150f;
		Finger(c, TouchPhase.Began);
		for (int i = 1; i <= 6; i++) Finger(c + d * (50f * i), TouchPhase.Moved);
		Finger(c + d * 300f, TouchPhase.Ended);
		Input.hostTouches.Clear();
		Frames(15); // the page's slide settles
	}

	void Keyboard(bool cancel, string text)
	{
		TouchScreenKeyboard k = TouchScreenKeyboard.current;
		if (k == null || !k.active) { Say("no keyboard open"); return; }
		// Cancelling only marks the keyboard as cancelled; typing sets its text and done. Either
		// way it closes.
		if (cancel) k.wasCanceled = true;
		else { k.text = text; k.done = true; }
		k.active = false;
		Frames(3);
	}

	void Gps(string[] w)
	{
		LocationService l = Input.location;
		string a = w.Length > 1 ? w[1] : "";
		double lat, lon;
		// Two numbers give a running service at that latitude and longitude; off disables it, fail
		// reports failure, and timeout leaves it initializing.
		if (w.Length == 3 && double.TryParse(w[1], NumberStyles.Float, Inv, out lat) && double.TryParse(w[2], NumberStyles.Float, Inv, out lon))
		{
			l.isEnabledByUser = true;
			l.hostResult = LocationServiceStatus.Running;
			LocationInfo info = l.hostData;
			info.latitude = (float)lat;
			info.longitude = (float)lon;
			l.hostData = info;
		}
		else if (a == "off") l.isEnabledByUser = false;
		else if (a == "fail") { l.isEnabledByUser = true; l.hostResult = LocationServiceStatus.Failed; }
		else if (a == "timeout") { l.isEnabledByUser = true; l.hostResult = LocationServiceStatus.Initializing; }
		else Say(Usage);
	}

	/// <summary>Active texts, sprites and buttons in the camera's view (with a small margin), in creation order.</summary>
	void Show()
	{
		Camera cam = Camera.main;
		foreach (GameObject go in Engine.objects)
		{
			if (go == null || !go.activeInHierarchy) continue;
			if (cam != null)
			{
				Vector3 d = go.transform.position - cam.transform.position;
				// The visible box has a half-width of orthographicSize times aspect and a
				// half-height of orthographicSize, each widened by 0.5.
				if (Math.Abs(d.x) > cam.orthographicSize * cam.aspect + 0.5f || Math.Abs(d.y) > cam.orthographicSize + 0.5f) continue;
			}
			tk2dTextMesh t = go.GetComponent<tk2dTextMesh>();
			if (t != null && !string.IsNullOrEmpty(t.text)) Say("text " + go.name + ": \"" + t.text.Replace("\n", "\\n") + "\"");
			tk2dSprite s = go.GetComponent<tk2dSprite>();
			if (s != null && !string.IsNullOrEmpty(s.spriteName)) Say("sprite " + go.name + ": " + s.spriteName);
			if (go.GetComponent<tk2dButton>() != null) Say("button " + go.name);
		}
	}
}
