/*
 * Shows a summary page with three lists of at most five entries each: users, uploaded works and
 * activity messages. Start queues the GetNewLingDu, GetAllWorks and AllDongTai requests, plus the
 * tsshow asset bundle in web mode. When loading succeeds it calls ShowUI, and on failure it calls
 * Dispose. ShowUI parses each response, fills the lists and counters, and names each item so the
 * shared OnClick can tell them apart. A work item's "ZP" name carries its index back into workObj,
 * and OnClick opens OtherWork or MyWork for it depending on whether its UserId matches
 * GlobalData.Uid.
 */
using System;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
public class TSShow : FGUI
{
    GList List_LD;
    GList List_UpLoad;
    /// <summary>
    /// CurrentPage is passed as the page number to all three requests and stays 1 in this code.
    /// </summary>
    int CurrentPage = 1;
    int totalPage;
    JsonData jd;
    /// <summary>
    /// workObj is kept as a field because OnClick looks up the clicked work in it after ShowUI has
    /// returned.
    /// </summary>
    JsonData workObj;
    GList List_Message;
    public void Awake()
    {
    }
    public void Start()
    {
        if (IsWeb)
        {


            loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tsshow.unity3d");
            XmlCommand.GetNewLingDu(CurrentPage, loader);
            XmlCommand.GetAllWorks(CurrentPage, 1, loader);
            XmlCommand.AllDongTai(CurrentPage, loader);
            loader.StartLoad(() =>
            {
                // In web mode the UI package comes from the downloaded bundle, so it must be added
                // before ShowUI calls AddGuiToScreen.
                AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "tsshow.unity3d"));
                ShowUI();
            }
            , () =>
            {
                Dispose();
            }
            );
        }
        else
        {
            // Locally the package is added before loading starts, since no bundle needs to be
            // downloaded.
            AddGuiResByLocal("tsshow");
            XmlCommand.GetNewLingDu(CurrentPage, loader);
            XmlCommand.GetAllWorks(CurrentPage, 1, loader);

            XmlCommand.AllDongTai(CurrentPage, loader);
            loader.StartLoad(ShowUI, () => { Dispose(); });
        }
    }

    void ShowUI()
    {
        AddGuiToScreen("TSShow", "TSShow");
        List_LD = contentPane.GetChild("List_LD").asList;
        List_UpLoad = contentPane.GetChild("List_UpLoad").asList;
        List_Message = contentPane.GetChild("List_Message").asList;
        contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
        contentPane.GetChild("Btn_MoreLD").onClick.Add(OnClick);
        contentPane.GetChild("Btn_MoreUP").onClick.Add(OnClick);
        contentPane.GetChild("Btn_AllZP").onClick.Add(OnClick);
        workObj = JsonMapper.ToObject(loader.GetString("GetAllWorks"));

        contentPane.GetChild("Text_ZuoPinCount").asTextField.text = workObj["Data"]["total"].ValueAsInt().ToString();
        contentPane.GetChild("Text_HongHuaCount").asTextField.text = workObj["Data"]["zan"].ValueAsInt().ToString();
        List_UpLoad.RemoveChildrenToPool();
        // At most five works are shown; any further entries in the response are ignored.
        for (int i = 0; i < workObj["Data"]["item"].Count; i++)
        {
            if (i >= 5)
                break;
            var item = List_UpLoad.AddItemFromPool().asCom;
            if (workObj["Data"]["item"].ValueAsArray()[i]["imgsrc"] != null)
                ((item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader)).AddUrl(GlobalData.PostServer + "/" + workObj["Data"]["item"].ValueAsArray()[i]["imgsrc"]);
            if (workObj["Data"]["item"].ValueAsArray()[i]["biaoti"] != null)
                item.GetChild("Text_ShiName").asTextField.text = workObj["Data"]["item"].ValueAsArray()[i]["biaoti"].ValueAsString();
            // AddTime is split on spaces and its first two parts, date and time, are joined again;
            // a value without a space makes index 1 throw.
            item.GetChild("Text_ShiTime").asTextField.text = workObj["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0] + " " + workObj["Data"]["item"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1];
            item.onClick.Add(OnClick);
            // The name "ZP" plus the list position is how OnClick later recovers the index into
            // workObj["Data"]["item"].
            item.name = "ZP" + i;
        }
        jd = JsonMapper.ToObject(loader.GetString("AllDongTai"));
        List_Message.RemoveChildrenToPool();
        // One snapshot of the current time is used for every relative timestamp and for ages, so
        // all rows are measured against the same moment.
        DateTime dtNow = DateTime.Now;
        for (int i = 0; i < jd["Data"].Count; i++)
        {
            if (i >= 5)
                break;
            var item = List_Message.AddItemFromPool().asCom;
            if (jd["Data"].ValueAsArray()[i]["Message"] != null)
                item.GetChild("Text_Message").asTextField.text = jd["Data"].ValueAsArray()[i]["Message"].ValueAsString();
            GTextField PushTime = item.GetChild("Text_Time").asTextField;
            // AddTime is expected as a dash-separated date, a space, then a colon-separated time;
            // year, month and day are parsed from the first part.
            int year = int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0].Split('-')[0]);
            int month = int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0].Split('-')[1]);
            int day = int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[0].Split('-')[2]);

            // On the same day, only the first time field that is ahead is shown: now 15:10:00 and
            // posted 13:50:00 gives hours 15 > 13, so "2时前"; posted 15:04:30 has equal hours and
            // minutes 10 > 4, so "6分前".
            if (dtNow.Year == year && dtNow.Month == month && dtNow.Day == day)
            {
                if (dtNow.Hour > int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[0]))
                {
                    PushTime.text = (dtNow.Hour - int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[0])) + "时前";
                }
                else if (dtNow.Minute > int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[1]))
                {
                    PushTime.text = (dtNow.Minute - int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[1])) + "分前";
                }
                else if (dtNow.Second > int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[2]))
                {
                    PushTime.text = (dtNow.Second - int.Parse(jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString().Split(' ')[1].Split(':')[2])) + "秒前";

                }
                else
                {
                    // Reached when the hour, minute and second are all not earlier than now, e.g.
                    // the same second.
                    PushTime.text = "1秒前";
                }
            }
            else if (dtNow.Year == year && dtNow.Month == month && dtNow.Day > day)
            {
                PushTime.text = (dtNow.Day - day) + "天前";
            }
            else if (dtNow.Year == year && dtNow.Month > month)
            {
                PushTime.text = (dtNow.Month - month) + "月前";
            }
            else if (dtNow.Year > year)
            {
                PushTime.text = (dtNow.Year - year) + "年前";
            }
        }

        jd = JsonMapper.ToObject(loader.GetString("GetNewLingDu"));
        List_LD.RemoveChildrenToPool();
        for (int i = 0; i < jd["Data"]["item"].Count; i++)
        {
            if (i >= 5)
                break;
            var item = List_LD.AddItemFromPool().asCom;
            // The user's own Face image is shown when IsFace is 1 or 2, or when the entry belongs
            // to the current user; otherwise the shared default.png from LibRemote is shown.
            if (jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 2|| jd["Data"]["item"].ValueAsArray()[i]["IsFace"].ValueAsInt() == 1|| GlobalData.Uid == jd["Data"]["item"].ValueAsArray()[i]["UserId"].ValueAsString())
                ((item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader)).AddUrl(jd["Data"]["item"].ValueAsArray()[i]["Face"].ValueAsString());
            else
                ((item.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader)).AddUrl(GlobalData.LibRemote + "default.png");


            if (jd["Data"]["item"].ValueAsArray()[i]["City"] != null)
                item.GetChild("Text_City").asTextField.text = jd["Data"]["item"].ValueAsArray()[i]["City"].ValueAsString();
            else
                item.GetChild("Text_City").asTextField.text = "未填写";
            // Age defaults to 1; with a Birthday it is the current year minus the first four
            // characters plus one, so a birth year ten years back gives 11.
            int age = 1;
            if (jd["Data"]["item"].ValueAsArray()[i]["Birthday"] != null)
                age = dtNow.Year- int.Parse(jd["Data"]["item"].ValueAsArray()[i]["Birthday"].ValueAsString().Substring(0,4))+1;
            item.GetChild("Text_City").asTextField.text = age + " " + jd["Data"]["item"].ValueAsArray()[i]["NickName"];
            item.onClick.Add(OnClick);
            // The name "Uid" plus the index sends these clicks to the Uid branch of OnClick.
            item.name = "Uid" + i;
        }
    }

    private void OnClick(EventContext e)
    {
        // Dispatch uses the sender's name: first "ZP"-prefixed work items, then "Uid"-prefixed
        // user items, then button names.
        string t = (e.sender as GObject).name;
        Debug.Log(t);
        if (t.Substring(0, 2) == "ZP")
        {
            PlayClickSound();
            // Every character except digits and dots is stripped, so "ZP3" yields 3, the position
            // in workObj's item array.
            int index = int.Parse(System.Text.RegularExpressions.Regex.Replace(t, "[^0-9.]+", ""));


            // The chosen work's JSON is handed to the new component through ZPObj; another user's
            // work opens OtherWork and the current user's own work opens MyWork.
            if (GlobalData.Uid != workObj["Data"]["item"].ValueAsArray()[index]["UserId"].ValueAsString())
            {
                GlobalData.Instance.gameObject.AddComponent<OtherWork>().ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                //其他人的作品
            }
            else
            {
                GlobalData.Instance.gameObject.AddComponent<MyWork>().ZPObj = workObj["Data"]["item"].ValueAsArray()[index];
                //我的作品
            }
            return;
        }
        if (t.Substring(0, 3) == "Uid")
        {
            // Clicks on user items end here without any further action.
            return;
        }

        switch (t)
        {
            case "Btn_MoreLD":
                PlayClickSound();
                GlobalData.Instance.gameObject.AddComponent<TSLDUI>();
                break;
            // These two buttons only play the click sound.
            case "Btn_MoreUP":
            case "Btn_AllZP":
                PlayClickSound();
                break;
            case "Btn_Return":
                Dispose();

                break;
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
