/*
 * Reacts only to button releases. play_btn plays the outro and loads ProfileSelection, and the
 * parents' area control opens the gate popup. A "gatingSuccess" event from that popup loads
 * ParentsArea directly, without an outro.
 */
using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Popups;

namespace ValnoNor.Scenes
{
	/// <summary>
	/// The title: play goes on to choosing a profile; the parents' area is behind the gate.
	/// </summary>
	public class SB_TitleScene : SB_BaseScene
	{
		protected override void Start()
		{
			base.Start();
			// Of the shared controls, only the parents' area button shows on this scene.
			_uiControls.ShowButtons(new List<string> { "ui_parents_area_btn" });
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType != SB_Button.MOUSE_UP) return;
			switch (btn.name)
			{
			case "play_btn":
				PlayOutroAndLoad("ProfileSelection", "Outro", null);
				break;
			case "ui_parents_area_btn":
				ShowPopup(SB_PopupType.PARENTS_GATE);
				break;
			}
		}

		protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
		{
			base.HandleOnPopupEvent(popup, eventType);
			if (eventType == "gatingSuccess")
			{
				LoadScene("ParentsArea");
			}
		}
	}
}
