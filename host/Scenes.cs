/*
 * Builds the five scenes in code. Register puts a builder for each scene name into Engine.Scenes,
 * and each builder makes its script objects through Script, which runs an optional setup and then
 * fills every public field still null with a new object named after that field. Each builder then
 * adjusts what was made: tags, extra components, hidden popups and sprite collections that are
 * only lists of names. Teams feeds both the intro's player collection and the gameplay team
 * collections, and Targets feeds the challenge goals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The five scenes, built in code as the engine's editor would lay them out: each script's object,
/// and for each of its fields an object named after the field with the component it needs.
/// </summary>
public static class Scenes
{
	/// <summary>Placeholder teams and their players; the code gives team DD a third player.</summary>
	static readonly Dictionary<string, string[]> Teams = new Dictionary<string, string[]>
	{
		{ "DD", new[] { "Ajay", "Bimal", "Chetan" } },
		{ "KK", new[] { "Dinesh", "Eshan" } },
		{ "RR", new[] { "Farid", "Gopal" } },
	};

	/// <summary>NoOfBalls, NoOfRuns, NoOfFours and NoOfSixs of each challenge, read off its text in
	/// Ball.cs: 0 balls for "one inning" and "in a row", -1 where a four or a six is forbidden.</summary>
	static readonly int[,] Targets =
	{
		{ 6, 0, 1, 0 }, { 6, 10, 0, 0 }, { 6, 0, 0, 1 }, { 6, 20, 0, 0 }, { 6, 0, -1, -1 }, { 6, 0, 2, 0 },
		{ 12, 40, 0, 0 }, { 6, 0, 0, 2 }, { 6, 12, -1, 0 }, { 15, 50, 0, 0 }, { 9, 0, 3, 0 }, { 9, 0, 0, 3 },
		{ 9, 22, 0, -1 }, { 12, 0, 6, 0 }, { 12, 0, 0, 6 }, { 18, 75, 0, 0 }, { 9, 25, -1, 0 }, { 0, 80, 0, 0 },
		{ 12, 36, 0, -1 }, { 0, 0, 3, 3 }, { 0, 0, 5, 0 }, { 9, 40, 0, 0 }, { 0, 0, 6, 6 }, { 13, 60, 0, 0 },
		{ 15, 75, 0, 0 }, { 0, 0, 0, 5 }, { 12, 0, 8, 0 }, { 30, 100, 0, 0 }, { 18, 0, 12, 0 }, { 0, 150, 0, 0 },
		{ 18, 0, 0, 9 }, { 0, 200, 0, 0 },
	};

	public static void Register()
	{
		Engine.Scenes["01_Splash_Screen"] = SplashScreen;
		Engine.Scenes["02_Intro_Screen"] = IntroScreen;
		Engine.Scenes["03_Challenges_Screen"] = ChallengesScreen;
		Engine.Scenes["04_Gameplay"] = GameplayScreen;
		Engine.Scenes["05_Store"] = () => Script<Store>("Store");
	}

	static void SplashScreen()
	{
		// Two of the splash logos start inactive, and the splash script is left to show them in
		// turn.
		Splash_Screen splash = Script<Splash_Screen>("Splash");
		splash.SoltemexLogo.SetActive(false);
		splash.MarinatingLogo.SetActive(false);
	}

	static void IntroScreen()
	{
		Intro_Screen intro = Script<Intro_Screen>("Intro", i =>
		{
			// The setup fills arrays, which Script's reflection pass can't build, so that pass
			// skips them. Numbered gives PlayerSelectName_0 to _2, one text for each player that
			// can be picked.
			i.PlayerSelectName = Many<tk2dTextMesh>(Numbered("PlayerSelectName", 3));
			// One collection holds every team's players, each named as team and player joined by
			// an underscore: DD_Ajay through RR_Gopal, seven sprites in all.
			i.PlayerCollection = new tk2dSpriteCollection
			{
				name = "PlayerCollection",
				spriteCollection = Collection("PlayerCollection", Teams.SelectMany(t => t.Value.Select(p => t.Key + "_" + p)))
			};
		});
		// BackBtn starts hidden and BG1 transparent, which is the menu state the back-navigation
		// test returns to.
		intro.BackBtn.SetActive(false);
		intro.BG1.color = new Color(1, 1, 1, 0);
		// All three player-select sprites share the intro's collection, so SetSprite by name can
		// find any team's player.
		foreach (tk2dSprite select in new[] { intro.PlayerSelect1, intro.PlayerSelect2, intro.PlayerSelect3 })
			select.Collection = intro.PlayerCollection.spriteCollection;
	}

	static void ChallengesScreen()
	{
		Script<Challenges_Screen>("Challenges");
		// Challenge n reads row n-1 of Targets. For example, Challenge_2 gets row 1: 6 balls, 10
		// runs, no fours, no sixes.
		for (int n = 1; n <= 32; n++)
		{
			// Setup runs inside Script before the loop moves on, so the lambda reads the current n
			// even though it captures the loop variable.
			Challenges challenge = Script<Challenges>("Challenge_" + n, c =>
			{
				c.LockIcon = new GameObject("LockIcon_" + n);
				c.NoOfBalls = Targets[n - 1, 0];
				c.NoOfRuns = Targets[n - 1, 1];
				c.NoOfFours = Targets[n - 1, 2];
				c.NoOfSixs = Targets[n - 1, 3];
			});
			// Every challenge button starts disabled, and the host answers a tap on a disabled
			// button with "is disabled".
			challenge.gameObject.AddComponent<tk2dButton>().enabled = false;
		}
	}

	static void GameplayScreen()
	{
		Gameplay gameplay = Script<Gameplay>("Main Camera", g =>
		{
			g.Flash = Many<Transform>(Numbered("Flash", 4));
			g.DiscoLights = Many<Transform>(Numbered("DiscoLights", 2));
			// One collection per team, named by its key, holds 14 numbered frames for each player.
			// DD gets Ajay_1 to Ajay_14, then Bimal's and Chetan's frames, 42 in all.
			g.TeamSpriteCollection = Teams.Select(t => Collection(t.Key,
				t.Value.SelectMany(p => Enumerable.Range(1, 14).Select(i => p + "_" + i)))).ToArray();
		});
		gameplay.gameObject.tag = "MainCamera";
		gameplay.gameObject.AddComponent<Camera>();
		gameplay.PauseScreen.SetActive(false);
		gameplay.Bat.gameObject.tag = "Bat";
		foreach (Transform flash in gameplay.Flash)
			flash.localScale = Vector3.zero;
		// A bare object with a collider sits at this position, so "touch pausebtn" has a point to
		// aim at.
		new GameObject("pausebtn").AddComponent<Collider>().transform.position = new Vector3(1.5f, 0.9f, 0);

		Ball ball = Script<Ball>("Ball", b =>
		{
			// Reusing the camera script's Bat and Player means Script sees these fields filled and
			// doesn't make new objects named after them.
			b.Bat = gameplay.Bat.gameObject;
			b.Player = gameplay.Player;
			// Seven markers are named by their runs, and the last two repeat 4 and 6 and start
			// inactive. The host's Find prefers an active object, so "hit 6" reaches the fifth
			// marker while the seventh is hidden.
			b.RunMarkers = Many<Transform>(new[] { "1", "2", "3", "4", "6", "4", "6" });
			b.AudienceMarkers = Many<Transform>(Numbered("AudienceMarkers", 6));
			b.WinScreenStats = Many<tk2dTextMesh>(Numbered("WinScreenStats", 6));
			b.Path1 = new Path.HOPath { Points = new[] { new Vector3(2.5f, 0.3f, -0.2f), new Vector3(1, 0.1f, -0.2f), Vector3.zero, Vector3.zero } };
		});
		ball.gameObject.AddComponent<Rigidbody>();
		foreach (Transform marker in ball.RunMarkers)
			marker.gameObject.tag = "Run Marker";
		ball.RunMarkers[5].gameObject.SetActive(false);
		ball.RunMarkers[6].gameObject.SetActive(false);
		ball.Stumps.tag = "Stumps";
		// The stumps start on Stump, with Stump_2 in the same collection so SetSprite(name) can
		// switch to it.
		ball.Stumps.AddComponent<tk2dSprite>().SetSprite(Collection("Stumps", new[] { "Stump", "Stump_2" }), "Stump");
		ball.WSIntro.gameObject.AddComponent<tk2dSprite>().Collection = Collection("Buttons", new[] { "Btn_Levelselect" });
		foreach (GameObject popup in new[] { ball.LoseScreen, ball.ChallengePanel, ball.RevivePopup, ball.PowerModePowerup })
			popup.SetActive(false);
	}

	/// <summary>The script's object; then, for each public field still empty, an object named after
	/// the field, holding what the field's type needs.</summary>
	static T Script<T>(string name, Action<T> setup = null) where T : MonoBehaviour, new()
	{
		T script = new GameObject(name).AddComponent<T>();
		if (setup != null)
			setup(script);
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			if (field.GetValue(script) == null)
				field.SetValue(script, field.FieldType == typeof(AudioClip) ? new AudioClip { name = field.Name } : Make(field.Name, field.FieldType));
		return script;
	}

	static object Make(string name, Type type)
	{
		GameObject go = new GameObject(name);
		return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.AddComponent(type);
	}

	static T[] Many<T>(IEnumerable<string> names)
	{
		return names.Select(n => (T)Make(n, typeof(T))).ToArray();
	}

	static IEnumerable<string> Numbered(string field, int count)
	{
		return Enumerable.Range(0, count).Select(i => field + "_" + i);
	}

	static tk2dSpriteCollectionData Collection(string name, IEnumerable<string> sprites)
	{
		return new tk2dSpriteCollectionData { name = name, spriteDefinitions = sprites.Select(s => new tk2dSpriteDefinition { name = s }).ToArray() };
	}
}
