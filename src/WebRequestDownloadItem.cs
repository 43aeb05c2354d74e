/*
 * Queues HTTP posts and file downloads in batches, runs them as coroutines on GlobalData.Instance,
 * and keeps the results in static dictionaries shared by every instance. A caller queues entries
 * with the two AddList overloads and then calls StartLoad. GetPostData sends the posts first and
 * stores each response text under its key; once the post count reaches the list size,
 * FileStartDownLoad handles the file entries. The m_isStartDownload flag makes requests run one
 * after another. Success ends in DownLoaded, which resets the batch and fires the callbacks; any
 * failure shows a tip, stops every coroutine on GlobalData and calls the failure callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System.IO;
using System;

namespace dorronor
{
    /// <summary>
    /// Overrides GetProcess, DownLoaded and Clear from DownloadItem. It also sets downLoadFun,
    /// downFailFun, IsShowPro, IsShowProTwo and m_isStartDownload, which are not declared in this
    /// class and so are inherited.
    /// </summary>
    public class WebRequestDownloadItem : DownloadItem
    {//资源请求加载
        /// <summary>
        /// Holds the request last created or looked up. GetPostData and FileStartDownLoad assign
        /// it, and PostDataFinsh sets its timeout, sends it and reads its response through this
        /// field.
        /// </summary>
        private UnityWebRequest m_webRequest;//web加载对象
        /// <summary>
        /// Requests that have started sending. GetProcess reports the progress of the first one,
        /// and each finishing coroutine removes its own request on success.
        /// </summary>
        private List<UnityWebRequest> unityWebRequests = new List<UnityWebRequest>();

        /// <summary>
        /// GetPostData looks post keys up here; a key found with a non-null request is counted as
        /// posted without sending anything.
        /// </summary>
        public Dictionary<string, UnityWebRequest> DownLoadDic = new Dictionary<string, UnityWebRequest>();//存放已加载完的资源
        /// <summary>
        /// These caches are static, so every instance shares them: a key loaded by one item is
        /// found by another and is counted as already loaded.
        /// </summary>
        public static Dictionary<string, AudioClip> DownLoadAudio = new Dictionary<string, AudioClip>();//存放加载的音频资源
        public static Dictionary<string, Texture> DownLoadTex = new Dictionary<string, Texture>();//存放加载的图片资源
        public static Dictionary<string, AssetBundle> DownLoadAss = new Dictionary<string, AssetBundle>();//ab包
        public static Dictionary<string, string> DownLoadStr = new Dictionary<string, string>();//存放加载的string资源(json)
        /// <summary>
        /// Running totals in megabytes, summed from downloadedBytes in DownFileFinish. For example,
        /// 2,621,440 bytes adds 2.5.
        /// </summary>
        private static float DownLoadAssetBundelFileSize = 0;//已经缓存的ab文件大小
        private static float DownLoadTextureFileSize = 0;//已经缓存的texx文件大小
        private static float DownLoadAudioFileSize = 0;//已经缓存的audio文件大小
        /// <summary>
        /// Thresholds in megabytes for Clear, which empties a cache only when its total is strictly
        /// greater: an asset bundle total of 5.0 keeps the cache, while 5.1 clears it.
        /// </summary>
        private static float CacheAssetBundelFileSize = 5;//缓存AB包文件的阈值大小 ，超过这个大小，清理之前的文件
        private static float CacheTextureFileSize = 3;//缓存texture文件的阈值大小 ，超过这个大小，清理之前的文件
        private static float CacheAudioFileSize = 1;//缓存audio文件的阈值大小 ，超过这个大小，清理之前的文件
        /// <summary>
        /// These three lists run parallel to loadList, resNameList and fileTypeList. Each call to
        /// the file AddList adds one entry to all six, and DownFileFinish indexes them with the
        /// same len.
        /// </summary>
        public List<bool> IsCreateFile = new List<bool>();
        public List<string> CreateFilePath = new List<string>();
        public List<string> CreateFileName = new List<string>();
        private List<string> loadList = new List<string>();//加载的url路径
        private List<string> resNameList = new List<string>();//加载后放入到字典中的名字，key值
        /// <summary>
        /// PostNameList, PostList, PostData and postTypes are parallel: the post AddList adds one
        /// entry to each, and GetPostData reads all four at index i.
        /// </summary>
        private List<string> PostNameList = new List<string>();//Post链接的Key
        private List<string> PostList = new List<string>();//post链接
        private List<string> PostData = new List<string>();//postdata数据
        private List<LoadFileType> fileTypeList = new List<LoadFileType>();//用来判断加载的文件类型
        private List<PostType> postTypes = new List<PostType>();//接口类型
        /// <summary>
        /// loadCount counts file entries finished, whether found in a cache or downloaded; reaching
        /// resNameList.Count calls DownLoaded. postnum does the same for posts against
        /// PostNameList.Count.
        /// </summary>
        private int loadCount = 0;//加载计数者
        private int postnum = 0;//链接数量计数
        /// <summary>
        /// The Get methods write into these static holders and copy the value to a local before any
        /// Remove call sets the holder to null, so the caller still receives the object.
        /// </summary>
        private static Texture texture;//加载的图片资源接收临时容器
        private static AudioClip audioClip;//加载的音频资源接收临时容器
        private static AssetBundle assetBundle;//加载的ab包资源接收临时容器
        private string str;//加载的json资源接收临时容器
        /// <summary>
        /// Keys are copied here before removal because a Dictionary cannot be changed while its
        /// Keys are being enumerated. The list is cleared after each use.
        /// </summary>
        private static List<string> tempKeys = new List<string>();
        private static Texture tempTexture;//加载的Texture清理临时容器
        public delegate void OnLoadDonwDele();
        /// <summary>
        /// 下载完成后的委托方法
        /// </summary>
        public event OnLoadDonwDele OnLoadDownEvent;
        public bool IsLoad = false;

        /// <summary>
        /// Replaces every queue list with a new empty one and zeroes the counters, so the entries
        /// that were queued are dropped. The static caches and DownLoadDic are kept. It runs at the
        /// end of every batch, on success and on failure, so entries must be added again before
        /// each StartLoad.
        /// </summary>
        public void Init()
        {
            m_isStartDownload = false;
            loadCount = 0;
            postnum = 0;
            unityWebRequests = new List<UnityWebRequest>();
            loadList = new List<string>();
            resNameList = new List<string>();
            fileTypeList = new List<LoadFileType>();
            IsCreateFile = new List<bool>();
            CreateFilePath = new List<string>();
            CreateFileName = new List<string>();
            PostList = new List<string>();
            PostNameList = new List<string>();
            PostData = new List<string>();
            postTypes = new List<PostType>();
            IsLoad = false;
        }


        /// <summary>
        /// EventNull is subscribed so the event has a handler when DownLoaded invokes it without a
        /// null check.
        /// </summary>
        public WebRequestDownloadItem()
        {
            OnLoadDownEvent += new OnLoadDonwDele(EventNull);
        }

        public void EventNull()
        {

        }

        /// <summary>
        /// True from StartLoad until DownLoaded or one of the failure paths sets it back to false.
        /// </summary>
        public bool GetIsRuning()
        {
            return IsLoad;
        }

        /// <summary>
        /// 添加用来Post资源的链接
        /// </summary>
        /// <param name="url">post链接</param>
        /// <param name="postdata">post参数</param>
        /// <param name="postType">post资源类型</param>
        /// <param name="key">Post过去，返回数据存放的key值</param>
        public void AddList(string url, string postdata, PostType postType, string key = "")
        {
            // Only the key WeiXinLogin is deduplicated within a batch; any other repeated key is
            // queued and posted again.
            if(PostNameList.Contains ("WeiXinLogin")&& key == "WeiXinLogin")
            {
                return;
            }
            PostList.Add(url);
            PostData.Add(postdata);
            postTypes.Add(postType);
            // Without a key the url itself becomes the key, so that response is stored as
            // DownLoadStr[url] and read back with GetString(url).
            if (string.IsNullOrEmpty(key))
            {
                PostNameList.Add(url);
            }
            else
            {
                PostNameList.Add(key);
            }
        }

        /// <summary>
        /// 添加加载的资源链接
        /// </summary>
        /// <param name="fileType">文件类型</param>
        /// <param name="url">加载文件的链接</param>
        /// <param name="resname">加载文件后放在字典中，需要给出一个key</param>
        public void AddList(LoadFileType fileType, string url, string resname = "", bool isCreateFile = false, string filePath = "", string fileName = "")
        {
            loadList.Add(url);
            // As with posts, an empty resname makes the url the cache key.
            if (string.IsNullOrEmpty(resname))
            {
                resNameList.Add(url);
            }
            else
            {
                resNameList.Add(resname);
            }

            // All three create-file lists get one entry on every call, with empty strings as
            // placeholders, so their indexes stay aligned with loadList.
            if (isCreateFile)
            {
                IsCreateFile.Add(true);
                CreateFilePath.Add(filePath);
                CreateFileName.Add(fileName);
            }else
            {
                IsCreateFile.Add(false);
                CreateFilePath.Add("");
                CreateFileName.Add("");
            }
            fileTypeList.Add(fileType);
        }

        /// <summary>
        /// 开始加载处理
        /// </summary>
        /// <param name="callBack">加载成功回调方法</param>
        /// <param name="FailCallBack">加载失败回调方法</param>
        /// <param name="isShowPro">展示加载进度条</param>
        public void StartLoad(Action callBack = null, Action FailCallBack = null, bool isShowPro = true, bool isshowProTwo = false)
        {
            // allFileNum counts only file entries, not posts. When isShowPro is true,
            // ShowProgress2 is not called even if isshowProTwo is also true.
            downLoadFun = callBack;
            downFailFun = FailCallBack;
            IsShowPro = isShowPro;
            IsShowProTwo = isshowProTwo;
            IsLoad = true;
            GlobalData.Instance.loaderProgress.m_item = this;
            GlobalData.Instance.loaderProgress.allFileNum = loadList.Count;
            if (isShowPro)
            {
                GlobalData.Instance.loaderProgress.ShowProgress();
            }
            else
            {
                if (isshowProTwo)
                {
                    GlobalData.Instance.loaderProgress.ShowProgress2();
                }
            }
            // The whole batch runs as coroutines on GlobalData.Instance, so the StopAllCoroutines
            // call on failure stops this batch together with every other coroutine on that object.
            GlobalData.Instance.StartCoroutine(GetPostData());
        }

        /// <summary>
        /// 获取加载成功的assetBundle
        /// </summary>
        /// <param name="resname">对应key值</param>
        /// <param name="isClearMemory">是否清除内存</param>
        /// <returns></returns>
        public AssetBundle GetAssetBundle(string resname, bool isClearMemory = false)
        {
            if (DownLoadAss.ContainsKey(resname))
            {
                // Lookups write into the shared static holder; a miss gives null.
                DownLoadAss.TryGetValue(resname, out assetBundle);
            }
            else
            {
                assetBundle = null;
            }

            AssetBundle ab = assetBundle;
            if (isClearMemory)
            {
                RemoveAssetBundle(resname);
            }
            return ab;
        }

        /// <summary>
        /// 清除assetBundle
        /// </summary>
        /// <param name="resname">key值，通过字符串拼接</param>
        private void RemoveAssetBundle(string resname)
        {
            if (DownLoadAss.ContainsKey(resname))
            {
                DownLoadAss.TryGetValue(resname, out assetBundle);
                // Only the cache lets go of the bundle, as for strings, textures and clips: it is
                // handed to the caller of GetAssetBundle, whose screen unloads it when it closes.
                assetBundle = null;
                DownLoadAss.Remove(resname);
            }
        }

        /// <summary>
        /// 获取string
        /// </summary>
        /// <param name="resname">对应key值，由string拼接而成</param>
        /// <param name="isClearMemory">是否需要清除内存</param>
        /// <returns></returns>
        public string GetString(string resname, bool isClearMemory = false)
        {
            if (DownLoadStr.ContainsKey(resname))
            {
                DownLoadStr.TryGetValue(resname, out str);
            }
            else
            {
                str = null;
            }

            string a = str;

            if (isClearMemory)
            {
                RemoveDownLoadStr(resname);
            }

            return a;
        }

        /// <summary>
        /// 清除加载的string
        /// </summary>
        /// <param name="resname">对字典中的key值</param>
        private void RemoveDownLoadStr(string resname)
        {
            if (DownLoadStr.ContainsKey(resname))
            {
                DownLoadStr.TryGetValue(resname, out str);
                str = null;
                DownLoadStr.Remove(resname);
            }
        }

        /// <summary>
        /// 获取加载的图片资源
        /// </summary>
        /// <param name="resname">获取的图片的资源key</param>
        /// <param name="isClearMemory">加载图片占用内存巨大，需要在合适的实际进行内存释放</param>
        /// <returns></returns>
        public Texture GetTextureData(string resname, bool isClearMemory = false)
        {
            if (DownLoadTex.ContainsKey(resname))
            {
                DownLoadTex.TryGetValue(resname, out texture);
            }
            else
            {
                texture = null;
            }

            Texture a = texture;
            if (isClearMemory)
            {
                RemoveTextureData(resname);
            }
            return a;
        }

        /// <summary>
        /// 清除加载的图片
        /// </summary>
        /// <param name="resname"></param>
        private void RemoveTextureData(string resname)
        {
            if (DownLoadTex.ContainsKey(resname))
            {
                DownLoadTex.TryGetValue(resname, out texture);
                texture = null;
                DownLoadTex.Remove(resname);
            }
        }

        /// <summary>
        /// 获取加载的音频文件
        /// </summary>
        /// <param name="resname">获取对应音频文件的内存key</param>
        /// <param name="isClearMemory">是否需要清除内存</param>
        /// <returns></returns>
        public AudioClip GetAudio(string resname, bool isClearMemory = false)
        {
            if (DownLoadAudio.ContainsKey(resname))
            {
                DownLoadAudio.TryGetValue(resname, out audioClip);
            }

            AudioClip a = audioClip;
            if (isClearMemory)
            {
                RemoveAudio(resname);
            }

            return a;
        }

        /// <summary>
        /// 清除音频文件
        /// </summary>
        /// <param name="resname">key值</param>
        private void RemoveAudio(string resname)
        {
            if (DownLoadAudio.ContainsKey(resname))
            {
                DownLoadAudio.TryGetValue(resname, out audioClip);
                audioClip = null;
                DownLoadAudio.Remove(resname);
            }
        }

        //Post资源请求
        IEnumerator GetPostData()
        {

            if (PostNameList.Count == 0)
            {
                Debug.Log("没有需要Post的资源,直接进行下载文件");
                FileStartDownLoad();
                yield break;
            }
            for (int i = 0; i < PostNameList.Count; i++)
            {
                // PostDataFinsh sets the flag to true before its first yield, so this wait holds
                // the next post until the previous one has finished.
                yield return new WaitUntil(() => m_isStartDownload == false);
                if (DownLoadDic.ContainsKey(PostNameList[i]))
                {
                    DownLoadDic.TryGetValue(PostNameList[i], out m_webRequest);
                    Debug.Log("已经有相同Post，不用再重复Post了");
                    if (m_webRequest != null)
                    {
                        postnum++;
                        // This completion check appears in three places. Whichever path counts the
                        // last post clears the post lists and starts the file stage.
                        if (postnum >= PostNameList.Count)
                        {
                            postnum = 0;
                            Debug.Log("全部Post完成,开始下载文件");
                            PostList.Clear();
                            PostData.Clear();
                            PostNameList.Clear();
                            FileStartDownLoad();
                        }
                    }
                }
                else
                {
                    // An entry with empty post data is not sent; it is counted as done, so the file
                    // stage still starts.
                    if (!string.IsNullOrEmpty(PostData[i]))
                    {
                        // JSON posts are built by hand with a raw UTF-8 body; every other type
                        // goes through UnityWebRequest.Post, which sends the string as
                        // form-urlencoded data.
                        if (postTypes[i] == PostType.POST_JSON_TYPE)
                        {
                            m_webRequest = new UnityWebRequest(PostList[i], "POST");
                            // Signing headers are added only when a Uid is set.
                            if (!string.IsNullOrEmpty(GlobalData.Uid))
                            {
                                long timestamp = GlobalData.ConvertDateTimeToInt(DateTime.Now);
                                // A body of exactly two characters is both sent and signed as
                                // "{}"; for example, "[]" becomes "{}".
                                if (PostData[i].Length == 2)
                                {
                                    PostData[i] = "{}";
                                }

                                Debug.Log(PostData[i]);
                                // The signature is GlobalData.BuildMd5 of Uid, timestamp, Token
                                // and the body, joined in that order. The Timestamp header carries
                                // the same value that went into this string.
                                string sign = GlobalData.Uid + timestamp + GlobalData.Token + PostData[i];
                                Debug.Log("Uid:" + GlobalData.Uid);
                                Debug.Log("Timestamp:" + timestamp);
                                m_webRequest.SetRequestHeader("Uid", GlobalData.Uid);
                                m_webRequest.SetRequestHeader("Timestamp", timestamp.ToString());
                                m_webRequest.SetRequestHeader("Signature", GlobalData.BuildMd5(sign));
                            }
                            m_webRequest.SetRequestHeader("version", GlobalData.Version);
                            m_webRequest.SetRequestHeader("comefrom", GlobalData.Comefrom);
                            m_webRequest.SetRequestHeader("platform", GlobalData.Platform);
                            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(PostData[i]);
                            m_webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
                            m_webRequest.SetRequestHeader("Content-Type", "application/json");
                            m_webRequest.downloadHandler = new DownloadHandlerBuffer();
                        }
                        else
                        {
                            m_webRequest = UnityWebRequest.Post(PostList[i], PostData[i]);
                        }
                        Debug.Log(PostNameList[i]);
                        // The index i is passed along so the response is stored under the key at
                        // the same position in PostNameList.
                        GlobalData.Instance.StartCoroutine(PostDataFinsh(m_webRequest, i));
                    }
                    else
                    {
                        postnum++;
                        if (postnum >= PostNameList.Count)
                        {
                            postnum = 0;
                            PostList.Clear();
                            PostData.Clear();
                            PostNameList.Clear();
                            FileStartDownLoad();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Post完成
        /// </summary>
        /// <param name="unityWebRequest"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        IEnumerator PostDataFinsh(UnityWebRequest unityWebRequest, int len)
        {
            m_webRequest.timeout = 30;
            m_isStartDownload = true;
            unityWebRequests.Add(unityWebRequest);
            yield return m_webRequest.SendWebRequest();
            if (m_webRequest.isNetworkError || m_webRequest.isHttpError)
            {
                GlobalData.Instance.popTip.Show("网络错误，请检查网络后重新尝试！", PopType.POPTYPE_RIGTH_CLOSE);
                // Every coroutine on GlobalData stops, including GetPostData and any waiting
                // downloads, so no later entry of the batch runs after a failure.
                GlobalData.Instance.StopAllCoroutines();
                IsLoad = false;
                GlobalData.Instance.loaderProgress.Hide();
                // Init runs before the failure callback, so the callback sees an empty queue.
                Init();
                if (downFailFun != null)
                {
                    downFailFun();
                }
                m_webRequest.Dispose();
                m_webRequest = null;
                m_isStartDownload = false;
                yield break;
            }
            else
            {
                // JSON post responses are stored under their key; a new response replaces the one
                // kept from an earlier post. JsonMapper.ToObject throws on a body that is not
                // JSON, before it is stored, which ends this coroutine without counting the post.
                Debug.Log("PostNameList[len]" + PostNameList[len] + "  text:" + m_webRequest.downloadHandler.text);
                JsonMapper.ToObject(m_webRequest.downloadHandler.text);
                DownLoadStr[PostNameList[len]] = m_webRequest.downloadHandler.text;
                postnum++;
                // The request is released before the file stage starts, as DownFileFinish does, so
                // a batch that a completion callback starts on this item keeps its own flag.
                unityWebRequests.Remove(unityWebRequest);
                m_isStartDownload = false;
                // On the last post, the lists are cleared and the file stage begins; otherwise
                // GetPostData, now free of the flag, sends the next post.
                if (postnum >= PostNameList.Count)
                {
                    postnum = 0;
                    Debug.Log("全部Post完成,开始下载文件");
                    PostList.Clear();
                    PostData.Clear();
                    PostNameList.Clear();

                    FileStartDownLoad();
                }
            }
        }

        /// <summary>
        /// 文件开始下载
        /// </summary>
        private void FileStartDownLoad()
        {
            if (resNameList.Count == 0)
            {
                DownLoaded();
                Debug.Log("没有需要下载的文件资源,直接返回加载完成方法");
                return;
            }
            for (int i = 0; i < resNameList.Count; i++)
            {
                Debug.Log("准备下载文件:" + loadList[i]);
                switch (fileTypeList[i])
                {
                    case LoadFileType.AssetBundles:
                        if (DownLoadAss.ContainsKey(resNameList[i]))
                        {
                            DownLoadAss.TryGetValue(resNameList[i], out assetBundle);
                            // A key stored with a null bundle is dropped from the cache and the
                            // bundle is downloaded again.
                            if(assetBundle != null)
                            {
                                loadCount++;
                                if (loadCount >= resNameList.Count)
                                {
                                    DownLoaded();
                                }
                            }else
                            {
                                DownLoadAss.Remove(resNameList[i]);
                                Debug.Log("assetbundle丢失，需要重新下载");
                                m_webRequest = UnityWebRequestAssetBundle.GetAssetBundle(loadList[i]);
                                GlobalData.Instance.StartCoroutine(DownFileFinish(m_webRequest, i));
                            }
                        }
                        else
                        {
                            m_webRequest = UnityWebRequestAssetBundle.GetAssetBundle(loadList[i]);

                            // introduceText is overwritten in each pass of the loop, so the
                            // progress text shows the type of the last missing entry.
                            GlobalData.Instance.loaderProgress.introduceText = "正在下载资源包";
                            GlobalData.Instance.StartCoroutine(DownFileFinish(m_webRequest, i));
                        }
                        break;
                    case LoadFileType.String:
                        if (DownLoadStr.ContainsKey(resNameList[i]))
                        {
                            loadCount++;
                            if (loadCount >= resNameList.Count)
                            {
                                DownLoaded();
                            }
                        }
                        else
                        {
                            m_webRequest = UnityWebRequest.Get(loadList[i]);
                            GlobalData.Instance.loaderProgress.introduceText = "正在下载文件";
                            GlobalData.Instance.StartCoroutine(DownFileFinish(m_webRequest, i));
                        }
                        break;
                    case LoadFileType.Images:
                        if (DownLoadTex.ContainsKey(resNameList[i]))
                        {
                            loadCount++;
                            if (loadCount >= resNameList.Count)
                            {
                                DownLoaded();
                            }
                        }
                        else
                        {
                            m_webRequest = UnityWebRequestTexture.GetTexture(loadList[i]);
                            GlobalData.Instance.loaderProgress.introduceText = "正在下载图片";
                            GlobalData.Instance.StartCoroutine(DownFileFinish(m_webRequest, i));
                        }
                        break;
                    case LoadFileType.Audio:
                        if (DownLoadAudio.ContainsKey(resNameList[i]))
                        {
                            loadCount++;
                            if (loadCount >= resNameList.Count)
                            {
                                DownLoaded();
                            }
                        }
                        else
                        {
                            // Audio is always requested as AudioType.MPEG, whatever the url points
                            // to.
                            m_webRequest = UnityWebRequestMultimedia.GetAudioClip(loadList[i], AudioType.MPEG);
                            GlobalData.Instance.loaderProgress.introduceText = "正在下载音频";
                            GlobalData.Instance.StartCoroutine(DownFileFinish(m_webRequest, i));
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// 文件下载成功回调处理
        /// </summary>
        /// <param name="unityWebRequest">UnityWebRequest实例</param>
        /// <param name="len">对应的数组索引</param>
        /// <returns></returns>
        IEnumerator DownFileFinish(UnityWebRequest unityWebRequest, int len)
        {
            yield return new WaitUntil(() => m_isStartDownload == false);

            m_isStartDownload = true;
            unityWebRequests.Add(unityWebRequest);
            unityWebRequest.timeout = 30;
            yield return unityWebRequest.SendWebRequest();
            switch (fileTypeList[len])
            {
                case LoadFileType.AssetBundles:
                    // The size is added before the error checks, so bytes from a failed request
                    // are counted as well. Example: 1,048,576 bytes adds 1.0 MB. String entries
                    // are not counted.
                    DownLoadAssetBundelFileSize += unityWebRequest.downloadedBytes / 1024f / 1024f;
                    Debug.Log("当前已缓存AB包缓存的大小:" + DownLoadAssetBundelFileSize + "Mb");
                    break;
                case LoadFileType.Audio:
                    DownLoadAudioFileSize += unityWebRequest.downloadedBytes / 1024f / 1024f;
                    Debug.Log("当前已缓存音频缓存的大小:" + DownLoadAudioFileSize + "Mb");
                    break;
                case LoadFileType.Images:
                    Debug.Log(unityWebRequest.downloadedBytes);
                    DownLoadTextureFileSize += unityWebRequest.downloadedBytes / 1024f / 1024f;
                    Debug.Log("当前已缓存图片缓存的大小:" + DownLoadTextureFileSize + "Mb");
                    break;
            }
            // A response with zero bytes fails the whole batch even when the HTTP status is a
            // success.
            if(unityWebRequest.downloadedBytes == 0)
            {
                GlobalData.Instance.popTip.Show("网络错误，请检查网络后重新尝试！", PopType.POPTYPE_RIGTH_CLOSE);
                GlobalData.Instance.StopAllCoroutines();
                IsLoad = false;
                GlobalData.Instance.loaderProgress.Hide();
                Init();
                if (downFailFun != null)
                {
                    downFailFun();
                }
                unityWebRequest.Dispose();
                m_isStartDownload = false;
                yield break;
            }
            if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
            {
                GlobalData.Instance.popTip.Show("网络错误，请检查网络后重新尝试！", PopType.POPTYPE_RIGTH_CLOSE);
                GlobalData.Instance.StopAllCoroutines();
                IsLoad = false;
                GlobalData.Instance.loaderProgress.Hide();
                Init();
                if (downFailFun != null)
                {
                    downFailFun();
                }
                unityWebRequest.Dispose();
                m_isStartDownload = false;
                yield break;
            }
            else
            {
                switch (fileTypeList[len])
                {
                    case LoadFileType.AssetBundles:
                        // The first value stored under a key is kept, so a repeated key in the
                        // same batch does not replace it. Post responses, by contrast, overwrite
                        // the stored value.
                        if (!DownLoadAss.ContainsKey(resNameList[len]))
                        {
                            assetBundle = DownloadHandlerAssetBundle.GetContent(unityWebRequest);
                            DownLoadAss.Add(resNameList[len], assetBundle);

                        }
                        break;
                    case LoadFileType.String:
                        if (!DownLoadStr.ContainsKey(resNameList[len]))
                        {
                            str = unityWebRequest.downloadHandler.text;
                            DownLoadStr.Add(resNameList[len], str);
                        }
                        break;
                    case LoadFileType.Images:
                        if (!DownLoadTex.ContainsKey(resNameList[len]))
                        {
                            texture = DownloadHandlerTexture.GetContent(unityWebRequest);
                            DownLoadTex.Add(resNameList[len], texture);
                        }
                        break;
                    case LoadFileType.Audio:
                        if (!DownLoadAudio.ContainsKey(resNameList[len]))
                        {
                            audioClip = DownloadHandlerAudioClip.GetContent(unityWebRequest);
                            DownLoadAudio.Add(resNameList[len], audioClip);
                        }
                        break;
                }
                // IsCreateFile, CreateFilePath and CreateFileName have one entry per added file,
                // so len indexes all three.
                if (IsCreateFile[len])
                {
                    // The directory is created first, then the file is written at the path joined
                    // to the name with "/", using the raw downloaded bytes.
                    FileTool.CreateDirectory(CreateFilePath[len]);
                    FileTool.CreatFile(CreateFilePath[len] + "/" + CreateFileName[len], unityWebRequest.downloadHandler.data);
                }
                Debug.Log("下载的文件" + resNameList[len]);

                loadCount++;
                // The progress display shows this count against the allFileNum set in StartLoad.
                GlobalData.Instance.loaderProgress.fileNum = loadCount;
            }
            unityWebRequests.Remove(unityWebRequest);
            m_isStartDownload = false;
            // Each finishing download checks the count; the one that reaches resNameList.Count
            // calls DownLoaded.
            if (loadCount >= resNameList.Count)
            {
                DownLoaded();
            }
        }

        /// <summary>
        /// Registers this item with the progress display in the same way StartLoad does when
        /// isShowPro is true.
        /// </summary>
        public void ShowProgress()
        {
            GlobalData.Instance.loaderProgress.ShowProgress();
            GlobalData.Instance.loaderProgress.m_item = this;
            GlobalData.Instance.loaderProgress.allFileNum = loadList.Count;
        }

        /// <summary>
        /// 开发设置进度条工具类使用(updata中不断刷新)
        /// </summary>
        /// <returns></returns>
        public override float GetProcess()
        {
            float a;
            if (unityWebRequests.Count > 0)
            {
                try
                {
                    a = unityWebRequests[0].downloadProgress;
                }
                catch
                {
                    a = 0;
                }
            }
            else
            {
                return 0;
            }

            return a;

        }

        /// <summary>
        /// 下载完成并加载完成
        /// </summary>
        public override void DownLoaded()
        {
            Debug.Log("全部下载完成");
            Init();
            IsLoad = false;
            GlobalData.Instance.loaderProgress.Hide();
            if (downLoadFun != null)
            {
                downLoadFun();
            }

            OnLoadDownEvent();
        }


        /// <summary>
        /// Each cache is emptied only when its megabyte total is above its threshold.
        /// Resources.UnloadUnusedAssets then frees assets that nothing references any more.
        /// </summary>
        public override void Clear()
        {
            if(DownLoadAssetBundelFileSize > CacheAssetBundelFileSize)
            {
                AssetBundelClear();
            }
            if (DownLoadAudioFileSize > CacheAudioFileSize)
            {
                AudioClear();
            }
            if (DownLoadTextureFileSize > CacheTextureFileSize)
            {
                TextureClear();
            }

            Resources.UnloadUnusedAssets();
        }

        //外部调用手动清除所有文件
        public static void LearnSetupClear()
        {
            AssetBundelClear();
            AudioClear();
            TextureClear();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Unload(false) on ISWEB keeps objects already loaded from the bundle; Unload(true) on
        /// other platforms also destroys those objects.
        /// </summary>
        public static void AssetBundelClear()
        {
            foreach (var item in DownLoadAss.Keys)
            {
                tempKeys.Add(item);
            }
            for (int i = 0; i < tempKeys.Count; i++)
            {
                DownLoadAss.TryGetValue(tempKeys[i], out assetBundle);
                DownLoadAss.Remove(tempKeys[i]);
                if (assetBundle != null)
                {
                    if (GlobalData.ISWEB)
                    {
                        assetBundle.Unload(false);
                    }
                    else
                    {
                        assetBundle.Unload(true);
                    }
                }
            }
            tempKeys.Clear();
            DownLoadAss.Clear();
        }

        /// <summary>
        /// Only drops the cache references to the clips; their memory is released by the
        /// Resources.UnloadUnusedAssets call that Clear and LearnSetupClear make afterward.
        /// </summary>
        private static void AudioClear()
        {
            foreach (var item in DownLoadAudio.Keys)
            {
                tempKeys.Add(item);
            }

            for (int i = 0; i < tempKeys.Count; i++)
            {
                DownLoadAudio.TryGetValue(tempKeys[i], out audioClip);
                DownLoadAudio.Remove(tempKeys[i]);
                if (audioClip != null)
                {
                    audioClip = null;
                }

            }
            tempKeys.Clear();
            DownLoadAudio.Clear();
        }

        /// <summary>
        /// Like AudioClear, it drops the references through tempTexture and leaves the freeing of
        /// memory to Resources.UnloadUnusedAssets.
        /// </summary>
        public static void TextureClear()
        {
            foreach (var item in DownLoadTex.Keys)
            {
                tempKeys.Add(item);
            }

            for (int i = 0; i < tempKeys.Count; i++)
            {
                DownLoadTex.TryGetValue(tempKeys[i], out tempTexture);
                DownLoadTex.Remove(tempKeys[i]);
                if (tempTexture != null)
                {
                    tempTexture = null;
                }
            }

            tempKeys.Clear();
            DownLoadTex.Clear();
        }
    }

    /// <summary>
    /// Serializable holder of a string id and an integer product type.
    /// </summary>
    [Serializable]
    public class Products
    {
        public string id;
        public int productType;
    }
}
