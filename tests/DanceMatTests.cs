using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.User;
using Xunit;

public class DanceMatTests : PlayTest
{
	/// <summary>Into the game at that level, past its intro: the first set is lit.</summary>
	static void Play(int skillLevel)
	{
		Enter("DanceMatGame", GameConfig(1, skillLevel));
		Wait(2.1f);
	}

	static List<string> Lit() { return Host.FindActive("Light").Select(l => l.transform.parent.name).ToList(); }

	static string Clip(string path) { return Host.FindActive(path)[0].GetComponent<tk2dSpriteAnimator>().CurrentClip?.name; }

	/// <summary>Taps every lit pad, in order, and gives the set that was lit.</summary>
	static List<string> ClearSet()
	{
		List<string> set = Lit();
		foreach (string pad in set) Tap(pad + "/Light");
		return set;
	}

	[Fact]
	public void LevelMenuLoadsTheGameWithTheChosenLevel()
	{
		SB_ProfileVO child = Enter("DanceMatIntro", GameConfig(1, 0));
		child.gameData[1].skillLevel = 1;
		Wait(8.5f);
		Assert.True(Line("vo_dance_intro_dancemat") < Line("vo_dance_intro_showher"));

		Tap("Level2/Btn");
		Wait(1.5f);
		Assert.Equal("DanceMatGame", Scene);
		Assert.Equal(1, SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel"));
	}

	[Fact]
	public void TappingLitPadsFiresBeamsDancesAndAfter29SecondsTheOutroLoads()
	{
		Play(0);
		string first = Assert.Single(Lit());

		Input.MouseDown(512, 700);
		Input.MouseUp(512, 700);
		Host.Frames(2);
		Assert.Equal("Sparkles/Play", Clip(first + "/Beam/Sparkle"));
		Assert.Equal(first, Assert.Single(Lit()));

		Tap(first + "/Light");
		Assert.Equal("Beam/Play", Clip(first + "/Beam/Beam"));
		Assert.True(Printed("SndDanceMatBeep"));
		Assert.NotEqual(first, Assert.Single(Lit()));

		int dancing = 0;
		for (int i = 0; i < 5; i++)
		{
			ClearSet();
			dancing += new[] { "Sarah", "Duck", "Jon" }.Count(c => Clip(c) == c + "/Dance");
		}
		Assert.True(dancing > 0);

		Wait(32);
		Assert.Equal("DanceMatOutro", Scene);
		Assert.True(Printed("Music: Audio/Music/Games/DanceMat/DanceMatMusic"));
		var game = SB_UserProfileManager.instance.GetProfileVO(1).gameData[1];
		Assert.Equal((1, true), (game.skillLevel, game.unlockRequired));
	}

	[Fact]
	public void OutroGivesTheStickerAndNextGoesToToyTidy()
	{
		Enter("DanceMatOutro", GameConfig(1, 0));
		Wait(5);
		Assert.Equal("sticker_discoball", Host.FindActive("Sticker")[0].GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Contains("3", SB_UserProfileManager.instance.GetProfileVO(1).collectedStickers.Split(','));

		Tap("NextBtn");
		Wait(2);
		Assert.True(Printed("[scene] load ToyTidyIntro"));
	}

	[Fact]
	public void SetsLightOneToSkillPlusOnePadsNeverOneFromTheSetBefore()
	{
		Play(2);
		List<string> before = ClearSet();
		HashSet<int> sizes = new HashSet<int>();
		for (int i = 0; i < 40; i++)
		{
			List<string> set = ClearSet();
			sizes.Add(set.Count);
			Assert.Empty(set.Intersect(before));
			before = set;
		}
		Assert.Equal(new[] { 1, 2, 3 }, sizes.OrderBy(s => s));
	}

	[Fact]
	public void ASetClearsOnlyWhenAllItsPadsAreHit()
	{
		Play(2);
		for (int i = 0; i < 40 && Lit().Count < 3; i++) ClearSet();
		List<string> set = Lit();
		Assert.Equal(3, set.Count);

		Tap(set[0] + "/Light");
		Tap(set[1] + "/Light");
		Assert.Equal(new[] { set[2] }, Lit());

		Tap(set[2] + "/Light");
		Assert.NotEmpty(Lit());
		Assert.Empty(Lit().Intersect(set));
	}

	[Fact]
	public void TheRoundEndsAfter29SecondsOfPlayNotCountingPauses()
	{
		Play(0);
		SB_Base game = Root<SB_Base>();
		Wait(10);
		Tap("ui_pause_btn");
		Wait(30);
		Tap("resume_btn");
		Wait(10);
		Host.Pause();
		Wait(30);
		Tap("resume_btn");
		Wait(7);
		Assert.Equal(SB_Base.STATE_READY, game.State());

		Wait(3);
		Assert.Equal(SB_Base.STATE_OUTRO, game.State());
	}
}
