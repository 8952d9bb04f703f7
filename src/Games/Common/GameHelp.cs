using System.Collections.Generic;

namespace ValnoNor.Games.Common
{
	/// <summary>
	/// Help popup of a game with no narrated help: plays the prefab's tutorial screens in turn, the first again after
	/// the last.
	/// </summary>
	public class GameHelp : Help
	{
		public string[] tutorialScreens = { "Tutorial1" };

		protected override void Start()
		{
			_tutorialScreens = new List<string>(tutorialScreens);
			base.Start();
		}

		protected override void UpdateTutorial()
		{
			base.UpdateTutorial();
			if (_animationController.HasPlayed(_tutorialScreens[_currentTutorial]))
			{
				PlayNextTutorial();
			}
		}

		public override void SwitchTutorialSection()
		{
			base.SwitchTutorialSection();
			_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
		}
	}
}
