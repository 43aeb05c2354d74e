/*
 * Opens a modal pop-up from the PopTip package in one of three layouts and routes its button
 * clicks to caller callbacks. Show builds the page only when none is open. It wires the layout's
 * buttons to YesExe and NoExe, stores the matching callbacks, and with a non-zero time starts
 * OnTimerStart once a second. YesExe and NoExe each run their own callback, then clear both
 * callbacks, stop the timer, dispose the page, remove the package and unload the bundle. Because
 * of that teardown, the next Show loads and builds everything again.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using System;

namespace dorronor
{
    /// <summary>
    /// Modal pop-up with one or two buttons and an optional countdown that ends it when it reaches
    /// zero (Yes, or No on a close-only pop-up).
    /// </summary>
    public class PopTip : FGUI
    {
        static bool _instance = false;
        /// <summary>
        /// Static, so it holds the page of the last PopTip shown by any instance and is set to null
        /// when one closes.
        /// </summary>
        public static GComponent popTipPanel;
        /// <summary>
        /// Seconds left in the countdown; 0 means the pop-up has none.
        /// </summary>
        float timer = 0;
        System.Action yeFun;
        System.Action noFun;
        public override void Update()
        {
            if (contentPane == null)
            {
                return;
            }
            base.Update();
        }

        public void Show(string content, PopType type = PopType.POPTYPE_RIGTH_CLOSE, System.Action ye = null, System.Action no = null, string title = "", float time = 0)
        {
            // A Show while this instance's pop-up is open is ignored, along with its callbacks and
            // text.
            if (contentPane != null)
            {
                return;
            }

            if (UIPackage.GetByName("PopTip") == null)
            {
                UIPackage.AddPackage("PopTip");
            }

            switch (type)
            {
                // Close-only layout: it has just a No button, so the ye callback is not stored.
                case PopType.POPTYPE_RIGTH_CLOSE:
                    {
                        popTipPanel = AddGuiToScreen("PopTip", "Popup");
                        popTipPanel.width = GRoot.inst.width;
                        popTipPanel.height = GRoot.inst.height;

                        contentPane.GetChild("Btn_No").asButton.onClick.Add(NoExe);
                        noFun = no;

                        AddFarme(contentPane.GetChild("Btn_No"), false);

                        // An empty title keeps whatever title the layout already has.
                        if (title != "")
                        {
                            contentPane.GetChild("title").asTextField.text = title;
                        }
                    }
                    break;
                // Two-button layout: both callbacks are stored and both buttons are wired.
                case PopType.POPTYPE_CONFIRM_CANCEL:
                    {
                        popTipPanel = AddGuiToScreen("PopTip", "Popup1");
                        popTipPanel.width = GRoot.inst.width;
                        popTipPanel.height = GRoot.inst.height;

                        contentPane.GetChild("Btn_Yes").asButton.onClick.Add(YesExe);
                        yeFun = ye;

                        contentPane.GetChild("Btn_No").asButton.onClick.Add(NoExe);
                        noFun = no;
                        if (title != "")
                        {
                            contentPane.GetChild("title").asTextField.text = title;
                        }

                        AddFarme(contentPane.GetChild("Btn_Yes"), false);
                        AddFarme(contentPane.GetChild("Btn_No"), false);
                    }
                    break;
                // Yes-only layout: the no callback is not stored.
                case PopType.POPTYPE_CONFIRM:
                    {
                        popTipPanel = AddGuiToScreen("PopTip", "Popup2");
                        popTipPanel.width = GRoot.inst.width;
                        popTipPanel.height = GRoot.inst.height;

                        contentPane.GetChild("Btn_Yes").asButton.onClick.Add(YesExe);
                        yeFun = ye;

                        if (title != "")
                        {
                            contentPane.GetChild("title").asTextField.text = title;
                        }

                        AddFarme(contentPane.GetChild("Btn_Yes"), false);
                    }
                    break;
                default:
                    break;
            }

            contentPane.GetChild("content").asTextField.text = content;
            contentPane.sortingOrder = 1;
            timer = time;
            // The label shows the start value, then OnTimerStart first runs with no delay. With
            // time 3 the label reads 2, then 1 a second later, then 0, and the pop-up closes about
            // two seconds after it opens.
            if (time != 0)
            {
                contentPane.GetChild("timetext").asTextField.text = timer.ToString();
                InvokeRepeating("OnTimerStart", 0, 1);
            }

        }

        public void OnTimerStart()
        {
            if (contentPane == null)
            {
                return;
            }
            // Decrementing before the check means the label is set to 0 just before the pop-up
            // closes.
            timer--;
            contentPane.GetChild("timetext").asTextField.text = timer.ToString();
            // When the countdown ends it acts like Yes, or like No for a pop-up that has only a
            // No button.
            if (timer <= 0)
            {
                if (contentPane.GetChild("Btn_Yes") == null)
                    NoExe();
                else
                    YesExe();
            }
        }

        public void YesExe()
        {
            PlayClickSound();
            // The callback runs before teardown, so contentPane is still set; a Show called from
            // inside it returns at once.
            if (yeFun != null)
                yeFun();
            // Both callbacks are cleared so a later pop-up from this instance cannot fire these
            // handlers.
            yeFun = null;
            noFun = null;
            // Stops the repeating OnTimerStart countdown.
            CancelInvoke();
            RemoveAllFarme();
            contentPane.Dispose();
            contentPane = null;
            popTipPanel = null;
            if (UIPackage.GetByName("PopTip") != null)
            {
                // Removing the package means the next Show adds it again.
                UIPackage.RemovePackage("PopTip");
            }
            if (assestBundle != null)
            {
                assestBundle.Unload(true);
            }
        }

        public void NoExe()
        {
            PlayClickSound();
            // Same teardown as YesExe, but runs the no callback instead.
            if (noFun != null)
                noFun();
            yeFun = null;
            noFun = null;
            CancelInvoke();
            RemoveAllFarme();
            contentPane.Dispose();
            contentPane = null;
            popTipPanel = null;
            if (UIPackage.GetByName("PopTip") != null)
            {
                UIPackage.RemovePackage("PopTip");
            }
            if (assestBundle != null)
            {
                assestBundle.Unload(true);
            }
        }
    }
}
