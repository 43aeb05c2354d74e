// Stand-in for FairyGUI.UIPackage (the view loader), UIObjectFactory, UIConfig and the font registry.
//
// 视图格式（每个 FairyGUI 包一个 XML 文件：Resources/<path>.xml，path 即 AddPackage(path) 的参数；
// AddPackage(AssetBundle) 读资源包里的同样文字）：
//   <package name="包名">                       包名即 CreateObject / GetByName 用的名字
//     <component name="组件名" [extends="button|label|progress"] [width= height=]> 子元素 </component>
//     <image name="图片名"/>                     包里的单张图片（CreateObject 得到 GImage）
//   </package>
// 组件里的子元素（按顺序成为子对象，GetChildAt 的序号就是这个顺序）：
//   <component name= [src="同包组件名"]>        GComponent（有 src 时是该组件的实例，类型按它的 extends）
//   <button name= [src=] [title=] [icon=] [selected="true"] [mode="check|radio"] [controller="c1" page="1"]/>
//   <label name= [src=] [title=]/>  <progress name= [src=] [max=] [value=]/>
//   <text name=>默认文字</text>  <richtext name=>..</richtext>  <input name=>..</input>
//   <loader name= [url=]/>（由 UIObjectFactory 的 loader 扩展类型创建）  <image/> <graph/> <movieclip/>
//   <list name= [item="同包组件名或 ui://包/组件"] [layout="column|row|flow_hz|flow_vt"] [columnGap=] [lineGap=]>
//       <item/>...（默认项，可带通用属性）及其他子元素 </list>
//   <group name=> 子元素 </group>              组：子元素平铺进父组件，group 指向该组
//   <controller name= pages="3 或 页名,页名" [selected="0"]/>  <transition name= duration="秒"/>
// 任何元素可带 visible="false" touchable="false" x y width height alpha。未给的 width/height 为 100。
// 找不到包文件、包、组件时抛出异常并指明名字。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, XElement> _items = new Dictionary<string, XElement>();
        private string _name;

        public string name
        {
            get { return _name; }
        }

        /// <summary>
        /// 读 PROJECT_ROOT/Resources/&lt;assetPath&gt;.xml；同名包已加入时返回已有的
        /// </summary>
        public static UIPackage AddPackage(string assetPath)
        {
            // Reads a loose XML text file from disk, in a Resources folder beside StreamingAssets,
            // not through Resources.Load and not FairyGUI's published binary package.
            string root = Path.GetDirectoryName(Application.streamingAssetsPath);
            string file = Path.Combine(root, "Resources", assetPath + ".xml");
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("FairyGUI: package '" + assetPath + "' not found: no file " + file, file);
            }
            return Add(File.ReadAllText(file), "Resources/" + assetPath + ".xml");
        }

        public static UIPackage AddPackage(AssetBundle bundle)
        {
            if (bundle == null)
            {
                throw new ArgumentNullException("bundle", "FairyGUI: AddPackage got no asset bundle");
            }
            return Add(bundle.text, "asset bundle '" + bundle.name + "'");
        }

        private static UIPackage Add(string xml, string source)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xml);
            }
            catch (System.Xml.XmlException e)
            {
                throw new InvalidDataException("FairyGUI: view " + source + " is not valid XML: " + e.Message, e);
            }
            string pkgName = (string)root.Attribute("name");
            if (root.Name.LocalName != "package" || string.IsNullOrEmpty(pkgName))
            {
                throw new InvalidDataException("FairyGUI: view " + source + " must have a root <package name=\"...\">");
            }
            UIPackage existing;
            if (_packages.TryGetValue(pkgName, out existing))
            {
                return existing;
            }
            UIPackage pkg = new UIPackage();
            pkg._name = pkgName;
            foreach (XElement el in root.Elements())
            {
                string itemName = (string)el.Attribute("name");
                if (!string.IsNullOrEmpty(itemName))
                {
                    pkg._items[itemName] = el;
                }
            }
            _packages[pkgName] = pkg;
            return pkg;
        }

        public static UIPackage GetByName(string name)
        {
            UIPackage pkg;
            return name != null && _packages.TryGetValue(name, out pkg) ? pkg : null;
        }

        public static void RemovePackage(string packageIdOrName)
        {
            // Matches package names only, where FairyGUI also accepts a package id here.
            if (!_packages.Remove(packageIdOrName))
            {
                throw new ArgumentException("FairyGUI: RemovePackage: package '" + packageIdOrName + "' is not added");
            }
        }

        public static void RemoveAllPackages()
        {
            // Only empties the registry, while FairyGUI also disposes each package and unloads its
            // assets.
            _packages.Clear();
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            if (pkg == null)
            {
                // Throws for a package that was not added, where FairyGUI returns null.
                throw new InvalidOperationException("FairyGUI: CreateObject(\"" + pkgName + "\", \"" + resName + "\"): package '" + pkgName + "' is not added");
            }
            return pkg.CreateObject(resName);
        }

        /// <summary>
        /// "ui://包名/组件名"
        /// </summary>
        public static GObject CreateObjectFromURL(string url)
        {
            if (url == null || !url.StartsWith("ui://") || url.IndexOf('/', 5) < 0)
            {
                throw new ArgumentException("FairyGUI: bad item URL '" + url + "' (expected ui://package/item)");
            }
            int slash = url.IndexOf('/', 5);
            return CreateObject(url.Substring(5, slash - 5), url.Substring(slash + 1));
        }

        public GObject CreateObject(string resName)
        {
            XElement el;
            if (resName == null || !_items.TryGetValue(resName, out el))
            {
                // Throws for an unknown item, where FairyGUI returns null.
                throw new InvalidOperationException("FairyGUI: package '" + _name + "' has no component '" + resName + "'");
            }
            // An image item gives a GImage whose texture stays null, because this stub has no
            // picture data; FairyGUI fills it from the packed atlas.
            GObject obj = el.Name.LocalName == "component" ? Instantiate(el, null) : Build(el, null);
            obj.resourceURL = "ui://" + _name + "/" + resName;
            return obj;
        }

        // 组件定义的一个实例；kind 为引用它的元素名（button、label、progress 决定类型），否则看 extends
        private GComponent Instantiate(XElement def, string kind)
        {
            string ext = (string)def.Attribute("extends");
            if (kind == null || kind == "component")
            {
                kind = ext;
            }
            GComponent com;
            switch (kind)
            {
                case "button":
                    com = new GButton();
                    break;
                case "label":
                    com = new GLabel();
                    break;
                case "progress":
                    com = new GProgressBar();
                    break;
                case null:
                case "component":
                    com = new GComponent();
                    break;
                default:
                    throw new InvalidDataException("FairyGUI: package '" + _name + "': component '" + (string)def.Attribute("name") + "' has unknown extends=\"" + kind + "\"");
            }
            ApplyCommon(com, def);
            BuildChildren(com, def, null);
            return com;
        }

        private void BuildChildren(GComponent com, XElement parentEl, GGroup group)
        {
            // 控制器和动效先建，子对象（按钮的 controller=）可以引用写在后面的控制器
            foreach (XElement el in parentEl.Elements())
            {
                string tag = el.Name.LocalName;
                if (tag == "controller")
                {
                    Controller c = new Controller();
                    c.name = (string)el.Attribute("name");
                    c.parent = com;
                    string pages = (string)el.Attribute("pages") ?? "2";
                    int count;
                    if (int.TryParse(pages, out count))
                    {
                        for (int i = 0; i < count; i++)
                        {
                            c.pageNames.Add(i.ToString());
                        }
                    }
                    else
                    {
                        c.pageNames.AddRange(pages.Split(','));
                    }
                    c.SetSelectedIndex(Int(el, "selected", 0));
                    com._controllers.Add(c);
                }
                else if (tag == "transition")
                {
                    Transition t = new Transition();
                    t.name = (string)el.Attribute("name");
                    t.owner = com;
                    t.duration = Float(el, "duration", 0);
                    com._transitions.Add(t);
                }
            }
            foreach (XElement el in parentEl.Elements())
            {
                string tag = el.Name.LocalName;
                if (tag == "controller" || tag == "transition")
                {
                    continue;
                }
                if (tag == "group")
                {
                    GGroup g = new GGroup();
                    ApplyCommon(g, el);
                    g.group = group;
                    com.AddChild(g);
                    BuildChildren(com, el, g);
                }
                else
                {
                    GObject child = Build(el, com);
                    child.group = group;
                    com.AddChild(child);
                }
            }
        }

        private GObject Build(XElement el, GComponent parent)
        {
            string tag = el.Name.LocalName;
            string src = (string)el.Attribute("src");
            GObject obj;
            if (src != null)
            {
                XElement def;
                if (!_items.TryGetValue(src, out def) || def.Name.LocalName != "component")
                {
                    throw new InvalidOperationException("FairyGUI: package '" + _name + "' has no component '" + src + "' (src of '" + (string)el.Attribute("name") + "')");
                }
                obj = Instantiate(def, tag);
                obj.resourceURL = "ui://" + _name + "/" + src;
            }
            else
            {
                switch (tag)
                {
                    case "component": obj = new GComponent(); break;
                    case "button": obj = new GButton(); break;
                    case "label": obj = new GLabel(); break;
                    case "progress": obj = new GProgressBar(); break;
                    case "text": obj = new GTextField(); break;
                    case "richtext": obj = new GRichTextField(); break;
                    case "input": obj = new GTextInput(); break;
                    case "loader": obj = UIObjectFactory.NewLoader(); break;
                    case "image": obj = new GImage(); break;
                    case "graph": obj = new GGraph(); break;
                    case "movieclip": obj = new GMovieClip(); break;
                    case "list": obj = new GList(); break;
                    default:
                        throw new InvalidDataException("FairyGUI: package '" + _name + "': unknown element <" + tag + ">");
                }
            }
            ApplyCommon(obj, el);

            if (obj is GTextField && !el.HasElements && el.Value.Length > 0)
            {
                obj.text = el.Value;
            }
            GButton button = obj as GButton;
            if (button != null)
            {
                string mode = (string)el.Attribute("mode");
                if (mode == "check")
                {
                    button.mode = ButtonMode.Check;
                }
                else if (mode == "radio")
                {
                    button.mode = ButtonMode.Radio;
                }
                else if (mode != null)
                {
                    throw new InvalidDataException("FairyGUI: package '" + _name + "': button '" + obj.name + "' has unknown mode=\"" + mode + "\"");
                }
                string controller = (string)el.Attribute("controller");
                if (controller != null)
                {
                    button.relatedController = parent != null ? parent.GetController(controller) : null;
                    if (button.relatedController == null)
                    {
                        throw new InvalidDataException("FairyGUI: package '" + _name + "': button '" + obj.name + "': no controller '" + controller + "' in the same component");
                    }
                    string page = (string)el.Attribute("page") ?? "0";
                    int index = button.relatedController.pageNames.IndexOf(page);
                    button.relatedPage = index >= 0 ? index : int.Parse(page, CultureInfo.InvariantCulture);
                }
                if (el.Attribute("selected") != null)
                {
                    button.selected = (bool)el.Attribute("selected");
                }
            }
            if (el.Attribute("title") != null)
            {
                obj.text = (string)el.Attribute("title");
            }
            if (button != null && el.Attribute("icon") != null)
            {
                button.icon = (string)el.Attribute("icon");
            }
            GProgressBar bar = obj as GProgressBar;
            if (bar != null)
            {
                bar.max = Float(el, "max", (float)bar.max);
                bar.value = Float(el, "value", (float)bar.value);
            }
            GLoader loader = obj as GLoader;
            if (loader != null && !string.IsNullOrEmpty((string)el.Attribute("url")))
            {
                loader.url = (string)el.Attribute("url");
            }
            GList list = obj as GList;
            if (list != null)
            {
                BuildList(list, el);
            }
            else if (tag == "component" && src == null)
            {
                BuildChildren((GComponent)obj, el, null);
            }
            return obj;
        }

        private void BuildList(GList list, XElement el)
        {
            string item = (string)el.Attribute("item");
            if (!string.IsNullOrEmpty(item))
            {
                list.defaultItem = item.StartsWith("ui://") ? item : "ui://" + _name + "/" + item;
            }
            switch ((string)el.Attribute("layout") ?? "column")
            {
                case "column": list.layout = ListLayoutType.SingleColumn; break;
                case "row": list.layout = ListLayoutType.SingleRow; break;
                case "flow_hz": list.layout = ListLayoutType.FlowHorizontal; break;
                case "flow_vt": list.layout = ListLayoutType.FlowVertical; break;
                default:
                    throw new InvalidDataException("FairyGUI: package '" + _name + "': list '" + list.name + "' has unknown layout=\"" + (string)el.Attribute("layout") + "\"");
            }
            list.columnGap = Int(el, "columnGap", 0);
            list.lineGap = Int(el, "lineGap", 0);
            foreach (XElement child in el.Elements())
            {
                if (child.Name.LocalName == "item")
                {
                    GObject obj = list.AddItemFromPool();
                    ApplyCommon(obj, child);
                }
                else
                {
                    list.AddChild(Build(child, list));
                }
            }
        }

        private static void ApplyCommon(GObject obj, XElement el)
        {
            string n = (string)el.Attribute("name");
            if (n != null)
            {
                obj.name = n;
            }
            obj.SetXY(Float(el, "x", obj.x), Float(el, "y", obj.y));
            obj.SetSize(Float(el, "width", obj.width), Float(el, "height", obj.height));
            obj.alpha = Float(el, "alpha", obj.alpha);
            if (el.Attribute("visible") != null)
            {
                obj.visible = (bool)el.Attribute("visible");
            }
            if (el.Attribute("touchable") != null)
            {
                obj.touchable = (bool)el.Attribute("touchable");
            }
        }

        private static float Float(XElement el, string attr, float def)
        {
            string s = (string)el.Attribute(attr);
            return s == null ? def : float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static int Int(XElement el, string attr, int def)
        {
            string s = (string)el.Attribute(attr);
            return s == null ? def : int.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    public static class UIObjectFactory
    {
        private static Type _loaderType;

        /// <summary>
        /// 之后创建的每个 GLoader 都是这个类型
        /// </summary>
        public static void SetLoaderExtension(Type type)
        {
            _loaderType = type;
        }

        internal static GLoader NewLoader()
        {
            return _loaderType != null ? (GLoader)Activator.CreateInstance(_loaderType) : new GLoader();
        }
    }

    public static class UIConfig
    {
        public static string defaultFont = "";
        /// <summary>
        /// Starts at 0 here, while FairyGUI defaults to 0.967.
        /// </summary>
        public static float defaultScrollDecelerationRate;
    }

    public class BaseFont
    {
        public string name;
    }

    public class DynamicFont : BaseFont
    {
        public Font nativeFont;

        public DynamicFont(string name, Font font)
        {
            this.name = name;
            nativeFont = font;
        }
    }

    public static class FontManager
    {
        private static readonly Dictionary<string, BaseFont> _fonts = new Dictionary<string, BaseFont>();

        /// <summary>
        /// 以 alias（为空则用字体名）登记字体
        /// </summary>
        public static void RegisterFont(BaseFont font, string alias)
        {
            _fonts[string.IsNullOrEmpty(alias) ? font.name : alias] = font;
        }
    }
}
