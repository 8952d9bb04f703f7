using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopupTests : PlayTest
{
	static readonly string[] Words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

	static void OpenGateOnTitle()
	{
		Boot("Title");
		Wait(1);
		Tap("ui_parents_area_btn");
		Wait(0.5f);
	}

	/// <summary>The digits the gate asks for, read from its question.</summary>
	static int[] Asked()
	{
		string question = Host.FindActive("panel/question")[0].GetComponent<Text>().text;
		string[] words = question.Substring(question.IndexOf("tap ") + 4).Split(", ");
		return Array.ConvertAll(words, w => Array.IndexOf(Words, w));
	}

	[Fact]
	public void TheRightAnswerOpensTheParentsArea()
	{
		OpenGateOnTitle();
		foreach (int digit in Asked()) Tap("btn_" + digit);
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
		Tap("btn_" + (asked[1] + 1) % 10);
		Wait(1);
		Assert.Empty(Host.FindActive("ParentsGatePopup(Clone)"));

		Tap("ui_parents_area_btn");
		Wait(0.5f);
		Tap("close_btn");
		Wait(1);

		Assert.Equal(2, Count("popup 0: optionClose"));
		Assert.False(Printed("gatingSuccess"));
		Assert.False(Printed("[scene] load ParentsArea"));
		Assert.Equal("Title", Scene);
	}
}
