namespace ValnoNor.Games.Dreaming
{
	/// <summary>
	/// Kinds of dream sticker, by the sticker's type in the config.
	/// </summary>
	public static class DreamObjectType
	{
		public const int DECORATION_LARGE = 0;
		public const int CHARACTER = 1;
		public const int DECORATION_MEDIUM = 2;
	}
}
