using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Downloads the picture at ImageUrl once its owner has set it, hands the texture (null on
/// failure) to WebImageLoadedHandler, then removes its own throwaway GameObject.
/// </summary>
public class SFWebImageLoader : MonoBehaviour
{
    public string ImageUrl;
    public UnityAction<Texture2D> WebImageLoadedHandler;

    // Callers set the url and handler right after AddComponent, so loading waits for Start.
    private void Start()
    {
        StartCoroutine(LoadImage());
    }

    private IEnumerator LoadImage()
    {
        Texture2D texture = null;
        if (!string.IsNullOrEmpty(ImageUrl))
        {
            var www = new WWW(ImageUrl);
            yield return www;
            if (www.error == null && www.bytes != null)
            {
                texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                if (!texture.LoadImage(www.bytes))
                {
                    texture = null;
                }
            }
            else
            {
                SFDebug.Log("image download failed url=" + ImageUrl + " error=" + www.error);
            }
            www.Dispose();
        }

        if (WebImageLoadedHandler != null)
        {
            WebImageLoadedHandler(texture);
        }
        Destroy(gameObject);
    }
}
