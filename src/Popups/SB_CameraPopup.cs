/*
 * Streams the first listed camera while the popup is open. Releasing take_btn copies the current
 * frame into a PNG file and into the current profile's picture, then closes the popup.
 */
using UnityEngine;
using System.IO;

using ValnoNor.Base;
using ValnoNor.Cam;
using ValnoNor.Controls;
using ValnoNor.User;

namespace ValnoNor.Popups
{
	/// <summary>
	/// Shows the camera; take_btn keeps the picture as the current profile's photo, stored where
	/// SB_CameraImage.LoadImage("custom" + profileId) finds it, and sends "photoSaved".
	/// </summary>
	public class SB_CameraPopup : SB_BasePopup
	{
		private WebCamTexture _camera;

		protected override void Start()
		{
			base.Start();
			// 100 and 160 are the requested width and height; the shot later uses the texture's
			// actual width and height.
			_camera = new WebCamTexture(WebCamTexture.devices[0].name, 100, 160);
			_camera.Play();
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType != SB_Button.MOUSE_UP || btn.name != "take_btn") return;

			Texture2D photo = new Texture2D(_camera.width, _camera.height);
			photo.SetPixels(_camera.GetPixels());
			photo.Apply();
			_camera.Stop();

			SB_ProfileVO profile = SB_UserProfileManager.instance.CurrentProfile;
			File.WriteAllBytes(SB_CameraImage.ImagePath("custom" + profile.profileId), photo.EncodeToPNG());
			profile.customProfilePic = photo;

			SendPopupEvent("photoSaved");
			PlayOutro("Outro");
		}

		protected override void OnDestroy()
		{
			// Stops the feed when the popup goes without a photo being taken.
			if (_camera != null) _camera.Stop();
			base.OnDestroy();
		}
	}
}
