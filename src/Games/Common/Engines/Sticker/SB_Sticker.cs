using UnityEngine;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.Common.Engines.Sticker
{
	/// <summary>
	/// Draggable sticker that falls to the upper boundary on release, scales with height while
	/// dragged and sets depth from its y position.
	/// </summary>
	public class SB_Sticker : AnimatedSprite
	{
		public delegate void OnStickerPlacedEvent( SB_Sticker stickerReference );
		public event OnStickerPlacedEvent OnStickerPlaced;
		
		public delegate void OnStickerRemovedEvent( SB_Sticker stickerReference );
		public event OnStickerRemovedEvent OnStickerRemoved;
		
		public delegate void OnStickerMovedEvent( SB_Sticker stickerReference );
		public event OnStickerMovedEvent OnStickerMoved;
		
		public delegate void OnStickerSelectedEvent( SB_Sticker stickerReference );
		public event OnStickerSelectedEvent OnStickerSelected;
		
		public string sprite_name = "Donkey";
		public string sprite_idle = "/Idle";
		public string sprite_animate = "/Animate";
		
		public const string STATE_DRAGGING = "stateDragging";
		public const string STATE_PLACING = "statePlacing";
		
		public const int BACKGROUND_STICKER = 0;
		public const int NORMAL_STICKER = 1;
		public const int FLOATING_STICKER = 2;
		
		private bool _usesGravity = true;
		/// <summary>
		/// In tk2d screen units per second squared.
		/// </summary>
		private float _gravity = 160;
		private float _scale = 1;
		private Vector3 _velocity = new Vector3();
		
		private float _animationTimer = 10;
		private float _animationMaxWait = 30;
		private float _animationMinWait = 10;
		
		private float _halfScreenWidth, _halfScreenHeight;
		private float _unityToTK2DScaleX, _unityToTK2DScaleY;
		
		private BoxCollider2D _collider;
		
		private int _stickerType = NORMAL_STICKER;
		private Vector3 _position;
		/// <summary>
		/// Boundaries are fractions of screen height; below the lower one a sticker is removed, and
		/// it falls until it reaches the upper one.
		/// </summary>
		private float _upperBoundary = 0.6f;
		private float _lowerBoundary = 0.25f;
		private float _scalingSpace;
		private float _lowerBoundarySize;
		private float _upperBoundarySize;
		private float _minimumStickerScale = 0.5f;
		/// <summary>
		/// Range added to the minimum scale: 0.5 + 0.5 gives a maximum scale of 1.
		/// </summary>
		private float _stickerScaleFactor = 0.5f;
		private float _stickerScalingRatio;
		
		private bool _startDraggingOnLoad = false;
		private bool _startFunctionCalled = false;
		
		public float upper_boundary
		{
			get{ return _upperBoundary; }
			set{ _upperBoundary = value; }
		}
		
		public float lower_boundary
		{
			get{ return _lowerBoundary; }
			set{ _lowerBoundary = value; }
		}
		
		public float scale_factor
		{
			get{ return _stickerScaleFactor; }
			set{ _stickerScaleFactor = value; }
		}
		
		public void SetParentTransform(GameObject parent)
		{
			transform.parent = parent.transform;
		}
		// Use this for initialization
		protected override void Start () 
		{
			// call base start - NOTE: this is needed to make SB_Base set up the animation controller for animating
			base.Start();
			// reference the collider on this object
			_collider = GetComponent<BoxCollider2D>();
			
			// store the start position
			_position = transform.position;
			
			PlaySticker();
			
			//if _startDraggingOnLoad is true then start the sticker off in a draging state
			//allows for scene transitions to start a sticker off in order to make it seamless
			if (_startDraggingOnLoad)
			{
				// Started from a transition so the sticker stays on the finger without a flicker
				// of idle.
				SetState (STATE_DRAGGING);
			}
			
			_startFunctionCalled = true;
			
			// Ratio of pixels to tk2d units, used to turn mouse pixels into world coordinates.
			_unityToTK2DScaleX = Screen.width / tk2dCamera.Instance.ScreenExtents.size.x ;
			_unityToTK2DScaleY = Screen.height / tk2dCamera.Instance.ScreenExtents.size.y;
			
			_halfScreenWidth = tk2dCamera.Instance.ScreenExtents.size.x / 2;
			_halfScreenHeight = tk2dCamera.Instance.ScreenExtents.size.y / 2;
			
			// Replaces the callback set by AnimatedSprite.Start, so finishing an animation returns
			// to idle play rather than setting the idle state.
			_spriteAnimator.AnimationCompleted = OnAnimationComplete;
			
			UpdateStickerSettings();
			UpdateStickerCollider();
		}
		
		public void SetStickerType(int item_type)
		{
			// Out-of-range types fall back to a normal sticker.
			if (item_type >= BACKGROUND_STICKER && item_type <= FLOATING_STICKER)
			{
				_stickerType = item_type;
			}
			else
			{
				warn ("item type not valid, setting to normal value");
				_stickerType = NORMAL_STICKER;
			}
			
			UpdateStickerSettings();
		}
		
		public void SetRegion(float lower_boundary, float upper_boundary)
		{
			// Clamps both to 0 to 1 with lower not above upper; for example (0.7, 0.4) becomes
			// (0.7, 0.7).
			if (lower_boundary < 0)
				lower_boundary = 0;
			if (upper_boundary > 1)
				upper_boundary = 1;
			if (upper_boundary < lower_boundary)
				upper_boundary = lower_boundary;
			if (lower_boundary > upper_boundary)
				lower_boundary = upper_boundary;
			_lowerBoundary = lower_boundary;
			_upperBoundary = upper_boundary;
			
			UpdateStickerSettings();
		}
		
		public void SetScale(float min_scale, float max_scale)
		{
			if (min_scale < 0)
				min_scale = 0;
			if (max_scale > 1)
				max_scale = 1;
			if (max_scale < min_scale)
				max_scale = min_scale;
			if (min_scale > max_scale)
				min_scale = max_scale;
			_minimumStickerScale = min_scale;
			// For example min 0.3 and max 0.8 give a factor of 0.5.
			_stickerScaleFactor = max_scale - min_scale;
			
			UpdateStickerSettings();
		}

		private void UpdateStickerSettings()
		{
			_lowerBoundarySize = Screen.height * _lowerBoundary;
			_upperBoundarySize = Screen.height - (Screen.height * (_upperBoundary));
			// Equals upper minus lower; defaults give 0.35 and a ratio of 0.5 / 0.35, about 1.43.
			// Equal boundaries make this zero and the ratio infinite.
			_scalingSpace = 1f - (_lowerBoundary + (1f - _upperBoundary));
			_stickerScalingRatio = _stickerScaleFactor / _scalingSpace;
		}
		
		/// <summary>
		/// Plays the sticker animation.
		/// </summary>
		public void PlaySticker()
		{
			_spriteAnimator.Play(sprite_name + sprite_idle);
			UpdateStickerCollider();
		}

		public void SetSticker( string sticker_name )
		{
			sprite_name = sticker_name;
		}
		
		// Update is called once per frame
		protected override void Update () 
		{
			// Update for SB_Base - since ths derives from it
			base.Update ();
			
			switch(_state)
			{
				//dragging the object with the mouse (or finger on touch)
			case STATE_DRAGGING:
				UpdateDragging();
				break;
				
				//the sticker is being released and falling with gravity to the next closest 'wall' either the floor or the top of the boundary
			case STATE_PLACING:
				UpdatePlacing();
				break;
				
				//the sticker is released and this is its normal state - nothing is done here really but it does another random idle animation every once in a while, looks more lifelike that way
			case STATE_IDLE:
				UpdateIdle();
				break;
			}
		}
		
		/// <summary>
		/// This is set to make the sticker permenantly stuck to a finger preventing it being placed
		/// </summary>
		public void StartDraggingOnLoad()
		{
			// if we've not run the Start function then setting the member variable wont be enough to stop
			//Update refreshing the state
			if (!_startFunctionCalled )
			{
				// Before Start runs, AnimatedSprite.Start would reset the state to idle, so the
				// request is stored and applied there.
				_startDraggingOnLoad = true;
			}
			else
			{
				SetState (STATE_DRAGGING);
			}
		}
		
		public void ReleaseSticker()
		{
			// Dropping a sticker low enough removes it rather than placing it.
			if (CheckRemove() == true)
			{
				if (OnStickerRemoved != null)
				{
					OnStickerRemoved( this );
				}
			}
			else
			{
				SetState( STATE_PLACING );
				//update the z position
				PositionSticker();
				UpdateStickerCollider();
			}
		}
		
		private bool CheckRemove()
		{
			// Compares the offset position with a boundary measured from the bottom of the screen.
			if ((transform.position.y + _halfScreenHeight) < (tk2dCamera.Instance.ScreenExtents.size.y * _lowerBoundary))
			{
				return true;
			}
			return false;
		}
		
		public void MoveSticker()
		{
			// update obj position
			PositionSticker();
			
			// update scale
			ScaleSticker();
			
			UpdateStickerCollider();
			
			if (OnStickerMoved != null)
			{
				OnStickerMoved( this );
			}
		}

		void OnMouseDown()
		{
			SetState(STATE_DRAGGING);
			if ( OnStickerSelected != null)
			{
				OnStickerSelected( this );
			}
		}
		
		void OnMouseUp()
		{
			ReleaseSticker();
		}
		
		void OnMouseDrag()
		{
			MoveSticker();
		}
		
		/// <summary>
		/// This is the state that the object is in when it is released. 
		/// </summary>
		private void UpdateIdle()
		{
			// Play an idle animation whilst its sat there - looks  more lifelike
			_animationTimer -= Time.deltaTime;
			// Waits a random 10 to 30 seconds between extra animations.
			if ( _animationTimer <= 0 )
			{
				_animationTimer = Random.Range(_animationMinWait, _animationMaxWait);
				
				_spriteAnimator.Play(sprite_name + sprite_animate);
			}
		}

		/// <summary>
		/// Handles plaing the idle animation on complete
		/// </summary>
		private void OnAnimationComplete( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
		{
			_spriteAnimator.Play(sprite_name + sprite_idle);
		}
		
		/// <summary>
		/// This is the state the object is in when the object is being released and placed
		/// This fudnction checks if an object should be placed. It is placed when it has a y position of less than the boundary from the top (upperBoundary)
		/// 
		/// </summary>
		private void UpdatePlacing()
		{
			if (CheckAirborne() == true)
			{
				UpdateGravity();
			}
			else
			{
				SetState(STATE_IDLE);
				if ( OnStickerPlaced != null)
				{
					OnStickerPlaced( this );
				}
			}
			UpdateStickerCollider();
		}
		
		/// <summary>
		/// Checks if the object is airborne - using _position.y would not consider the half height of the sprite
		/// </summary>
		/// <returns><c>true</c>, if airborne was checked, <c>false</c> otherwise.</returns>
		private bool CheckAirborne()
		{
			// Floating stickers never fall, so they are placed at once where dropped.
			if ( _stickerType != FLOATING_STICKER)
			{
				if ((transform.position.y + _halfScreenHeight) > (tk2dCamera.Instance.ScreenExtents.size.y * _upperBoundary))
				{
					return true;
				}
				return false;
			}
			return false;
		}
		
		// state update functions
		private void UpdateGravity()
		{
			Vector3 newPosition = transform.position;
			
			// Recalculate velocity
			_velocity.y -= _gravity * Time.deltaTime;
			
			// Work out the new position
			newPosition.y += _velocity.y * Time.deltaTime;
			
			float floor = tk2dCamera.Instance.ScreenExtents.size.y * _upperBoundary;
			float bottom = newPosition.y + _halfScreenHeight;
			// Stops accumulating speed once below the floor; the position is not snapped back, and
			// UpdatePlacing settles it next frame.
			if (bottom <= floor)
			{
				_velocity.y = 0;
			}
			
			transform.position = newPosition;
		}
		
		private void UpdateDragging()
		{
			Vector3 newPosition = transform.position;
			// Mouse pixels to tk2d units, shifted so the screen centre is the origin.
			float x = Input.mousePosition.x / _unityToTK2DScaleX - _halfScreenWidth;
			float y = Input.mousePosition.y / _unityToTK2DScaleY - _halfScreenHeight;
			
			newPosition.x = x;
			newPosition.y = y;
			
			transform.position = newPosition;
		}
		
		/// <summary>
		/// Positions the items on the Z axis depending on where they are on the Y
		/// is stable as long as position is not animated
		/// </summary>
		private void PositionSticker()
		{
			Vector3 newPosition = transform.position;
			float zPosition;
			
			if(_stickerType == BACKGROUND_STICKER)
			{
				// set Z to be behind this screen
				zPosition = 1;
			}
			else
			{
				// Higher stickers get a larger z and so sit further back.
				zPosition = (1f / (tk2dCamera.Instance.ScreenExtents.height)) * transform.position.y;
			}
			
			newPosition.z = zPosition;
			transform.position = newPosition;
		}
		
		private void UpdateStickerCollider()
		{
			if( _tk2dSprite != null)
			{
				Bounds b = _tk2dSprite.GetUntrimmedBounds();
				
				// if the collider doesn't exist, don't update it
				if(_collider == null)
					return;
				
				_collider.size = new Vector2(b.size.x, b.size.y);
				_collider.center = new Vector2(b.center.x, b.center.y);
			}
		}
		
		/// <summary>
		/// Handles the scaling of the object
		/// The mouse y position and screen height are used to create a ratio between the boundaries.
		/// a position near the bottom of the screen will have a larger scale
		/// and a position near the top of the screen will have a smaller scale
		/// </summary>
		private void ScaleSticker()
		{
			float maxScale = _minimumStickerScale + _stickerScaleFactor;
			if ( _stickerType == FLOATING_STICKER)
			{
				// Floating stickers always use the maximum scale.
				_spriteAnimator.Sprite.scale = new Vector3(maxScale, maxScale, 1);
			}
			else
			{
				Vector3 scale = _spriteAnimator.Sprite.scale;
				// Mouse height from 0 at the bottom to 1 at the top. With defaults, halfway (0.5)
				// gives 0.5 - 0.25 × 1.43, about 0.14, plus 0.5, about 0.64.
				float mousePosAsFraction = (1f /Screen.height) * Input.mousePosition.y;
				float maxMinusNormalise = _stickerScaleFactor - ((mousePosAsFraction - _lowerBoundary) * _stickerScalingRatio);
				float scaleFactor = _minimumStickerScale + maxMinusNormalise;
				// If sticker resides below the lower boundary keep max scale.
				if ( mousePosAsFraction <= _lowerBoundary)
				{
					scale.z = maxScale;
				}
				// If sticker resides above the upper boundary keep min scale.
				else if(mousePosAsFraction >= _upperBoundary)
				{
					scale.z = _minimumStickerScale;
				}
				//  If sticker resides between boundaries then the scale factor has been found, use this to grow/shrink sticker
				else
				{
					scale.z = scaleFactor;
				}

				_spriteAnimator.Sprite.scale =  new Vector3(scale.z, scale.z, 1);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			OnStickerPlaced = null;
			OnStickerRemoved = null;
			OnStickerMoved = null;
			OnStickerSelected = null;
		}
	}
}
