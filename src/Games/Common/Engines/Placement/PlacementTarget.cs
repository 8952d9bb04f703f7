/*
 * Animated sprite that can be pressed. A mouse down raises OnPress with MOUSE_DOWN unless isActive
 * is false. Value falls back to the current sprite's name when nothing was assigned before Start.
 */
using UnityEngine;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.Common.Engines.Placement
{
	public class PlacementTarget : AnimatedSprite
	{
		public delegate void MouseDownDelegate(PlacementTarget target, string eventType);
		public event MouseDownDelegate OnPress;

		public const string MOUSE_DOWN = "MouseDown";
		
		public int position;
		
		protected string _value = string.Empty;
		protected bool _isActive = true;
		
		public PlacementTarget()
		{
		}
		
		protected override void Start()
		{
			base.Start();
			
			// A Value assigned before Start is kept, and only the empty default is replaced by the
			// sprite name.
			if(_value == string.Empty)
			{
				Value = _tk2dSprite.CurrentSprite.name;

				print("PlacementTarget SPRITE NAME >>>> Value "+Value);
			}
		}
		
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
		
		public bool isActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}
		
		protected virtual void OnMouseDown()
		{
			log("OnMouseDown " + name + ", isActive: " + isActive);
			
			// An inactive target still logs the press but notifies no one.
			if(!isActive)
				return;
			
			if(OnPress != null)
			{
				OnPress(this, MOUSE_DOWN);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			OnPress = null;
		}
	}
}
