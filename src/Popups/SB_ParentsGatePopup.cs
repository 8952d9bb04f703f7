using UnityEngine;
using UnityEngine.UI;

using ValnoNor.Base;
using ValnoNor.Controls;

namespace ValnoNor.Popups
{
	/// <summary>
	/// The parents' gate: it asks, in words, for three digits to be tapped in order on the keys btn_0 to btn_9.
	/// All three right send "gatingSuccess"; a wrong key closes the gate.
	/// </summary>
	public class SB_ParentsGatePopup : SB_BasePopup
	{
		private static readonly string[] NUMBER_WORDS = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

		private int[] _answer = new int[3];
		private int _entered = 0;

		protected override void Start()
		{
			base.Start();
			for (int i = 0; i < _answer.Length; i++)
			{
				_answer[i] = Random.Range(0, 10);
			}
			transform.Find("panel/question").GetComponent<Text>().text = "For grown-ups: tap " + NUMBER_WORDS[_answer[0]] + ", " + NUMBER_WORDS[_answer[1]] + ", " + NUMBER_WORDS[_answer[2]];
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType != SB_Button.MOUSE_UP || !btn.name.StartsWith("btn_")) return;

			if (int.Parse(btn.name.Substring(4)) != _answer[_entered])
			{
				SendPopupEvent("optionClose");
				PlayOutro("Outro");
				return;
			}
			_entered++;
			if (_entered == _answer.Length)
			{
				ButtonsEnabled(false);
				SendPopupEvent("gatingSuccess");
			}
		}
	}
}
