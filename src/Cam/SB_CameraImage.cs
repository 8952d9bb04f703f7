using UnityEngine;
using System.IO;

namespace ValnoNor.Cam
{
	/// <summary>
	/// Shows a stored photo on its object's renderer. Photos are PNG files under persistentDataPath, by key.
	/// </summary>
	public class SB_CameraImage : MonoBehaviour
	{
		private int _width;
		private int _height;

		public static string ImagePath(string key)
		{
			return Path.Combine(Application.persistentDataPath, key + ".png");
		}

		/// <summary>
		/// The stored photo of that key, or null when there is none.
		/// </summary>
		public static Texture2D ReadImage(string key)
		{
			string path = ImagePath(key);
			if (!File.Exists(path)) return null;
			Texture2D image = new Texture2D(2, 2);
			image.LoadImage(File.ReadAllBytes(path));
			return image;
		}

		public void SetupImageLoader(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public void LoadImage(string key)
		{
			Texture2D image = ReadImage(key);
			if (image == null)
			{
				Debug.LogWarning("SB_CameraImage: no photo " + key);
				return;
			}
			renderer.material.mainTexture = image;
		}
	}
}
