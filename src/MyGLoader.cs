/*
 * A GLoader that fetches textures by URL and shares them across all instances through the static
 * DownLoadTex map, keyed by URL. AddUrl may empty that cache first, then either reuses a cached
 * texture or starts DownFileFinish on GlobalData's coroutine runner. That coroutine downloads the
 * image, sets it as this loader's texture and caches it unless isClear is set. DownLoadFileSize
 * keeps a running total of downloaded megabytes, and this total decides when the cache is emptied.
 */
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace dorronor
{
    public class MyGLoader : GLoader
    {
        public static Dictionary<string, NTexture> DownLoadTex = new Dictionary<string, NTexture>();
        private UnityWebRequest unityWebRequest;
        private string url;
        private NTexture tempTexture;
        /// <summary>
        /// True while this loader's request is in flight; AddUrl returns at once in that time, so a
        /// new URL given to the same loader mid-download is dropped.
        /// </summary>
        private bool isRun = false;
        /// <summary>
        /// Megabytes downloaded since the last clear, summed over all loaders.
        /// </summary>
        public static float DownLoadFileSize = 0;

        protected override void LoadExternal()
        {
            base.LoadExternal();
        }
        protected override void FreeExternal(NTexture texture)
        {
            base.FreeExternal(texture);
        }
        /// <summary>
        /// 清楚所有图片(慎用)
        /// </summary>
        public static void AllClaer()
        {
            DownLoadTex.Clear();
            Resources.UnloadUnusedAssets();
            // Zeroing the total makes AddUrl's 2 MB threshold count from nothing again.
            DownLoadFileSize = 0;
        }
        /// <summary>
        /// 加载图片(isClear为true时不缓存图片直接清除图片)
        /// </summary>
        public void AddUrl(string url,bool isClear = false)
        {
            if (isRun)
            {
                return;
            }
            Debug.Log("当前缓存大小:"+ DownLoadFileSize);

            // On TV the whole cache is emptied before every load, so each AddUrl there downloads.
            // Elsewhere it is emptied once the total reaches 2: after downloads of 1.2 and 0.9,
            // the next AddUrl clears it.
            if (GlobalData.ISTV)
            {
                #region

                List<string> keys = new List<string>();

                foreach (var key in DownLoadTex.Keys)
                {
                    keys.Add(key);
                }
                for (int i = 0; i < keys.Count; i++)
                {
                    DownLoadTex.TryGetValue(keys[i],out tempTexture);
                    tempTexture = null;
                }

                DownLoadTex.Clear();
                Resources.UnloadUnusedAssets();
                DownLoadFileSize = 0;

                #endregion
            }
            else
            {
                if (DownLoadFileSize >= 2)
                {
                    Debug.Log("清空FGUI图片缓存,当前缓存大小:" + DownLoadFileSize);

                    #region

                    List<string> keys = new List<string>();

                    foreach (var key in DownLoadTex.Keys)
                    {
                        keys.Add(key);
                    }
                    for (int i = 0; i < keys.Count; i++)
                    {
                        DownLoadTex.TryGetValue(keys[i], out tempTexture);
                        tempTexture = null;
                    }

                    DownLoadTex.Clear();
                    Resources.UnloadUnusedAssets();
                    DownLoadFileSize = 0;

                    #endregion
                }
            }
           

            // Kept on the instance so DownFileFinish can use it as the cache key when the download
            // ends.
            this.url = url;

            // A cached URL is shown at once without a request; only a URL not yet in the map
            // starts a download.
            if (!DownLoadTex.ContainsKey(url))
            {
                try
                {
                    unityWebRequest = UnityWebRequestTexture.GetTexture(url);
                    GlobalData.Instance.StartCoroutine(DownFileFinish(isClear));
                }
                catch
                {
                    Debug.LogWarning("路径错误");
                }
            }
            else
            {
                DownLoadTex.TryGetValue(url, out tempTexture);
                texture = tempTexture;
            }
        }

        IEnumerator DownFileFinish(bool isClear = false)
        {
            isRun = true;
            // The request gives up after 30 seconds.
            unityWebRequest.timeout = 30;
            yield return unityWebRequest.SendWebRequest();
            isRun = false;

            // On a network or HTTP error the loader keeps its previous texture.
            if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
            {
                unityWebRequest.Dispose();
            }
            else
            {
                // downloadedBytes/1024 is integer division done before the float cast. So
                // 1,572,864 bytes gives 1536 KB, which adds 1.5, while a 1,000-byte image adds 0.
                DownLoadFileSize += (float)(unityWebRequest.downloadedBytes/1024)/1024;
                try
                {
                    texture = new NTexture(DownloadHandlerTexture.GetContent(unityWebRequest));
                    unityWebRequest.Dispose();

                    // With isClear the texture is shown but not stored in DownLoadTex, so the next
                    // AddUrl for that URL downloads again; its size is still counted above.
                    if (isClear)
                    {
                        yield break;
                    }

                    // Another loader may have cached the same URL while this download ran; the
                    // texture stored first is kept.
                    if (!DownLoadTex.ContainsKey(url))
                    {
                        DownLoadTex.Add(url, texture);
                    }
                }
                catch
                {
                    Debug.Log("图片路径错误");
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
