namespace ValnoNor.Stickers
{
	/// <summary>
	/// A dream's background: its sprite collection, and the band of the screen (fractions of its height from the
	/// bottom) where stickers stand, with their scale at the top and bottom of that band. A floating dream has
	/// no band.
	/// </summary>
	public class BackgroundDataVO
	{
		public string name = string.Empty;
		public float regionTop;
		public float regionBottom;
		public float scaleMin = 1f;
		public float scaleMax = 1f;

		public override string ToString()
		{
			return "BackgroundDataVO name:" + name + " regionTop:" + regionTop + " regionBottom:" + regionBottom + " scaleMin:" + scaleMin + " scaleMax:" + scaleMax;
		}
	}
}
