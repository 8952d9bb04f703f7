using UnityEngine;
using UnityEngine.UI;

using ValnoNor.Base;

namespace ValnoNor.Controls
{
	/// <summary>
	/// A pressable object. Its presses go to the scene or view that holds it in its buttons, and to whoever listens
	/// to its events; an inactive button takes no presses.
	/// </summary>
	public class SB_Button : MonoBehaviour
	{
		public const string MOUSE_DOWN = "MouseDown";
		public const string MOUSE_UP = "MouseUp";
		public const string MOUSE_OUT = "MouseOut";

		public delegate void ButtonDelegate(SB_Button btn, string eventType);

		/// <summary>
		/// Every press, down, up or out.
		/// </summary>
		public event ButtonDelegate OnButtonEvent;
		/// <summary>
		/// A press released over the button.
		/// </summary>
		public event ButtonDelegate OnRelease;

		public bool isActive = true;
		/// <summary>
		/// The button reacts to the pointer passing over it; there is no pointer to hover here.
		/// </summary>
		public bool hasRollover = true;

		private string _label = string.Empty;

		/// <summary>
		/// The caption, shown on the button's text when it has one.
		/// </summary>
		public string label
		{
			get { return _label; }
			set
			{
				_label = value;
				Text text = GetComponentInChildren<Text>();
				if (text != null) text.text = value;
			}
		}

		public void PlayAnimation(string stateName, int layer = -1)
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null) animator.Play(stateName, layer, 0f);
		}

		void OnMouseDown()
		{
			Press(MOUSE_DOWN);
		}

		void OnMouseUpAsButton()
		{
			Press(MOUSE_UP);
		}

		void OnMouseUp()
		{
			if (Input.GetMouseButtonUp(0) && !IsUnderMouse()) Press(MOUSE_OUT);
		}

		private bool IsUnderMouse()
		{
			Collider2D area = GetComponent<Collider2D>();
			return area == null || area.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}

		private void Press(string eventType)
		{
			if (!isActive || !enabled) return;
			if (OnButtonEvent != null) OnButtonEvent(this, eventType);
			if (eventType == MOUSE_UP && OnRelease != null) OnRelease(this, eventType);
			SB_Base.Dispatch(this, eventType);
		}
	}
}
