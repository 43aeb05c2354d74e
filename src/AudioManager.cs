/*
 * Plays all of the game's sound through four AudioSource components on the manager's GameObject,
 * used as a background channel and effect channels A, B and C, mostly through static members.
 * Start fills the name-to-clip dictionary and binds the four sources, so it must run before any
 * static play call. Effect B also keeps a queue: AddAudioEffectBAudio stores clips with delays and
 * optional callbacks, and Play_AudioEffectBDic runs a coroutine on Instance that plays them one
 * after another. AudioManagerDispose stops every source, stops that coroutine and empties the
 * queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dorronor
{
//负责所有音乐播放
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Volumes are applied inside each play call, so a change here takes effect the next time a
    /// clip starts on that channel.
    /// </summary>
    public static float AudioBackgroundVolumns = 1.0f; //背景音乐音量
    public static float AudioEffectVolumns = 1.0f; //音效音量
    /// <summary>
    /// Clips assigned in the inspector. Start indexes them by clip name for the string overloads of
    /// the play methods.
    /// </summary>
    public AudioClip[] AudioClipArray;
    private static AudioManager _instance; //Singleton Mode
    public static Dictionary<string, AudioClip> _DicAudioClipLib; //声音文件字典
    private static AudioSource[] _AudioSourceArray;
    public static AudioSource _AudioSource_BackgroundAudio;
    public static AudioSource _AudioSource_AudioEffectA;
    public static AudioSource _AudioSource_AudioEffectB;
    public static AudioSource _AudioSource_AudioEffectC;
    private AudioManager AUDIPOMANAGER;
    /// <summary>
    /// The effect-B queue, mapping each clip to its delay in seconds. The clip is the key, so
    /// queuing the same clip twice without clearing makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<AudioClip, float> _AudioEffectBDic = new Dictionary<AudioClip, float>();
    public static Dictionary<AudioClip, Action> _AudioEffectBActionDic = new Dictionary<AudioClip, Action>();

    private void Start()
    {
        // Null entries are skipped. Two clips with the same name make Add throw.
        _DicAudioClipLib = new Dictionary<string, AudioClip>(); //初始化 声音文件字典
        foreach (var audioClip in  AudioClipArray)
        {
            if (audioClip != null)
            {
                _DicAudioClipLib.Add(audioClip.name, audioClip);
            }
        }
        // The GameObject needs at least four AudioSource components, taken in component order as
        // background, A, B and C. With fewer, the indexing throws.
        _AudioSourceArray = this.GetComponents<AudioSource>();
        _AudioSource_BackgroundAudio = _AudioSourceArray[0]; //background sound channel
        _AudioSource_AudioEffectA = _AudioSourceArray[1]; //sound effect A
        _AudioSource_AudioEffectB = _AudioSourceArray[2]; //sound effect B, 
        _AudioSource_AudioEffectC = _AudioSourceArray[3]; //sound effect C,
    }
    /// <summary>
    /// Resolved lazily from GlobalData, so coroutines and Invoke calls run on that component.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = GlobalData.Instance.audioManager;
            }

            return _instance;
        }
    }
    /// <summary>
    /// 添加延时播放音效 先延时再播放
    /// </summary>
    /// <param name="audioClip">添加音效</param>
    /// <param name="dealyTime">延时多少秒后播放</param>
    public static void AddAudioEffectBAudio(AudioClip audioClip,float dealyTime = 0,Action action = null)
    {
        // Keep adding clips before calling Play_AudioEffectBDic, not while it runs. Changing the
        // dictionary during its foreach makes the enumerator throw.
        _AudioEffectBDic.Add(audioClip,dealyTime);
        if (action != null)
        {
            _AudioEffectBActionDic.Add(audioClip,action);
        }
    }
    /// <summary>
    /// 播放存储的音乐文件
    /// </summary>
    public static void Play_AudioEffectBDic(Action action = null)
    {
        // Starts the sequence on Instance, so StopAllCoroutines in AudioManagerDispose cancels it.
        Instance.StartCoroutine(Play_AudioEffectBDicIE(action));
    }
    /// <summary>
    /// 清除存储的音乐文件
    /// </summary>
    public static void Clear_AudioEffectBDic()
    {
        if (null != _AudioEffectBDic)
        {
        _AudioEffectBDic.Clear();    
        }
        
        //清除存储的音乐文件之后 将该列表置为空
        if (null != _AudioEffectBActionDic)
        {
        _AudioEffectBActionDic.Clear();
        }
    }
    private static bool isDestory = false;
    /// <summary>
    /// For each queued clip it waits until channel B is silent, then waits the clip's delay, runs
    /// the clip's callback and plays the clip. For example, two clips with delays 0 and 1 play back
    /// to back with one second of gap.
    /// </summary>
    static IEnumerator Play_AudioEffectBDicIE(Action Endaction = null)
    {
        isDestory = false;
        foreach (AudioClip audioClip in _AudioEffectBDic.Keys)
        {
            float time;
            _AudioEffectBDic.TryGetValue(audioClip,out time);
            if (null!=_AudioSource_AudioEffectB)
            {

                yield return new WaitUntil(()=>{
                    return !_AudioSource_AudioEffectB.isPlaying;
                });
            }
                yield return new WaitForSeconds (time);
                    // The callback runs before its clip starts, not after it ends.
                    if (_AudioEffectBActionDic.ContainsKey(audioClip))
                        //该播放方法对应有无播放完成的回调方法
                 {
                    Action methodAction;
                    _AudioEffectBActionDic.TryGetValue(audioClip,out methodAction);
                    methodAction();
                }
                EffectBPlayTime = 0f;
                PlayAudioEffectB(audioClip); //开始表演
        }
        // Waits for the last clip to end before running Endaction. Only the callback dictionary is
        // cleared afterwards; the clip and delay entries stay until Clear_AudioEffectBDic is
        // called.
        if (null != _AudioSource_AudioEffectB.clip)
        {
            yield return new WaitUntil(()=>{
                return !_AudioSource_AudioEffectB.isPlaying;
            });
        }
                Debug.Log("全部播放完了");
                if (Endaction!=null) {
                    Endaction.Invoke ();
                }
        _AudioEffectBActionDic.Clear();
        EffectBPlayTime = 0f;
    }
    //暂停或继续播放音效B
    public static void PlayOprStopAudioEffectB()
    {
        if (_AudioSource_AudioEffectB.isPlaying)
        {
            _AudioSource_AudioEffectB.Pause();
        }
        else
            _AudioSource_AudioEffectB.Play();
    }
    /// <summary>
    /// 播放暂停数据
    /// </summary>
    public static float EffectBPlayTime = 0f;
    /// <summary>
    /// Counts the seconds channel B has been playing. The sequence resets the count before each
    /// queued clip.
    /// </summary>
    void Update()
    {
        if (_AudioSource_AudioEffectB.isPlaying)
            EffectBPlayTime+=Time.deltaTime;
    }
    /// <summary>
    /// 负责播放背景音乐
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    public static void PlayBackground(AudioClip audioClip)
    {
        // Background clips loop until another clip replaces them or StopAllSound runs.
        _AudioSource_BackgroundAudio.volume = AudioBackgroundVolumns;
        if (audioClip)
        {
            _AudioSource_BackgroundAudio.loop = true;
            _AudioSource_BackgroundAudio.clip = audioClip;
            _AudioSource_BackgroundAudio.Play();
        }
        else
        {
            Debug.Log("[AudioManager.cs/PlayBackground()] audioClip==null !");
        }

    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="strAudioName">音频名称</param>
    public static void PlayBackground(string strAudioName)
    {
        if (!string.IsNullOrEmpty(strAudioName))
        {
            // The name must match a clip in AudioClipArray, or the dictionary lookup throws.
            PlayBackground(_DicAudioClipLib[strAudioName]);
        }
        else
        {
            Debug.LogWarning("[AudioManager.cs/PlayBackground()] strAudioName==null !");
        }

    }

    /// <summary>
    /// 播放音效A
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    public static void PlayAudioEffectA(AudioClip audioClip)
    {
        _AudioSource_AudioEffectA.volume = AudioEffectVolumns;
        if (audioClip)
        {
            _AudioSource_AudioEffectA.clip = audioClip;
            _AudioSource_AudioEffectA.Play();
        }
        else
        {
            Debug.LogWarning("[AudioManager.cs/PlayAudioEffectA()] audioClip==null ! Please Check! ");
        }
    }


    /// <summary>
    /// 播放音效B
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    public static void PlayAudioEffectB(AudioClip audioClip, Action action = null, float time = 0)
    {
        if (audioClip)
        {
            _AudioSource_AudioEffectB.clip = audioClip;
            _AudioSource_AudioEffectB.volume = AudioEffectVolumns;
            _AudioSource_AudioEffectB.Play();
            // With a callback, the clip length plus time is scheduled through Instance. For
            // example, a 3.5 second clip with time 1 fires the callback after 4.5 seconds.
            if (action != null)
            {
                EffectBDoneAction = action;
                DealyTime = time;
                Instance.EffectBPlayDoneAction1();
            }
        }
        else
        {
            Debug.LogWarning("[AudioManager.cs/PlayAudioEffectB()] audioClip==null ! Please Check! ");
        }
    }

    public void EffectBPlayDoneAction1()
    {
        //添加方法进来,多余时间
        if (null != _AudioSource_AudioEffectB.clip)
        {
            CancelInvoke("EffectBPlayDoneAction2");
            // CancelInvoke first means only the most recent effect-B callback is pending. Invoke
            // uses scaled game time.
            Invoke("EffectBPlayDoneAction2",
                _AudioSource_AudioEffectB.clip.length + DealyTime);
        }
    }

    /// <summary>
    /// Resets the extra delay before running the stored callback. The callback itself is kept and
    /// is only replaced by the next PlayAudioEffectB call that passes one.
    /// </summary>
    public void EffectBPlayDoneAction2()
    {
        DealyTime = 0f;
        if (EffectBDoneAction != null)
        {
            EffectBDoneAction();
        }
    }

    static Action EffectBDoneAction = null;
    static float DealyTime = 0f;
    /// <summary>
    /// 播放音效A
    /// </summary>
    /// <param name="strAudioEffctName">音效名称</param>
    public static void PlayAudioEffectA(string strAudioEffctName)
    {
        if (!string.IsNullOrEmpty(strAudioEffctName))
        {
            PlayAudioEffectA(_DicAudioClipLib[strAudioEffctName]);
        }
        else
        {
            Debug.LogWarning("[AudioManager.cs/PlayAudioEffectA()] strAudioEffctName==null ! Please Check! ");
        }
    }

    /// <summary>
    /// 播放音效B
    /// </summary>
    /// <param name="strAudioEffctName">音效名称</param>
    public static void PlayAudioEffectB(string strAudioEffctName)
    {
        if (!string.IsNullOrEmpty(strAudioEffctName))
        {
            PlayAudioEffectB(_DicAudioClipLib[strAudioEffctName]);
        }
        else
        {
            Debug.LogWarning("[AudioManager.cs/PlayAudioEffectB()] strAudioEffctName==null ! Please Check! ");
        }
    }

    /// <summary>
    /// 停止所有音效
    /// </summary>
    public static void StopAllSound()
    {
        // Returns without stopping anything if the background, A or B source is unassigned, for
        // example before Start has run.
        if (null == _AudioSource_BackgroundAudio)
        {
            return;
        }
        if (null == _AudioSource_AudioEffectA)
        {
            return;
        }
        if (null == _AudioSource_AudioEffectB)
        {
            return;
        }
        if (null != _AudioSource_BackgroundAudio.clip)
        {
            _AudioSource_BackgroundAudio.Stop();
        }
        if (null != _AudioSource_AudioEffectA.clip)
        {
            _AudioSource_AudioEffectA.Stop();
        }
        if (null != _AudioSource_AudioEffectB.clip)
        {
            _AudioSource_AudioEffectB.Stop();
        }
        if (null != _AudioSource_AudioEffectC.clip)
        {
            _AudioSource_AudioEffectC.Stop();
        }
    }

    /// <summary>
    /// Stops every channel and the effect-B sequence coroutine, then empties both queue
    /// dictionaries, so clips can be queued again from a clean state.
    /// </summary>
    public static void AudioManagerDispose()
    {
        StopAllSound();
        Instance.StopAllCoroutines();
        Clear_AudioEffectBDic();
    }
}
}
