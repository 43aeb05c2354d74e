/*
 * Lists groups of entries returned by the "GetMyCuoZi" request and lets the user pick one entry,
 * or a whole group, to study again. Start queues that request through XmlCommand together with the
 * UI package. The package comes from an asset bundle on GlobalData.WebServer when IsWeb, or from
 * local resources otherwise, and ShowUI builds the list once both have loaded. Refresh repeats the
 * request and rebuilds the same rows. Each clickable item carries its group index and ids in its
 * name; OnClick parses that name to fill GlobalData.LearnJson and then adds LearnSetup1.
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
    public class ReserveWrongUI : FGUI
    {
        /// <summary>
        /// The outer list, with one row component per group in Data.item; each row holds the group
        /// number, an inner List_Zi of entry buttons and a Btn_Clear.
        /// </summary>
        GList List_WrongZi;
        /// <summary>
        /// The last parsed response. OnClick looks up groups in it by the index encoded in the
        /// clicked item's name, so it has to stay in step with the rows on screen.
        /// </summary>
        JsonData jd;

        #region 连接FGUI
        public void Start()
        {
            MyGLoader.AllClaer();
            // Queues the data request on loader before the load starts, so one StartLoad delivers
            // it; ShowUI later reads its text under the same key.
            XmlCommand.GetMyCuoZi(loader);
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "wrongziclearui.unity3d" , "", false, "", "");
                // On success the UI is built only after the bundle has been registered as a GUI
                // package; on failure this view is disposed.
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "wrongziclearui.unity3d", false));
                    ShowUI();
                }, () => {
                    //回到本界面
                    Dispose(false);
                }, true, false);
            }
            else
            {
                AddGuiResByLocal("wrongziclearui");
                loader.StartLoad(ShowUI, () => {
                    //回到本界面
                    Dispose(false);
                }, true, false);
            }
        }

        void ShowUI()
        {
            //添加FGUI界面到对应层
            AddGuiToScreen("WrongZiClearUI", "WrongZiClearUI");
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            List_WrongZi = contentPane.GetChild("List_WrongZi").asList;
            // Returns any earlier rows to the pool before filling, so a rebuild never adds to old
            // rows.
            List_WrongZi.RemoveChildrenToPool();
            jd = JsonMapper.ToObject(loader.GetString("GetMyCuoZi", true));
            // Shows Data.total as the count in the tip; the value is used as sent and is not
            // counted from Data.item.
            contentPane.GetChild("Text_Tip").asTextField.text = "共有" + jd["Data"]["total"] + "个错字需要消除";
            for (int i = 0; i < jd["Data"]["item"].ValueAsArray().Count; i++)
            {
                GComponent com = List_WrongZi.AddItemFromPool().asCom;
                com.GetChild("Text_Group").asTextField.text = (i + 1).ToString();
                GList list = com.GetChild("List_Zi").asList;
                list.RemoveChildrenToPool();
                // Word and WordId are parallel '|'-separated lists; the loop runs over Word, so
                // WordId needs at least as many parts.
                string[] word = jd["Data"]["item"].ValueAsArray()[i]["Word"].ValueAsString().Split('|');
                string[] wordid = jd["Data"]["item"].ValueAsArray()[i]["WordId"].ValueAsString().Split('|');
                string name = "";
                for (int j = 0; j < word.Length; j++)
                {
                    GComponent zi = list.AddItemFromPool().asCom;
                    zi.GetChild("Text_Zi").asTextField.text = word[j];
                    zi.onClick.Add(OnClick);
                    // Each entry is named "Zi<group>_<id>"; for group 0 with WordId "12|34" the
                    // entries become "Zi0_12" and "Zi0_34".
                    zi.name = "Zi" + i + "_" + wordid[j];
                    if (j == 0)
                    {
                        name = "Zi" + i + "_" + wordid[j];
                    }
                    else
                    {
                        // Builds the clear button's name by appending further ids, giving
                        // "Zi0_12|34" in the same example. A one-entry group ends up as "Zi0_12",
                        // the same as its entry button, so both lead to the single-entry path in
                        // OnClick.
                        name = name + "|" + wordid[j];
                    }
                    try
                    {
                        // The matching '|' part of AddTime is split on a space, and its first and
                        // second pieces go to the two text fields. If AddTime is missing or has
                        // too few parts, the exception is swallowed, those fields are left as they
                        // are, and the row is still built.
                        zi.GetChild("Text_AddTime1").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split('|')[j].Split(' ')[0];
                        zi.GetChild("Text_AddTime2").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split('|')[j].Split(' ')[1];
                    }
                    catch { }
                }
                com.GetChild("Btn_Clear").onClick.Add(OnClick);
                com.GetChild("Btn_Clear").name = name;
            }
            // Focus frames are set up again after every build.
            StartCoroutine(AddTVFarme());
        }

        /// <summary>
        /// 刷新错字列表
        /// </summary>
        public void Refresh()
        {
            // Reuses the loader for a fresh "GetMyCuoZi" request; the success callback repeats
            // ShowUI's row building but does not add the screen or the return handler again.
            XmlCommand.GetMyCuoZi(loader);
            loader.StartLoad(() => {
                List_WrongZi.RemoveChildrenToPool();
                jd = JsonMapper.ToObject(loader.GetString("GetMyCuoZi", true));
                contentPane.GetChild("Text_Tip").asTextField.text = "共有" + jd["Data"]["total"] + "个错字需要消除";
                for (int i = 0; i < jd["Data"]["item"].ValueAsArray().Count; i++)
                {
                    GComponent com = List_WrongZi.AddItemFromPool().asCom;
                    com.GetChild("Text_Group").asTextField.text = (i + 1).ToString();
                    GList list = com.GetChild("List_Zi").asList;
                    list.RemoveChildrenToPool();
                    string[] word = jd["Data"]["item"].ValueAsArray()[i]["Word"].ValueAsString().Split('|');
                    string[] wordid = jd["Data"]["item"].ValueAsArray()[i]["WordId"].ValueAsString().Split('|');
                    string name = "";
                    for (int j = 0; j < word.Length; j++)
                    {
                        GComponent zi = list.AddItemFromPool().asCom;
                        zi.GetChild("Text_Zi").asTextField.text = word[j];
                        zi.onClick.Add(OnClick);
                        zi.name = "Zi" + i + "_" + wordid[j];
                        if (j == 0)
                        {
                            name = "Zi" + i + "_" + wordid[j];
                        }
                        else
                        {
                            name = name + "|" + wordid[j];
                        }
                        try
                        {
                            zi.GetChild("Text_AddTime1").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split('|')[j].Split(' ')[0];
                            zi.GetChild("Text_AddTime2").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split('|')[j].Split(' ')[1];
                        }
                        catch { }
                    }
                    com.GetChild("Btn_Clear").onClick.Add(OnClick);
                    com.GetChild("Btn_Clear").name = name;
                }
                StartCoroutine(AddTVFarme());
            }, () => {
                //回到本界面
                Dispose(false);
            }, true, false);
        }
        #endregion

        #region 界面点击方法
        IEnumerator AddTVFarme()
        {
            // Index of the row the focus frame is on. The lambdas below capture it, so it persists
            // across key presses until AddTVFarme runs again and starts over at 0.
            int num = 0;
            // Waits until the end of the frame so the freshly added rows exist before frames are
            // placed on them.
            yield return new WaitForEndOfFrame();
            RemoveAllFarme();
            for (int i = 0; i < List_WrongZi.numChildren; i++)
            {
                // Frames the fourth child (index 3) of each row; the vertical offset subtracts the
                // scroll position and adds 100, so posY 250 gives -150.
                AddFarme(List_WrongZi.GetChildAt(i).asCom.GetChildAt(3), true, 0f, -List_WrongZi.scrollPane.posY + 100f);
            }
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            // Left moves the focus to the return button only.
            LeftDownAction = () => {
                RemoveAllFarme();
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            };
            RightDownAction = () => {
                RemoveAllFarme();
                for (int i = 0; i < List_WrongZi.numChildren; i++)
                {
                    AddFarme(List_WrongZi.GetChildAt(num).asCom.GetChildAt(3), true, 0f, -List_WrongZi.scrollPane.posY + 100f);
                }
                AddFarme(contentPane.GetChild("Btn_Return"), false, 0f, 0f);
            };
            UpDownAction = () => {
                // Up and down act only when the focused object's grandparent is the outer list.
                // num stops at 0 and at the last row, and the list scrolls to keep that row in
                // view.
                if(raycom.parent.parent.name == "List_WrongZi")
                {
                    if (num == 0)
                        return;
                    RemoveAllFarme();
                    num--;
                    List_WrongZi.ScrollToView(num, true);
                    for (int i = 0; i < List_WrongZi.numChildren; i++)
                    {
                        AddFarme(List_WrongZi.GetChildAt(num).asCom.GetChildAt(3), true, 0f, -List_WrongZi.scrollPane.posY + 100f);
                    }
                }
            };
            DownDownAction = () => {
                if (raycom.parent.parent.name == "List_WrongZi")
                {
                    if (num >= List_WrongZi.numChildren - 1)
                        return;
                    RemoveAllFarme();
                    num++;
                    List_WrongZi.ScrollToView(num, true);
                    for (int i = 0; i < List_WrongZi.numChildren; i++)
                    {
                        AddFarme(List_WrongZi.GetChildAt(num).asCom.GetChildAt(3), true, 0f, -List_WrongZi.scrollPane.posY + 100f);
                    }
                }
            };
        }

        /// <summary>
        /// Senders are told apart by name: entry and clear buttons both start with "Zi", and any
        /// other name goes to the switch.
        /// </summary>
        void OnClick(EventContext e)
        {
            
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            int num = 0;
            if (name.Substring(0, 2) == "Zi")
            {
                WebRequestDownloadItem.LearnSetupClear();//清除学习流程信息
                PlayClickSound();
                //获取点击到哪个组的错字
                int group = int.Parse(Regex.Replace(name.Split('_')[0], "[^0-9.]+", ""));
                Debug.Log("点击到的组:" + group);
                //获取点击到组的哪个错字过去学习
                string wordid = name.Split('_')[1];
                //制作对应数据
                JsonData ziJsonData = new JsonData();
                GlobalData.ReviewWrongZi = wordid;
                // Serializing and re-parsing jd gives an independent copy, so the per-field values
                // written into ziJsonData below change that copy and leave jd alone.
                JsonData wrongJson = JsonMapper.ToObject(jd.ToJson());
                ziJsonData["Data"] = wrongJson["Data"]["item"].ValueAsArray()[group];
                //进入直接学习对应组的字序列
                if (wordid.Split('|').Length >= 2)
                {
                    GlobalData.LearnZiCount = wordid.Split('|').Length;
                    GlobalData.LearnJson = ziJsonData;
                }
                else//学习对应组的字
                {
                    // Finds the position of the id in the group's WordId list, and num stays 0 if
                    // no part matches; for example, id "34" in "12|34" gives num 1.
                    for (int i = 0; i < wrongJson["Data"]["item"].ValueAsArray()[group]["WordId"].ValueAsString().Split('|').Length; i++)
                    {
                        if(wrongJson["Data"]["item"].ValueAsArray()[group]["WordId"].ValueAsString().Split('|')[i] == wordid)
                        {
                            num = i;
                            break;
                        }
                    }
                    Debug.Log(num);
                    // Replaces each field of the group item with its part at num. WordId, Word,
                    // Zipingyin and Ciyu are split on '|', while Zipingyint, Zipingyinc and Juzi
                    // are split on '$'.
                    ziJsonData["Data"]["WordId"] = wrongJson["Data"]["item"].ValueAsArray()[group]["WordId"].ValueAsString().Split('|')[num];
                    ziJsonData["Data"]["Word"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Word"].ValueAsString().Split('|')[num];
                    ziJsonData["Data"]["Zipingyin"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Zipingyin"].ValueAsString().Split('|')[num];
                    ziJsonData["Data"]["Zipingyint"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Zipingyint"].ValueAsString().Split('$')[num];
                    ziJsonData["Data"]["Zipingyinc"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Zipingyinc"].ValueAsString().Split('$')[num];
                    ziJsonData["Data"]["Ciyu"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Ciyu"].ValueAsString().Split('|')[num];
                    ziJsonData["Data"]["Juzi"] = wrongJson["Data"]["item"].ValueAsArray()[group]["Juzi"].ValueAsString().Split('$')[num];
                    GlobalData.LearnJson = ziJsonData;
                    GlobalData.LearnZiCount = 1;
                }
                Debug.Log(JsonMapper.ToJson(GlobalData.LearnJson));
                // Hand-over order: mark review mode, hide the frames and this pane, stop the
                // running coroutines and public loads, then add LearnSetup1 to
                // GlobalData.Instance's object.
                GlobalData.IsReview = true;
                HideAllFarme();
                contentPane.visible = false;
                GlobalData.Instance.StopAllCoroutines();
                SZPublicLoader.StopAllPublicLoad();
                GlobalData.Instance.gameObject.AddComponent<LearnSetup1>();
            }
            else
            {
                switch (name)
                {
                    case "Btn_Return":
                        // Dispose receives false in the web build and true otherwise.
                        if (IsWeb)
                        {
                            Dispose(false);
                        }
                        else
                        {
                            Dispose(true);
                        } 
                        break;
                }
            }
        }
        #endregion

        //刷新界面
        public override void Update()
        {
            base.Update();
        }

        //销毁界面，回到原界面
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Re-shows the frames and pane of the ReserveUI component on GlobalData.Instance's
            // object, so that component must be present there.
            GlobalData.Instance.GetComponent<ReserveUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<ReserveUI>().contentPane.visible = true;
        }
    }
}
