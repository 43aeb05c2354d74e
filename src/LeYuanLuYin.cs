namespace dorronor
{
    /// <summary>
    /// 乐园录音. LuYin for the happy square pieces (children's songs, nursery rhymes, tongue
    /// twisters) and the works MyWorkTwo shows: jd is the piece's GetZuWordInfo answer, the works
    /// type follows the caller, and closing hands that caller back.
    /// </summary>
    public class LeYuanLuYin : LuYin
    {
        protected override string PackageName()
        {
            return "leyuanluyin";
        }

        /// <summary>
        /// GetMyWorks numbering: 2 songs (ErGeUI), 1 rhymes (TongYaoUI), 3 tongue twisters
        /// (RaoKouLingUI). From MyWorkTwo its Type (1 songs, 2 rhymes, 3 tongue twisters, 4
        /// recitations, 5 couplets) is turned into that numbering.
        /// </summary>
        protected override int WorkType()
        {
            if (GlobalData.Instance.GetComponent<MyWorkTwo>() != null)
            {
                switch (MyWorkTwo.Type)
                {
                    case 1: return 2;
                    case 2: return 1;
                    case 3: return 3;
                    case 4: return 5;
                    case 5: return 6;
                }
            }
            if (GlobalData.Instance.GetComponent<ErGeUI>() != null)
            {
                return 2;
            }
            if (GlobalData.Instance.GetComponent<TongYaoUI>() != null)
            {
                return 1;
            }
            return 3;
        }

        /// <summary>
        /// The pieces have a title and '$'-separated lines but no author.
        /// </summary>
        protected override void ShowText()
        {
            contentPane.GetChild("Text_ShiName").asTextField.text = jd["Data"]["biaoti"].ValueAsString();
            ShowLines();
        }

        /// <summary>
        /// MyWorkTwo takes a new recording as its work; the piece screens restart their reading,
        /// as they do when their works lists close.
        /// </summary>
        protected override void ReturnToCaller()
        {
            if (GlobalData.Instance.GetComponent<MyWorkTwo>() != null)
            {
                MyWorkTwo myWorkTwo = GlobalData.Instance.GetComponent<MyWorkTwo>();
                myWorkTwo.contentPane.visible = true;
                myWorkTwo.ShowAllFarme();
                if (isUpload)
                {
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        myWorkTwo.mp3url = fileUrl;
                    }
                    myWorkTwo.ChangeLSDPState();
                    myWorkTwo.RefreshPlayerState();
                }
                return;
            }
            if (isUpload)
            {
                GlobalData.ZPCount++;
            }
            if (GlobalData.Instance.GetComponent<ErGeUI>() != null)
            {
                ErGeUI erge = GlobalData.Instance.GetComponent<ErGeUI>();
                erge.StopAllCoroutines();
                erge.isFollow = false;
                erge.StartCoroutine(erge.LingDu());
                erge.ShowAllFarme();
            }
            else if (GlobalData.Instance.GetComponent<TongYaoUI>() != null)
            {
                TongYaoUI ty = GlobalData.Instance.GetComponent<TongYaoUI>();
                ty.StopAllCoroutines();
                ty.isFollow = false;
                ty.StartCoroutine(ty.LingDu());
                ty.ShowAllFarme();
            }
            else if (GlobalData.Instance.GetComponent<RaoKouLingUI>() != null)
            {
                RaoKouLingUI rkl = GlobalData.Instance.GetComponent<RaoKouLingUI>();
                rkl.StopAllCoroutines();
                rkl.isFollow = false;
                rkl.StartCoroutine(rkl.LingDu());
                rkl.ShowAllFarme();
            }
        }
    }
}
