using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// Loads textures from WWW urls (StreamingAssets files) and keeps them until released.
    /// </summary>
    public class TextureManager : Singleton<TextureManager>
    {
        readonly Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();

        // the texture when it is already loaded; else null, and onLoaded gets it once loaded
        public Texture2D LoadTexSync(string url, Action<Texture2D> onLoaded)
        {
            Texture2D texture;
            if (m_textures.TryGetValue(url, out texture) && texture != null)
            {
                return texture;
            }
            StartCoroutine(LoadTexCoroutine(url, onLoaded));
            return null;
        }

        public void ReleaseTexture(string url)
        {
            m_textures.Remove(url);
        }

        IEnumerator LoadTexCoroutine(string url, Action<Texture2D> onLoaded)
        {
            WWW www = new WWW(url);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("cannot load texture " + url + ": " + www.error);
                yield break;
            }
            Texture2D texture = www.texture;
            m_textures[url] = texture;
            if (onLoaded != null)
            {
                onLoaded(texture);
            }
        }
    }
}
