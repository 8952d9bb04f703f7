using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;

namespace ValnoNor.UI
{
	/// <summary>
	/// The buttons over every scene (back, menu, pause, parents' area, sound), kept across scenes. Each scene
	/// names those it shows; their presses go to that scene, and back then returns through the history.
	/// </summary>
	public class SB_UIControls : MonoBehaviour
	{
		private static SB_UIControls _instance;

		internal SB_BaseScene scene;

		public static SB_UIControls instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject controls = (GameObject)Object.Instantiate(Resources.Load("UI/UIControls", typeof(GameObject)));
					controls.name = "UIControls";
					DontDestroyOnLoad(controls);
					_instance = controls.GetComponent<SB_UIControls>();
				}
				return _instance;
			}
		}

		void Awake()
		{
			foreach (SB_Button btn in GetComponentsInChildren<SB_Button>(true))
			{
				btn.OnButtonEvent += OnControl;
			}
		}

		public void ShowButtons(List<string> names)
		{
			foreach (Transform control in transform)
			{
				control.gameObject.SetActive(names.Contains(control.name));
			}
		}

		public void HideButtons()
		{
			ShowButtons(new List<string>());
		}

		private void OnControl(SB_Button btn, string eventType)
		{
			if (scene == null) return;
			scene.HandleButton(btn, eventType);
			if (eventType == SB_Button.MOUSE_UP && btn.name == "ui_back_btn" && scene != null)
			{
				scene.GoBack();
			}
		}
	}
}
