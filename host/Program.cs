using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part: loads scene 01_Splash_Screen, then carries out the device's commands
/// read from standard input, one a line, until the game quits or the input ends.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Launch();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
			Command(line);
	}

	public static void Launch()
	{
		Engine.HasQuit = false;
		Scenes.Register();
		Application.LoadLevel("01_Splash_Screen");
	}

	/// <summary>Carries out one command; one that can't be carried out says why, and the game goes on.</summary>
	public static void Command(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		// An object's name may hold a space, as "Main Camera" does.
		if (words.Length > 2 && Engine.Objects.Any(o => o.name == words[1] + " " + words[2]))
			words = new[] { words[0], words[1] + " " + words[2] }.Concat(words.Skip(3)).ToArray();
		try
		{
			switch (words[0])
			{
			case "tap":
				GameObject target = Find(words[1]);
				tk2dButton button = target.GetComponent<tk2dButton>();
				if (button != null && !button.enabled)
					Console.WriteLine(target.name + " is disabled");
				else
					target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
				break;
			case "touch":
				Vector3 point = words.Length > 1 ? Find(words[1]).transform.position : Vector3.zero;
				Engine.Touch(new Vector2(point.x, point.y));
				break;
			case "swipe":
				Gesture.Swipe(new Vector2(words[1] == "left" ? -1 : words[1] == "right" ? 1 : Fail<int>("swipe left or right"), 0));
				break;
			case "key":
				Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "hit":
				Find("Ball").SendMessage("OnCollisionEnter", new Collision { gameObject = Find(words[1]) });
				break;
			case "dialog":
				if (AndroidDialog.Open == null)
					Fail<object>("no dialog is open");
				AndroidDialog.Answer(words[1] == "yes" ? AndroidDialogResult.YES : words[1] == "no" ? AndroidDialogResult.NO : Fail<AndroidDialogResult>("dialog yes or no"));
				break;
			case "wait":
				Engine.Run(double.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				Show(words.Length > 1 ? Find(words[1]) : null);
				break;
			default:
				Fail<object>("unknown command " + words[0]);
				break;
			}
		}
		catch (IndexOutOfRangeException)
		{
			Console.WriteLine("missing argument: " + line);
		}
		catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine(e.Message);
		}
	}

	static T Fail<T>(string why)
	{
		throw new InvalidOperationException(why);
	}

	/// <summary>The scene's object of that name, an active one first.</summary>
	static GameObject Find(string name)
	{
		return Engine.Objects.Where(o => o.name == name).OrderBy(o => !o.activeSelf).FirstOrDefault() ?? Fail<GameObject>("no object " + name);
	}

	/// <summary>The scene, its active texts and the saved prefs; or one object as it stands.</summary>
	static void Show(GameObject target)
	{
		if (target == null)
		{
			Console.WriteLine("scene " + Engine.Scene);
			foreach (GameObject o in Engine.Objects.Where(o => o.activeSelf && o.GetComponent<tk2dTextMesh>() != null))
				Console.WriteLine(o.name + ": " + o.GetComponent<tk2dTextMesh>().text);
			Console.WriteLine("prefs " + string.Join(" ", PlayerPrefs.Prefs.Select(p => p.Key + "=" + p.Value)));
			return;
		}
		tk2dSprite sprite = target.GetComponent<tk2dSprite>();
		tk2dTextMesh text = target.GetComponent<tk2dTextMesh>();
		Console.WriteLine(target.name + ": " + (target.activeSelf ? "active" : "inactive") + " at " + target.transform.position
			+ (sprite == null ? "" : " sprite " + (sprite.CurrentSprite == null ? "none" : sprite.CurrentSprite.name) + " alpha " + sprite.color.a.ToString("0.00", CultureInfo.InvariantCulture))
			+ (text == null ? "" : " text " + text.text));
	}
}
