/*
 * Saves a PNG screenshot into the app's persistent data folder and names it by the whole seconds
 * since the Unix epoch; it does nothing outside play mode.
 */
using UnityEngine;

public class ScreenCapture : MonoBehaviour
{
    int GetTotalSecond()
    {
        var t = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // The cast drops the fraction, so 1.7 seconds past a whole second gives that whole second.
        int secondsSinceEpoch = (int)t.TotalSeconds;
        return secondsSinceEpoch;
    }

    public void Capture()
	{
        if (!Application.isPlaying)
            return;
        
        string foldername = Application.persistentDataPath;
        var seconds = GetTotalSecond();
        var fileName = seconds + ".png";
        var path = System.IO.Path.Combine(foldername, fileName);
        Debug.Log("path = " + path);
        Application.CaptureScreenshot(path);
        
	}
}
