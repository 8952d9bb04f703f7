using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using UnityEngine.UI;
using ValnoNor.User;

namespace ValnoNor.Scenes
{
	/// <summary>
	/// Names the new profile: the name typed on the keyboard shows as it is typed, and ok keeps it on the current
	/// profile and goes on to its picture. An empty name is not taken.
	/// </summary>
	public class SB_ProfileNamingScene : SB_BaseScene
	{
		private Text _nameText;
		private SB_Keyboard _keyboard;

		protected override void Start()
		{
			base.Start();
			_uiControls.ShowButtons(new List<string> { "ui_back_btn" });
			_nameText = transform.Find("name").GetComponent<Text>();
			_keyboard = transform.Find("KeyboardContainer/Keyboard").GetComponent<SB_Keyboard>();
		}

		protected override void UpdateReady()
		{
			base.UpdateReady();
			_nameText.text = _keyboard.GetString();
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType != SB_Button.MOUSE_UP || btn.name != "ok_btn") return;

			string name = _keyboard.GetString().Trim();
			if (name == string.Empty) return;
			SB_UserProfileManager.instance.CurrentProfile.name = name;
			PlayOutroAndLoad("ProfilePicture", "Outro", null);
		}
	}
}
