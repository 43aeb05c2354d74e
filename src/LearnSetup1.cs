/*
 * Runs a character-learning screen. For each character id in the lesson JSON it preloads three
 * audio clips and a card image, then builds a row of character buttons. It shows one character at
 * a time with its word, its sentence and its card while the three clips play in order. Awake only
 * queues the loads, and ShowUI runs once they finish. SetZi, AddMp3 and OnMp3PlayEnd then loop
 * over currentZiNum, advancing three seconds after each character's audio ends until a confirm
 * popup closes the screen. Flags set in OnClick or in the load callback decide in OnDestroy
 * whether LearnSetup2 opens or an earlier screen is shown again.
 */
using System.Collections;
using System.Text.RegularExpressions;
using FairyGUI;
using UnityEngine;

namespace dorronor
{
    public class LearnSetup1 : FGUI
    {
        /// <summary>
        /// Characters of the lesson joined by '|'. Index i here matches index i of ziIdArray, of
        /// the Ciyu entries and of the '$'-separated entries of ju.
        /// </summary>
        private string word;
        /// <summary>
        /// Sentences are separated by '$', not '|', with one sentence per character.
        /// </summary>
        private string ju;
        private string[] ziIdArray;
        private GTextField Text_Zi;
        private GTextField Text_Ci;
        private GTextField Text_Ju;
        /// <summary>
        /// Index of the character now shown. OnMp3PlayEnd can push it to LearnZiCount after the
        /// last character, and SetZi is not scheduled after that.
        /// </summary>
        private int currentZiNum;
        /// <summary>
        /// Static, so other classes can read it after this screen is gone. ShowUI resets it to zero
        /// and Update adds frame time, so frames spent loading are discarded.
        /// </summary>
        public static float LearnTime;
        /// <summary>
        /// Points at List_Com1 or List_Com2, chosen in ShowUI. All later code reaches the buttons
        /// through this alias.
        /// </summary>
        private GList List_Com;
        private GList List_Com1;
        private GList List_Com2;
        /// <summary>
        /// Set by the first character tap and never cleared, so from then on finished audio no
        /// longer advances to the next character.
        /// </summary>
        private bool isClick;
        private GComponent Com_Zi;

        public void Awake()
        {
            if (IsWeb)
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d", "", false, "", "");
            AddGuiResByLocal("learnsetup");
            // int.Parse below throws if an entry is not a number, for example when the field is
            // empty.
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            for (int i = 0; i < ziIdArray.Length; i++)
            {
                int num = int.Parse(ziIdArray[i]);
                // Each id gets three clips keyed by a prefix plus the id; id 12 gives "ZI12",
                // "ci12" and "ju12". AddMp3 reads them back with the same keys.
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(num, 1), "ZI" + num, false, "", "");
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(num, 2), "ci" + num, false, "", "");
                loader.AddList(LoadFileType.Audio, GlobalData.Zi(num, 3), "ju" + num, false, "", "");
            }

            for (int j = 0; j < GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length; j++)
            {
                // Card image keys are the raw id text plus ".png", the same key SetZi passes to
                // GetTextureData.
                loader.AddList(LoadFileType.Images,
                    GlobalData.LibRemote + "ziciju/zi/card/" +
                    GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png",
                    GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png", false, "", "");
            }

            // ShowUI runs after the queue loads. The other callback sets isReturnClick before
            // Dispose, so OnDestroy takes the return path.
            loader.StartLoad(ShowUI, delegate
            {
                isReturnClick = true;
                Dispose();
            });
        }

