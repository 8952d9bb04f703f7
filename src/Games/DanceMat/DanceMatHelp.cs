using System.Collections.Generic;
using ValnoNor.Games.Common;

namespace ValnoNor.Games.DanceMat
{
	/// <summary>
	/// Help popup that plays the dance mat tutorial screen until it is closed.
	/// </summary>
	public class DanceMatHelp : Help
	{
		protected override void Start()
		{
			_tutorialScreens = new List<string>(new string[]{"Tutorial1"});
			base.Start();
		}

		public override void SwitchTutorialSection()
		{
			base.SwitchTutorialSection();
			_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
		}
	}
}
