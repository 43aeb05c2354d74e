/*
 * Shows two lists built from the user's social data: an activity feed of followed users, and a
 * paged list of eight per page that switches between followed users and fans. Awake queues the
 * MyFriends and MyFriendsDongTai requests together with the UI bundle. ShowUI then fills the feed,
 * and AddFriends fills the first friends page. Tab and paging clicks queue MyFriends or MyFans for
 * CurrentPage and reload into AddFriends or AddFun. Both of these overwrite the shared jd, so row
 * clicks always index the list shown last. Closing the screen restores MainUI.
 */
using System;
using System.Collections;
using UnityEngine;
using FairyGUI;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text;

namespace dorronor
{
    public class MyGuanZhu: FGUI
    {
        /// <summary>
        /// jd is reused: it holds the feed reply briefly in ShowUI, and after that whichever
        /// friends or fans page was loaded last.
        /// </summary>
        JsonData jd;

        GList List_Friend;
        GButton Btn_Friend;
        GButton Btn_Fan;
        /// <summary>
        /// CurrentPage starts at 1 and is reset to 1 on every tab switch. Total is the page count,
        /// ceil(total / 8), of the active list.
        /// </summary>
        int CurrentPage = 1;
        int Total ;
        GButton Btn_Last;
        GButton Btn_Next;        
        GList List_DongTai;
        GTextField Text_Tip;
        public void Awake()
        {
            // Both requests are queued before the bundle so they finish in the same StartLoad that
            // comes before ShowUI.
            XmlCommand.MyFriends(CurrentPage,loader);
            XmlCommand.MyFriendsDongTai(loader);

            if (IsWeb)
            {
                //加载资源
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myguanzhu.unity3d");
                //启动加载
                loader.StartLoad(delegate ()
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myguanzhu.unity3d"));
                    ShowUI();
                }, delegate ()
                {
                    this.Dispose(false);
                });
            }
            else
            {
                AddGuiResByLocal("myguanzhu");
                loader.StartLoad(ShowUI, delegate ()
                {
                    this.Dispose(false);
                });
            }
        }

        //展示UI
        private void ShowUI()
        {
            AddGuiToScreen("MyGuanZhu", "MyGuanZhu");
            Text_Tip = contentPane.GetChild("Text_Tip").asTextField;
            List_Friend = contentPane.GetChild("List_Friend").asList;
            List_DongTai = contentPane.GetChild("List_DongTai").asList;
            Btn_Friend = contentPane.GetChild("Btn_Friend").asButton;
            // The friends tab starts selected and untouchable. From then on, the touchable state
            // of Btn_Fan tells OnClick which list is active.
            Btn_Friend.selected = true;
            Btn_Friend.touchable = false;
            Btn_Friend.onClick.Add(this.OnClick);
            Btn_Fan = contentPane.GetChild("Btn_Fan").asButton;
            Btn_Fan.onClick.Add(this.OnClick);
            Btn_Last = contentPane.GetChild("Btn_Last").asButton;
            Btn_Last.visible = false;
            Btn_Next = contentPane.GetChild("Btn_Next").asButton;
            Btn_Last.onClick.Add(this.OnClick);
            Btn_Next.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);

