namespace ValnoNor
{
	/// <summary>
	/// The store a build is made for; the number is sent to the promo page.
	/// </summary>
	public enum SB_BuildPlatforms
	{
		iTunes = 0,
		GooglePlay = 1,
		Amazon = 2,
		Samsung = 3
	}
}
