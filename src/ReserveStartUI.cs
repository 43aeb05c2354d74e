/*
 * Runs a timed listening quiz over a group of characters read from the static jd. Each character's
 * audio is played in a random question order, and the player must tap the matching tile in a
 * separately shuffled grid. Awake builds the question order and loads the UI package plus two
 * clips per character, then ShowUI builds the grid. The round starts after an instruction clip,
 * and RefreshZi reshuffles the grid and starts the looping prompt for the current character. A
 * correct tap advances currentZiNum, while a wrong tap records the expected character in cuozi and
 * cuoziId and asks it again; OnGameEnd submits the result and OnDestroy picks the next screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// Screen state lives in fields shared by the load callbacks, click handlers, coroutines and
    /// Update, so several methods read and reset the same lists and counters.
    /// </summary>
    public class ReserveStartUI : FGUI
    {
        /// <summary>
        /// The list actually in use: ShowUI points it at List_Zi1 or List_Zi2 depending on the map,
        /// and every later method works through this field.
        /// </summary>
        GList List_Zi;
        GList List_Zi1;
        GList List_Zi2;
        /// <summary>
        /// Review number passed to CompleteReview; the ranking screen is opened with Num + 1. It is
        /// static, so it is set from outside this class.
        /// </summary>
        public static int Num = 0;
        /// <summary>
        /// Number of characters in the round. 18 is only the default; Awake replaces it with the
        /// entry count of jd["ZiId"].
        /// </summary>
        int LearnNum = 18;

        /// <summary>
        /// Must hold pipe-separated "ZiId" and "ZiName" strings with matching positions before
        /// Awake runs, e.g. ids "3|8|15" with three names give a three-character round. A name list
        /// shorter than the id list throws in the copy loops.
        /// </summary>
        public static JsonData jd;
        GTextField Text_Time;
        /// <summary>
        /// Working lists reused for two purposes: Awake and Resert drain them into the question
        /// order, and after RefreshZi they hold the grid's shuffled display order, parallel by
        /// index.
        /// </summary>
        List<string> ziIdArray = new List<string>();
        List<string> RandomziIdArray = new List<string>();
        List<string> ziArray = new List<string>();
        bool isGameStart = false;
        int rightCount = 0;
        Transition trans1;
        Transition trans2;
        GComponent Com_Result1, Com_Result2;
        GTextField Text_Right;
        GTextField Text_AchieveTime;
        int currentZiNum = 0;

        //成绩
        List<string> RightArray = new List<string>();
        /// <summary>
        /// RightArray and RightZiArray hold the question order as parallel id and name lists;
        /// currentZiNum indexes them to get the character being asked.
        /// </summary>
        List<string> RightZiArray = new List<string>();
        /// <summary>
        /// Mistakes as pipe-joined strings, e.g. ids "12|40" with their two names. Both are
        /// appended together so positions stay aligned, and an empty cuoziId means no mistakes so
        /// far.
        /// </summary>
        string cuozi = "";
        string cuoziId = "";
        /// <summary>
        /// Elapsed seconds, advanced by Update only while isGameStart is true and reset to 0
        /// whenever a round starts.
        /// </summary>
        float time = 0;
        /// <summary>
        /// Gate for tile taps: false while an instruction clip from PlayLearnMp3 is loading or
        /// playing, true once that clip finishes.
        /// </summary>
        bool IsStartMp3 = false;

        /// <summary>
        /// Markers shown by a wrong tap (the expected tile's right marker and the tapped tile's
        /// wrong marker), kept here so WrongZiResert can hide them after its delay.
        /// </summary>
        GComponent rightCom;
        GComponent wrongCom;
        /// <summary>
        /// Set in OnGameEnd when a round finishes with no mistakes; OnDestroy reads it to continue
        /// into learning.
        /// </summary>
        bool AllRight;
        /// <summary>
        /// Reads the character set from jd and draws a random question order. It then queues the UI
        /// package (a remote bundle on web, the local package otherwise) and two audio clips per
        /// character. ShowUI runs only after all loads succeed; a failed load closes the screen
        /// flagged as a return.
        /// </summary>
        public void Awake()
        {
            // The index loop below relies on ZiName having at least as many pipe-separated entries
            // as ZiId.
            LearnNum = jd["ZiId"].ValueAsString().Split('|').Length; 
            for (int i = 0; i < LearnNum; i++)
            {
                ziIdArray.Add(jd["ZiId"].ValueAsString().Split('|')[i]);
                ziArray.Add(jd["ZiName"].ValueAsString().Split('|')[i]);
            }

            //保存用于随机出题的原始数组
            for (int i = 0; i < LearnNum; i++)
            {
                // Draw-and-remove shuffle: each pass moves one random remaining entry to the end
                // of the question lists, so every character appears once and the working lists end
                // empty. E.g. ids 3,8,15 with draws 1,0,0 give question order 8,3,15.
                int index = UnityEngine.Random.Range(0, ziIdArray.Count);
                
                RightArray.Add(ziIdArray[index]);
                RightZiArray.Add(ziArray[index]);
                ziIdArray.RemoveAt(index);
                ziArray.RemoveAt(index);
            }
            
            // IsWeb decides whether the UI package comes from the remote asset bundle or local
            // resources; the audio is queued the same way in both branches.
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "reservestartui.unity3d");
                for (int i = 0; i < RightArray.Count; i++)
                {
                    // Clip keys are "zi"+id and "ci"+id; AddMp3, OnMp3PlayEnd and OnClick fetch
                    // the clips from the loader by these keys.
                    loader.AddList(LoadFileType.Audio,GlobalData.Zi(int.Parse(RightArray[i]),1),"zi"+RightArray[i]);
                    loader.AddList(LoadFileType.Audio,GlobalData.Zi(int.Parse(RightArray[i]),2),"ci"+RightArray[i]);

                }
                loader.StartLoad(() =>
                {
                    // The bundle is registered with FairyGUI before ShowUI creates the screen from
                    // it.
                    AddGuiResByStream(loader.GetAssetBundle( GlobalData.WebServer + "reservestartui.unity3d"));
                    ShowUI();
                },()=>
                {
                    // isReturnClick makes OnDestroy go back to the main screen instead of treating
                    // the close as a finished test.
                    isReturnClick = true;
                    Dispose();
                });
            }
            else
            {
                // Locally the UI package is added at once, and only the audio waits for the loader
                // before ShowUI.
                AddGuiResByLocal("reservestartui");
                for (int i = 0; i < RightArray.Count; i++)
                {
                    loader.AddList(LoadFileType.Audio,GlobalData.Zi(int.Parse(RightArray[i]),1),"zi"+RightArray[i]);
                    loader.AddList(LoadFileType.Audio,GlobalData.Zi(int.Parse(RightArray[i]),2),"ci"+RightArray[i]);

                }
                loader.StartLoad(ShowUI,()=> //失败回调
                {
                    isReturnClick = true;
                    
                    Dispose();
                });
            }
        
        }

        /// <summary>
        /// Starts a fresh round after the Again button. It clears mistakes and progress, draws a
        /// new question order the same way Awake does, and rebuilds the grid. rightCount and
        /// AllRight keep their values. RefreshZi is reached only when no round is running, which
        /// holds after OnGameEnd.
        /// </summary>
        void Resert()
        {
            cuozi = "";
            cuoziId = "";
            currentZiNum = 0;
            ziIdArray = new List<string>();
            ziArray = new List<string>();
            RightArray = new List<string>();
            RightZiArray = new List<string>();
            //重新打乱字序
            for (int i = 0; i < jd["ZiId"].ValueAsString().Split('|').Length; i++)
            {
                // Refills the working lists, which the shuffle below drains again.
                ziIdArray.Add(jd["ZiId"].ValueAsString().Split('|')[i]);
                ziArray.Add(jd["ZiName"].ValueAsString().Split('|')[i]);
            }

            //保存用于随机出题的原始数组
            for (int i = 0; i < LearnNum; i++)
            {
                int index = UnityEngine.Random.Range(0, ziIdArray.Count);
                
                RightArray.Add(ziIdArray[index]);
                RightZiArray.Add(ziArray[index]);
                ziIdArray.RemoveAt(index);
                ziArray.RemoveAt(index);
            }
            //重新创建当前页面表格
            List_Zi.RemoveChildrenToPool();
            //重新打乱字序
            for (int i = 0; i < jd["ZiId"].ValueAsString().Split('|').Length; i++)
            {
                // Refills the working lists once more; RefreshZi later replaces them with new
                // lists.
                ziIdArray.Add(jd["ZiId"].ValueAsString().Split('|')[i]);
                ziArray.Add(jd["ZiName"].ValueAsString().Split('|')[i]);
            }

            //随机打乱生成列表
            for (int i = 0; i < RightArray.Count; i++)
            {
                // This grid is in question order and is shown only until RefreshZi reshuffles it.
                GComponent com = List_Zi.AddItemFromPool().asCom;
                com.GetChild("Text_Zi").asTextField.text = RightZiArray[i];
                com.name = "Zi_" + RightArray[i] + "_" + RightZiArray[i];

                com.GetChild("Com_Right").visible = false;
                com.GetChild("Com_Wrong").visible = false;
                com.onClick.Add(OnClick);
            }
            // A running round keeps its timer. Otherwise the timer restarts, and RefreshZi
            // shuffles the grid and starts the prompt audio.
            if (isGameStart)
            {
                return;
            }
            else
            {
                time = 0;
                isGameStart = true;
            }
            
            RefreshZi();
        }
        /// <summary>
        /// Creates the screen once resources are loaded, caches its parts and fills the grid in
        /// question order. It also decides how the round starts: after the confirm popup when
        /// entered from the main screen, through AddTVFarme on TV, and otherwise only when Btn_Test
        /// is pressed.
        /// </summary>
        void ShowUI()
        {
            AddGuiToScreen("ReserveStartUI", "ReserveStartUI");

            Com_Result1 = contentPane.GetChild("Com_Result1").asCom;
            Com_Result2 = contentPane.GetChild("Com_Result2").asCom;
            Text_Right = contentPane.GetChild("Com_GameOver").asCom.GetChild("Text_Right").asTextField;
            Text_AchieveTime = contentPane.GetChild("Com_GameOver").asCom.GetChild("Text_AchieveTime").asTextField;
            
            // Maps up to 2 use List_Zi1; later maps hide it and use List_Zi2.
            if (MainUI.currentMapID<=2)
            {
                List_Zi1 = contentPane.GetChild("List_Zi1").asList;
                List_Zi = List_Zi1;
            }
            else
            {
                contentPane.GetChild("List_Zi1").visible = false;
                
                List_Zi2 = contentPane.GetChild("List_Zi2").asList;
                List_Zi2.visible = true;
                List_Zi = List_Zi2;
            }

            Text_Time = contentPane.GetChild("Text_Time").asTextField;
            
            Text_Time.text = (int) time + "秒";

            // t1 and t2 animate the all-correct and with-mistakes result panels in OnGameEnd.
            trans1 = contentPane.GetTransition("t1");
            trans2 = contentPane.GetTransition("t2");
            
            
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_PaiHang").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Test").onClick.Add(OnClick);


            // Grid items are recycled through the list's pool. Each tile's name "Zi_<id>_<name>"
            // is what OnClick later parses, e.g. a tile named with id 15 yields 15 at split index
            // 1.
            List_Zi.RemoveChildrenToPool();
            //重新打乱字序
            for (int i = 0; i < jd["ZiId"].ValueAsString().Split('|').Length; i++)
            {
                // These appended entries are discarded when RefreshZi creates new working lists.
                ziIdArray.Add(jd["ZiId"].ValueAsString().Split('|')[i]);
                ziArray.Add(jd["ZiName"].ValueAsString().Split('|')[i]);
            }
            for (int i = 0; i < RightArray.Count; i++)
            {
                GComponent com = List_Zi.AddItemFromPool().asCom;
                com.GetChild("Text_Zi").asTextField.text = RightZiArray[i];
                com.name = "Zi_" + RightArray[i] + "_" + RightZiArray[i];

                com.GetChild("Com_Right").visible = false;
                com.GetChild("Com_Wrong").visible = false;
                com.onClick.Add(OnClick);
            }

            // On TV the same popup and round start are handled by AddTVFarme, which also sets up
            // focus frames.
            if (!IsTv)
            {
                // IsMainEnterResrve marks the flow that came from the main screen; only in that
                // flow does the test start through the popup.
                if(GlobalData.IsMainEnterResrve)
                {
                    GlobalData.Instance.popTip.Show(
                        "为了检验孩子的学习成果，每" + 3 + "组字完成后需要进行一次单元测试，" + "全部答对后测试通过，才能进入下一组字的学习,点击确定后即进行单元测试！", PopType.POPTYPE_CONFIRM,
                        () =>
                        {
                            PlayClickSound();
                            // Instruction clip 1 plays first and the round starts only in its
                            // completion callback; the isGameStart check keeps a second start from
                            // resetting the timer.
                            PlayLearnMp3(1,() =>
                            {
                                if (isGameStart)
                                {
                                    return;
                                }
                                else
                                {
                                    time = 0;
                                    isGameStart = true;
                                }

                                RefreshZi();
                            });
                        });
                }
            }
            else
            {
                StartCoroutine(AddTVFarme());
            }
        }


        /// <summary>
        /// After the current frame finishes, builds TV focus frames for every grid tile and the
        /// three buttons. In the main-screen flow it then shows the test popup with touch disabled
        /// until it is confirmed. It is rerun after Again because the grid is rebuilt.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();
            for (int i = 0; i < List_Zi.numChildren; i++)
            {
                AddFarme(List_Zi.GetChildAt(i), true);
            }

            AddFarme(contentPane.GetChild("Btn_Return"));
            AddFarme(contentPane.GetChild("Btn_PaiHang"));
            AddFarme(contentPane.GetChild("Btn_Test"));
            if(GlobalData.IsMainEnterResrve)
            {
                // Touch stays off while the popup is up and is restored in its confirm callback,
                // right after the instruction clip is requested.
                GRoot.inst.touchable = false;
                GlobalData.Instance.popTip.Show(
                    "为了检验孩子的学习成果，每" + 3 + "组字完成后需要进行一次单元测试，" + "全部答对后测试通过，才能进入下一组字的学习,点击确定后即进行单元测试！", PopType.POPTYPE_CONFIRM,
                    () =>
                    {
                        PlayClickSound();
                        PlayLearnMp3(1,() =>
                        {
                            if (isGameStart)
                            {
                                return;
                            }
                            else
                            {
                                time = 0;
                                isGameStart = true;
                            }

                            RefreshZi();
                        });
                        GRoot.inst.touchable = true;

                    },null,"",5);
            }
        }

        /// <summary>
        /// Starts the prompt for the character at currentZiNum. It clears any playing audio, queues
        /// that character's "zi" and "ci" clips, and passes OnMp3PlayEnd as the completion
        /// callback, so the prompt repeats.
        /// </summary>
        void AddMp3()
        {
            AudioManager.AudioManagerDispose();

            AudioManager.AddAudioEffectBAudio(loader.GetAudio("zi" + RightArray[currentZiNum]), 0.5f);
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ci" + RightArray[currentZiNum]),0.5f);
            AudioManager.Play_AudioEffectBDic(OnMp3PlayEnd);
        }

        /// <summary>
        /// Re-queues the same two clips with itself as callback, so the current character keeps
        /// being read out; the first clip now gets 3 instead of 0.5 as its second argument. The
        /// loop stops only when another call disposes the audio manager, as the answer handlers and
        /// OnGameEnd do.
        /// </summary>
        void OnMp3PlayEnd()
        {
            AudioManager.AudioManagerDispose();

            AudioManager.AddAudioEffectBAudio(loader.GetAudio("zi" + RightArray[currentZiNum]), 3f);
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ci" + RightArray[currentZiNum]), 0.5f);
            AudioManager.Play_AudioEffectBDic(OnMp3PlayEnd);
        }
        /// <summary>
        /// Shared handler for grid tiles and buttons, dispatched on the sender's name. Tile names
        /// start with "Zi"; buttons are matched by their whole name.
        /// </summary>
        void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            if (name.Substring(0,2) == "Zi")
            {
                // Taps are ignored while an instruction clip is playing.
                if (!IsStartMp3)
                {
                    return;
                }
                // Outside a round, a tap only plays that character's "zi" clip, so the player can
                // listen before the test.
                if (!isGameStart)
                {
                    AudioManager.AudioManagerDispose();
                    AudioManager.AddAudioEffectBAudio(loader.GetAudio("zi" + name.Split('_')[1]), 0.5f);

                    AudioManager.Play_AudioEffectBDic();
                   
                    return;
                }

                // Splitting the tile name on '_' gives the id at index 1 and the name at index 2.
                int ziId = int.Parse(name.Split('_')[1]);
                string ziName = name.Split('_')[2];
                int count = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                Debug.Log(int.Parse(ziIdArray[currentZiNum]));
                // The answer is checked by id against the question order, not by the tile's
                // position in the shuffled grid.
                if (ziId == int.Parse(RightArray[currentZiNum]))
                {
                    Debug.Log("正确的字 ");
                    // Touch stays disabled until the feedback audio finishes, so a second tap
                    // cannot advance currentZiNum twice.
                    GRoot.inst.touchable = false;
                    GComponent com = (e.sender as GComponent).GetChild("Com_Right").asCom;
                    com.visible = true;
                    (e.sender as GComponent)
                        .GetChild("Com_Right")
                        .asCom.GetTransition("t0")
                        .Play(
                            () =>
                            {
                                
                                AudioManager.AudioManagerDispose();
                                // The "Right" clip plays through PlayAudioEffectB and, when that
                                // ends, through PlayAudioEffectA; only then does progress advance.
                                AudioManager.PlayAudioEffectB(Resources.Load<AudioClip>("Right"),()=>
                                {
                                    AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("Right"));
                                    GRoot.inst.touchable = true;
                                    com.visible = false;

                                    currentZiNum++;
                                    rightCount++;
                                    // After the last character the round ends, e.g. when
                                    // currentZiNum goes from 17 to 18 in an 18-character round.
                                    // Otherwise the next character's prompt starts.
                                    if (currentZiNum >= LearnNum)
                                    {
                                        OnGameEnd();
                                    }
                                    else
                                    {
                                        AddMp3();
                                    }
                                });

                            });
                }
                else
                {
                    Debug.Log("错误的字" + RightZiArray[currentZiNum]);
                    // Finds the tile whose id matches the expected character, so its right marker
                    // can be shown beside the wrong one.
                    for (int i = 0; i < List_Zi.numChildren; i++)
                    {
                        if (int.Parse(RightArray[currentZiNum]) ==
                            int.Parse(List_Zi.GetChildAt(i).name.Split('_')[1]))
                        {
                            rightCom = List_Zi.GetChildAt(i).asCom.GetChild("Com_Right").asCom;
                            rightCom.visible = true;
                            break;
                        }
                    }
                    wrongCom = (e.sender as GComponent).GetChild("Com_Wrong").asCom;
                    wrongCom.visible = true;
                    GRoot.inst.touchable = false;
                    // rightCom is set by the loop above; RefreshZi builds the grid from every
                    // RightArray entry, so the expected id is among the tiles.
                    rightCom.GetTransition("t0").Play();
                    (e.sender as GComponent)
                        .GetChild("Com_Wrong")
                        .asCom.GetTransition("t0")
                        .Play(
                            () =>
                            {
                                
                                AudioManager.AudioManagerDispose();
                                AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("Wrong"));
                                
                               
                                // currentZiNum is not advanced: after the delay the same character
                                // is asked again on a reshuffled grid.
                                StartCoroutine(WrongZiResert());
                            });
                    
                }

            }else if (name == "Btn_Return")
            {
                // With mistakes recorded, leaving mid-test still submits the result. The screen
                // closes whether that upload succeeds or fails.
                if (cuozi != "")
                {
                    int Grade = 100;
                    // Three points are taken per distinct mistaken character, e.g. cuoziId "12|40"
                    // gives 100 - 2*3 = 94.
                    Grade = 100 - (cuoziId.Split('|').Length) * 3;
                    if (cuozi == "")
                    {
                        Grade = 100;
                    }
                    AudioManager.AudioManagerDispose();
                    XmlCommand.CompleteReview(Num, float.Parse(time.ToString("F2")), Grade, cuozi, cuoziId,loader);
                    loader.StartLoad(() =>
                    {
                        isReturnClick = true;
                        Dispose();
                    },()=>
                    {
                        isReturnClick = true;
                        Dispose();
                    });
                }
                else
                {
                    isReturnClick = true;
                    Dispose();
                }
            
            }
            else if (name == "Btn_Test")
            {
                PlayClickSound();
                // Pressing Test during a round does nothing.
                if (isGameStart)
                {
                    return;
                }

                // The timer is reset and the grid reshuffled only after instruction clip 1 has
                // finished.
                PlayLearnMp3(1,() =>
                {
                    time = 0;
                    isGameStart = true;
                    RefreshZi();
                });
            }

            else if (name == "Btn_Comfirm")
            {
                // Btn_Comfirm is registered only by UpLoadGrade on the game-over panel.
                Dispose(false);

                GlobalData.Instance.gameObject.GetComponent<ReserveUI>().RefreshState();
            }
            else if (name == "Btn_PaiHang")
            {
                PlayClickSound();
                // Ranking is unavailable while a round runs. The screen is hidden, not disposed,
                // so it remains behind the ranking screen.
                if (isGameStart)
                {
                    return;
                }
                contentPane.visible = false;
                HideAllFarme();
                // The ranking id is Num + 1, e.g. review 4 opens ranking 5.
                GlobalData.Instance.gameObject.AddComponent<PaiHangUI>().id = Num + 1;
            }
        }

        /// <summary>
        /// Runs after a wrong tap. It waits 5 seconds with touch off so both markers stay visible,
        /// then records the expected character as a mistake once. Finally it reshuffles the grid
        /// and restarts the prompt for the same character.
        /// </summary>
        IEnumerator WrongZiResert() 
        {
            yield return new WaitForSeconds(5f);

            GRoot.inst.touchable = true;

            if (wrongCom != null)
            {
                wrongCom.visible = false;
            }

            if (rightCom != null)
            {
                rightCom.visible = false;
            }


            // First mistake: both strings are empty, so the id and name are stored without a
            // separator.
            if (cuoziId == "")
            {
                if (cuoziId == "")
                {
                    cuoziId += RightArray[currentZiNum];
                }
                else
                {
                    cuoziId = cuoziId + "|" + RightArray[currentZiNum];
                }
                if (cuozi == "")
                {
                    cuozi += RightZiArray[currentZiNum];
                }
                else
                {
                    cuozi = cuozi + "|" + RightZiArray[currentZiNum];
                }
            }
            else
            {
                Debug.Log(cuoziId.Split('|').Length);
                if (cuoziId.Split('|').Length == 0)
                {
                    if (cuoziId == RightArray[currentZiNum])
                    {
                        Debug.Log("已经有相同的错字");
                    }
                    else
                    {
                        if (cuoziId == "")
                        {
                            cuoziId += RightArray[currentZiNum];
                        }
                        else
                        {
                            cuoziId = cuoziId + "|" + RightArray[currentZiNum];
                        }
                        if (cuozi == "")
                        {
                            cuozi += RightZiArray[currentZiNum];
                        }
                        else
                        {
                            cuozi = cuozi + "|" + RightZiArray[currentZiNum];
                        }
                    }
                }
                else
                {
                    // isHaveZi stays true only if the expected id is not yet recorded. E.g.
                    // cuoziId "12|40" is unchanged when 40 is missed again, and becomes "12|40|7"
                    // when 7 is missed.
                    bool isHaveZi = true;
                    for (int i = 0; i < cuoziId.Split('|').Length; i++)
                    {
                        if (cuoziId.Split('|')[i] == RightArray[currentZiNum])
                        {
                            Debug.Log("已经有相同的错字");
                            isHaveZi = false;
                            break;
                        }
                    }
                    // Names are appended in step with ids, so both strings keep the same entry
                    // count, which grading and the result list rely on.
                    if (isHaveZi)
                    {
                        if (cuoziId == "")
                        {
                            cuoziId += RightArray[currentZiNum];
                        }
                        else
                        {
                            cuoziId = cuoziId + "|" + RightArray[currentZiNum];
                        }
                        if (cuozi == "")
                        {
                            cuozi += RightZiArray[currentZiNum];
                        }
                        else
                        {
                            cuozi = cuozi + "|" + RightZiArray[currentZiNum];
                        }
                    }
                }
            }

            Debug.Log(cuozi);
            Debug.Log(cuoziId);
            RefreshZi();
        }

        /// <summary>
        /// Rebuilds the grid in a new random order and starts the prompt for the current character;
        /// the question order and progress are unchanged.
        /// </summary>
        void RefreshZi()
        {
            // The first two loops add and then remove LearnNum entries, leaving both lists empty
            // before the shuffled copy of the question order is appended.
            ziIdArray = new List<string>();
            ziArray = new List<string>();
            //重新打乱字序
            for (int i = 0; i < LearnNum; i++)
            {
                ziIdArray.Add(jd["ZiId"].ValueAsString().Split('|')[i]);
                ziArray.Add(jd["ZiName"].ValueAsString().Split('|')[i]);
            }

            //随机打乱顺序
            for (int j = 0; j < LearnNum; j++)
            {
                int index = UnityEngine.Random.Range(0, ziIdArray.Count);
                ziIdArray.RemoveAt(index);
                ziArray.RemoveAt(index);
            }
            //重新创建当前页面表格
            List_Zi.RemoveChildrenToPool();
            // The temporary copies are drained instead, so RightArray itself keeps the question
            // order.
            List<string> tempZiIdArray = new List<string>();
            List<string> tempZiArray = new List<string>();

            //保存用于随机出题的原始数组
            for (int i = 0; i < LearnNum; i++)
            {
                tempZiIdArray.Add(RightArray[i]);
                tempZiArray.Add(RightZiArray[i]);
            }
            // Same draw-and-remove shuffle as in Awake, producing a display order independent of
            // the question order.
            for (int j = 0; j < LearnNum; j++)
            {
                int index = UnityEngine.Random.Range(0, tempZiIdArray.Count);

                ziIdArray.Add(tempZiIdArray[index]);
                ziArray.Add(tempZiArray[index]);
                tempZiIdArray.RemoveAt(index);
                tempZiArray.RemoveAt(index);
            }
            //随机打乱生成列表
            for (int i = 0; i < LearnNum; i++)
            {
                GComponent com = List_Zi.AddItemFromPool().asCom;
                com.GetChild("Text_Zi").asTextField.text = ziArray[i];
                com.name = "Zi_" + ziIdArray[i] + "_" + ziArray[i];

                com.GetChild("Com_Right").visible = false;
                com.GetChild("Com_Wrong").visible = false;
                com.onClick.Add(OnClick);
            }
            // The prompt for RightArray[currentZiNum] starts as soon as the grid is ready.
            AddMp3();
        }

        /// <summary>
        /// Ends a round: it scores the round, queues the CompleteReview upload and stops the timer.
        /// When the loader finishes, it shows result panel 1 (no mistakes) or panel 2 (with the
        /// mistaken characters), each with Ranking, Again and Exit buttons.
        /// </summary>
        void OnGameEnd()
        {
            int Grade = 100;
            // An empty cuoziId still splits into one entry, giving 97, so the empty check below
            // restores 100; three mistakes give 91.
            Grade = 100 - (cuoziId.Split('|').Length) * 3;
            if (cuozi == "")
            {
                Grade = 100;
            }
            AudioManager.AudioManagerDispose();
            // The time is rounded to two decimals through its string form before upload.
            XmlCommand.CompleteReview(Num, float.Parse(time.ToString("F2")), Grade, cuozi, cuoziId,loader);
            // Clearing isGameStart stops Update's timer and keeps Update from calling this method
            // again.
            isGameStart = false;
             loader.StartLoad(() =>
             {
                 if (cuoziId == "")
                 {
                     AllRight = true;
                     Com_Result1.visible = true;
                     // In the main-screen flow, a clean test clears GlobalData.IsReserveStart and
                     // plays instruction clip 4; otherwise clip 2 plays.
                     if (GlobalData.IsMainEnterResrve)
                     {
                         GlobalData.IsReserveStart = false;
                         PlayLearnMp3(4);
                     }
                     else
                     {
                         PlayLearnMp3(2);
                     }

                     // TV focus frames move to the result buttons once the panel's transition has
                     // finished.
                     trans1.Play(() =>
                     {
                         RemoveAllFarme();
                         AddFarme(Com_Result1.GetChild("Btn_Exit"));
                         AddFarme(Com_Result1.GetChild("Btn_PaiHang"));
                         AddFarme(Com_Result1.GetChild("Btn_Again"));
                     });
                     Com_Result1.GetChild("Text_Time").asTextField.text = ChangeTime(time);
                     
                     Com_Result1.GetChild("Btn_PaiHang").onClick.Add(() =>
                     {
                         contentPane.visible = false;
                         HideAllFarme();
                         GlobalData.Instance.gameObject.AddComponent<PaiHangUI>().id = Num + 1;
                     });
                     Com_Result1.GetChild("Btn_Again").onClick.Add(() =>
                     {
                         RemoveAllFarme();
                         // Again plays the panel transition backwards, then Resert starts a new
                         // round on the same screen.
                         trans1.PlayReverse(() =>
                         {
                             Com_Result1.visible = false;
                             Resert();
                             if (IsTv) StartCoroutine(AddTVFarme());
                         });
                     });
                     Com_Result1.GetChild("Btn_Exit").onClick.Add(() =>
                     {
                         // Exit closes this screen and, when ReserveUI is present, asks it to
                         // refresh.
                         Dispose(false);
                         if (GlobalData.Instance.gameObject.GetComponent<ReserveUI>() != null)
                         {
                             GlobalData.Instance.gameObject.GetComponent<ReserveUI>().RefreshState();
                         }
                     });
                 }
                 else
                 {
                     Com_Result2.visible = true;
                     if (GlobalData.IsMainEnterResrve)
                     {
                         // In the main-screen flow, exactly one mistake clears IsReserveStart and
                         // plays clip 5. More mistakes, or any mistakes outside that flow, play
                         // clip 3.
                         if (cuoziId.Split('|').Length == 1)
                         {
                             GlobalData.IsReserveStart = false;
                             PlayLearnMp3(5);
                         }
                         else
                         {
                             PlayLearnMp3(3);
                         }

                     }
                     else
                     {
                         PlayLearnMp3(3);
                     }


                     trans2.Play(() =>
                     {
                         RemoveAllFarme();
                         AddFarme(Com_Result2.GetChild("Btn_Exit"));
                         AddFarme(Com_Result2.GetChild("Btn_PaiHang"));
                         AddFarme(Com_Result2.GetChild("Btn_Again"));
                     });
                     Com_Result2.GetChild("Text_Time").asTextField.text = ChangeTime(time);
                     
                     GList List_CuoZi = Com_Result2.GetChild("List_CuoZi").asList;
                     List_CuoZi.RemoveChildrenToPool();
                     // One tile per recorded mistake, in the order the characters were first
                     // missed.
                     for (int i = 0; i < cuozi.Split('|').Length; i++)
                     {
                         List_CuoZi.AddItemFromPool().asCom.GetChild("Text_Zi").asTextField.text = cuozi.Split('|')[i];
                     }

                     Com_Result2.GetChild("Btn_PaiHang").onClick.Add(() =>
                     {
                         contentPane.visible = false;
                         HideAllFarme();
                         GlobalData.Instance.gameObject.AddComponent<PaiHangUI>().id = Num + 1;
                     });
                     Com_Result2.GetChild("Btn_Again").onClick.Add(() =>
                     {
                         RemoveAllFarme();
                         trans2.PlayReverse(() =>
                         {
                             Com_Result2.visible = false;
                             Resert();
                             if (IsTv) StartCoroutine(AddTVFarme());
                         });
                     });
                     Com_Result2.GetChild("Btn_Exit").onClick.Add(() =>
                     {
                         Dispose(false);
                         if (GlobalData.Instance.gameObject.GetComponent<ReserveUI>() != null)
                         {
                             GlobalData.Instance.gameObject.GetComponent<ReserveUI>().RefreshState();
                         }
                     });
                 }


                 Debug.Log(cuozi);
                 Debug.Log(cuoziId);
             },()=>
             {
                // On a failed upload only isReturnClick is set, so a later close returns to the
                // main screen.
                isReturnClick = true;
             },false,true);
        }

        /// <summary>
        /// Formats elapsed seconds as minutes and seconds, each padded to two digits. E.g. 125.7
        /// gives minute 2 and seconds 5, returned as "02分05秒".
        /// </summary>
        string ChangeTime(float time)
        {
            string achieveReservetime;
            int hour = (int) time / 3600;
            int minute = (int) (time - hour * 3600) / 60;
            int seconds = (int) (time - hour * 3600) % 60;
            if (hour < 10)
            {
                string.Concat("0", hour);
            }
            else
            {
                string.Concat(hour);
            }
            if (minute < 10)
            {
                achieveReservetime = string.Concat("0", minute);
            }
            else
            {
                achieveReservetime = string.Concat(minute);
            }
            if (seconds < 10)
            {
                achieveReservetime =achieveReservetime+"分"+ string.Concat("0", seconds)+"秒";
            }
            else
            {
                achieveReservetime =achieveReservetime+"分"+ string.Concat(seconds)+"秒";
            }

            return achieveReservetime;
        }
        /// <summary>
        /// Logs the CompleteReview response from the loader and wires the game-over panel's confirm
        /// button to OnClick.
        /// </summary>
        void UpLoadGrade()
        {
            Debug.Log(loader.GetString("CompleteReview",true));
            contentPane.GetChild("Com_GameOver").asCom.GetChild("Btn_Comfirm").onClick.Add(OnClick);
        }


        /// <summary>
        /// Advances the timer and its label each frame during a round. Reaching 30 answered
        /// characters also ends the round, regardless of LearnNum.
        /// </summary>
        public override  void Update()
        {
            base.Update();
            if (isGameStart)
            {
                time += Time.deltaTime;
                Text_Time.text = (int) time + "秒";

                if (currentZiNum >= 30)
                {
                    OnGameEnd();
                }
            }
        }

        private void PlayLearnMp3(int num,Action action = null)
        {
            IsStartMp3 = false;
            
            if(IsWeb)
            {
                loader.AddList(LoadFileType.Audio,GlobalData.LibRemote+"/mp3/dycs"+num+".mp3","dycs"+num+".mp3");
                
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                loader.AddList(LoadFileType.Audio,Application.streamingAssetsPath+"/mp3/dycs"+num+".mp3","dycs"+num+".mp3");

            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                loader.AddList(LoadFileType.Audio,"file://"+Application.streamingAssetsPath+"/mp3/dycs"+num+".mp3","dycs"+num+".mp3");

            }
            loader.StartLoad(() =>
            {
                AudioManager.AudioManagerDispose();
                AudioManager.AddAudioEffectBAudio(loader.GetAudio("dycs"+num+".mp3"), 0);
                if (action != null)
                {
                    AudioManager.Play_AudioEffectBDic(() =>
                    {

                        // The action runs before taps are re-enabled, so a round started here is
                        // already live when tiles start responding.
                        action();
                        IsStartMp3 = true;
                    });
                }
                else
                {
                    AudioManager.Play_AudioEffectBDic(() =>
                    {
                        IsStartMp3 = true;
                    });
                }

            }, () =>
            {
                isReturnClick = true;
                Dispose();
            },false,false);
            
        }
        

        /// <summary>
        /// Decides where to go after this screen closes. ReserveUI is shown again unless the
        /// ranking screen is open. In the main-screen flow, a return goes back to MainUI, while a
        /// clean test or few enough mistakes fetch LearnWords and continue to LearnSetup1.
        /// Otherwise the flow goes back to MainUI.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (GlobalData.Instance.GetComponent<PaiHangUI>() == null && GlobalData.Instance.GetComponent<ReserveUI>() != null)
            {
                GlobalData.Instance.gameObject.GetComponent<ReserveUI>().ShowAllFarme();
                GlobalData.Instance.gameObject.GetComponent<ReserveUI>().contentPane.visible = true;
            }

            // Mistake limit for continuing: 1 on maps up to 2 and 2 on later maps. E.g. on map 3
            // two mistakes still continue, but three do not.
            int maxCuozi = 1;
            if (MainUI.currentMapID <= 2)
            {
                maxCuozi = 1;
            }
            else
            {
                maxCuozi = 2;
            }
            if (GlobalData.IsMainEnterResrve)
            {
                // The flag is cleared first, so the next entry is not treated as coming from the
                // main screen.
                GlobalData.IsMainEnterResrve = false;
                if(isReturnClick)
                {
                    GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                    GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                    GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
                    return;
                }
                
                if(AllRight)
                {
                    XmlCommand.LearnWords(loader);
                    loader.StartLoad(() =>
                    {
                        // The response fields ZuId, IsFuXi, IsTodayTask and WordId are each
                        // applied only when present; LoadZuId copies LearnZuId even when ZuId is
                        // absent.
                        GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("LearnWords",true));
                        if (GlobalData.LearnJson["Data"]["ZuId"] != null)
                        {
                            GlobalData.LearnZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                        }

                        if (GlobalData.LearnJson["Data"]["IsFuXi"] != null)
                        {
                            GlobalData.IsReserveStart = GlobalData.LearnJson["Data"]["IsFuXi"].ValueAsBoolean();
                        }
                        GlobalData.LoadZuId = GlobalData.LearnZuId;

                        if (GlobalData.LearnJson["Data"]["IsTodayTask"] != null)
                        {
                            GlobalData.IsTodayTaskDone = GlobalData.LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                        }

                        if (GlobalData.LearnJson["Data"]["WordId"] != null)
                        {
                            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                        }
                        // Whatever IsFuXi set, IsReserveStart ends false before the learning
                        // screen is added.
                        GlobalData.IsReserveStart = false;
                        GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
                    }, () =>
                    {
                        GlobalData.IsMainEnterResrve = false;
                        isReturnClick = true;
                        Dispose();
                    });
                    return;
                }
                
                //大于此时，下一次不能进入学习
                if (cuozi != "" && cuoziId.Split('|').Length <= maxCuozi)
                {
                    // Same LearnWords flow as the clean case, used when mistakes exist but their
                    // count is at most maxCuozi.
                    XmlCommand.LearnWords(loader);
                    loader.StartLoad(() =>
                    {
                        GlobalData.LearnJson = JsonMapper.ToObject(loader.GetString("LearnWords",true));
                        if (GlobalData.LearnJson["Data"]["ZuId"] != null)
                        {
                            GlobalData.LearnZuId = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
                        }

                        if (GlobalData.LearnJson["Data"]["IsFuXi"] != null)
                        {
                            GlobalData.IsReserveStart = GlobalData.LearnJson["Data"]["IsFuXi"].ValueAsBoolean();
                        }
                        GlobalData.LoadZuId = GlobalData.LearnZuId;

                        if (GlobalData.LearnJson["Data"]["IsTodayTask"] != null)
                        {
                            GlobalData.IsTodayTaskDone = GlobalData.LearnJson["Data"]["IsTodayTask"].ValueAsBoolean();
                        }

                        if (GlobalData.LearnJson["Data"]["WordId"] != null)
                        {
                            GlobalData.LearnZiCount = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length;
                        }
                        GlobalData.IsReserveStart = false;
                        GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
                    }, () =>
                    {
                        GlobalData.IsMainEnterResrve = false;
                        isReturnClick = true;
                        Dispose();
                    });
                    return;
                }

                // Reached when the mistake count exceeds maxCuozi, or when no mistakes are
                // recorded but the test did not end all right.
                GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
                GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;

            }
        }
    }
}
