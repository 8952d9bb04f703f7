namespace ValnoNor.Popups
{
	/// <summary>
	/// The popups a scene can show.
	/// </summary>
	public static class SB_PopupType
	{
		public const int PARENTS_GATE = 0;
		public const int PARENTS_GATE_DELETE = 1;
		public const int CONFIRM_DELETE = 2;
		public const int PAUSE = 3;
		public const int GAME_HELP = 4;
		public const int CONFIRM_QUIT = 6;
		public const int CAMERA = 7;
	}
}
