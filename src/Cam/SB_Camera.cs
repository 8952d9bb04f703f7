using UnityEngine;

namespace ValnoNor.Cam
{
	/// <summary>
	/// The device's camera.
	/// </summary>
	public static class SB_Camera
	{
		public static bool CameraExists()
		{
			return WebCamTexture.devices.Length > 0;
		}
	}
}
