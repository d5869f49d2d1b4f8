/*
 * Shares content through Android's system share chooser by building an ACTION_SEND intent over
 * Unity's Java bridge. Stuff starts a coroutine that removes any old screenshot, captures a new
 * one and waits until the file appears and one frame end passes. It then hands the file's path to
 * ShareImage. ShareText sends fixed text the same way, and both share paths start a "Share Via"
 * chooser from the current Unity activity.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace com.syvefen.fra.utils
{
	public class AndroidShare : MonoBehaviour
	{
		public void Stuff ()
		{
			StartCoroutine (CaptureAndShare ());
		}

		private IEnumerator CaptureAndShare ()
		{
			// The path matches the name given to CaptureScreenshot, which Unity stores under
			// persistentDataPath. Deleting the old file first keeps the wait loop below from
			// ending on a screenshot left over from an earlier share.
			string path = Application.persistentDataPath + "/" + "Screenshot.png";
			if (File.Exists (path)) {
				File.Delete (path);
			}
			// The capture is written asynchronously, so wait until the file exists before the share
			// below checks for it.
			Application.CaptureScreenshot ("Screenshot.png");
			while (!File.Exists (path)) {
				yield return null;
			}
			yield return new WaitForEndOfFrame ();
		
			AndroidShare.ShareImage (path, "Subject", "Titlez", "Message,yo");
		}

		public void ShareText ()
		{
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			// Intent setters return the intent itself, hence Call<AndroidJavaObject>, and the
			// returned object is discarded.
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject> ("setType", "text/plain");
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), "Text Sharing Subject");
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TITLE"), "Text Sharing Title");
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "Text Sharing Android Demo");
		
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		
			AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Via");
			currentActivity.Call ("startActivity", chooser);
		}

		public static void ShareImage (string imageFileName, string subject, string title, string message)
		{
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject> ("setType", "image/*");
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TITLE"), title);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), message);
		
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject fileObject = new AndroidJavaObject ("java.io.File", imageFileName);
			// Uri.fromFile turns the path into a file URI for the EXTRA_STREAM attachment.
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("fromFile", fileObject);
		
			bool fileExist = fileObject.Call<bool> ("exists");
		
			Debug.Log ("File exist : " + fileExist);
			// If the file is missing, the chooser still opens and shares only the subject, title
			// and text extras.
			if (fileExist) {
				intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
			}
		
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		
			AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Via");
			currentActivity.Call ("startActivity", chooser);
		}
	}
}
