using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValnoNor;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.User;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through the engine stand-in and the scene skeletons, as the player does, with a fresh data folder.
/// A test fails when the game threw.
/// </summary>
public abstract class PlayTest : IDisposable
{
	readonly string _data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly CultureInfo _culture = CultureInfo.CurrentCulture;

	protected PlayTest()
	{
		Host.Out = null;
		Host.Online = true;
		Host.DataPath = _data;
		SB_BaseScene.SCENE_CONFIG_OBJECT = null;
	}

	protected static void Boot(string scene)
	{
		Host.Boot(scene);
		Host.Frame();
	}

	/// <summary>What a game's intro hands its game: the game and the level chosen.</summary>
	protected static KeyValueObject GameConfig(int gameId, int skillLevel)
	{
		KeyValueObject config = new KeyValueObject();
		config.SetKeyValue("gameId", gameId);
		config.SetKeyValue("skillLevel", skillLevel);
		return config;
	}

	/// <summary>Goes into a scene as a named child, with the data a scene before would hand it.</summary>
	protected static SB_ProfileVO Enter(string scene, KeyValueObject config = null)
	{
		SB_Globals.nextSceneName = scene;
		Host.Boot("EmptyLoader");
		SB_ProfileVO child = SB_UserProfileManager.instance.GetProfileVO(1);
		if (child.name == "")
		{
			child.name = "Ann";
			child.avatarId = "profile_1";
			SB_UserProfileManager.instance.SaveProfileData(child);
		}
		SB_UserProfileManager.instance.CurrentProfile = child;
		SB_BaseScene.SCENE_CONFIG_OBJECT = config;
		Host.Frames(2);
		return child;
	}

	/// <summary>Starts the program again on the same data, as a second run would.</summary>
	protected void Restart(string scene)
	{
		Host.DataPath = _data;
		SB_BaseScene.SCENE_CONFIG_OBJECT = null;
		Boot(scene);
	}

	protected static void Tap(string name)
	{
		var found = Host.FindActive(name);
		Assert.True(found.Count == 1, "one active " + name + ", found " + found.Count + "\n" + Host.Show());
		Host.Tap(found[0]);
	}

	/// <summary>A press at that point of the world, on whatever lies there, as a finger on the screen would.</summary>
	protected static void Click(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Input.MouseDown(screen.x, screen.y);
		Input.MouseUp(screen.x, screen.y);
		Host.Frames(2);
	}

	/// <summary>The digits the parents' gate asks for, read from its question.</summary>
	protected static int[] Asked()
	{
		string[] digits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
		string question = Host.FindActive("panel/question")[0].GetComponent<Text>().text;
		return Array.ConvertAll(question.Substring(question.IndexOf("tap ") + 4).Split(", "), w => Array.IndexOf(digits, w));
	}

	/// <summary>Answers the parents' gate with the digits it asks for.</summary>
	protected static void PassGate() { foreach (int digit in Asked()) Tap("btn_" + digit); }

	protected static void Wait(float seconds) { Host.Wait(seconds); }
	protected static string Scene { get { return Application.loadedLevelName; } }
	protected static T Root<T>() where T : Component { return Host.SceneRoot.GetComponent<T>(); }
	protected static int Count(string text) { return Host.Lines.Count(l => l.Contains(text)); }
	protected static bool Printed(string text) { return Count(text) > 0; }
	/// <summary>Where the line holding that text was printed first, to check an order.</summary>
	protected static int Line(string text) { return Host.Lines.FindIndex(l => l.Contains(text)); }

	public void Dispose()
	{
		var errors = Host.Errors.ToList();
		CultureInfo.CurrentCulture = _culture;
		Host.Reset();
		if (Directory.Exists(_data)) Directory.Delete(_data, true);
		Assert.True(errors.Count == 0, "the game threw: " + string.Join("\n", errors));
	}
}
