using UnityEngine;

namespace ValnoNor.Controls
{
	/// <summary>
	/// The on-screen keyboard: what is typed adds to its text, a backspace takes the last letter off.
	/// </summary>
	public class SB_Keyboard : MonoBehaviour
	{
		private string _text = string.Empty;

		public string GetString()
		{
			return _text;
		}

		public void SetString(string text)
		{
			_text = text;
		}

		public void HideKeyboard()
		{
			gameObject.SetActive(false);
		}

		void Update()
		{
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (_text.Length > 0) _text = _text.Substring(0, _text.Length - 1);
				}
				else if (c != '\n' && c != '\r')
				{
					_text += c;
				}
			}
		}
	}
}
