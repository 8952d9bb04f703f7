/*
 * Tests the ToyTidy track puzzle. Gaps reads the open gaps from the board. Drag and the
 * tap-then-tap sequence place carousel pieces by world position, through the simulated mouse.
 * Wrong counts the four wrong-piece voice lines. A piece fills a gap only when its type matches.
 * The train runs once every gap is filled, then the toys tidy into the drawer and the outro loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValnoNor.Data;
using ValnoNor.Games.ToyTidy;
using ValnoNor.User;
using Xunit;

public class ToyTidyTests : PlayTest
{
	static readonly string[] WrongLines = { "vo_toy_in_notquite", "vo_toy_in_dontthink", "vo_toy_in_different", "vo_toy_in_notthere" };

	/// <summary>The open gaps, as the board shows them: a guide with no tile over it.</summary>
	static List<(int type, Vector3 pos)> Gaps()
	{
		// Tile and guide children are paired by index, so both lists must stay in the same order.
		Transform tiles = Host.FindActive("Game/Tiles")[0].transform, guides = Host.FindActive("Game/Shadow")[0].transform;
		List<(int, Vector3)> gaps = new List<(int, Vector3)>();
		for (int i = 0; i < tiles.childCount; i++)
			if (!tiles.GetChild(i).gameObject.activeSelf && guides.GetChild(i).gameObject.activeSelf)
				gaps.Add((Sprite(guides.GetChild(i).gameObject)[7] - '0', guides.GetChild(i).position));
		return gaps;
	}

	static string Sprite(GameObject g) { return g.GetComponent<tk2dBaseSprite>().CurrentSprite.name; }

	static Vector3 Piece(int type)
	{
		// Single fails the test unless exactly one carousel piece has that type's sprite.
		return Host.FindActive("Items/CarouselItem(Clone)").Single(g => Sprite(g) == "carousel_track_0" + type).transform.position;
	}

	static void Press(System.Action<float, float> action, Vector3 world)
	{
		// action is one of Input's mouse calls, given screen coordinates; a frame runs after each
		// call so each step happens in its own frame.
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		action(p.x, p.y);
		Host.Frame();
	}

	/// <summary>
	/// Drags a piece out of the carousel, starting sideways along the strip (all six fit, so it can't scroll), and
	/// lets it go there, then gives the voice time to end.
	/// </summary>
	static void Drag(int type, Vector3 to)
	{
		Press(Input.MouseDown, Piece(type));
		Press(Input.MouseMove, Piece(type) + new Vector3(40, 0, 0));
		Press(Input.MouseMove, Piece(type) + new Vector3(0, 150, 0));
		Press(Input.MouseMove, to);
		Press(Input.MouseUp, to);
		Wait(1);
	}

	/// <summary>
	/// Adds up how often each wrong-piece line was logged, so any of the four counts.
	/// </summary>
	static int Wrong() { return WrongLines.Sum(Count); }

	[Fact]
	public void LevelMenuOpensTheGameWithThreeGaps()
	{
		Enter("ToyTidyIntro", GameConfig(2, -1));
		Tap("SkipBtn");
		Wait(1.5f);
		Tap("Level1/Btn");
		Wait(2);
		Assert.Equal("ToyTidyGame", Scene);
		Assert.Equal(3, Gaps().Count);
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 5)]
	[InlineData(2, 8)]
	public void EachLevelHasItsGapsAboveTheBottomRow(int level, int gaps)
	{
		Enter("ToyTidyGame", GameConfig(2, level));
		Assert.Equal(gaps, Gaps().Count);
		// A y of -100 is the line taken as the bottom row; every gap must lie above it.
		Assert.All(Gaps(), g => Assert.True(g.pos.y > -100));
	}

	[Fact]
	public void FillingTheTrackRunsTheTrainAndTidiesTheToysThenTheOutroLoads()
	{
		Enter("ToyTidyGame", GameConfig(2, 0));
		Wait(2);
		List<(int type, Vector3 pos)> gaps = Gaps();

		// Picks a type other than the gap's own, 2 if the gap wants 1 and 1 otherwise, to get a
		// wrong-piece line.
		Drag(gaps[0].type == 1 ? 2 : 1, gaps[0].pos);
		// The right piece dropped in empty space is also refused, which makes the second wrong
		// line.
		Drag(gaps[0].type, new Vector3(400, 300, 0));
		Assert.Equal(2, Wrong());
		Assert.Equal(3, Gaps().Count);

		Tap("ui_pause_btn");
		Wait(1);
		Tap("resume_btn");
		Wait(1);
		// Voices are counted after the pause so the check only sees the line spoken for the
		// correct drop.
		int voices = Count("Voice:");
		Drag(gaps[0].type, gaps[0].pos);
		Assert.Equal(2, Gaps().Count);
		Assert.True(Count("Voice:") > voices && Printed("ToyTidy/SndSwitch1"));

		// Or a tap on the piece, then a tap on the gap.
		Press(Input.MouseDown, Piece(gaps[1].type));
		Press(Input.MouseUp, Piece(gaps[1].type));
		Press(Input.MouseDown, gaps[1].pos);
		Press(Input.MouseUp, gaps[1].pos);
		Assert.Single(Gaps());

		Drag(gaps[2].type, gaps[2].pos);
		Assert.Empty(Gaps());
		// The correct placements added no wrong lines; the count stays at the two from before.
		Assert.Equal(2, Wrong());
		Wait(2);
		Assert.Equal("Walk", Host.FindActive("Train/Car3/Item")[0].GetComponent<tk2dSpriteAnimator>().CurrentClip.name);

		Toy[] toys = Host.FindActive("Toys/Toy(Clone)").Select(g => g.GetComponent<Toy>()).ToArray();
		// Waits up to 60 half-second steps, 30 seconds, for every toy to end up under Drawer.
		for (int i = 0; i < 60 && toys.Any(t => t.transform.parent.name != "Drawer"); i++) Wait(0.5f);
		Assert.All(toys, t => Assert.True(t.collected && t.transform.parent.name == "Drawer"));
		Wait(2);
		Assert.Equal("ToyTidyOutro", Scene);
	}

	[Fact]
	public void OutroGivesTheNextStickerThenNextGoesToStarSymphony()
	{
		Enter("ToyTidyOutro", GameConfig(2, 0));
		Wait(9);
		Assert.Equal("sticker_train", Sprite(Host.FindActive("StickerCloud/Sticker")[0]));
		// Sticker 5 is added to the stored list and the train sticker is shown.
		Assert.Contains("5", SB_UserProfileManager.instance.GetProfileVO(1).collectedStickers.Split(','));
		Wait(1);
		Tap("NextBtn");
		Wait(2);
		Assert.True(Printed("[scene] load StarSymphonyIntro"));
	}

	[Fact]
	public void APieceFitsOnlyItsGapsTypeAndOnlyInAGap()
	{
		Enter("ToyTidyGame", GameConfig(2, 1));
		Wait(2);
		(int type, Vector3 pos) gap = Gaps()[0];
		// Every type except the gap's own is dropped on the gap, giving five wrong lines at level
		// 1.
		for (int type = 1; type <= 6; type++) if (type != gap.type) Drag(type, gap.pos);
		// Its own type onto a laid piece, above the bottom row and on it.
		List<GameObject> laid = Host.FindActive("Tiles/DragItem(Clone)");
		// One laid tile above the bottom row and the last laid tile each get a piece of their own
		// type, two more wrong lines for seven in all.
		foreach (GameObject tile in new[] { laid.First(t => t.transform.position.y > -100), laid.Last() })
			Drag(Sprite(tile)[7] - '0', tile.transform.position);
		// Five gaps is level 1's full count, so none of the seven drops filled anything.
		Assert.Equal(5, Gaps().Count);
		Assert.Equal(7, Wrong());

		Drag(gap.type, gap.pos);
		Assert.Equal(4, Gaps().Count);
	}

	[Fact]
	public void TheTrainStartsOnlyWhenTheTrackIsWhole()
	{
		Enter("ToyTidyGame", GameConfig(2, 0));
		Wait(2);
		List<(int type, Vector3 pos)> gaps = Gaps();
		Drag(gaps[0].type, gaps[0].pos);
		Drag(gaps[1].type, gaps[1].pos);
		Vector3 front = Host.FindActive("Train/Car1")[0].transform.position;
		Wait(5);
		// With one gap still open, the front car stays where it is for five seconds and no train
		// sound plays.
		Assert.Equal(front, Host.FindActive("Train/Car1")[0].transform.position);
		Assert.False(Printed("SndTrain"));

		Drag(gaps[2].type, gaps[2].pos);
		Wait(1);
		Assert.True(Printed("SndTrain"));
		Assert.NotEqual(front, Host.FindActive("Train/Car1")[0].transform.position);
	}
}
