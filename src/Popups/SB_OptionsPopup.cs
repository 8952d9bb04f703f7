using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;

namespace ValnoNor.Popups
{
	/// <summary>
	/// A popup of choices: each button sends its event to the scene (ok_btn "optionOk", cancel_btn "optionCancel",
	/// resume_btn "optionClose", howtoplay_btn "optionHowToPlay", parents_btn "optionParentsArea", menu_btn
	/// "optionMenu"); ok, cancel, resume and menu then close it. Used for the confirmations and the pause menu.
	/// </summary>
	public class SB_OptionsPopup : SB_BasePopup
	{
		private static readonly Dictionary<string, string> OPTIONS = new Dictionary<string, string>
		{
			{ "ok_btn", "optionOk" },
			{ "cancel_btn", "optionCancel" },
			{ "resume_btn", "optionClose" },
			{ "howtoplay_btn", "optionHowToPlay" },
			{ "parents_btn", "optionParentsArea" },
			{ "menu_btn", "optionMenu" }
		};

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			string option;
			if (eventType != SB_Button.MOUSE_UP || !OPTIONS.TryGetValue(btn.name, out option)) return;

			SendPopupEvent(option);
			if (option == "optionOk" || option == "optionCancel" || option == "optionClose" || option == "optionMenu")
			{
				PlayOutro("Outro");
			}
		}
	}
}
