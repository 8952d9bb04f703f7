using System.Collections.Generic;
using ValnoNor.Games.Common;

namespace ValnoNor.Games.Dreaming
{
	/// <summary>
	/// Help popup that plays the prefab's tutorial screens in turn.
	/// </summary>
	public class DreamingHelp : Help
	{
		protected override void Start()
		{
			base.Start();
			_tutorialScreens = new List<string>(new string[]{"Tutorial1", "Tutorial2"});
		}

		protected override void UpdateTutorial()
		{
			base.UpdateTutorial();
			if(_animationController.HasPlayed(_tutorialScreens[_currentTutorial]))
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
