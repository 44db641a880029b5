/*
 * Passes the given URL to Application.OpenURL, for use as a UI event target.
 */
using UnityEngine;

public class URLLinker : MonoBehaviour
{
    public void OpenLink(string url)
    {
        Application.OpenURL(url);
    }
}
