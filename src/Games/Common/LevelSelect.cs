/*
 * Level select built on DifficultySelect. It clones the CarouselItem template three times, names
 * the clones button_0 to button_2 with sprites gui/select_1 to gui/select_3, and hands them to the
 * carousel. On a release it parses the index from the button name and raises ButtonPressed before
 * playing the outro.
 */
using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Controls;
using ValnoNor.Sound;

namespace ValnoNor.Games.Common
{
	public class LevelSelect : DifficultySelect
	{
		public int level_selection;

		public delegate void ButtonPressedEvent( int levelChoice);
		public event ButtonPressedEvent ButtonPressed;

		public const string LEVEL_SELECTED = "level_selected";

		private SB_BaseCarousel _carousel;

		private SB_Button _itemPrefab;

		private List<GameObject> _levels = new List<GameObject>();

		public LevelSelect ()
		{
		}

		protected override void Start ()
		{
			_animationStates = new System.Collections.Generic.List<string>(new string[] { "Intro", "Outro"});
			base.Start ();

			_carousel = transform.Find("panel/carousel").GetComponent<SB_BaseCarousel>();
			_itemPrefab = transform.Find("CarouselItem").GetComponent<SB_Button>();

			// create the items dynamically

			for(int i=0;i<3;i++)
			{
				// Only the clones are added to _levels, so the template itself is never passed to
				// the carousel.
				GameObject item = (GameObject)Instantiate( _itemPrefab.gameObject);
				SB_Button btn = item.GetComponent<SB_Button>();
				tk2dSprite image = item.transform.Find("Sprite").GetComponent<tk2dSprite>();
				btn.name = "button_" + i;
				// set the image - get this from 0
				image.SetSprite("gui/select_" + (i+1));
				_levels.Add( btn.gameObject );
				print("setup carousel button = button_" + i);
				//subscribe to the release handler
				btn.OnRelease += HandleOnRelease;
			}
			print("setup carousel");
			_carousel.SetupItems( _levels );
			print("carousel setup");
		}

		void HandleOnRelease (SB_Button btn, string eventType)
		{
			// Skips the seven characters of button_, so button_2 gives 2. The value is the
			// zero-based index, one less than the sprite number.
			int lvlChoice = int.Parse(btn.name.Substring(7, btn.name.Length - 7));

			Debug.Log("level selected: " + lvlChoice);
				
			// With no ButtonPressed subscriber, the outro is not played either.
			if (ButtonPressed != null)
			{
				ButtonPressed(lvlChoice);
				PlayOutro ("Outro");
			}
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			print ("btn " + btn.name);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}	
	}
}
