/*
 * Opens Android's share chooser from Unity by building an ACTION_SEND Intent through the Java
 * bridge and starting it on the current Unity activity. ShareText sends plain text and adds the
 * subject, title and text extras only when each one is non-null. ShareImage always sets all three
 * extras and attaches the file as EXTRA_STREAM only when it exists on disk. Both methods set the
 * player account's CurrentlySharingSocialMedia flag before any Java call.
 */
using com.syvefen.fra.model;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class ShareSocialMedia : MonoBehaviour
    {
        public static void ShareText(string subject, string title, string text)
        {
            // The flag is set before the bridge calls, so it is already true even if a later call
            // throws.
            Storage.Instance.PlayerAccount.CurrentlySharingSocialMedia = true;
            //AndroidJavaClass class to create an intent & Set the intent action to ACTION_SEND & Set the intent type to text
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // setAction, setType and putExtra return the Intent itself, which is why Call is typed
            // AndroidJavaObject; the returned value is discarded.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");

            //Put the subject
            if (subject != null)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            }

            //Put the title
            if (title != null)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
            }

            //Put the text
            if (text != null)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
            }

            //Get the current Unity activity
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            //Start Activity
            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
            currentActivity.Call("startActivity", jChooser);
        }

        public static void ShareImage(string imageFileName, string subject, string title, string message)
        {
            Storage.Instance.PlayerAccount.CurrentlySharingSocialMedia = true;
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            // The wildcard type lets any app that accepts images appear in the chooser.
            intentObject.Call<AndroidJavaObject>("setType", "image/*");

            //Put the subject
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);

            //Put the title
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);

            //Put the text
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            //Create URI class to convert file path into a URI
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            //Convert the file path into a URI
            AndroidJavaObject jFile = new AndroidJavaObject("java.io.File", imageFileName);
            // Uri.fromFile turns the path into a file URI; the URI is built before the existence
            // check but is attached only when the file exists.
            AndroidJavaObject jUri = uriClass.CallStatic<AndroidJavaObject>("fromFile", jFile);
            bool fileExists = jFile.Call<bool>("exists");
            Debug.Log("File exist : " + fileExists);
            // If the file is missing, the chooser still opens and carries only the subject, title
            // and text.
            if (fileExists)
            {

                //Put the file path / image
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), jUri);

            }
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");


            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
            currentActivity.Call("startActivity", jChooser);
        }
    }
}