            jd = JsonMapper.ToObject(loader.GetString("MyFriendsDongTai"));    
            List_DongTai.RemoveChildrenToPool();
            // Each feed entry takes its text from the first non-empty field. Zuopin gives an
            // upload message; otherwise JiangZhang gives one of two award messages, depending on
            // whether it equals one particular title. With neither field, only the time is set.
            for (int i = 0; i < jd["Data"].Count; i++)//加载动态列表
            {
                GComponent child = List_DongTai.AddItemFromPool().asCom;
                if (!string.IsNullOrEmpty(jd["Data"].ValueAsArray()[i]["Zuopin"].ValueAsString()))
                {

                    child.GetChild("Text_DongTi").asTextField.text = "[color=#FF33CC]"+ jd["Data"].ValueAsArray()[i]["NickName"] + "[/color] 上传了作品《[color=#00008B]" + jd["Data"].ValueAsArray()[i]["Zuopin"] + "[/color]》,大家快去捧场哦！";
                }
                else if (!string.IsNullOrEmpty(jd["Data"].ValueAsArray()[i]["JiangZhang"].ValueAsString()))
                {
                    if (jd["Data"].ValueAsArray()[i]["JiangZhang"].ValueAsString() == "领读小明星")
                    {
                        child.GetChild("Text_DongTi").asTextField.text = "[color=#FF33CC]" + jd["Data"].ValueAsArray()[i]["NickName"] + "[/color] [color=#00008B]" + jd["Data"].ValueAsArray()[i]["Zuopin"] + "[/color]》,被官方评为领读作品，恭喜！";
                    }
                    else
                    {
                        child.GetChild("Text_DongTi").asTextField.text = "[color=#FF33CC]" + jd["Data"].ValueAsArray()[i]["NickName"] + "[/color] 获得了勋章“[color=#00008B]" + jd["Data"].ValueAsArray()[i]["JiangZhang"] + "[/color]”，恭喜恭喜！";
                    }
                }
                child.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }
            // The feed is built only here; tab and page changes redraw only the friends or fans
            // list.
            AddFriends();
        }

        private void AddFriends()
        {
            Btn_Next.visible = true;
            jd = JsonMapper.ToObject(loader.GetString("MyFriends"));
            // For example, a total of 17 gives ceil(17 / 8) = 3 pages. Next is shown first and
            // then hidden when CurrentPage is on or past the last page, which includes a total of
            // 0.
            Total = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt()/8f);            
            if(CurrentPage >= Total)
            {
                Btn_Next.visible = false;
            }
            List_Friend.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
                
                GComponent child = List_Friend.AddItemFromPool().asCom;
                // IsFace values of 2 or more use the item's Face URL; lower values use default.png
                // under LibRemote.
                if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    (child.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString());
                }
                else
                {
                    (child.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png");
                }

                // Age is counted inclusively from the year in the first four characters of
                // Birthday, so a birth four years before the current year shows 5. Without a
                // Birthday field the age stays 1.
                int nianling = 1;
                if(jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                {
                    nianling = DateTime.Now.Year - int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4))+1;
                }
                Debug.Log(jd["Data"]["item"].ValueAsArray()[i]["NickName"]);
                child.GetChild("Text_AgeAndName").asTextField.text = nianling+"岁 "+jd["Data"]["item"].ValueAsArray()[i]["NickName"];
                // An empty City string shows the placeholder text instead.
                if (!string.IsNullOrEmpty(jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString()))
                {
                    child.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                }                
                else
                {
                    child.GetChild("Text_City").asTextField.text = "未设置城市";
                }

                // Btn_XB is selected only when Sex equals one specific value. With no Sex field
                // the button is left unchanged.
                if (jd["Data"]["item"].ValueAsArray()[i]["Sex"] != null)
                {
                    if (jd["Data"]["item"].ValueAsArray()[i]["Sex"].ValueAsString() == "男")
                    {
                        child.GetChild("Btn_XB").asButton.selected = true;
                    }
                    else
                    {
                        child.GetChild("Btn_XB").asButton.selected = false;
                    }
                }

                // Names hold the row's position on this page, which OnClick uses to index the item
                // array of the current jd.
                child.name = "ZP" + i;
                child.onClick.Add(OnClick);
            }
            Text_Tip.text = "我关注了" + jd["Data"]["total"] + "位小朋友！";
            StartCoroutine(AddTVFarme());
        }

        private void AddFun()
        {
            Btn_Next.visible = true;
            // The rows use the same layout as AddFriends, filled from the MyFans reply.
            jd = JsonMapper.ToObject(loader.GetString("MyFans"));
            Total = (int)Mathf.Ceil(jd["Data"]["total"].ValueAsInt()/8f);
            if (CurrentPage >= Total)
            {
                Btn_Next.visible = false;
            }
            List_Friend.RemoveChildrenToPool();
            for (int i = 0; i < jd["Data"]["item"].Count; i++)
            {
               
                GComponent child= List_Friend.AddItemFromPool().asCom;
                // The head loader is first given an image from the MyGuanZhu package, and then a
                // URL is queued as in AddFriends.
                child.GetChild("Loader_Head").asLoader.texture = UIPackage.CreateObject("MyGuanZhu", "头像").asImage.texture;
                if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() >= 2)
                {
                    (child.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(jd["Data"]["item"][i]["Face"].ValueAsString());
                }
                else
                {
                    (child.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.LibRemote + "default.png");
                }
                int nianling = 1;
                if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                {
                    nianling = DateTime.Now.Year - int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0, 4))+1;
                }
                child.GetChild("Text_AgeAndName").asTextField.text = nianling + "岁 "+ jd["Data"]["item"].ValueAsArray()[i]["NickName"];
                // Unlike AddFriends, only a missing City falls back to the placeholder; an empty
                // string is shown as it is.
                if (jd["Data"]["item"].ValueAsArray()[i]["City"] != null)
                {
                    child.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
                }
                else
                {
                    child.GetChild("Text_City").asTextField.text = "未设置城市";
                }
                if (jd["Data"]["item"].ValueAsArray()[i]["Sex"] != null)
                {
                    if (jd["Data"]["item"].ValueAsArray()[i]["Sex"].ValueAsString() == "男")
                    {
                        child.GetChild("Btn_XB").asButton.selected = true;
                    }
                    else
                    {
                        child.GetChild("Btn_XB").asButton.selected = false;
                    }
                }
                child.name = "ZP" + i;
                child.onClick.Add(OnClick);
            }
            Text_Tip.text = "我有" + jd["Data"]["total"] + "位粉丝了！";
            StartCoroutine(AddTVFarme());

        }

        /// <summary>
        /// Started after every list rebuild, so the frames follow the rows of the current page.
        /// </summary>
        IEnumerator AddTVFarme()
        {
            // Frames of the previous page or tab are removed first, and the rows are added once
            // the list has laid them out.
            RemoveAllFarme();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < List_Friend.numChildren; i++)
            {
                AddFarme(List_Friend.GetChildAt(i));
            }
            AddFarme(Btn_Friend);
            AddFarme(Btn_Fan);
            AddFarme(Btn_Last);
            AddFarme(Btn_Next);
            AddFarme(contentPane.GetChild("Btn_Return"));
        }

        /// <summary>
        /// 重写更新
        /// </summary>
        public override void Update()
        {
            base.Update();

        }
        private void OnClick(EventContext e)
        {
            string id = (e.sender as GObject).name;
            Debug.Log(id);
            // A row click hides this screen's frames and opens PlayerStateUI for that item, with
            // zpid set to 1.
            if (id.Substring(0, 2) == "ZP")
            {
                HideAllFarme();
                contentPane.visible = true;
                int index = int.Parse(System.Text.RegularExpressions.Regex.Replace(id, "[^0-9.]+", ""));
                PlayerStateUI playerstate = GlobalData.Instance.gameObject.AddComponent<PlayerStateUI>();
                playerstate.zpObj = jd["Data"]["item"].ValueAsArray()[index];
                playerstate.zpid = 1;
                return;
            }
            switch (id)
            {
                case "Btn_Return":
                    Dispose(false);
                    break;
          

                // Switching tabs swaps which button is selected and untouchable, returns to page 1
                // with Last hidden, and reloads page 1 of that list. A load failure disposes the
                // screen.
                case "Btn_Friend":
                    PlayClickSound();
                    CurrentPage = 1;
                    Btn_Fan.selected = false;
                    Btn_Fan.touchable =true;
                    Btn_Friend.selected = true;
                    Btn_Friend.touchable = false;
                    Btn_Last.visible = false;
                    XmlCommand.MyFriends(1, loader);
                    loader.StartLoad(this.AddFriends, delegate ()
                    {
                        this.Dispose(false);
                    }, false, true);
                    break;

                case "Btn_Fan":
                    PlayClickSound();
                    CurrentPage = 1;
                    Btn_Fan.selected = true;
                    Btn_Fan.touchable = false;
                    Btn_Friend.selected = false;
                    Btn_Friend.touchable = true;
                    Btn_Last.visible = false;
                    XmlCommand.MyFans(1,loader);
                    loader.StartLoad(this.AddFun, delegate ()
                    {
                        this.Dispose(false);
                    }, false, true);
                    break;
                case "Btn_Last":
                    PlayClickSound();
                    CurrentPage--;
                    Btn_Next.visible = true;
                    // Last hides on reaching page 1, and Next shows because a page after this one
                    // exists.
                    if (CurrentPage <= 1)
                    {
                        Btn_Last.visible = false;
                    }
                    // A touchable Btn_Fan means the friends tab is active, so the page is
                    // requested from MyFriends; otherwise it comes from MyFans.
                    if (Btn_Fan.touchable)
                    {
                        XmlCommand.MyFriends(CurrentPage, loader);
                        loader.StartLoad(this.AddFriends, delegate ()
                        {
                            this.Dispose(false);
                        }, false, true);
                    }
                    else
                    {
                        XmlCommand.MyFans(CurrentPage, loader);
                        loader.StartLoad(this.AddFun, delegate ()
                        {
                            this.Dispose(false);
                        }, false, true);
                    }
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    CurrentPage++;
                    Btn_Last.visible = true;
                    // Next hides on reaching page Total. The load callback applies the same rule
                    // again after it recomputes Total.
                    if (CurrentPage >= Total)
                    {
                        Btn_Next.visible = false;
                    }
                    if (Btn_Fan.touchable)
                    {
                        XmlCommand.MyFriends(CurrentPage, loader);
                        loader.StartLoad(this.AddFriends, delegate ()
                        {
                            this.Dispose(false);
                        }, false, true);
                    }
                    else
                    {
                        XmlCommand.MyFans(CurrentPage, loader);
                        loader.StartLoad(this.AddFun, delegate ()
                        {
                            this.Dispose(false);
                        }, false, true);
                    }
                    break;
            }
        }       

        /// <summary>
        /// 重写清除
        /// </summary>
        public override void OnDestroy()
        {
            // After the base cleanup, the MainUI on the GlobalData instance gets its frames and
            // pane back, and PlayBackGround is called.
            base.OnDestroy();
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }
    }
}
