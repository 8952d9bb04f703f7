/*
 * Plain base view whose Start only runs the base start.
 */
using UnityEngine;

using ValnoNor.Base;

namespace ValnoNor.Games.Common
{
	public class Game : SB_BaseView 
	{
		public Game()
		{
		}
		
		protected override void Start ()
		{
			base.Start();
		}
	}
}
