using UnityEngine;

using ValnoNor.Controls;

namespace ValnoNor.Base
{
	/// <summary>
	/// A view shown over a scene by the popup manager. It tells the scene what was chosen through OnPopupEvent;
	/// its close button sends "optionClose" and plays the outro, after which the manager removes it.
	/// </summary>
	public class SB_BasePopup : SB_BaseView
	{
		public delegate void PopupEventDelegate(SB_BasePopup popup, string eventType);

		public event PopupEventDelegate OnPopupEvent;

		protected void SendPopupEvent(string eventType)
		{
			if (OnPopupEvent != null) OnPopupEvent(this, eventType);
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType == SB_Button.MOUSE_UP && btn.name == "close_btn")
			{
				SendPopupEvent("optionClose");
				PlayOutro("Outro");
			}
		}
	}
}
