using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Animation;
using ValnoNor.Controls;

namespace ValnoNor.Base
{
	/// <summary>
	/// Common base of scenes and views: a string state machine run from Update, the child buttons, and the
	/// animation controller that plays the intro and outro states.
	/// </summary>
	public class SB_Base : MonoBehaviour
	{
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_INTRO = "stateIntro";
		public const string STATE_INTRO_COMPLETE = "stateIntroComplete";
		public const string STATE_READY = "stateReady";
		public const string STATE_OUTRO = "stateOutro";
		public const string STATE_OUTRO_COMPLETE = "stateOutroComplete";
		public const string STATE_PAUSED = "statePaused";

		private static readonly List<SB_Base> _live = new List<SB_Base>();

		protected string _state = string.Empty;
		protected List<SB_Button> _buttons = new List<SB_Button>();
		// The first state is the intro, the second the outro.
		protected List<string> _animationStates = new List<string>(new string[] { "Intro", "Outro" });
		protected SB_AnimationController _animationController;

		private bool _initDone = false;
		private string _outroState;

		public List<SB_Button> buttons
		{
			get { return _buttons; }
		}

		/// <summary>
		/// Collects the child buttons that no nearer script owns, disables them until the intro is complete and
		/// plays the intro. Init follows on the first Update, once the derived Start has returned.
		/// </summary>
		protected virtual void Start()
		{
			_live.Add(this);
			_animationController = new SB_AnimationController(GetComponent<Animator>());
			_animationController.animationStates = _animationStates;

			foreach (SB_Button btn in GetComponentsInChildren<SB_Button>(true))
			{
				Transform t = btn.transform;
				while (t != transform && t.GetComponent<SB_Base>() == null) t = t.parent;
				if (t == transform && !_buttons.Contains(btn)) _buttons.Add(btn);
			}
			ButtonsEnabled(false);

			SetState(STATE_INTRO);
			_animationController.PlayAnimation(_animationController.animationStates[0]);
		}

		protected virtual void Init()
		{
		}

		/// <summary>
		/// The end of the intro or outro clip completes it; a state runs its own update each frame.
		/// </summary>
		protected virtual void Update()
		{
			if (!_initDone)
			{
				_initDone = true;
				Init();
			}

			if (_state == STATE_INTRO && _animationController.HasPlayed(_animationController.animationStates[0]))
			{
				IntroComplete();
			}
			else if (_state == STATE_OUTRO && _animationController.HasPlayed(_outroState))
			{
				OutroComplete();
			}

			switch (_state)
			{
			case STATE_IDLE:
				UpdateIdle();
				break;
			case STATE_INTRO:
				UpdateIntro();
				break;
			case STATE_INTRO_COMPLETE:
				UpdateIntroComplete();
				break;
			case STATE_READY:
				UpdateReady();
				break;
			case STATE_OUTRO:
				UpdateOutro();
				break;
			}
		}

		protected virtual void UpdateIdle()
		{
		}

		protected virtual void UpdateIntro()
		{
		}

		/// <summary>
		/// Runs once after the intro, then the scene is ready.
		/// </summary>
		protected virtual void UpdateIntroComplete()
		{
			SetState(STATE_READY);
		}

		protected virtual void UpdateReady()
		{
		}

		protected virtual void UpdateOutro()
		{
		}

		public virtual void IntroComplete()
		{
			if (_state != STATE_INTRO) return;
			ButtonsEnabled(true);
			SetState(STATE_INTRO_COMPLETE);
		}

		public virtual void PlayOutro(string stateName = "Outro")
		{
			_outroState = stateName;
			ButtonsEnabled(false);
			SetState(STATE_OUTRO);
			_animationController.PlayAnimation(stateName);
		}

		public virtual void OutroComplete()
		{
			if (_state == STATE_OUTRO_COMPLETE) return;
			SetState(STATE_OUTRO_COMPLETE);
		}

		public virtual void SetState(string state)
		{
			_state = state;
		}

		public string State()
		{
			return _state;
		}

		public virtual void ButtonsEnabled(bool val)
		{
			foreach (SB_Button btn in _buttons)
			{
				if (btn != null) btn.isActive = val;
			}
		}

		public virtual void Pause(bool val)
		{
		}

		/// <summary>
		/// A press reaches every script that holds the button in its list, even one added after Start.
		/// </summary>
		internal static void Dispatch(SB_Button btn, string eventType)
		{
			_live.RemoveAll(b => b == null);
			foreach (SB_Base owner in _live.ToArray())
			{
				if (owner != null && owner._buttons.Contains(btn)) owner.HandleButton(btn, eventType);
			}
		}

		internal virtual void HandleButton(SB_Button btn, string eventType)
		{
			OnBtnHandler(btn, eventType);
		}

		protected virtual void OnBtnHandler(SB_Button btn, string eventType)
		{
		}

		protected void log(object message)
		{
			Debug.Log(GetType().Name + ": " + message);
		}

		protected void warn(object message)
		{
			Debug.LogWarning(GetType().Name + ": " + message);
		}

		protected void error(object message)
		{
			Debug.LogError(GetType().Name + ": " + message);
		}

		protected virtual void OnDestroy()
		{
			_live.Remove(this);
		}
	}
}
