// The start: Unity's part for a person at a console. It loads MainMenu, builds each scene as it loads, runs the engine loop and reads commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Seconds per simulated frame; wait turns its seconds into a frame count with it.
	/// </summary>
	const float FrameTime = 0.02f;

	public static void Main()
	{
		// Subscribed before LoadScene so the first scene's objects are built when it loads.
		SceneManager.sceneLoaded += Scenes.Build;
		SceneManager.LoadScene("MainMenu");
		// Five frames let the built scene wake and start before the first command is read.
		EngineLoop.RunFrames(5, FrameTime);
		Console.WriteLine("Commands: press OBJECT METHOD [ARG] | type OBJECT TEXT | key NAME | wait SECONDS | show | quit");
		string line;
		// Ends on an engine quit request, at end of input, or on a quit command.
		while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
		{
			// At most three words, so the last keeps its spaces: "type Field hello world" gives
			// the text "hello world".
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// A failing command, such as a missing word or an unknown object, is printed and the
			// loop goes on.
			try { if (!Run(words)) break; }
			catch (Exception e) { Console.WriteLine("! " + e.Message); }
		}
	}

	static bool Run(string[] w)
	{
		switch (w[0])
		{
			case "quit": return false;
			case "show": Show(); return true;
			// Frames round up: "wait 0.03" is 0.03 / 0.02 = 1.5, so 2 frames.
			case "wait": EngineLoop.RunFrames((int)Math.Ceiling(float.Parse(w[1], CultureInfo.InvariantCulture) / FrameTime), FrameTime); return true;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.PressKey(key); EngineLoop.RunFrames(1, FrameTime); Input.ReleaseKey(key); break;
			case "type": Type(Find(w[1]).GetComponent<InputField>(), w.Length > 2 ? w[2] : ""); break;
			// w[2] holds the method together with any argument, since the line was split in three;
			// Press splits them apart.
			case "press": Press(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); break;
			default: Console.WriteLine("? " + w[0]); return true;
		}
		// One more frame after key, type and press so their effects show before the next command.
		EngineLoop.RunFrames(1, FrameTime);
		return true;
	}

	static GameObject Find(string name)
	{
		GameObject g = GameObject.Find(name);
		if (g == null) throw new ArgumentException("no active object named " + name);
		return g;
	}

	// Typing the text and pressing Enter: the field ends its edit in the frame the key is down.
	static void Type(InputField field, string text)
	{
		field.text = text;
		Input.PressKey(KeyCode.Return);
		EngineLoop.RunFrames(1, FrameTime);
		field.onEndEdit.Invoke(text);
		Input.ReleaseKey(KeyCode.Return);
	}

	// What a button, toggle, slider or dropdown of that object does: its isOn/value, or the script method it is wired to.
	static void Press(GameObject g, string method, string arg)
	{
		// So "value 7" becomes the method value with the argument 7.
		string[] parts = method.Split(' ', 2);
		method = parts[0];
		if (parts.Length > 1) arg = parts[1];
		Selectable control = g.GetComponent<Selectable>();
		if (control != null && !control.interactable) throw new ArgumentException(g.name + " is locked");
		// Slider is checked before Dropdown, so value on a slider object is read as a float, and
		// elsewhere as a dropdown index.
		if (method == "isOn") { g.GetComponent<Toggle>().isOn = bool.Parse(arg); return; }
		if (method == "value" && g.GetComponent<Slider>() != null) { g.GetComponent<Slider>().value = float.Parse(arg, CultureInfo.InvariantCulture); return; }
		if (method == "value") { g.GetComponent<Dropdown>().value = int.Parse(arg); return; }
		// The first script with a public method of that name is called, taking no parameter, or
		// one when an argument is given; the argument is converted to that parameter's type, so
		// "3" becomes 3 for an int.
		foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
		{
			MethodInfo mi = m.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (mi == null) continue;
			object[] args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, mi.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
			try { mi.Invoke(m, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return;
		}
		throw new ArgumentException(g.name + " has no method " + method);
	}

	static void Show()
	{
		Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
		// Lists every active object with its text, lock, toggle, slider, field and animator state.
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
		{
			string state = "";
			Text t = g.GetComponent<Text>();
			if (t != null && t.text != "") state += " \"" + t.text + "\"";
			Selectable control = g.GetComponent<Selectable>();
			if (control != null && !control.interactable) state += " locked";
			Toggle toggle = g.GetComponent<Toggle>();
			if (toggle != null) state += " isOn=" + toggle.isOn;
			Slider slider = g.GetComponent<Slider>();
			if (slider != null) state += " value=" + slider.value;
			InputField field = g.GetComponent<InputField>();
			if (field != null) state += " text=\"" + field.text + "\"";
			Animator anim = g.GetComponent<Animator>();
			if (anim != null) state += " open=" + anim.GetBool("open");
			Console.WriteLine("  " + g.name + state);
		}
	}
}
