/*
 * Tests the SameBread card game: its intro level menu, the one-player game against the flamingo,
 * the two-player split screen, level unlocks saved in profile 1's gameData[0], the outro sticker
 * award and the pause, help and quit popups. Play is automated from the screen. Match compares the
 * top cards of the two piles. TapAt presses one half of the screen, and PlayUntil taps only while
 * a match is showing. Stored must run before Enter so the scene reads the changed profile. Saved
 * reads the result back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.User;
using Xunit;

public class SameBreadTests : PlayTest
{
	static KeyValueObject Level(int skill, bool multi = false)
	{
		// Multi is set only when asked for, so a one-player config carries no multi key at all.
		KeyValueObject config = GameConfig(0, skill);
		if (multi) config.SetKeyValue("multi", true);
		return config;
	}

	/// <summary>Ann's stored profile, changed and saved before the program reads it.</summary>
	static void Stored(Action<SB_ProfileVO> change)
	{
		SB_ProfileVO child = SB_UserProfileManager.instance.GetProfileVO(1);
		// Giving the child a name makes profile 1 a named profile before the change is applied and
		// saved.
		child.name = "Ann";
		change(child);
		SB_UserProfileManager.instance.SaveProfileData(child);
	}

	static SB_ProfileVO Saved() { return SB_UserProfileManager.instance.GetProfileVO(1); }

	static bool Plays(string name, string state) { return Host.FindActive(name)[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
	/// <summary>
	/// Checks the three level buttons in order against the expected animator states, and names the
	/// failing level in the message.
	/// </summary>
	static void Levels(params string[] states) { for (int i = 0; i < 3; i++) Assert.True(Plays("Level" + (i + 1), states[i]), "Level" + (i + 1) + " " + states[i]); }
	static bool Shows(string name) { return Host.FindActive(name).Count > 0; }
	static string Score(int side) { return Host.FindActive("Score" + side + "/Text")[0].GetComponent<Text>().text; }
	static string Sprite(string name) { return Host.FindActive(name)[0].GetComponent<tk2dBaseSprite>().CurrentSprite.name; }

	/// <summary>The two top cards are the same picture (a pile is dealt either side of the middle).</summary>
	static bool Match()
	{
		string[] tops = new string[2];
		foreach (Transform card in Host.FindActive("CardHolder")[0].transform)
			tops[card.position.x > 0 ? 0 : 1] = card.Find("Card").GetComponent<tk2dBaseSprite>().CurrentSprite.name;
		// The null check stops two empty piles from counting as a match.
		return tops[0] != null && tops[0] == tops[1];
	}

	/// <summary>A tap at that screen x, half way up.</summary>
	static void TapAt(float x)
	{
		Input.MouseDown(x, 384);
		Input.MouseUp(x, 384);
		Host.Frames(2);
	}

	/// <summary>Taps at x on each match until the condition holds.</summary>
	static void PlayUntil(Func<bool> done, float x, int seconds = 300)
	{
		// Runs at most seconds × 30 frames, for example 512 × 30 = 15360. It taps only when a
		// match is up, so no wrong taps are made. The final assert fails the test if the condition
		// never came true.
		for (int f = 0; f < seconds * 30 && !done(); f++)
		{
			// TapAt uses two frames, so a loop pass that taps moves the game on further than one
			// that does not.
			if (Match()) TapAt(x); else Host.Frame();
		}
		Assert.True(done());
	}

	[Fact]
	public void IntroMenuOpensLevelsUpToTheSkillLevelAndLoadsTheChoice()
	{
		Enter("SameBreadIntro", null);
		Wait(13);
		// The three intro voice lines must appear in this order before the menu prompt.
		Assert.True(Line("vo_same_intro_every") < Line("vo_same_intro_haveago") && Line("vo_same_intro_haveago") < Line("vo_menu_choose"));
		Levels("Unlocked", "Locked", "Locked");

		// Level2 is still locked, so tapping it must leave the intro scene in place.
		Tap("Level2/Btn");
		Wait(1);
		Assert.Equal("SameBreadIntro", Scene);

		Tap("Level1/Btn");
		Wait(1.5f);
		Assert.Equal("SameBreadGame", Scene);
		Assert.Equal(0, SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel"));
		Assert.False(Shows("Game/Multiplayer"));
	}

	[Fact]
	public void PlayerScoresEachMatchTheFirstToFiveEndsAndTheLevelIsSaved()
	{
		Enter("SameBreadGame", Level(0));
		// Only side 0 taps, so the flamingo must not score on any match while the player takes
		// five.
		PlayUntil(() => Score(0) == "5", 512);
		Assert.Equal("0", Score(1));
		Assert.True(Printed("Sound: Audio/SFX/Games/SameBread/SndCardDeal"));

		Wait(5);
		Assert.Equal("SameBreadOutro", Scene);
		var game = Saved().gameData[0];
		Assert.True(game.hasBeenPlayed && game.totalSecsPlayed > 0);
		// Winning level 0 raises the stored skill to 1 and flags an unlock, which the next intro
		// plays once.
		Assert.Equal((1, true), (game.skillLevel, game.unlockRequired));
	}

	[Fact]
	public void TheFlamingoTakesUnclaimedMatchesInOnePlayerMode()
	{
		Enter("SameBreadGame", Level(0));
		// Nobody taps, so the flamingo is the only one who can take a point; the loop stops as
		// soon as it has one, giving up after 1800 frames.
		for (int f = 0; f < 1800 && Score(1) == "0"; f++) Host.Frame();

		Assert.Equal(("0", "1"), (Score(0), Score(1)));
		Assert.True(Printed("SndFlamingoExcited"));
		Assert.True(Plays("Game/PlayArea", "FlamingoWin"));
	}

	[Fact]
	public void TwoPlayersScoreTheirSideAWrongTapLocksOnlyThatSideAndNoLevelOpens()
	{
		Enter("SameBreadIntro", null);
		Tap("SkipBtn");
		Wait(1.5f);
		Tap("MultiBtn");
		Wait(1.5f);
		// The multiplayer button starts the game at skill level 4, the value the two-player config
		// in other tests also uses.
		Assert.Equal(4, SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel"));
		Assert.True(Shows("Game/Multiplayer") && Sprite("Score1") == "counter_box_orange");

		// the left side keeps tapping on cards that differ, so it is locked out when a match comes
		Wait(1);
		// The left half taps while the cards differ. Each pass takes two frames, so this waits up
		// to 1800 frames for a match.
		for (int f = 0; f < 900 && !Match(); f++) TapAt(256);
		// After its wrong taps, the left side's tap on the match scores nothing, but the right
		// side's tap on the same match still does.
		TapAt(256);
		Assert.Equal("0", Score(0));
		TapAt(768);
		Assert.Equal("1", Score(1));

		// PlayUntil taps only on matches, so the left side can score again later.
		PlayUntil(() => Score(0) == "1", 256);
		PlayUntil(() => Score(1) == "5", 768);
		Wait(5);
		Assert.Equal("SameBreadOutro", Scene);
		// A two-player win leaves the skill level at 0 and flags no unlock.
		Assert.Equal((0, false), (Saved().gameData[0].skillLevel, Saved().gameData[0].unlockRequired));
	}

	[Fact]
	public void AMatchIsDealtAtLeastEveryEighthCardInTwoPlayerMode()
	{
		Enter("SameBreadGame", Level(4, true));
		int deals = 0, since = 0, most = 0;
		for (int f = 0; f < 3000; f++)
		{
			Host.Frame();
			// A frame counts as one deal whenever the deal sound count has grown since the last
			// counted deal.
			if (Count("SndCardDeal") == deals) continue;
			deals++;
			since++;
			// since counts the deals up to and including a match; most keeps the longest such run.
			if (Match()) { most = Math.Max(most, since); since = 0; }
		}
		Assert.True(deals >= 40);
		Assert.InRange(most, 1, 8);
		// The run still open when the loop ends must also be short, so no gap of eight or more
		// deals is left unchecked.
		Assert.True(since < 8);
	}

	[Fact]
	public void AWonLevelOpensWithAnUnlockShownOnceAndTheTopLevelOpensNothingMore()
	{
		Stored(p => { p.gameData[0].skillLevel = 1; p.gameData[0].unlockRequired = true; });
		Enter("SameBreadIntro", null);
		Tap("SkipBtn");
		Wait(0.5f);
		// At first Level2 is still drawn locked; a second later it plays Unlock, and its lock
		// sprite runs the Lock/Unlock clip.
		Assert.True(Plays("Level2", "Locked"));
		Wait(1);
		Levels("Unlocked", "Unlock", "Locked");
		Assert.Equal("Lock/Unlock", Host.FindActive("Level2/Lock")[0].GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		Tap("Level2/Btn");
		Wait(1.5f);
		Assert.Equal(1, SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel"));
		// Entering the unlocked level clears unlockRequired, so the next visit shows Level2
		// already unlocked with no unlock animation.
		Assert.False(Saved().gameData[0].unlockRequired);

		Enter("SameBreadIntro", null);
		Tap("SkipBtn");
		Wait(1.5f);
		Levels("Unlocked", "Unlocked", "Locked");

		// At skill level 3 all three levels show unlocked, with no unlock animation on any of
		// them.
		Stored(p => { p.gameData[0].skillLevel = 3; p.gameData[0].unlockRequired = true; });
		Enter("SameBreadIntro", null);
		Tap("SkipBtn");
		Wait(1.5f);
		Levels("Unlocked", "Unlocked", "Unlocked");
	}

	[Theory]
	[InlineData("ReplayBtn", "SameBreadIntro")]
	[InlineData("NextBtn", "DanceMatIntro")]
	[InlineData("MenuBtn", "MainMenu")]
	public void OutroAwardsTheNextStickerThenLeadsOn(string button, string scene)
	{
		Enter("SameBreadOutro", Level(0));
		Wait(4.2f);
		// Sarah's celebrate line must come before the flamingo's.
		Assert.True(Line("SarahCelebrate") < Line("FlamingoCelebrate"));
		Assert.Equal("sticker_bread", Sprite("StickerCloud/Sticker"));
		// With no stickers collected before, the outro adds 1 after -1 and shows the bread
		// sticker.
		Assert.Equal("-1,1", Saved().collectedStickers);

		Wait(3);
		Tap(button);
		Wait(1.5f);
		Assert.Equal(scene, Scene);
	}

	[Fact]
	public void StickerChoiceSkipsCollectedOnes()
	{
		Stored(p => p.collectedStickers = "-1,1");
		Enter("SameBreadOutro", Level(0));
		Tap("SkipBtn");
		// With 1 already collected, the outro moves on to 2 and the flamingo sticker.
		Assert.Equal("sticker_flamingo", Sprite("StickerCloud/Sticker"));
		Assert.Equal("-1,1,2", Saved().collectedStickers);

		Enter("SameBreadOutro", Level(0));
		Tap("SkipBtn");
		Assert.True(Plays("ReplayPanel", "AnimOn"));
		// A second outro with -1,1,2 stored shows no sticker sprite, leaves the list unchanged and
		// brings up the replay panel.
		Assert.Equal("", Sprite("StickerCloud/Sticker"));
		Assert.Equal("-1,1,2", Saved().collectedStickers);
	}

	[Fact]
	public void PauseMenuHoldsTheGameResumesAndLeavesForTheMenu()
	{
		Enter("SameBreadGame", Level(0));
		Wait(2);
		Tap("ui_pause_btn");
		Wait(0.6f);
		Assert.True(Shows("PausePopup(Clone)"));
		int deals = Count("SndCardDeal");
		Wait(5);
		// No card is dealt while the pause popup is open, so the deal count stays the same over
		// five seconds.
		Assert.Equal(deals, Count("SndCardDeal"));

		Tap("resume_btn");
		Wait(3);
		Assert.False(Shows("PausePopup(Clone)"));
		Assert.True(Count("SndCardDeal") > deals);

		// Host.Pause brings up the same pause popup as the button does.
		Host.Pause();
		Wait(0.6f);
		Assert.True(Shows("PausePopup(Clone)"));
		Tap("menu_btn");
		Wait(1.5f);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void HowToPlayShowsSixNarratedScreensAndClosingReturnsToThePauseMenu()
	{
		Enter("SameBreadGame", Level(0));
		Wait(2);
		Tap("ui_pause_btn");
		Wait(0.6f);
		// Lines before this index are skipped, so each narration line is looked for only after
		// howtoplay_btn is tapped.
		int from = Host.Lines.Count;
		Tap("howtoplay_btn");
		Wait(20);
		string[] lines = { "pictures", "tapscreen", "winsgame", "playsagainst", "pickside", "tapyourside" };
		int[] at = lines.Select(l => Host.Lines.FindIndex(from, s => s.Contains("Narrator/vo_same_help_" + l))).ToArray();
		Assert.All(at, i => Assert.True(i >= 0));
		// The indices must already be in ascending order, so the six screens were narrated in the
		// listed sequence.
		Assert.Equal(at.OrderBy(i => i), at);
		Assert.True(Printed("SameBread_GameHelp_Prefab(Clone) Tutorial6: ExtendedAnimationEvent FingerTap"));

		Tap("close_btn");
		Wait(1);
		Assert.False(Shows("SameBread_GameHelp_Prefab(Clone)"));
		Assert.True(Shows("PausePopup(Clone)"));
	}

	[Fact]
	public void QuitAsksFirstCancelStaysAndOkLeaves()
	{
		Enter("SameBreadGame", Level(0));
		Wait(2);
		Tap("ui_menu_btn");
		Wait(0.6f);
		Tap("cancel_btn");
		Wait(1);
		Assert.False(Shows("ConfirmQuitPopup(Clone)"));
		Assert.Equal("SameBreadGame", Scene);

		Tap("ui_menu_btn");
		Wait(0.6f);
		Tap("ok_btn");
		Wait(0.2f);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void TwoPlayerGameComesBackTwoPlayerFromTheParentsGate()
	{
		Enter("SameBreadGame", Level(4, true));
		Wait(2);
		Tap("ui_pause_btn");
		Wait(0.6f);
		Tap("parents_btn");
		Wait(0.6f);
		PassGate();
		Wait(0.2f);
		Assert.Equal("ParentsArea", Scene);

		// The scene is entered with a null config, so the multiplayer view can only come from the
		// two-player state kept from before the trip to ParentsArea.
		Enter("SameBreadGame", null);
		Assert.True(Shows("Game/Multiplayer"));
	}
}
