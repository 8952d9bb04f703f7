// Stand-in for the third-party ScreenshotManager script (not its code): Save captures the screen through the engine
// stand-in into persistentDataPath, each picture in a file of its own, and then raises ScreenshotFinishedSaving with
// the file's path.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
	public static event Action<string> ScreenshotFinishedSaving;

	public static IEnumerator Save(string fileName, string albumName = "MyScreenshots", bool callback = false)
	{
		yield return new WaitForEndOfFrame();
		string stem = Path.Combine(Application.persistentDataPath, albumName + "_" + fileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
		string path = stem + ".png";
		for (int n = 2; File.Exists(path); n++) path = stem + "_" + n + ".png";
		Application.CaptureScreenshot(path);
		if (callback && ScreenshotFinishedSaving != null) ScreenshotFinishedSaving(path);
	}
}
