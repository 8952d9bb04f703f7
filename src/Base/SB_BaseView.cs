using UnityEngine;

using ValnoNor.Controls;

namespace ValnoNor.Base
{
	/// <summary>
	/// A part of a scene that reports its button presses and state changes to whoever listens.
	/// </summary>
	public class SB_BaseView : SB_Base
	{
		public delegate void ButtonDelegate(SB_BaseView view, SB_Button btn, string eventType);
		public delegate void StateChangedDelegate(SB_BaseView view, string state);

		public event ButtonDelegate OnButton;
		public event StateChangedDelegate OnStateChanged;

		public override void SetState(string state)
		{
			base.SetState(state);
			if (OnStateChanged != null) OnStateChanged(this, state);
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (OnButton != null) OnButton(this, btn, eventType);
		}
	}
}
