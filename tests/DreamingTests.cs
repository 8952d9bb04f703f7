using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Games.Dreaming;
using ValnoNor.User;
using Xunit;

public class DreamingTests : PlayTest
{
	/// <summary>Into a dream as Ann, with those stickers collected, until the carousel is up.</summary>
	static void Dream(int dream, string stickers = "-1,1,2,3")
	{
		SB_ProfileVO ann = SB_UserProfileManager.instance.GetProfileVO(1);
		ann.collectedStickers = stickers;
		SB_UserProfileManager.instance.SaveProfileData(ann);
		Enter("DreamingGame", GameConfig(5, dream));
		Wait(2);
	}

	static DreamingBackground Background { get { return Host.SceneRoot.transform.Find("Background").GetComponent<DreamingBackground>(); } }

	/// <summary>A press on the sticker's carousel item, drawn out to that screen point and let go there.</summary>
	static void Drag(int stickerId, float x, float y)
	{
		Vector3 item = Host.SceneRoot.transform.Find("Carousel").GetComponentsInChildren<SB_CarouselDataItem>().First(d => d.objectId == stickerId).transform.position;
		Input.MouseDown(item.x + 512, item.y + 384);
		Host.Frame();
		Input.MouseMove(x, y);
		Host.Frame();
		Input.MouseUp(x, y);
		Host.Frame();
	}

	static string Saved(int dream)
	{
		return SB_UserProfileManager.instance.GetProfileVO(1).gameData[5].userContent.GetValue("park_" + dream) as string;
	}

	/// <summary>Each placed sticker's id, position in the dream and scale.</summary>
	static string Layout()
	{
		return string.Join("|", Enumerable.Range(0, Background.ItemCount()).Select(i =>
		{
			Transform t = Background.GetItemAt(i).transform;
			return FormattableString.Invariant($"{t.Find("Sticker").GetComponent<DreamObject>().objectId},{t.localPosition.x},{t.localPosition.y},{t.localScale.x}");
		}));
	}

	static string SavedLayout(int dream)
	{
		return string.Join("|", Saved(dream).Split('|').Skip(1).Select(s => { string[] f = s.Split(','); return f[0] + "," + f[1] + "," + f[2] + "," + f[4]; }));
	}

	[Fact]
	public void ABubbleChoosesTheDream()
	{
		KeyValueObject config = new KeyValueObject();
		config.SetKeyValue("gameId", 5);
		Enter("DreamingIntro", config);
		Wait(4.5f);
		Tap("Bubble2/MainBubble");
		Wait(2.5f);

		Assert.Equal("DreamingGame", Scene);
		Assert.Equal("DreamHotel", Background.GetName());
		Assert.True(Printed("vo_dream_in_hotel"));
	}

	[Fact]
	public void StickersArePlacedFallAnimateArePhotographedAndSavedOnTheTick()
	{
		Dream(0);
		Drag(2, 512, 584);
		Transform flamingo = Background.GetItemAt(0).transform;
		Assert.True(flamingo.position.y > 100);
		Wait(3);
		Assert.Equal(60.8f, flamingo.position.y, 2);
		tk2dSpriteAnimator animator = flamingo.Find("Sticker").GetComponent<tk2dSpriteAnimator>();
		Assert.Equal("Flamingo/Idle", animator.CurrentClip.name);

		Input.MouseDown(512, 474);
		Host.Frame();
		Input.MouseUp(512, 474);
		Host.Frame();
		Assert.Equal("Flamingo/Animate", animator.CurrentClip.name);

		// Two pictures within the same second, pressed at the camera button; a press on the first puts it away.
		Vector3 cameraButton = Host.FindActive("CameraButton")[0].transform.position;
		Click(cameraButton);
		Wait(1);
		Assert.Single(Host.FindActive("PhotoHolder/Photo"));
		Click(Vector3.zero);
		Click(cameraButton);
		Wait(1);
		string[] saved = Host.Lines.Where(l => l.Contains("screenshot finished saving to ")).Select(l => l.Substring(l.IndexOf(" to ") + 4)).ToArray();
		Assert.Equal(2, saved.Distinct().Count(File.Exists));
		Assert.Single(Host.FindActive("PhotoHolder/Photo"));

		Tap("TickButton");
		Assert.StartsWith("DreamBeach|2,0,", Saved(0));
		Wait(9);
		Assert.True(Host.SceneRoot.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("GameOver"));
		Tap("MenuButton");
		Wait(1.5f);
		Assert.True(Printed("[scene] load MainMenu"));
	}

	[Fact]
	public void TheEndChoicesPlayOnOrGoBackToTheIntro()
	{
		Dream(0);
		Drag(1, 300, 250);
		Tap("TickButton");
		// A long frame as the pan's first sweep ends: the pan still comes to its end.
		Wait(2.3f);
		Time.timeScale = 10;
		Host.Frame();
		Time.timeScale = 1;
		Wait(9);
		Assert.False(Background.panning);
		Tap("BackButton");
		Wait(2);
		Assert.Equal(1, Background.ItemCount());
		Assert.Single(Host.FindActive("TickButton"));

		Tap("TickButton");
		Wait(9);
		Tap("ReplayButton");
		Wait(2);
		Assert.Equal(1, Count("GameReplay"));
		Assert.Equal("DreamingIntro", Scene);
	}

	[Fact]
	public void LockedStickersCantBePlaced()
	{
		Dream(0, "-1,2");
		Drag(1, 300, 400);
		Drag(3, 400, 400);
		Assert.Equal(0, Background.ItemCount());
		Assert.Empty(Host.FindActive("TickButton"));

		Drag(2, 500, 400);
		Assert.Equal(1, Background.ItemCount());
	}

	[Fact]
	public void TheDreamComesBackAsItWasLeftAlsoAfterARestart()
	{
		// On a device whose numbers are written with a decimal comma.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Dream(0);
		Drag(1, 300, 250);
		Drag(2, 512, 584);
		Drag(3, 700, 600);
		Wait(3);
		Tap("TickButton");
		string layout = Layout();
		Assert.Equal(layout, SavedLayout(0));
		Wait(9);
		Tap("ReplayButton");
		Wait(7);
		Tap("Bubble0/MainBubble");
		Wait(4.5f);
		Assert.Equal(layout, Layout());

		Restart("Intro");
		Dream(0);
		Assert.Equal(layout, Layout());
		Dream(3);
		Assert.Equal(0, Background.ItemCount());
	}

	[Fact]
	public void StickersScaleWithDepthBetweenTheRegionLines()
	{
		Dream(0);
		Drag(2, 200, 600);
		Drag(2, 400, 284);
		Drag(2, 600, 154);

		float between = (-100 + 384 - 80) / 768f;
		Assert.Equal(0.6f, Background.GetItemAt(0).transform.localScale.x, 3);
		Assert.Equal(0.6f + 0.4f * (0.45f - between) / (0.45f - 0.1f), Background.GetItemAt(1).transform.localScale.x, 3);
		Assert.Equal(1f, Background.GetItemAt(2).transform.localScale.x, 3);
	}
}
