using UnityEngine;

using ValnoNor.Controls;
using ValnoNor.Sound;

namespace ValnoNor.UI
{
	/// <summary>
	/// The sound control: each press turns the game's music, voice and sounds off, or back on.
	/// </summary>
	public class SB_SoundToggleControls : MonoBehaviour
	{
		void Start()
		{
			GetComponent<SB_Button>().OnRelease += OnToggle;
			ShowState();
		}

		private void OnToggle(SB_Button btn, string eventType)
		{
			SB_SoundManager.instance.mute = !SB_SoundManager.instance.mute;
			ShowState();
		}

		private void ShowState()
		{
			tk2dBaseSprite icon = GetComponent<tk2dBaseSprite>();
			if (icon != null) icon.SetSprite(SB_SoundManager.instance.mute ? "sound_off" : "sound_on");
		}
	}
}
