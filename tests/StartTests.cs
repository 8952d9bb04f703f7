/*
 * Checks the start of the program: the intro cutscene to the title, skipping it, the title scene's
 * intro, ready and outro states, and the sound manager's voice queue. Order of events is checked
 * by comparing the indices Line returns.
 */
using System.Linq;
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Sound;
using Xunit;

public class StartTests : PlayTest
{
	[Fact]
	public void IntroPlaysThroughToTheTitle()
	{
		Boot("Intro");
		Wait(16);

		Assert.Equal("Title", Scene);
		Assert.True(Printed("Music: Audio/Music/Games/StarGazing/StarGazingMusic"));
		string[] lines = { "vo_intro_invited", "vo_intro_scooter", "vo_intro_jon", "vo_intro_game", "vo_intro_fantastic" };
		int[] at = lines.Select(Line).ToArray();
		Assert.All(at, i => Assert.True(i >= 0));
		Assert.Equal(at.OrderBy(i => i), at);
		// The celebrate sound comes after the door opens, and the quack after the celebrate sound.
		Assert.True(Line("SndCelebrate") > Line("DoorOpen") && Line("SndQuack5") > Line("SndCelebrate"));
		Assert.True(Line("[scene] load EmptyLoader") < Line("[scene] load Title"));
	}

	[Fact]
	public void SkipLoadsTheTitleOnce()
	{
		Boot("Intro");
		var skip = Host.FindActive("skip_button")[0];
		Host.Tap(skip);
		// The second tap on skip must not load Title a second time.
		Host.Tap(skip);
		Wait(16);

		Assert.Equal("Title", Scene);
		Assert.Equal(1, Count("[scene] load Title"));
		Assert.False(Printed("vo_intro_fantastic"));
	}

	[Fact]
	public void SceneButtonsWaitForTheIntroThenTheOutroLeadsOn()
	{
		Boot("Title");
		SB_BaseScene title = Root<SB_BaseScene>();
		Assert.Equal(SB_Base.STATE_INTRO, title.State());

		Tap("play_btn");
		// During STATE_INTRO the play button is ignored and the state stays the same.
		Assert.Equal(SB_Base.STATE_INTRO, title.State());

		Wait(1);
		Assert.Equal(SB_Base.STATE_READY, title.State());
		Tap("play_btn");
		// In STATE_READY a tap moves the scene to STATE_OUTRO, but EmptyLoader loads only after
		// the outro's short delay, and ProfileSelection comes after it.
		Assert.Equal(SB_Base.STATE_OUTRO, title.State());
		Assert.False(Printed("[scene] load EmptyLoader"));

		Wait(0.6f);
		Assert.True(Line("[scene] load EmptyLoader") < Line("[scene] load ProfileSelection"));
	}

	[Fact]
	public void QueuedVoiceWaitsItsTurnAndClearingDropsIt()
	{
		Boot("Title");
		SB_SoundManager sound = SB_SoundManager.instance;
		sound.PlayVoice("Localised/VO/a");
		sound.PlayVoiceQueued("Localised/VO/b");
		sound.PlayVoiceIfNotPlaying("Localised/VO/c");
		Host.Frame();
		// b waits behind a, and c is dropped because a is already playing.
		Assert.True(Printed("Voice: Localised/VO/a") && !Printed("Voice: Localised/VO/b") && !Printed("Localised/VO/c"));

		Wait(1.1f);
		// By 1.1 seconds a has finished and the queued b starts.
		Assert.True(Printed("Voice: Localised/VO/b"));

		sound.PlayVoiceQueued("Localised/VO/d");
		// Clearing the queue before stopping means d never plays once a has stopped.
		sound.ClearVOQueue();
		sound.StopAllVO();
		Wait(2);
		Assert.False(Printed("Localised/VO/d"));
		Assert.False(sound.VoicePlaying());
	}
}
