using UnityEngine;

using ValnoNor.Games.Common.VO;

namespace ValnoNor.User
{
	/// <summary>
	/// One of the three children's profiles; an unused one has an empty name.
	/// </summary>
	public class SB_ProfileVO
	{
		/// <summary>
		/// The start of every sticker list: it matches no sticker, and keeps the list readable as numbers.
		/// </summary>
		public const string NO_STICKERS = "-1";

		public int profileId;
		public string name = string.Empty;
		/// <summary>
		/// A picture sprite, "custom" for the photo, or empty.
		/// </summary>
		public string avatarId = string.Empty;
		/// <summary>
		/// Sticker ids, comma separated.
		/// </summary>
		public string collectedStickers = NO_STICKERS;
		public GameDataVO[] gameData;
		public Texture customProfilePic;

		public SB_ProfileVO(int profileId)
		{
			this.profileId = profileId;
			gameData = new GameDataVO[SB_Globals.GAME_ORDER.Length];
			for (int i = 0; i < gameData.Length; i++)
			{
				gameData[i] = new GameDataVO();
				gameData[i].id = i;
				gameData[i].name = SB_Globals.GAME_ORDER[i];
			}
		}
	}
}
