using UnityEngine;
using UnityEngine.UI;

namespace ValnoNor.Utils
{
	/// <summary>
	/// A line of text on screen.
	/// </summary>
	public class SB_TextField : MonoBehaviour
	{
		public string text
		{
			get { return Label().text; }
			set { Label().text = value; }
		}

		private Text Label()
		{
			Text label = GetComponent<Text>();
			return label != null ? label : gameObject.AddComponent<Text>();
		}
	}
}
