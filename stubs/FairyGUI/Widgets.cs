// Stand-in for FairyGUI's widgets: GButton, GLabel, GTextField, GRichTextField, GTextInput, GLoader, GImage, GGraph, GMovieClip, GGroup, GProgressBar and NTexture.
using System;
using UnityEngine;

namespace FairyGUI
{
    public enum ButtonMode
    {
        Common,
        Check,
        Radio
    }

    // A button shows its title as a label does.
    public class GButton : GLabel
    {
        public ButtonMode mode = ButtonMode.Common;
        /// <summary>
        /// 关联的控制器（父组件的）与对应页：按钮选中时控制器切到该页
        /// </summary>
        public Controller relatedController;
        public int relatedPage;
        /// <summary>
        /// 为 false 时点击不改变 selected
        /// </summary>
        public bool changeStateOnClick = true;
        private string _icon;
        private bool _selected;

        public string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                GLoader l = GetChild("icon") as GLoader;
                if (l != null)
                {
                    l.url = value;
                }
            }
        }

        public bool selected
        {
            get
            {
                if (relatedController != null)
                {
                    return relatedController.selectedIndex == relatedPage;
                }
                return _selected;
            }
            set
            {
                // Sets no visual state, where FairyGUI also switches the button's own "button"
                // controller to its selected or up page.
                _selected = value;
                if (value && relatedController != null)
                {
                    relatedController.selectedIndex = relatedPage;
                }
            }
        }

        // 点击：多选按钮切换，单选按钮选中
        internal void OnTap()
        {
            if (!changeStateOnClick)
            {
                return;
            }
            if (mode == ButtonMode.Check)
            {
                selected = !selected;
            }
            else if (mode == ButtonMode.Radio && !selected)
            {
                selected = true;
            }
        }
    }

    public class GLabel : GComponent
    {
        private string _title;

        public string title
        {
            get
            {
                GObject t = GetChild("title");
                return t != null ? t.text : _title;
            }
            set
            {
                _title = value;
                GObject t = GetChild("title");
                if (t != null)
                {
                    t.text = value;
                }
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }
    }

    public class TextFormat
    {
        public int size = 24;
        public Color color = Color.black;
        public string font;
    }

    public class GTextField : GObject
    {
        protected string _text = "";
        public TextFormat textFormat = new TextFormat();

        public override string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Color color
        {
            get { return textFormat.color; }
            set { textFormat.color = value; }
        }
    }

    public class GRichTextField : GTextField
    {
    }

    public class GTextInput : GTextField
    {
        public readonly EventListener onChanged;
        public readonly EventListener onFocusOut;

        public GTextInput()
        {
            onChanged = new EventListener(this, "onChanged");
            onFocusOut = new EventListener(this, "onFocusOut");
        }

        /// <summary>
        /// 触摸屏输入（宿主调用）：设文字，触发 onChanged，再触发 onFocusOut
        /// </summary>
        public void SimulateType(string text)
        {
            this.text = text;
            onChanged.Call();
            onFocusOut.Call();
        }
    }

    /// <summary>
    /// FairyGUI 的贴图包装
    /// </summary>
    public class NTexture
    {
        private Texture _native;

        public NTexture(Texture texture)
        {
            _native = texture;
        }

        public Texture nativeTexture
        {
            get { return _native; }
        }

        /// <summary>
        /// 放开贴图；destroyResources 时同时销毁它
        /// </summary>
        public void Unload()
        {
            Unload(false);
        }

        public void Unload(bool destroyResources)
        {
            if (_native != null && destroyResources)
            {
                UnityEngine.Object.Destroy(_native);
            }
            _native = null;
        }

        public void Dispose()
        {
            Unload(true);
        }
    }

    public class GLoader : GObject
    {
        private string _url;
        private NTexture _texture;
        private bool _external;

        public string url
        {
            get { return _url; }
            set
            {
                if (_url == value)
                {
                    return;
                }
                _url = value;
                LoadContent();
            }
        }

        /// <summary>
        /// 直接设置贴图（不经 url）
        /// </summary>
        public NTexture texture
        {
            get { return _texture; }
            set
            {
                ClearContent();
                _texture = value;
            }
        }

        private void LoadContent()
        {
            ClearContent();
            if (string.IsNullOrEmpty(_url))
            {
                return;
            }
            if (_url.StartsWith("ui://"))
            {
                GImage image = UIPackage.CreateObjectFromURL(_url) as GImage;
                _texture = image != null ? image.texture : null;
                return;
            }
            LoadExternal();
        }

        private void ClearContent()
        {
            if (_texture != null && _external)
            {
                FreeExternal(_texture);
            }
            _external = false;
            _texture = null;
        }

        /// <summary>
        /// 载入外部图片：默认从 Resources 读取 url
        /// </summary>
        protected virtual void LoadExternal()
        {
            Texture2D tex = Resources.Load<Texture2D>(_url);
            if (tex != null)
            {
                onExternalLoadSuccess(new NTexture(tex));
            }
            else
            {
                onExternalLoadFailed();
            }
        }

        protected virtual void FreeExternal(NTexture texture)
        {
        }

        protected void onExternalLoadSuccess(NTexture texture)
        {
            _texture = texture;
            _external = true;
        }

        protected void onExternalLoadFailed()
        {
            Debug.LogWarning("FairyGUI: loader '" + name + "' cannot load " + _url);
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            ClearContent();
            base.Dispose();
        }
    }

    public class GImage : GObject
    {
        public Color color = Color.white;
        public NTexture texture;
    }

    public class GGraph : GObject
    {
    }

    public class GMovieClip : GObject
    {
        public bool playing = true;
        /// <summary>
        /// These are plain fields, so setting frame or playing changes no displayed frame and
        /// nothing advances frames, unlike FairyGUI's animated clip.
        /// </summary>
        public int frame;
    }

    /// <summary>
    /// 组：成员是同一父组件里 group 指向它的对象；组隐藏时成员都不可见
    /// </summary>
    public class GGroup : GObject
    {
    }

    public class GProgressBar : GComponent
    {
        public double max = 100;
        /// <summary>
        /// These are plain fields, so setting value or max redraws nothing, where FairyGUI's
        /// setters resize the bar child to match value against max.
        /// </summary>
        public double value;
    }
}
