namespace ValnoNor.Stickers
{
	/// <summary>
	/// A sticker a game awards: its sprite name, its animation prefix, and how it stands in a dream (0 on the
	/// ground, 1 standing, 2 flying).
	/// </summary>
	public class StickerDataVO
	{
		public int id;
		public string name = string.Empty;
		public string anim = string.Empty;
		public int type;
		public bool enabled = true;
		/// <summary>
		/// The current profile has it.
		/// </summary>
		public bool collected;

		public override string ToString()
		{
			return "StickerDataVO id:" + id + " name:" + name + " anim:" + anim + " type:" + type + " enabled:" + enabled + " collected:" + collected;
		}
	}
}
