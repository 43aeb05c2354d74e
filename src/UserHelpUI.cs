using FairyGUI;
using UnityEngine;

namespace dorronor
{
    /// <summary>
    /// 使用帮助. The help course that MainUI's Btn_Help opens: one page per step, paged with
    /// Btn_Last and Btn_Next. Btn_XiaoGuo hides the course and opens XiaoGuoJiaBei, whose
    /// OnDestroy calls ShowCourse and ShowAllFarme here to bring the course back.
    /// </summary>
    public class UserHelpUI : FGUI
    {
        /// <summary>
        /// The course, one page per entry.
        /// </summary>
        private static readonly string[] Course = new string[]
        {
            "每天点击“学习中心”，跟着三个步骤学习当天的汉字，学完再玩三个小游戏巩固。",
            "“复习测试”按单元检测学过的汉字，写错的字会收进错字本，可以反复练习后清除。",
            "“字库”里可以按分组复习学过的字，已经认识的字可以在设置里跳过。",
            "“唐诗朗读”和“开心广场”里可以听、跟读，上传真实头像后还可以录音上传作品。",
            "“宝宝作品”里可以听自己的作品，看看小朋友们送的小红花、点赞和留言。",
            "关注“小果加贝”并绑定账号后，家长可以随时查看宝宝的学习情况。"
        };

        private GComponent Com_Course;
        private GTextField Text_Course;
        private GTextField Text_Page;
        private GButton Btn_Last;
        private GButton Btn_Next;
        private int page = 0;

        public void Awake()
        {
            if (IsWeb)
            {
                loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "userhelpui.unity3d", "", false, "", "");
                loader.StartLoad(() =>
                {
                    AddGuiResByStream(loader.GetAssetBundle(GlobalData.WebServer + "userhelpui.unity3d"));
                    ShowUI();
                }, () => { Dispose(); });
            }
            else
            {
                AddGuiResByLocal("userhelpui");
                ShowUI();
            }
        }

        private void ShowUI()
        {
            AddGuiToScreen("UserHelpUI", "UserHelpUI");
            Com_Course = contentPane.GetChild("Com_Course").asCom;
            Text_Course = Com_Course.GetChild("Text_Course").asTextField;
            Text_Page = Com_Course.GetChild("Text_Page").asTextField;
            Btn_Last = Com_Course.GetChild("Btn_Last").asButton;
            Btn_Next = Com_Course.GetChild("Btn_Next").asButton;
            Btn_Last.onClick.Add(OnClick);
            Btn_Next.onClick.Add(OnClick);
            contentPane.GetChild("Btn_Return").onClick.Add(OnClick);
            contentPane.GetChild("Btn_XiaoGuo").onClick.Add(OnClick);
            ShowCourse();
        }

        /// <summary>
        /// Shows the course again from its first page, with the focus frames rebuilt for it.
        /// </summary>
        public void ShowCourse()
        {
            contentPane.visible = true;
            Com_Course.visible = true;
            page = 0;
            ShowPage();
            RemoveAllFarme();
            AddFarme(Btn_Next, false, 0, 0);
            AddFarme(Btn_Last, false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_XiaoGuo"), false, 0, 0);
            AddFarme(contentPane.GetChild("Btn_Return"), false, 0, 0);
        }

        /// <summary>
        /// Fills the current page. Btn_Last is hidden on the first page and Btn_Next on the last.
        /// </summary>
        private void ShowPage()
        {
            Text_Course.text = Course[page];
            Text_Page.text = (page + 1) + "/" + Course.Length;
            Btn_Last.visible = page > 0;
            Btn_Next.visible = page < Course.Length - 1;
        }

        private void OnClick(EventContext e)
        {
            string name = (e.sender as GObject).name;
            Debug.Log(name);
            switch (name)
            {
                case "Btn_Last":
                    PlayClickSound();
                    if (page > 0)
                    {
                        page--;
                    }
                    ShowPage();
                    break;
                case "Btn_Next":
                    PlayClickSound();
                    if (page < Course.Length - 1)
                    {
                        page++;
                    }
                    ShowPage();
                    break;
                case "Btn_XiaoGuo":
                    PlayClickSound();
                    // The course is hidden, not disposed; XiaoGuoJiaBei brings it back when it
                    // closes.
                    HideAllFarme();
                    Com_Course.visible = false;
                    GlobalData.Instance.gameObject.AddComponent<XiaoGuoJiaBei>();
                    break;
                case "Btn_Return":
                    PlayExitSound();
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
            // MainUI hid its panel and stopped its music when it opened the help.
            GlobalData.Instance.GetComponent<MainUI>().contentPane.visible = true;
            GlobalData.Instance.GetComponent<MainUI>().ShowAllFarme();
            GlobalData.Instance.GetComponent<MainUI>().PlayBackGround();
        }
    }
}
