/*
 * Screen components share one focus system. Each FGUI keeps its own registered objects, their
 * frame offsets and a current target. The static farmeOwner and keyTime decide which instance
 * reads the remote and make one key press act only once per frame. AddFarme and ShowFarme make the
 * caller the owner and redraw the frame through PlaceFarme, which does nothing unless the platform
 * is a TV. Update turns a key into OnDirectionKey, a click on the target, or a click on
 * Btn_Return. OnDirectionKey lets the screen's actions handle the key first and falls back to
 * FindNext's position search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

namespace dorronor
{
    /// <summary>
    /// 所有界面的基类：加载UI包、添加到屏幕、释放，以及电视遥控器的焦点框（Farme）。
    /// 焦点框：AddFarme登记可选中的对象，方向键在登记的对象之间移动框（raycom为当前对象），
    /// 确认键点击raycom，返回键点击界面的Btn_Return。
    /// </summary>
    public class FGUI : MonoBehaviour
    {
        /// <summary>
        /// 当前界面的根组件
        /// </summary>
        public GComponent contentPane;
        /// <summary>
        /// 本界面的请求加载器
        /// </summary>
        public WebRequestDownloadItem loader = new WebRequestDownloadItem();
        /// <summary>
        /// 从服务器下载的UI包
        /// </summary>
        public AssetBundle assestBundle;

        /// <summary>
        /// 焦点框
        /// </summary>
        public GObject frame;
        /// <summary>
        /// 当前焦点对象
        /// </summary>
        public GObject raycom;
        //登记的焦点对象及框的偏移
        List<GObject> farmeList = new List<GObject>();
        /// <summary>
        /// Kept parallel to farmeList: the same index holds the offset for that object, and both
        /// lists are added to and removed from together.
        /// </summary>
        List<Vector2> farmeOffset = new List<Vector2>();
        bool isFarmeShow = false;
        //登记或移框的次数：方向键的界面处理没有动框时，框仍按位置移动
        int farmeChanges = 0;
        //只有最后显示焦点框的界面响应遥控器
        static FGUI farmeOwner;
        //一次按键只让一个界面响应（按键打开/关闭的界面在同一帧里不再响应这个键）
        static float keyTime = -1;

        public bool isReturnClick = false;
        public bool isNextClick = false;
        public bool isLastClick = false;
        /// <summary>
        /// 焦点移出边界时的上一个焦点名字和方向（Up/Down/Left/Right）
        /// </summary>
        public string LastRcomName = "";
        public string PosClickName = "";
        /// <summary>
        /// Up/DownTouchAction把按键用于滚动时置为true，焦点不再移动
        /// </summary>
        public bool isKeyTouch = false;

        /// <summary>
        /// On an arrow key these run before the built-in move. Left and right have no touch action.
        /// </summary>
        public Action UpDownAction;
        public Action DownDownAction;
        public Action LeftDownAction;
        public Action RightDownAction;
        public Action UpTouchAction;
        public Action DownTouchAction;
        /// <summary>
        /// 焦点在某个方向上没有对象时调用
        /// </summary>
        public Action RayDoneAction;

        public bool IsWeb
        {
            get { return GlobalData.ISWEB; }
        }

        public bool IsTv
        {
            get { return GlobalData.ISTV; }
        }

        public void SetLoader(WebRequestDownloadItem item)
        {
            // This replaces the loader created when the field was initialised.
            loader = item;
        }

        /// <summary>
        /// 加载本地UI包
        /// </summary>
        public void AddGuiResByLocal(string path)
        {
            // No bundle is recorded here, so Dispose unloads nothing for a local package.
            UIPackage.AddPackage(path);
        }

        /// <summary>
        /// 加载下载的UI包
        /// </summary>
        public void AddGuiResByStream(AssetBundle ab)
        {
            // The bundle is kept so Dispose can unload it.
            assestBundle = ab;
            UIPackage.AddPackage(ab);
        }

        /// <summary>
        /// 创建界面并铺满屏幕
        /// </summary>
        public GComponent AddGuiToScreen(string pkgName, string resName)
        {
            // This root is where Escape looks for Btn_Return and what Dispose frees.
            contentPane = UIPackage.CreateObject(pkgName, resName).asCom;
            contentPane.SetSize(GRoot.inst.width, GRoot.inst.height);
            GRoot.inst.AddChild(contentPane);
            return contentPane;
        }

        /// <summary>
        /// 关闭界面：移除焦点框、释放界面和下载的UI包，并销毁组件
        /// </summary>
        public void Dispose(bool isUnloadAllLoadedObjects = false)
        {
            // The frame is cleared first. Destroy then runs OnDestroy, which disposes the frame
            // and gives up remote ownership.
            RemoveAllFarme();
            if (contentPane != null)
            {
                contentPane.Dispose();
                contentPane = null;
            }
            if (assestBundle != null)
            {
                // With false, AssetBundle.Unload keeps assets already loaded from the bundle
                // alive.
                assestBundle.Unload(isUnloadAllLoadedObjects);
                assestBundle = null;
            }
            Destroy(this);
        }

        public void PlayClickSound()
        {
            AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("click"));
        }

        public void PlayExitSound()
        {
            AudioManager.PlayAudioEffectA(Resources.Load<AudioClip>("exit"));
        }

        /// <summary>
        /// 登记焦点对象
        /// </summary>
        /// <param name="obj">可选中的对象</param>
        /// <param name="isShow">界面在循环里给每一项都传true，随后用ShowFarme移框，所以框只在还没有焦点时放到它上面</param>
        /// <param name="x">框相对对象的偏移</param>
        /// <param name="y">框相对对象的偏移</param>
        public void AddFarme(GObject obj, bool isShow = false, float x = 0, float y = 0)
        {
            if (obj == null)
            {
                return;
            }
            // The counter rises even for an object that is already registered. A downAction that
            // only re-registers still counts as handling the key.
            farmeChanges++;
            // Duplicates are not added, and the offset from the first registration is kept.
            if (!farmeList.Contains(obj))
            {
                farmeList.Add(obj);
                farmeOffset.Add(new Vector2(x, y));
            }
            if (raycom == null)
            {
                raycom = obj;
            }
            // Every registration makes this instance the one that answers the remote.
            ShowAllFarme();
        }

        /// <summary>
        /// 把框移到指定对象上
        /// </summary>
        public void ShowFarme(GObject obj)
        {
            // The target is set first so that AddFarme's null check does not replace it; obj is
            // registered if it is new.
            raycom = obj;
            AddFarme(obj, true);
        }

        public void RemoveFarme(GObject obj)
        {
            // Unknown objects are ignored, and removing does not change farmeChanges.
            int index = farmeList.IndexOf(obj);
            if (index < 0)
            {
                return;
            }
            farmeList.RemoveAt(index);
            farmeOffset.RemoveAt(index);
            if (raycom == obj)
            {
                // Focus falls back to the first registered object, or to nothing when none are
                // left.
                raycom = farmeList.Count > 0 ? farmeList[0] : null;
                PlaceFarme();
            }
        }

        /// <summary>
        /// 显示焦点框，本界面开始响应遥控器
        /// </summary>
        public void ShowAllFarme()
        {
            isFarmeShow = true;
            // The last screen to show its frame wins, and the earlier one stops reacting until it
            // shows its frame again.
            farmeOwner = this;
            PlaceFarme();
        }

        /// <summary>
        /// 隐藏焦点框，登记保留（打开子界面时用）
        /// </summary>
        public void HideAllFarme()
        {
            // Ownership is kept. Update then ignores keys here, and no other screen takes them
            // until one calls ShowAllFarme.
            isFarmeShow = false;
            PlaceFarme();
        }

        public void RemoveAllFarme()
        {
            // Counting a clear as a change means a downAction that clears the list also stops the
            // built-in move.
            farmeChanges++;
            farmeList.Clear();
            farmeOffset.Clear();
            raycom = null;
            PlaceFarme();
        }

        //把框放到raycom上，没有焦点或隐藏时不显示
        void PlaceFarme()
        {
            // On other platforms the frame is never created, so Print never sees one.
            if (!IsTv)
            {
                return;
            }
            if (frame == null)
            {
                frame = new GComponent();
                frame.name = "Farme";
                // The frame is not touchable, so it does not block touches meant for the object
                // beneath it.
                frame.touchable = false;
            }
            // A null parent means the target has left the display list.
            if (raycom == null || !isFarmeShow || raycom.parent == null)
            {
                frame.visible = false;
                return;
            }
            int index = farmeList.IndexOf(raycom);
            Vector2 offset = index >= 0 ? farmeOffset[index] : Vector2.zero;
            frame.visible = true;
            // The offset shrinks the frame on each side. A 200x100 target with offset (10, 5) gets
            // a 180x90 frame placed at its position plus (10, 5).
            frame.SetSize(raycom.width - offset.x * 2, raycom.height - offset.y * 2);
            // Adding it again moves the frame to the top of GRoot, above screens added later.
            GRoot.inst.AddChild(frame);
            Vector2 pos = raycom.LocalToGlobal(Vector2.zero);
            frame.SetXY(pos.x + offset.x, pos.y + offset.y);
        }

        public virtual void Update()
        {
            // keyTime is static. Once any FGUI has taken a key this frame, Time.time equals
            // keyTime and the others skip it.
            if (!IsTv || farmeOwner != this || !isFarmeShow || keyTime == Time.time)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow)
                || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Escape))
            {
                // The time is stored before dispatch, so a screen that this key opens or closes
                // does not act on it again in the same frame.
                keyTime = Time.time;
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // FairyGUI's y axis grows downward, so Up is dy = -1.
                OnDirectionKey("Up", UpTouchAction, UpDownAction, 0, -1);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                OnDirectionKey("Down", DownTouchAction, DownDownAction, 0, 1);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                OnDirectionKey("Left", null, LeftDownAction, -1, 0);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                OnDirectionKey("Right", null, RightDownAction, 1, 0);
            }
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                if (raycom != null && raycom.parent != null)
                {
                    raycom.SimulateClick();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                // GetChild matches only direct children of contentPane by name. Without a
                // Btn_Return, Escape does nothing.
                GObject back = contentPane != null ? contentPane.GetChild("Btn_Return") : null;
                if (back != null)
                {
                    back.SimulateClick();
                }
            }
        }

        //方向键：先给界面处理的机会（它重新登记或移框时框不再移动），再移动焦点；没有下一个对象时调用RayDoneAction
        void OnDirectionKey(string pos, Action touchAction, Action downAction, int dx, int dy)
        {
            // The flag is reset on each key so a true value left from an earlier key cannot block
            // this one.
            isKeyTouch = false;
            if (touchAction != null)
            {
                touchAction();
                if (isKeyTouch)
                {
                    return;
                }
            }
            if (downAction != null)
            {
                // The counter is saved before the action runs. If the action registers, moves or
                // clears the frame, the key is treated as handled.
                int changes = farmeChanges;
                downAction();
                if (farmeChanges != changes)
                {
                    return;
                }
            }
            GObject next = FindNext(dx, dy);
            if (next == null)
            {
                // The target stays where it is; only the name and direction are recorded for
                // RayDoneAction.
                LastRcomName = raycom != null ? raycom.name : "";
                PosClickName = pos;
                if (RayDoneAction != null)
                {
                    RayDoneAction();
                }
                return;
            }
            raycom = next;
            PlaceFarme();
        }

        //按位置找方向上最近的对象；和当前对象位置相同的按登记顺序（右、下为后，左、上为前）
        GObject FindNext(int dx, int dy)
        {
            // Only registered objects that are still on the display list and visible are
            // considered.
            List<GObject> list = farmeList.FindAll(o => o.parent != null && o.visible);
            if (raycom == null)
            {
                return list.Count > 0 ? list[0] : null;
            }
            Vector2 from = raycom.LocalToGlobal(new Vector2(raycom.width / 2, raycom.height / 2));
            int index = list.IndexOf(raycom);
            GObject best = null;
            float bestDis = float.MaxValue;
            for (int i = 0; i < list.Count; i++)
            {
                GObject o = list[i];
                Vector2 d = o.LocalToGlobal(new Vector2(o.width / 2, o.height / 2)) - from;
                if (d.x == 0 && d.y == 0)
                {
                    // Objects with the same centre get a tiny offset on both axes: later ones
                    // count as right and below, earlier ones as left and above. The current target
                    // itself gets zero and is skipped.
                    d.x = d.y = (i - index) * 0.001f;
                }
                // along projects the offset onto the key's direction, so objects behind or exactly
                // level are skipped.
                float along = d.x * dx + d.y * dy;
                if (along <= 0)
                {
                    continue;
                }
                // Sideways distance counts double. Going right, an object at (100, 0) scores 100,
                // one at (60, 30) scores 120, and one at (40, 10) scores 60 and wins.
                float dis = along + Mathf.Abs(d.x * dy + d.y * dx) * 2;
                if (dis < bestDis)
                {
                    bestDis = dis;
                    best = o;
                }
            }
            return best;
        }

        public virtual void OnDestroy()
        {
            // Only the owner clears the static state, and resetting keyTime lets the next owner
            // take a key in this same frame.
            if (farmeOwner == this)
            {
                farmeOwner = null;
                keyTime = -1;
            }
            if (frame != null)
            {
                frame.Dispose();
                frame = null;
            }
        }
    }
}
