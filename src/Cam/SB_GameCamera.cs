namespace ValnoNor.Cam
{
	/// <summary>
	/// The game camera's settings.
	/// </summary>
	public static class SB_GameCamera
	{
		/// <summary>
		/// The zoom the layouts were made at; with the camera at this zoom, sizes are used as they are.
		/// </summary>
		public static float defaultZoom = 1f;
	}
}
