/*
 * Builds a poem page from one record chosen by TSIndex. Start registers the TSModel package,
 * queues the GetZuWordInfo request for that index and calls ShowUI once loading finishes. ShowUI
 * clears three lists, then lays out the title, the author and the body lines one character per
 * item. When GlobalData.PinYinSwitch is on, each character gets a pinyin syllable above it, taken
 * in order from a '|'-separated list, so punctuation must be skipped without advancing the
 * syllable index. ShowUI then sets the translation text, and pressing Space in Update saves a PNG
 * of the current frame named after TSIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
public class TSModelUI : FGUI
{
    GList List_Title;
    GList List_ZuoZhe;
    GList List_Shi;
    public JsonData jd;
    /// <summary>
    /// TSIndex selects the record that GetZuWordInfo requests and also names the screenshot file,
    /// e.g. 18 gives "18.png".
    /// </summary>
    int TSIndex = 18;
    void Start()
    {
        UIPackage.AddPackage("TSModel");
        // The request is only queued here; StartLoad runs it, and ShowUI reads the result under
        // the key "GetZuWordInfo".
        XmlCommand.GetZuWordInfo(TSIndex, loader);
        loader.StartLoad(ShowUI);
    }

    void ShowUI()
    {
        AddGuiToScreen("TSModel", "TSModel1");
        List_Title = contentPane.GetChild("List_Title").asList;
        List_ZuoZhe = contentPane.GetChild("List_ZuoZhe").asList;
        List_Shi = contentPane.GetChild("List_Shi").asList;
        // Returning items to the pool before refilling keeps a repeated ShowUI from appending to
        // earlier content.
        List_Title.RemoveChildrenToPool();
        List_ZuoZhe.RemoveChildrenToPool();
        List_Shi.RemoveChildrenToPool();

        jd = JsonMapper.ToObject(loader.GetString("GetZuWordInfo"));
        // Characters in this set get no pinyin slot; the title and author loops check against it
        // to decide whether to consume the next syllable.
        char[] charArray = new char[] { '》', '《', '>', '<', '！', '？', '）', '（', ')', ')', '】', '【', ' ', ']', '[', ',', '.', '?', '!', '\'', '\"', '·' };
        // py indexes the '|'-separated pinyin list and advances only on characters that receive
        // pinyin, e.g. title "《AB》" with pinyin "a|b": 《 is hidden, A shows index 0, B shows index
        // 1, 》 is hidden.
        int py = 0;
        string biaoti = jd["Data"]["biaoti"].ValueAsString();
        for (int i = 0; i < biaoti.Length; i++)
        {
            var item = List_Title.AddItemFromPool().asCom;
            if (GlobalData.PinYinSwitch)
            {
                if (Array.IndexOf(charArray, biaoti.ToCharArray()[i]) >= 0)
                {
                    item.GetChild("Text_PY").visible = false;
                }
                else
                {
                    item.GetChild("Text_PY").visible = true;
                    // The pinyin string is split again for every character, and py must stay below
                    // the syllable count or the index throws.
                    item.GetChild("Text_PY").asTextField.text = jd["Data"]["biaoti_py"].ValueAsString().Split('|')[py];
                    py++;
                }
            }
            else
            {
                item.GetChild("Text_PY").visible = false;
            }

            item.GetChild("Text_Zi").asTextField.text = biaoti.ToCharArray()[i].ToString();

        }
        // Reset so the author's pinyin is read from its first syllable.
        py = 0;
        string zuozhe = jd["Data"]["zuozhe"].ValueAsString();
        string zuozhe_py = jd["Data"]["zuozhe_py"].ValueAsString();
        for (int i = 0; i < zuozhe.Length; i++)
        {
            var item = List_ZuoZhe.AddItemFromPool().asCom;
            if (GlobalData.PinYinSwitch)
            {
                if (Array.IndexOf(charArray, zuozhe.ToCharArray()[i]) >= 0)
                {
                    Debug.Log("是特殊符号");
                    item.GetChild("Text_PY").visible = false;
                }
                else
                {
                    item.GetChild("Text_PY").visible = true;
                    item.GetChild("Text_PY").asTextField.text = zuozhe_py.Split('|')[py];
                    py++;
                }
            }
            else
            {
                item.GetChild("Text_PY").visible = false;
            }

            item.GetChild("Text_Zi").asTextField.text = zuozhe.ToCharArray()[i].ToString();

        }
        string ju1 = jd["Data"]["ju1"].ValueAsString();
        string ju1_py = jd["Data"]["ju1_py"].ValueAsString();
        // vertical_py counts every character across all body lines, starting at -1 so the first
        // character is 0, while vertical_py2 counts characters the regex strips to nothing; their
        // difference indexes ju1_py, so one syllable list is shared across all lines.
        int vertical_py = -1;
        int vertical_py2 = 0;
        // ju1 holds the body lines separated by '$'; each line becomes one List_Shi item with its
        // own List_Line of characters.
        for (int i = 0; i < ju1.Split('$').Length; i++)
        {
            Debug.Log(ju1.Split('$')[i]);
            var item_vertical = List_Shi.AddItemFromPool().asCom;
            item_vertical.GetChild("List_Line").asList.RemoveChildrenToPool();
            string LineStr= ju1.Split('$')[i];
            LineStr = LineStr.Replace(" ", ""); //如果拆开的话 空格会有有的
            for (int ii = 0; ii < LineStr.ToCharArray().Length; ii++)
            {
                if (ii< LineStr.ToCharArray().Length)
                    vertical_py++;

                var item_horizontal = item_vertical.GetChild("List_Line").asList.AddItemFromPool().asCom;
                item_horizontal.GetChild("Text_Zi").asTextField.text = LineStr.ToCharArray()[ii].ToString();
                if (GlobalData.PinYinSwitch&&ii< LineStr.ToCharArray().Length)
                {
                    // The regex deletes punctuation and symbols; a character that leaves a
                    // non-empty result gets pinyin. Example: line "AB，C" with pinyin "a|b|c": A
                    // uses 0-0, B uses 1-0, the comma is hidden and raises vertical_py2 to 1, and
                    // C uses 3-1=2.
                    if (!string.IsNullOrEmpty(System.Text.RegularExpressions.Regex.Replace(item_horizontal.GetChild("Text_Zi").asTextField.text, @"[\[ \] \^ \-_*×――(^)（^）$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "")))
                    {
                        item_horizontal.GetChild("Text_PY").visible = true;
                        item_horizontal.GetChild("Text_PY").asTextField.text = ju1_py.Split('|')[vertical_py-vertical_py2];
                    }
                    else
                    {
                        item_horizontal.GetChild("Text_PY").visible = false;
                        vertical_py2++;
                    }
                }
                else
                {
                    item_horizontal.GetChild("Text_PY").visible = false;
                }


            }
        }
        // The translation is set as one block of text, without per-character layout.
        contentPane.GetChild("Text_YW").asTextField.text = jd["Data"]["yiwen"].ValueAsString();

    }

    public override void Update()
    {
        base.Update();
        if (Input.GetKeyDown(KeyCode.Space))
        {
            //截图
            StartCoroutine(CaptureScreen(Application.streamingAssetsPath + "/"));
        }
    }
    public IEnumerator CaptureScreen(string savePath)
    {

        //等待绘制
        yield return new WaitForEndOfFrame();

        // ReadPixels copies the whole screen into an ARGB32 texture of the same size, and Apply
        // uploads it before encoding.
        var rect = new Rect(0, 0, Screen.width, Screen.height);
        var tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);

        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        //保存图片
        byte[] bytes = tex.EncodeToPNG();
        // WriteAllBytes replaces any existing file, so repeated captures of the same record
        // overwrite one image.
        System.IO.File.WriteAllBytes(savePath + TSIndex + ".png", bytes);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
}
