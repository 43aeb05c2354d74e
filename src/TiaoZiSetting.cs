/*
 * Lets the user mark characters of not-yet-learned groups as skipped, one list row per group of
 * the current map's word list. Start queues the UI package, WordList and GetSetting in the loader,
 * and ShowUI stores the skip list from the setting in GlobalData.TiaoZi and builds the rows.
 * Clicking a skippable character sends UpdateTiaoZi, then SetTiaoZi reloads the setting and
 * toggles that character between blue and black. Black marks a character that is not learned, red
 * a learned one and blue a skipped one, and the legend components get the same three colors.
 */
using System.ComponentModel.Design;
using FairyGUI;
using LitJson;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace dorronor
{
    public class TiaoZiSetting : FGUI
    {
        private GList List_LineZi;
        private JsonData jd;
        /// <summary>
        /// The character last clicked; SetTiaoZi recolors it once the server round trip finishes.
        /// </summary>
        private GComponent zicom;

        public void Start()
        {

            if (IsWeb)
            {
              loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer+"tiaozisetting.unity3d");
              XmlCommand.WordList(MainUI.currentMapID, loader);
              XmlCommand.GetSetting(loader);
              loader.StartLoad(() =>
              {
                  FairyGUI.UIPackage.AddPackage(loader.GetAssetBundle(GlobalData.WebServer+"tiaozisetting.unity3d"));
                  ShowUI();
              }, () => Dispose(false));
            }
            else
            {
              AddGuiResByLocal("tiaozisetting");
              XmlCommand.WordList(MainUI.currentMapID, loader);
              XmlCommand.GetSetting(loader);
              loader.StartLoad(ShowUI, () => Dispose(false));
            }
        }

        private void ShowUI()
        {
            // TiaoZi is a '|'-separated list of skipped word ids, compared in renderListItem
            // against each row's WordId list.
            GlobalData.TiaoZi = JsonMapper.ToObject(loader.GetString("GetSetting"))["Data"]["TiaoZi"].ValueAsString();
            jd = JsonMapper.ToObject(loader.GetString("WordList"));
            AddGuiToScreen("TiaoZiSetting", "TiaoZiSetting");
            List_LineZi = contentPane.GetChild("List_LineZi").asList;
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            List_LineZi.SetVirtualAndLoop();
            List_LineZi.itemRenderer = renderListItem;
            List_LineZi.numItems = jd["Data"].Count;
            List_LineZi.scrollPane.ScrollLeft();
            contentPane.GetChild("Zi_WeiXue").asCom.GetChild("Text_Zi").asTextField.color = Color.black;
            contentPane.GetChild("Zi_YiXue").asCom.GetChild("Text_Zi").asTextField.color = Color.red;
            contentPane.GetChild("Zi_TiaoZi").asCom.GetChild("Text_Zi").asTextField.color = Color.blue;
        }

        /// <summary>
        /// Word and WordId in a row are parallel '|'-separated lists, so character i takes the i-th
        /// text and the i-th id and goes into child i of List_Zi.
        /// </summary>
        private void renderListItem(int index, GObject obj)
        {
            GComponent com = obj.asCom;
            string wordstr = jd["Data"].ValueAsArray()[index]["Word"].ValueAsString();
            string wordIdstr = jd["Data"].ValueAsArray()[index]["WordId"].ValueAsString();
            for (int i = 0; i < wordstr.Split('|').Length; i++)
            {
                GComponent zi = com.GetChild("List_Zi").asList.GetChildAt(i).asCom;
                zi.GetChild("Text_Zi").asTextField.color = Color.black;
                // Handlers and color are reset first because virtual items are recycled between
                // rows.
                zi.onClick.Remove(OnClick);
                if (GlobalData.ZiAllLearnDone) //判断能不能跳字
                {
                    zi.GetChild("Text_Zi").asTextField.text = wordstr.Split('|')[i];
                    zi.GetChild("Text_Zi").asTextField.color = Color.red;
                }
                else
                {
                    // A group counts as learned if it comes before LearnZuId, or equals it once
                    // today's task is done; its characters stay red and cannot be clicked.
                    if (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() < GlobalData.LearnZuId ||
                        (jd["Data"].ValueAsArray()[index]["ZuId"].ValueAsInt() == GlobalData.LearnZuId && GlobalData.IsTodayTaskDone))
                    {
                        zi.GetChild("Text_Zi").asTextField.text = wordstr.Split('|')[i];
                        zi.GetChild("Text_Zi").asTextField.color = Color.red;
                    }
                    else
                    {
                        zi.GetChild("Text_Zi").asTextField.text = wordstr.Split('|')[i];
                        // With TiaoZi "12|30" and WordId "30|31", the first character turns blue
                        // and the second stays black.
                        for (int j = 0; j < GlobalData.TiaoZi.Split('|').Length; j++)
                        {
                            if (GlobalData.TiaoZi.Split('|')[j] == wordIdstr.Split('|')[i])
                            {
                                zi.GetChild("Text_Zi").asTextField.color = Color.blue;
                            }
                        }
                        zi.onClick.Add(OnClick);
                        // The "Id" prefix plus the word id is what OnClick uses to recognise and
                        // parse a skippable character.
                        zi.name = "Id" + wordIdstr.Split('|')[i];
                    }
                }
            }
            com.GetChild("Text_Group").asTextField.text = "第" + jd["Data"].ValueAsArray()[index]["ZuId"] + "组";
        }

        /// <summary>
        /// Called after the UpdateTiaoZi response arrives; it re-fetches the setting so
        /// GlobalData.TiaoZi matches the server before recoloring.
        /// </summary>
        private void SetTiaoZi()
        {
             var json= JsonMapper.ToObject(loader.GetString("UpdateTiaoZi"));
             XmlCommand.GetSetting(loader);
             loader.StartLoad(() =>
             {
                 GlobalData.TiaoZi = JsonMapper.ToObject(loader.GetString("GetSetting"))["Data"]["TiaoZi"].ValueAsString();
                 Debug.Log("跳字:" + GlobalData.TiaoZi);
                 // The toggle follows the character's current color: blue becomes black, and any
                 // other color becomes blue.
                 if (zicom.GetChild("Text_Zi").asTextField.color != Color.blue)
                 {
                     Debug.Log("添加跳字成功");
                     zicom.GetChild("Text_Zi").asTextField.color = Color.blue;
                 }
                 else
                 {
                     Debug.Log("取消跳字成功");
                     zicom.GetChild("Text_Zi").asTextField.color = Color.black;
                 }
            },()=>Dispose(false),false,true);
        }

        private void OnClick(EventContext e)
        {
            var sender = (e.sender as GObject).name;
            Debug.Log(sender);
            if (sender.Substring(0, 2) == "Id")
            {
                // Removing every non-digit and non-dot turns "Id30" into 30 for the update
                // request.
                XmlCommand.UpdateTiaoZi(int.Parse(Regex.Replace(sender, @"[^0-9.]+", "")), loader);
                zicom = (e.sender as GComponent);
                loader.StartLoad(SetTiaoZi, () => Dispose(false), false, false);
            }
            if (sender == "Btn_Return")
            {
                Dispose(false);
                // The character library screen that opened this one (ZiKu..ZiKu4) is told to
                // refresh so it shows the changed skip list.
                GameObject go = GlobalData.Instance.gameObject;
                if (go.GetComponent<ZiKu>() != null) go.GetComponent<ZiKu>().RefreshState();
                if (go.GetComponent<ZiKu2>() != null) go.GetComponent<ZiKu2>().RefreshState();
                if (go.GetComponent<ZiKu3>() != null) go.GetComponent<ZiKu3>().RefreshState();
                if (go.GetComponent<ZiKu4>() != null) go.GetComponent<ZiKu4>().RefreshState();
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