        public void ShowUI()
        {
            LearnTime = 0f;
            if (!GlobalData.IsReview)
                PlayerPrefs.SetInt("LearnSetup", 1);
            word = GlobalData.LearnJson["Data"]["Word"].ValueAsString();
            ju = GlobalData.LearnJson["Data"]["Juzi"].ValueAsString();
            ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
            // On web builds the package is added from the loaded bundle only when no package of
            // that name is registered yet.
            if (IsWeb && UIPackage.GetByName("LearnSetup") == null)
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "learnsetup.unity3d", false));
            AddGuiToScreen("LearnSetup", "LearnSetup1");
            Text_Zi = contentPane.GetChild("Text_Zi").asTextField;
            Text_Ci = contentPane.GetChild("Text_Ci").asTextField;
            Text_Ju = contentPane.GetChild("Text_Ju").asTextField;

            List_Com1 = contentPane.GetChild("List_Com1").asList;
            List_Com2 = contentPane.GetChild("List_Com2").asList;
            // Maps up to 2 use the first list. Later maps switch to the second list and hide the
            // tip image, but fill it the same way.
            if (MainUI.currentMapID <= 2)
            {
                List_Com = List_Com1;
                List_Com.RemoveChildrenToPool();
                for (int i = 0; i < GlobalData.LearnZiCount; i++)
                {
                    GComponent item = List_Com.AddItemFromPool().asCom;
                    // The word text must hold at least LearnZiCount entries, or this Split index
                    // throws. Names are 1-based: the third item becomes "Btn_Zi3", which OnClick
                    // turns back into index 2.
                    item.GetChild("Btn_Zi").asCom.GetChild("Text_Zi").asTextField.text = word.Split('|')[i];
                    item.name = "Btn_Zi" + (i + 1);
                    item.onClick.Add(OnClick);
                }
            }
            else
            {
                List_Com = List_Com2;
                List_Com1.visible = false;
                List_Com2.visible = true;
                contentPane.GetChild("Image_Tip").visible = false;
                List_Com.RemoveChildrenToPool();
                for (int j = 0; j < GlobalData.LearnZiCount; j++)
                {
                    GComponent item = List_Com.AddItemFromPool().asCom;
                    item.GetChild("Btn_Zi").asCom.GetChild("Text_Zi").asTextField.text = word.Split('|')[j];
                    item.name = "Btn_Zi" + (j + 1);
                    item.onClick.Add(OnClick);
                }
            }

            // currentZiNum still holds its default of 0 here, so the first character is shown and
            // its audio starts.
            SetZi();
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_Next").onClick.Add(OnClick);
            StartCoroutine(AddTVFarme());
            SZPublicLoader publicLoader = GlobalData.Instance.gameObject.GetComponent<SZPublicLoader>();
            // Starts preloading for the next step unless that loader is already running or this is
            // a TV build.
            if (!SZPublicLoader.learnSetup2Loader.GetIsRuning() && !IsTv)
                publicLoader.LearnSetup2Load();
        }

        private IEnumerator AddTVFarme()
        {
            // Old frames are removed first. Item widths are read only after the end of the frame.
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Com.numChildren; i++)
                AddFarme(List_Com.GetChildAt(i), true,
                    (List_Com.numChildren - (GlobalData.LearnZiCount - 1)) / 2 * List_Com.GetChildAt(i).width,
                    0f);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            AddFarme(contentPane.GetChild("Btn_Next"), false, 0f, 0f);
        }

        private void SetZi()
        {
            // When advancing in order, only the previous button needs deselecting. OnClick
            // deselects every button itself before jumping.
            if (currentZiNum > 0)
                List_Com.GetChildAt(currentZiNum - 1).asCom.GetChildAt(0).asButton.selected = false;
            List_Com.GetChildAt(currentZiNum).asCom.GetChildAt(0).asButton.selected = true;
            Text_Zi.text = word.Split('|')[currentZiNum];
            contentPane.GetChild("Com_Zi").asCom.GetChild("Loader_ZiCard").asLoader.texture =
                new NTexture(loader.GetTextureData(
                    GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[currentZiNum] + ".png",
                    false));
            Text_Ci.text = GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString().Split('|')[currentZiNum];
            // Takes the '$' entry at the same index and strips the listed punctuation, brackets
            // and spaces before display.
            string text = Regex.Replace(ju.Split('$')[currentZiNum],
                "[|\\[ \\] \\^ \\-_*×――(^)（^）$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "");
            Text_Ju.text = text;
            // Frames are rebuilt on every character change, then the current button is marked.
            StartCoroutine(AddTVFarme());
            ShowFarme(List_Com.GetChildAt(currentZiNum));
            AddMp3();
        }

        private void AddMp3()
        {
            AudioManager.AudioManagerDispose();
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ZI" + ziIdArray[currentZiNum]), 0.5f);
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ci" + ziIdArray[currentZiNum]));
            AudioManager.AddAudioEffectBAudio(loader.GetAudio("ju" + ziIdArray[currentZiNum]));
            // Clips play in queue order (character, word, sentence). The callback runs when
            // playback ends and starts the advance logic.
            AudioManager.Play_AudioEffectBDic(delegate { StartCoroutine(OnMp3PlayEnd()); });
        }

        private IEnumerator OnMp3PlayEnd()
        {
            // After any tap, the end of playback stops here and the index stays where the tap put
            // it.
            if (isClick)
                yield break;
            currentZiNum++;
            // With LearnZiCount 4 the index reaches 4 after the fourth character. The screen waits
            // 3 seconds, then its popup's confirm sets isNextClick and disposes, which leads
            // OnDestroy to add LearnSetup2.
            if (currentZiNum >= GlobalData.LearnZiCount)
            {
                yield return new WaitForSeconds(3f);
                GlobalData.Instance.popTip.Show("游戏结束", PopType.POPTYPE_CONFIRM, delegate
                {
                    isNextClick = true;
                    AudioManager.AudioManagerDispose();
                    Dispose();
                });
            }
            else
            {
                // Clears the played clips and schedules SetZi by name in 3 seconds. OnClick
                // cancels this pending call.
                AudioManager.Clear_AudioEffectBDic();
                if (!isClick)
                    Invoke("SetZi", 3f);
            }
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            // Only the first six characters are compared, so every item name starting with
            // "Btn_Zi" takes this branch.
            if (name.Substring(0, 6) == "Btn_Zi")
            {
                // Keeps only digits and dots, so "Btn_Zi3" parses to 3.
                int num = int.Parse(Regex.Replace(name, "[^0-9.]+", ""));
                // A jump can land anywhere, so the pending auto-advance is cancelled and every
                // selection is cleared before the chosen character is shown.
                CancelInvoke("SetZi");
                for (int i = 0; i < List_Com.numChildren; i++)
                    List_Com.GetChildAt(i).asCom.GetChildAt(0).asButton.selected = false;
                currentZiNum = num - 1;
                isClick = true;
                SetZi();
                return;
            }

            if (name == "Btn_Return")
            {
                isReturnClick = true;
                // Cancels every pending Invoke, including a scheduled SetZi, before the screen is
                // disposed.
                CancelInvoke();
                Dispose();
                AudioManager.AudioManagerDispose();
                return;
            }

            if (name == "Btn_Next")
            {
                CancelInvoke();
                isNextClick = true;
                AudioManager.AudioManagerDispose();
                Dispose();
            }
        }

        public override void Update()
        {
            base.Update();
            LearnTime += Time.deltaTime;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops all coroutines on the shared GlobalData instance, not just this screen's.
            GlobalData.Instance.StopAllCoroutines();
            SZPublicLoader.StopAllPublicLoad();
            // With no flag set, the screen was closed some other way and falls back to the
            // previous screen, as Return does. isLastClick alone reaches neither branch below.
            if (!isNextClick && !isLastClick && !isReturnClick)
            {
                ReturnFun();
                return;
            }

            if (isNextClick)
            {
                GlobalData.Instance.gameObject.AddComponent<LearnSetup2>();
                return;
            }

            if (isReturnClick)
                ReturnFun();
        }

        private void ReturnFun()
        {
            // Caller screens are checked in a fixed order and only the first one found is shown
            // again, with its frames restored. MainUI is the fallback and also gets
            // PlayBackGround.
            if (GlobalData.Instance.GetComponent<ReserveWrongUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveWrongUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveWrongUI>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ReserveChoiceUI>() != null)
            {
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ReserveChoiceUI>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ZiKu>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ZiKu2>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu2>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu2>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ZiKu3>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu3>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu3>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ZiKu4>() != null)
            {
                GlobalData.Instance.GetComponent<ZiKu4>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiKu4>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>() != null)
            {
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<DayTaskLearnDoneUI>().contentPane.visible = true;
                return;
            }

            if (GlobalData.Instance.GetComponent<ZiLearnDoneUI>() != null)
            {
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().ShowAllFarme();
                GlobalData.Instance.GetComponent<ZiLearnDoneUI>().contentPane.visible = true;
                return;
            }

            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
        }

    }
}
