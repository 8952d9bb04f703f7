/*
 * Checks the parents' gate opened from the title screen. Only a correct answer logs gatingSuccess
 * and loads ParentsArea. A wrong digit or the close button leaves the game on Title.
 */
using UnityEngine;
using Xunit;

public class PopupTests : PlayTest
{
	/// <summary>
	/// Both tests start here: boot Title, wait out its intro, tap the parents' button, then give
	/// the popup half a second to appear.
	/// </summary>
	static void OpenGateOnTitle()
	{
		Boot("Title");
		Wait(1);
		Tap("ui_parents_area_btn");
		Wait(0.5f);
	}

	[Fact]
	public void TheRightAnswerOpensTheParentsArea()
	{
		OpenGateOnTitle();
		PassGate();
		Wait(0.5f);

		Assert.True(Printed("popup 0: gatingSuccess"));
		Assert.True(Printed("[scene] load ParentsArea"));
	}

	[Fact]
	public void AWrongDigitOrCloseKeepsTheGateShut()
	{
		OpenGateOnTitle();
		int[] asked = Asked();
		Tap("btn_" + asked[0]);
		// Adding one modulo ten always gives a digit other than the one asked, so an asked 9
		// becomes 0 rather than 10.
		Tap("btn_" + (asked[1] + 1) % 10);
		Wait(1);
		Assert.Empty(Host.FindActive("ParentsGatePopup(Clone)"));

		Tap("ui_parents_area_btn");
		Wait(0.5f);
		Tap("close_btn");
		Wait(1);

		// The wrong answer and the close button each log optionClose, so the count is two.
		Assert.Equal(2, Count("popup 0: optionClose"));
		Assert.False(Printed("gatingSuccess"));
		Assert.False(Printed("[scene] load ParentsArea"));
		Assert.Equal("Title", Scene);
	}
}
