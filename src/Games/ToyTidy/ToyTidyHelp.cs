using System.Collections.Generic;

using ValnoNor.Games.Common;

namespace ValnoNor.Games.ToyTidy
{
	/// <summary>
	/// Help popup that plays the game's tutorial screens.
	/// </summary>
	public class ToyTidyHelp : Help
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
