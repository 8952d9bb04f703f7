/*
 * Intro view that plays its Intro state and, as soon as the intro completes, plays Outro.
 */
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Games.Common
{
	public class Intro : SB_BaseView
	{
		public Intro()
		{
		}
		
		protected override void Start()
		{
			_animationStates = new System.Collections.Generic.List<string>(new string[] { "Intro", "Outro"	});
			base.Start();
		}
		
		protected override void UpdateIntroComplete ()
		{
			PlayOutro("Outro");
			
		}
	}
}
