using ValnoNor.Data;

namespace ValnoNor.Games.Common.VO
{
	/// <summary>
	/// A profile's progress in one game.
	/// </summary>
	public class GameDataVO
	{
		public int id;
		public string name = string.Empty;
		public bool hasBeenPlayed = false;
		public int sessionSecsPlayed = 0;
		public int numberOfPlays = 0;
		public int totalSecsPlayed = 0;
		/// <summary>
		/// The highest level open, counting from 0.
		/// </summary>
		public int skillLevel = 0;
		/// <summary>
		/// A level was won that opens the next; the level menu shows it opening once.
		/// </summary>
		public bool unlockRequired = false;
		/// <summary>
		/// What the child made in the game, kept as text by key.
		/// </summary>
		public KeyValueObject userContent = new KeyValueObject();

		public override string ToString()
		{
			return "GameDataVO id:" + id + " name:" + name + " played:" + hasBeenPlayed + " plays:" + numberOfPlays + " secs:" + totalSecsPlayed + " skillLevel:" + skillLevel + " unlockRequired:" + unlockRequired;
		}
	}
}
