/*
 * Animated sprite for a placeable dream object: SetAnimName gives it an animation prefix, and
 * states map to that prefix plus /Idle or /Animate. When placed, a standing object above the
 * ground drops its parent holder under gravity until it lands, then animates; other types animate
 * at once. While idle, a millisecond timer switches to the animate loop after a random timeout,
 * and DataString writes the holder's transform as text.
 */
using ValnoNor.Base;
using ValnoNor.Games.Common.Sprites;
using UnityEngine;
using System.Globalization;

namespace ValnoNor.Games.Dreaming
{
	public class DreamObject : AnimatedSprite
	{
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_ANIMATE = "stateAnimate";
		public const string STATE_DRAGGING = "stateDragging";

		public const int TYPE_GROUND = 0;
		public const int TYPE_STANDING = 1;
		public const int TYPE_FLYING = 2;

		public int objectId;
		public int objectType;

		private float _groundlevel;
		private bool _falling;

		private string sprite_name = string.Empty;
		private string sprite_idle = "/Idle";
		private string sprite_animate = "/Animate";

		public bool floating;

		protected float _timeoutCounter = 0f;

		/// <summary>
		/// Fall acceleration in units per second squared; speed is capped at _maxFallSpeed.
		/// </summary>
		private float _gravity = 150;
		private float _maxFallSpeed = 300;
		private float _fallspeed;

		public float MinIdleTimeout = 2500;
		public float MaxIdleTimeout = 5000;
		protected float _timeoutMax = 3000f;

		public void SetAnimName(string animName)
		{
			sprite_name = animName;	
			SetState(STATE_IDLE);
			warn("OBJECT "+sprite_name);
		}

		public override void SetState(string state)
		{
			// Nothing plays until SetAnimName has given an animation prefix.
			if (_spriteAnimator != null && sprite_name != string.Empty)
			{
				if (state == STATE_IDLE)
				{
					_spriteAnimator.Play(sprite_name + sprite_idle);
				}
				else if (state == STATE_ANIMATE)
				{
					_spriteAnimator.Play(sprite_name + sprite_animate);
				}
				else if (state == STATE_DRAGGING)
				{
					// Dragging reuses the idle loop.
					_spriteAnimator.Play(sprite_name + sprite_idle);
				}
			}

			base.SetState(state);
		}

		public float GetHeight()
		{
			return _tk2dSprite.GetBounds().size.y;
		}

		public void PickUp()
		{
			// Stops any fall in progress while the object is held.
			_falling = false;
		}

		public void Placed(float groundlevel)
		{
			_falling = false;

			_groundlevel = groundlevel;

			// Only standing objects fall; ground and flying types animate where they are put.
			if (objectType == TYPE_STANDING)
			{
				if (gameObject.transform.position.y > _groundlevel)
				{
					_fallspeed = 0;
					_falling = true;
				}
				else
				{
					PlayAnim();
				}
			}
			else
			{
				PlayAnim();
			}
		}

		public void PlayAnim()
		{
			SetState(STATE_ANIMATE);
		}

		protected override void Update()
		{
			base.Update();

			// floating pauses the fall without clearing _falling.
			if (!floating && _falling)
			{
				// With gravity 150 and a cap of 300, speed reaches the cap after two seconds of
				// falling.
				_fallspeed += _gravity * Time.deltaTime;

				if (_fallspeed > _maxFallSpeed)
				{
					_fallspeed = _maxFallSpeed;
				}

				GameObject holder = gameObject.transform.parent.gameObject;
				holder.transform.position = new Vector3(holder.transform.position.x, holder.transform.position.y - _fallspeed * Time.deltaTime, holder.transform.position.z);

				// Landing snaps the holder exactly to ground level, removing any overshoot from
				// the last frame, then starts the animate loop.
				if (holder.transform.position.y <= _groundlevel)
				{
					holder.transform.position = new Vector3(holder.transform.position.x, _groundlevel, holder.transform.position.z);
					_fallspeed = 0;
					_falling = false;
					PlayAnim();
				}
			}

		}

		protected override void UpdateIdle()
		{
			_timeoutCounter += Time.deltaTime * 1000;
			if (_timeoutCounter > _timeoutMax)
			{
				_timeoutCounter = 0f;

				// Only an idle object moves on to the animate loop; in other states the timer just
				// re-rolls.
				if (_state == STATE_IDLE)
				{
					SetState(STATE_ANIMATE);
				}

				// Timeout falls between 2500 and 5000 ms; the first one is 3000.
				_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0f, MaxIdleTimeout - MinIdleTimeout);
			}
		}

		/// <summary>
		/// Comma list of id, then parent local position and scale, x y z each, with '.' decimals on any device.
		/// </summary>
		public string DataString()
		{
			// Example: id 3 with the holder at (1.5, -2, 0) and scale 1 gives 3,1.5,-2,0,1,1,1.
			GameObject holder = gameObject.transform.parent.gameObject;
			return objectId + "," + holder.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + holder.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + holder.transform.localPosition.z.ToString(CultureInfo.InvariantCulture) + "," + holder.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + holder.transform.localScale.y.ToString(CultureInfo.InvariantCulture) + "," + holder.transform.localScale.z.ToString(CultureInfo.InvariantCulture);
		}

		override protected void OnDestroy()
		{
			warn("REMOVED PARK ANIM OBJECT " + sprite_name);
			base.OnDestroy();
			warn("FINISH PARK REMOVE");
		}
	}
}
