/*
 * Tests the StarSymphony intro, game and outro. In the game, each tap on a character steps its
 * music layer from none to three and back to none, which changes its volume fraction, animation
 * clip and audio pitch. The donkey's alpha and the rate of shooting stars are checked against the
 * volume of the characters together. StarsOver counts stars by sampling the scene every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValnoNor.Data;
using ValnoNor.Games.StarSymphony;
using ValnoNor.User;
using Xunit;

public class StarSymphonyTests : PlayTest
{
	static StarSymphonyPlayer Player(string name) { return Host.FindActive("Players/" + name)[0].GetComponent<StarSymphonyPlayer>(); }
	static string Clip(StarSymphonyPlayer p) { return p.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }
	static float DonkeyAlpha() { return Host.FindActive("Game/Donkey")[0].GetComponent<tk2dBaseSprite>().color.a; }

	/// <summary>How many shooting stars were made over that time.</summary>
	static int StarsOver(float seconds)
	{
		HashSet<GameObject> seen = new HashSet<GameObject>();
		// seconds × 30 frames, for example 150 frames for 5 seconds. The set keeps a star that
		// lives across many frames from being counted more than once.
		for (int i = 0; i < seconds * 30; i++)
		{
			Host.Frame();
			seen.UnionWith(Host.FindActive("StarController(Clone)"));
		}
		return seen.Count;
	}

	[Fact]
	public void IntroCutscenePlaysThroughToTheGame()
	{
		Enter("StarSymphonyIntro");
		Wait(21);

		Assert.Equal("StarSymphonyGame", Scene);
		string[] lines = { "vo_star_intro_havea", "vo_star_intro_mhmmm_01", "vo_star_intro_iwonder", "vo_star_intro_moon", "vo_star_intro_hellomoon_01", "vo_star_intro_ithink", "vo_star_intro_dont" };
		// Every intro voice line must appear, and their indices must already be in ascending
		// order.
		int[] at = lines.Select(Line).ToArray();
		Assert.All(at, i => Assert.True(i >= 0));
		Assert.Equal(at.OrderBy(i => i), at);
		Assert.Equal(1, Count("GameEvent StarSymphony GameStart"));
		// The game scene loads only after the last intro line.
		Assert.True(Line("[scene] load StarSymphonyGame") > Line("vo_star_intro_dont"));
	}

	[Fact]
	public void SkipLeavesTheIntroForTheGameAtOnce()
	{
		Enter("StarSymphonyIntro");
		Wait(1);
		Tap("SkipBtn");
		Wait(1);

		Assert.Equal("StarSymphonyGame", Scene);
		// Skipping after one second cuts the intro before the iwonder line, and the game start
		// event is still logged once.
		Assert.False(Printed("vo_star_intro_iwonder"));
		Assert.Equal(1, Count("GameEvent StarSymphony GameStart"));
	}

	[Fact]
	public void TapsPlayTheCharactersMusicAndTheTickEndsTheGame()
	{
		Enter("StarSymphonyGame", GameConfig(3, -1));
		Wait(1.1f);
		Tap("Duck");
		Wait(1.1f);
		Assert.True(Printed("Duck: Audio/Music/Games/StarGazing/StarGazingDuck"));

		// The test taps TickBtn twice; after that the outro must load and the game end event must
		// be logged exactly once.
		Tap("TickBtn");
		Tap("TickBtn");
		Wait(2);
		Assert.Equal("StarSymphonyOutro", Scene);
		Assert.Equal(1, Count("GameEvent StarSymphony GameEnd"));
	}

	[Fact]
	public void LayersCycleFromNoneToThreeAndBack()
	{
		Enter("StarSymphonyGame", GameConfig(3, -1));
		Wait(1.1f);
		StarSymphonyPlayer duck = Player("Duck");
		AudioSource music = duck.GetComponent<AudioSource>();

		// The second tap cuts the start clip short: the music starts all the same.
		Tap("Duck");
		Tap("Duck");
		// Two taps give two of three layers, 2/3, compared to three decimals.
		Assert.Equal(2f / 3, duck.GetVolumePercent(), 3);
		Assert.Equal("Duck/Loop2", Clip(duck));
		Assert.True(music.isPlaying);
		Assert.Equal(1.4f, music.pitch, 3);

		Tap("Duck");
		// The volume fraction steps by a third per layer: 2/3 at Loop2, 1 at Loop3, and 0 when the
		// fourth tap stops.
		Assert.Equal(1f, duck.GetVolumePercent());
		Assert.Equal("Duck/Loop3", Clip(duck));
		Assert.Equal(1.9f, music.pitch, 3);

		Tap("Duck");
		Assert.Equal(0f, duck.GetVolumePercent());
		Assert.Equal("Duck/Stop", Clip(duck));
		// At zero layers the Stop clip plays and the audio stops; after about a second the duck is
		// back on Idle with its eyes showing.
		Assert.False(music.isPlaying);
		Wait(1.1f);
		Assert.Equal("Duck/Idle", Clip(duck));
		Assert.Single(Host.FindActive("Duck/Eyes"));

		Tap("Duck");
		Tap("Sarah");
		Wait(1.1f);
		// After the cycle the duck is on Loop1 at pitch 0.9, while Sarah on her first layer has
		// pitch 1.
		Assert.Equal("Duck/Loop1", Clip(duck));
		Assert.True(music.isPlaying);
		Assert.Equal(0.9f, music.pitch, 3);
		Assert.Equal(1f, Player("Sarah").GetComponent<AudioSource>().pitch, 3);
	}

	[Fact]
	public void StarsAndTheDonkeyFollowTheAverageVolume()
	{
		Enter("StarSymphonyGame", GameConfig(3, -1));
		Wait(1.1f);
		// With every character silent, no star appears in five seconds and the donkey stays at
		// half alpha.
		Assert.Equal(0, StarsOver(5));
		Assert.Equal(0.5f, DonkeyAlpha(), 3);

		Tap("Duck");
		// The values fit 0.5 plus the mean of Duck's and Sarah's volume fractions: Duck at 1/3 and
		// Sarah at 0 give 0.5 + (1/3 + 0)/2 = 0.5 + 1/6, and Duck at three layers alone gives 0.5
		// + 0.5 = 1.
		Assert.Equal(0.5f + 1f / 6, DonkeyAlpha(), 3);

		// Duck at three layers, Sarah at none: a star at about half of the rolls, one each half second.
		Tap("Duck");
		Tap("Duck");
		Assert.InRange(StarsOver(10), 6, 14);
		Assert.Equal(1f, DonkeyAlpha());

		Tap("Sarah");
		Tap("Sarah");
		Tap("Sarah");
		// With both at three layers, a star comes on nearly every roll of the ten seconds, and
		// only one or two are on screen at a time.
		Assert.InRange(StarsOver(10), 19, 21);
		Assert.InRange(Host.FindActive("StarController(Clone)").Count, 1, 2);
	}

	[Theory]
	[InlineData("ReplayBtn", "StarSymphonyGame")]
	[InlineData("NextBtn", "TeethCleanIntro")]
	[InlineData("MenuBtn", "MainMenu")]
	public void OutroGivesTheNextStickerThenLeadsOn(string button, string scene)
	{
		Enter("StarSymphonyOutro", GameConfig(3, -1));
		Wait(6);

		Assert.Equal("sticker_star", Host.FindActive("StickerCloud/Sticker")[0].GetComponent<tk2dBaseSprite>().CurrentSprite.name);
		// The star outro adds sticker 7 to the stored list and shows sticker_star.
		Assert.Contains("7", SB_UserProfileManager.instance.GetProfileVO(1).collectedStickers.Split(','));
		Tap(button);
		Wait(2);
		Assert.Equal(scene, Scene);
	}
}
