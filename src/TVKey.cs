/*
 * An on-screen keyboard that edits a copy of another text field. Awake loads and shows the tvkey
 * package, routes clicks from every button child to OnClick and registers each one with AddFarme.
 * AddInputText must be given the target field before confirming, because confirming writes back
 * into Choice_Key. Keys with five-character names type into Input_Key, while confirm, exit,
 * backspace and caps are handled by name. When the keyboard closes, the fGUI it was given, if set,
 * has ShowAllFarme called on it.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace dorronor
{
  public class TVKey : FGUI
  {
    GTextField Input_Key;

    GButton Btn_Caps;
    public void Awake()
    {
      AddGuiResByLocal("tvkey");
      AddGuiToScreen("TVKey", "TVKey");
      Input_Key = contentPane.GetChild("Input_Key").asTextField;
      Btn_Caps = contentPane.GetChild("Btn_Caps").asButton;
      // Only children that are buttons get the click handler, so labels and the input text are not
      // affected.
      for (int i = 0; i < contentPane.numChildren; i++)
      {
        if (contentPane.GetChildAt(i).asButton != null)
        {
          contentPane.GetChildAt(i).onClick.Add(OnClick);
          AddFarme(contentPane.GetChildAt(i));
        }
      }
    }
    public Action ConfirmAction;
    public Action CanelAction;
    public GTextField Choice_Key;
    /// <summary>
    /// 添加输入框字段
    /// </summary>
    public void AddInputText(GTextField gText)
    {
      Choice_Key = gText;
      // Input_Key starts as a copy of the target's text, and edits stay local until confirm.
      Input_Key.text = Choice_Key.text;

    }
    void OnClick(EventContext e)
    {
      string t = (e.sender as GObject).name;
      Debug.Log(t);
      // "Num_" names append their digit, e.g. "Num_7" appends 7; any other five-character name
      // appends its fifth character, lower-cased, or upper-cased while Btn_Caps is selected.
      if (t.Length == 5)
      {
        if (t.Substring(0, 4) == "Num_")
        {
          int num_value = int.Parse(System.Text.RegularExpressions.Regex.Replace(t, "[^0-9.]+", ""));
          Input_Key.text += num_value;
          return;
        }
        string value = t.Substring(4, 1);
        if (Btn_Caps.selected)
          value = value.ToUpper();
        else
          value = value.ToLower();
        Input_Key.text += value;
        return;
      }
      switch (t)
      {
        case "Btn_Confirm"://确定
          // Confirm writes the typed text back into Choice_Key first, so ConfirmAction sees it.
          Choice_Key.text = Input_Key.text;
          Dispose();
          PlayExitSound();
          if (ConfirmAction != null)
          {
            ConfirmAction();
          }
          fGUI.ShowAllFarme();
          break;
        case "Btn_Exit"://退出
          Dispose();
          break;
        case "Btn_Delete"://退格
          // Backspace on empty text does nothing.
          if (Input_Key.text.Length > 0)
          {
            Input_Key.text = Input_Key.text.Substring(0, Input_Key.text.Length - 1);
          }
          break;
        case "Btn_Caps":
          // Caps flips Btn_Caps.selected, which the letter branch reads to choose upper or lower
          // case.
          if (!Btn_Caps.selected)
          {
            for (int i = 0; i < contentPane.numChildren; i++)
            {
              if (contentPane.GetChildAt(i).asButton != null && contentPane.GetChildAt(i).name.Length == 5 && contentPane.GetChildAt(i).name.Substring(0, 4) == "Btn")
              {
                contentPane.GetChildAt(i).asButton.selected = true;
              }
            }
            Btn_Caps.selected = true;

          }
          else
          {
            for (int i = 0; i < contentPane.numChildren; i++)
            {
              if (contentPane.GetChildAt(i).asButton != null && contentPane.GetChildAt(i).name.Length == 5 && contentPane.GetChildAt(i).name.Substring(0, 4) == "Btn")
              {
                contentPane.GetChildAt(i).asButton.selected = false;
              }
            }
            Btn_Caps.selected = false;
          }
          break;
      }
    }
    public override void Update()
    {
      base.Update();

    }


    /// <summary>
    /// fGUI is the screen restored with ShowAllFarme when the keyboard closes, both on confirm and
    /// in OnDestroy.
    /// </summary>
    public FGUI fGUI;
    public override void OnDestroy()
    {
      base.OnDestroy();
      if (fGUI != null)
        fGUI.ShowAllFarme();
    }
  }
}
