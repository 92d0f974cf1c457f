// Stand-in for the SocialConnector plug-in (the device's share sheet is not rebuilt): the share is
// written to the log with its text, URL and image path.
using UnityEngine;

public static class SocialConnector
{
    public static void Share(string text) => Share(text, null, null);
    public static void Share(string text, string url) => Share(text, url, null);
    public static void Share(string text, string url, string textureUrl) => Debug.Log($"SocialConnector.Share: text={text} url={url} image={textureUrl}");
}
