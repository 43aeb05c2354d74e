/*
 * Shows the user's history for one unit. Start sends GetMyHistory for id along with the UI
 * package, and ShowUI fills one list row per Data entry and sets the header from GlobalData's
 * profile fields. Return disposes the screen, and OnDestroy reveals ReserveUI again.
 */
using FairyGUI;
using LitJson;
using UnityEngine.UI;
using UnityEngine;
namespace dorronor
{
    public class MyHistoryGrade:FGUI
    {
        /// <summary>
        /// Must be set before Start runs, since Start requests the history for it and ShowUI prints
        /// it in the title.
        /// </summary>
        public int id;
        GList List_Grade;
        JsonData jd;
        public void Start()
        {
            XmlCommand.GetMyHistory(id, loader );
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "myhistorygrade.unity3d");
                loader.StartLoad(() => {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "myhistorygrade.unity3d"));
                    ShowUI();
                }, () =>
                {
                    Dispose();
                } );
            }
            else
            {
                AddGuiResByLocal("myhistorygrade");
                loader.StartLoad(ShowUI, () =>
                {
                    Dispose();
                });
            }
        }
        void AddTVFarme()
        {
            AddFarme(contentPane.GetChild("Btn_Return"));
        } 
        void ShowUI()
        {
            AddGuiToScreen("MyHistoryGrade", "MyHistoryGrade");
            contentPane.GetChild("Text_Tip").asTextField.text = "第" + id + "单元";
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            List_Grade = contentPane.GetChild("List_Grade").asList;
            List_Grade.RemoveChildrenToPool();
            jd = JsonMapper.ToObject(loader.GetString("GetMyHistory",true));
            // Rows are numbered from 1 in response order; YTime is shown with a seconds suffix,
            // and Text_AddTime gets font size 35 before its text is set.
            for (int i = 0; i < jd["Data"].Count; i++)
            {
                GComponent _grade = List_Grade.AddItemFromPool().asCom;
                _grade.GetChild("Text_Level").asTextField.text =(i+1).ToString();
                _grade.GetChild("Text_AddTime").asTextField.textFormat.size  =35;
                _grade.GetChild("Text_Time").asTextField.text = jd["Data"].ValueAsArray()[i]["YTime"] + "秒";
                _grade.GetChild("Text_AddTime").asTextField.text = jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
            }
            // The head picture is requested only when a face URL exists; otherwise the loader is
            // left as the UI package set it.
            if (!string.IsNullOrEmpty(GlobalData.Face))
            {
                (contentPane.GetChild("Com_Head").asCom.GetChild("Loader_Head").asLoader as MyGLoader).AddUrl(GlobalData.Face);
            }
            contentPane.GetChild("Text_AgeAndName").asTextField.text = GlobalData.Age + "岁 " + GlobalData.UserBbName;
            // Without a province, the address shows a placeholder saying no city was filled in;
            // the city alone is never shown.
            if (!string.IsNullOrEmpty(GlobalData.UserProvince))
            {
                contentPane.GetChild("Text_Address").asTextField.text = GlobalData.UserProvince + GlobalData.UserCity;
            }
            else
            {
                contentPane.GetChild("Text_Address").asTextField.text = "未填写城市";
            }
            // On TV, AddTVFarme runs 0.1 s later through Invoke by name, so renaming that method
            // would silently stop the frame from being added.
            if (IsTv)
                Invoke("AddTVFarme", 0.1f);
        } 
        void OnClick(EventContext e)
        {
            var btnStr = (e.sender as GObject).name; 
            Debug.Log(btnStr);
            if (btnStr == "Btn_Return")
            {
                Dispose();
            } 
        }
        public override void Update()
        {
            base.Update();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            GlobalData.Instance.GetComponent<ReserveUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<ReserveUI>().contentPane.visible = true;
        }

    }
}
