/*
 * Shows a download progress page and refreshes it each frame from the WebRequestDownloadItem in
 * m_item. ShowProgress builds the page from the Progress package and binds its bar and text.
 * ShowProgress2 builds a page from the Public package without binding them, so Update has nothing
 * to write to there. Hide disposes the page, removes the Progress package and resets the file
 * counters to 1.
 */
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;

namespace dorronor
{
    public class LoaderProgress : FGUI
    {
        GProgressBar bar;
        GTextField Xinxi;
        public WebRequestDownloadItem m_item = null;

        public string introduceText = "正在下载文件";
        public float fileNum = 1;
        public float allFileNum = 1;

        public override void Update()
        {
            // Nothing updates until m_item is set, nor while the item reports IsLoad false.
            if (m_item == null)
            {
                return; 
            }
            // With more than one file, the bar shows progress across files (file 2 of 4 gives 50),
            // and the text adds the current file's own percent. With one file, both show the
            // item's GetProcess fraction scaled by 100.
            if (allFileNum > 1 && m_item.IsLoad)
            {
                if (bar != null)
                {
                    bar.value = fileNum / allFileNum * 100;
                }
                if (Xinxi != null)
                {
                    Xinxi.text = introduceText + fileNum + "/" + allFileNum + " " + (m_item.GetProcess() * 100).ToString("F2") + "%";
                }
            }
            else
            {
                if (m_item.IsLoad)
                {
                    if (bar != null)
                    {
                        bar.value = m_item.GetProcess() * 100;
                    }
                    if (Xinxi != null)
                    {
                        Xinxi.text = introduceText + " " + bar.value.ToString("F2") + "%";
                    }
                }
            }
        }

        public void ShowProgress()
        {
            if (UIPackage.GetByName("Progress") == null)
            {
                UIPackage.AddPackage("Progress");
            }
            if (contentPane == null)
            {
                contentPane = UIPackage.CreateObject("Progress", "ProgressPage").asCom;
                contentPane.sortingOrder = 2;
                GRoot.inst.AddChild(contentPane);
                // Sized to the root and tied to its size, so the page keeps covering the screen
                // when the root resizes.
                contentPane.SetSize(GRoot.inst.width, GRoot.inst.height);
                contentPane.AddRelation(GRoot.inst, RelationType.Size);

                bar = contentPane.GetChild("Progress").asProgress;
                Xinxi = contentPane.GetChild("Xinxi").asTextField;
                bar.value = 0;
            }
        }

        public void ShowProgress2()
        {
            if (UIPackage.GetByName("Progress") == null)
            {
                UIPackage.AddPackage("Progress");
            }
            if (contentPane == null)
            {
                contentPane = UIPackage.CreateObject("Public", "ProgressPage2").asCom;
                GRoot.inst.AddChild(contentPane);
                contentPane.SetSize(GRoot.inst.width, GRoot.inst.height);
                contentPane.AddRelation(GRoot.inst, RelationType.Size);
            }
        }

        public void Hide()
        {
            // Resetting both counters puts the next download in single-file mode unless allFileNum
            // is set again.
            fileNum = 1;
            allFileNum = 1;

            if (contentPane != null)
            {
                contentPane.Dispose();
                contentPane = null;
            }
            if (UIPackage.GetByName("Progress") != null)
            {
                UIPackage.RemovePackage("Progress");
            }
            if (assestBundle != null)
            {
                // Unload(true) also unloads any assets that were loaded from that bundle.
                assestBundle.Unload(true);
            }
        }

        /// <summary>
        /// Moves the text down 30 units on each call; Xinxi is bound only by ShowProgress.
        /// </summary>
        public void XinxiAddPosy()
        {
            Xinxi.y += 30;
        }
    }
}
