/*
 * Tests the TeethClean game. The player brushes crumbs off a run of characters until the outro
 * loads. Crumbs count as stuck while crumbLife is above zero. CleanOne points the mouse at each
 * stuck crumb until none is left, then waits for the next character's woosh or a scene change.
 * Other tests cover the level menu, the crumb contact time, and the tutorial pausing the game.
 */
using System;
using System.Linq;
using UnityEngine;
using ValnoNor.Data;
using ValnoNor.Games.Common;
using ValnoNor.Games.TeethClean;
using ValnoNor.User;
using Xunit;

public class TeethCleanTests : PlayTest
{
	static void Until(Func<bool> done, float most)
	{
		// Counts simulated time in Host.FrameSeconds steps and stops early once done is true. It
		// does not assert, so callers check the outcome themselves.
		for (float t = 0; t < most && !done(); t += Host.FrameSeconds) Host.Frame();
	}

	static Crumb[] Stuck()
	{
		return Host.FindActive("Crumb(Clone)").Select(g => g.GetComponent<Crumb>()).Where(c => c.crumbLife > 0).ToArray();
	}

	static void PointAt(GameObject g)
	{
		// The crumb's world position is turned into screen coordinates so the simulated mouse
		// moves over it.
		Vector3 s = Camera.main.WorldToScreenPoint(g.transform.position);
		Input.MouseMove(s.x, s.y);
		Host.Frame();
	}

	static bool Active(string path) { return Host.FindActive(path).Count == 1; }

	/// <summary>Brushes the character on until no crumb is stuck, then waits for the next one or the outro.</summary>
	static GameObject CleanOne()
	{
		int wooshes = Count("SndWoosh");
		// The crumb's grandparent is taken as the character being cleaned.
		GameObject who = Host.FindActive("Crumb(Clone)")[0].transform.parent.parent.gameObject;
		for (Crumb[] left = Stuck(); left.Length > 0; left = Stuck())
		{
			PointAt(left[0].gameObject);
			Wait(0.3f);
		}
		Assert.True(who.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ZoomIn"));
		// Flamingo and Duck are cleaned with the cloth; every other character gets the brush.
		bool bird = who.name == "Flamingo" || who.name == "Duck";
		Assert.Equal(bird, Active("Brush/Cloth"));
		Assert.Equal(!bird, Active("Brush/Brush"));
		// A new SndWoosh marks the next character coming in; leaving the game scene covers the
		// last one.
		Until(() => Count("SndWoosh") > wooshes || Scene != "TeethCleanGame", 10);
		return who;
	}

	[Fact]
	public void TheLevelMenuStartsTheChosenUnlockedLevel()
	{
		Enter("TeethCleanIntro", GameConfig(4, 0));
		Tap("SkipBtn");
		Wait(1.5f);
		Tap("Level1/Btn");
		Wait(2);
		Assert.Equal("TeethCleanGame", Scene);
		Assert.Equal(1, Count("Difficulty1"));
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 4)]
	[InlineData(2, 5)]
	public void EveryCharacterOfTheLevelIsCleanedBeforeTheOutro(int level, int characters)
	{
		Enter("TeethCleanGame", GameConfig(4, level));
		Wait(1.1f);
		GameObject[] cleaned = new GameObject[characters];
		for (int i = 0; i < characters; i++)
		{
			Assert.Equal("TeethCleanGame", Scene);
			// One woosh plays per character, counting the one that has just come in.
			Assert.Equal(i + 1, Count("SndWoosh"));
			cleaned[i] = CleanOne();
		}
		Until(() => Scene == "TeethCleanOutro", 5);
		// Distinct checks that every character cleaned was a different object.
		Assert.Equal(characters, cleaned.Distinct().Count());
		Assert.Equal(characters, Count("SndTing"));
	}

	[Fact]
	public void ACrumbLoosensOnlyAfterItsContactTime()
	{
		Enter("TeethCleanGame", GameConfig(4, 1));
		Wait(5);
		GameObject crumb = Host.FindActive("Crumb(Clone)")[0];
		Vector3 at = crumb.transform.position;
		PointAt(crumb);
		Wait(0.6f);
		Input.MouseMove(100, 700);
		Wait(1);
		// After 0.6 seconds of contact the crumb has not moved, even with the mouse gone for a
		// second.
		Assert.Equal(at, crumb.transform.position);

		PointAt(crumb);
		Wait(0.2f);
		// 0.2 seconds more of contact loosens it. Because 0.6 seconds was not enough, these
		// asserts hold only if contact time adds up across the two touches rather than starting
		// again.
		Assert.True(crumb.transform.position.y > at.y);
	}

	[Fact]
	public void HelpFromThePauseMenuShowsTheTutorialAndTheGameHolds()
	{
		Enter("TeethCleanGame", GameConfig(4, 0));
		Wait(5);
		GameObject crumb = Host.FindActive("Crumb(Clone)")[0];
		PointAt(crumb);
		Tap("ui_pause_btn");
		Wait(1);
		Tap("howtoplay_btn");
		Wait(1);
		GameHelp help = UnityEngine.Object.FindObjectOfType<GameHelp>();
		Assert.True(help.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Tutorial1"));
		PointAt(crumb);
		Wait(1);
		// While the tutorial is open, pointing at the crumb for a second does not wear it down.
		Assert.True(crumb.GetComponent<Crumb>().crumbLife > 0);

		Tap("close_btn");
		Wait(1);
		Tap("resume_btn");
		Wait(1);
		PointAt(crumb);
		Wait(0.6f);
		// After resume, 0.6 seconds is enough, since contact from before the pause still counts.
		Assert.True(crumb.GetComponent<Crumb>().crumbLife <= 0);
	}

	[Fact]
	public void TheOutroGivesAStickerThenLeadsOn()
	{
		Enter("TeethCleanOutro", GameConfig(4, 0));
		Wait(12);
		Assert.Contains("9", SB_UserProfileManager.instance.GetProfileVO(1).collectedStickers.Split(','));
		Assert.Contains("Sticker @0,100 sprite=sticker_toothbrush", Host.Show());

		Tap("NextBtn");
		Wait(3);
		Assert.True(Printed("[scene] load DreamingIntro"));
	}
}
