using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.User;
using Xunit;

public class MenuTests : PlayTest
{
	static GameObject Find(string name) { return Host.FindActive(name).Single(); }
	static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
	static string ShownLine(string name) { return Host.Show().Split('\n').Single(l => l.Trim().StartsWith(name + " @")); }

	[Fact]
	public void MainMenuGreetsPulsesTheFirstUnplayedGameAndATapLoadsItsIntro()
	{
		KeyValueObject first = new KeyValueObject();
		first.SetKeyValue("firstTime", true);
		SB_ProfileVO child = Enter("MainMenu", first);
		child.gameData[0].hasBeenPlayed = child.gameData[1].hasBeenPlayed = true;
		Host.Frame();
		Assert.True(Printed("MenuMusic") && Line("vo_menu_play") >= 0 && !Printed("vo_menu_whatnow"));

		Wait(2);
		Assert.True(Line("vo_menu_whatfirst") > Line("vo_menu_play"));
		Assert.Contains("anim=Pulse", ShownLine("ToyTidy"));
		Assert.DoesNotContain("anim=", ShownLine("DanceMat"));
		Wait(0.5f);
		Assert.Contains("anim=Pulse", ShownLine("StarSymphony"));

		float minute = DateTime.Now.Minute, angle = Find("Minutes").transform.eulerAngles.z;
		Assert.InRange((angle - (360 - minute * 6) + 720 + 3) % 360, 0, 9);

		Wait(15);
		Assert.Equal(1, Count("vo_menu_tapclock"));

		Tap("TeethClean");
		Wait(1);
		Assert.True(Line("[scene] load EmptyLoader") < Line("[scene] load TeethCleanIntro"));
	}

	[Fact]
	public void AMenuTapCountsOnlyInsideAButtonsPolygon()
	{
		Enter("MainMenu");
		Wait(1.1f);
		Assert.True(Printed("vo_menu_whatnow"));
		Vector3 sameBread = Find("SameBread").transform.position;

		// Inside the button's square, outside its six-sided back; on the clock; inside, under the gate.
		Click(sameBread + new Vector3(75, 60, 0));
		Click(Vector3.zero);
		Tap("ui_parents_area_btn");
		Click(sameBread);
		Wait(1);
		Assert.Equal(1, Count("[scene] load "));

		Tap("close_btn");
		Wait(1);
		Click(sameBread + new Vector3(-70, 5, 0));
		Wait(1);
		Assert.Equal(1, Count("[scene] load SameBreadIntro"));
		Assert.False(Printed("DanceMatIntro"));
	}

	[Fact]
	public void MenuBackGoesToProfilesAndTheSoundToggleSilencesAndRestores()
	{
		Enter("MainMenu");
		Wait(1.1f);
		Tap("SB_SoundToggleControls");
		Assert.True(SB_SoundManager.instance.mute);
		Wait(15);
		Assert.True(Printed("Voice: Localised/VO/Narrator/vo_menu_tapclock (muted)"));
		Assert.Contains("sprite=sound_off", ShownLine("SB_SoundToggleControls"));

		Tap("SB_SoundToggleControls");
		Wait(15);
		Assert.Equal((2, 1), (Count("Voice: Localised/VO/Narrator/vo_menu_tapclock"), Count("vo_menu_tapclock (muted)")));

		Tap("ui_back_btn");
		Wait(1);
		Assert.Equal(1, Count("[scene] load ProfileSelection"));
	}

	[Fact]
	public void ParentsAreaShowsItsLabelsRateAndWebPages()
	{
		Enter("ParentsArea");
		Wait(1);

		Assert.Equal("ParentsArea", Scene);
		Assert.Equal("Parents' area", TextOf("text/title"));
		Assert.Equal("Redeem code", TextOf("redeem_code_btn"));
		Assert.Equal("All rights reserved.", TextOf("legals"));
		Assert.True(Printed("[webview] load http://localhost/promo.html?pl=1&loc=en"));

		Wait(1);
		Tap("rate_app_btn");
		Assert.True(Printed("[open] http://localhost/rate/android"));

		Tap("more_games_btn");
		Wait(0.5f);
		Assert.Equal("WebViewGeneric", Scene);
		Assert.True(Printed("[webview] show http://localhost/moregames.html"));
	}

	[Fact]
	public void OfflineTheParentsAreaHidesGamesAndRateAndPagesComeFromTheApp()
	{
		Enter("ParentsArea");
		Wait(1);
		Assert.Equal(5, new[] { "redeem_code_btn", "more_games_btn", "more_info_btn", "help_btn", "rate_app_btn" }.Count(b => Host.FindActive(b).Count == 1));
		Assert.Equal(-162, Find("redeem_code_btn").transform.position.x);

		Host.Online = false;
		Enter("ParentsArea");
		Wait(1);
		Assert.Empty(Host.FindActive("more_games_btn").Concat(Host.FindActive("rate_app_btn")));
		Assert.Equal(-81, Find("redeem_code_btn").transform.position.x);
		Assert.True(Printed("[webview] load file:///android_asset/promo.html"));

		Tap("more_info_btn");
		Wait(1.5f);
		Tap("disclaimer_btn");
		Wait(0.5f);
		Assert.True(Printed("[webview] show file:///android_asset/disclaimer.html"));
	}

	[Fact]
	public void HelpPagesThroughTheSixGamesWrappingAtBothEnds()
	{
		string[] titles = { "Same Bread", "Dance Mat", "Toy Tidy", "Star Symphony", "Teeth Clean", "Dreaming" };
		Enter("Help");
		Wait(1);
		Assert.Equal(titles[0], TextOf("text/title"));
		Assert.True(Printed("vo_same_help_pictures"));
		Assert.Empty(Host.FindActive("bg_trans_60pc").Concat(Host.FindActive("close_btn")));

		// Presses at the buttons' places, over each game's help.
		Vector3 next = Find("next_btn").transform.position, prev = Find("prev_btn").transform.position;
		for (int page = 1; page <= 6; page++)
		{
			Click(next);
			Wait(0.1f);
			Assert.Equal(titles[page % 6], TextOf("text/title"));
			if (page == 1) Assert.Contains("anim=Tutorial1", ShownLine("DanceMat_GameHelp_Prefab(Clone)"));
		}
		for (int page = 5; page >= 0; page--)
		{
			Click(prev);
			Assert.Equal(titles[page], TextOf("text/title"));
		}
		Assert.Equal(1, Find("help_holder").transform.childCount);
	}

	[Fact]
	public void RedeemAnswersIncorrectClearsAndIgnoresTheSameCodeAgain()
	{
		Enter("RedeemCode");
		Wait(1);
		Assert.Equal("Redeem a code", TextOf("text/title"));
		Input.Type("abc1\b2");
		Wait(0.1f);
		Assert.Equal("abc2", TextOf("text_input"));

		Tap("ok_btn");
		Assert.Equal("That code is incorrect", TextOf("status_msg"));
		Assert.Empty(Host.FindActive("text_input"));

		Input.Type("ABC2");
		Wait(0.1f);
		Assert.Empty(Host.FindActive("status_msg"));
		Tap("ok_btn");
		Assert.Equal(1, Count("INCORRECT"));
		Assert.Equal("ABC2", TextOf("text_input"));

		Input.Type("\b\b\b\bRESET");
		Wait(0.1f);
		Tap("ok_btn");
		Assert.Equal("That code is incorrect", TextOf("status_msg"));
		Assert.False(Printed("Packs reset"));
	}
}
