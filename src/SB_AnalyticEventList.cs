namespace ValnoNor
{
	/// <summary>
	/// The names analytics events use.
	/// </summary>
	public static class SB_AnalyticEventList
	{
		/// <summary>
		/// Game keys, indexed by game id.
		/// </summary>
		public static string[] GAMEIDS = { "SameBread", "DanceMat", "ToyTidy", "StarSymphony", "TeethClean", "Dreaming" };
	}
}
