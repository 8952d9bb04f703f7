using System.Collections.Generic;

using ValnoNor.Games.Common;

namespace ValnoNor.Games.DanceMat
{
	/// <summary>
	/// Help popup that plays the game's tutorial screens.
	/// </summary>
	public class DanceMatHelp : Help
	{
		protected override void Start()
		{
			base.Start();
			_tutorialScreens = new List<string>(new string[]{"Tutorial1"});
		}

		public override void SwitchTutorialSection()
		{
			base.SwitchTutorialSection();
			_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
		}
	}
}
