/*
 * Runs the game from the console. Main applies the settings, registers Scene.Build as
 * SceneManager.sceneBuilder, builds the scene once and runs the player loop briefly. It then reads
 * commands until input ends or "quit" arrives. Execute turns each command into a simulated click,
 * typing, key press, swipe, wait or added screen, then advances PlayerLoop for a fixed time so the
 * game can react before the next line is read. Script errors that PlayerLoop collected are printed
 * after each command. Screen and Print write what is visible as indented text: the FairyGUI tree,
 * the active canvases, the pop-up and the sounds that are playing.
 */
using System;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using dorronor;

namespace Player
{
    /// <summary>
    /// The start: builds the scene, then reads typed commands that stand in for the touch screen and
    /// the TV remote: click NAME, type NAME TEXT, key KEY, swipe NAME left|right, wait SECONDS, screen, open CLASS, quit.
    /// </summary>
    public static class Program
    {
        //the screens that nothing in the game's code opens (a scene or the editor adds them)
        static readonly string[] Openable = { "YuGao", "TSShow", "TSModelUI" };

        public static void Main()
        {
            // UTF-8 output lets the Chinese texts in the screen dump reach the console intact.
            Console.OutputEncoding = Encoding.UTF8;
            Scene.ApplySettings();
            SceneManager.sceneBuilder = Scene.Build;
            Scene.Build();
            // This first run lets the components that were just built start up before the first
            // command is read.
            PlayerLoop.Run(0.1f);
            string line;
            // ReadLine returns null at end of input, so a piped command file ends the session the
            // same way "quit" does.
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without an echo, so a command
                // file can carry its own notes.
                if (line == "" || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Console.WriteLine("> " + line);
                    Console.Write(Execute(line));
                    // Exceptions from game code during the run are gathered by PlayerLoop rather
                    // than thrown here. They are printed after the command's own output and then
                    // cleared, so each one is reported once.
                    foreach (Exception e in PlayerLoop.Exceptions)
                    {
                        Console.Error.WriteLine("script error: " + e);
                    }
                    PlayerLoop.Exceptions.Clear();
                }
                catch (Exception e)
                {
                    // Only the message is printed, and the loop keeps reading. For example, "key
                    // Foo" fails in Enum.Parse, "wait abc" fails in float.Parse, and an unknown
                    // "open" type fails in First.
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }

        /// <summary>Runs one command and answers what it printed.</summary>
        public static string Execute(string line)
        {
            // The split limit of 3 keeps everything after the second space together, so "type Name
            // hello world" types "hello world". A command without a space gets an empty arg.
            string[] parts = line.Split(' ', 3);
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "click":
                    // On a miss the answer is a message and the loop is not advanced.
                    if (!Click(arg))
                    {
                        return "nothing visible named " + arg + "\n";
                    }
                    // Each successful action runs the loop for a fixed time: 0.2 s here, 0.1 s
                    // after typing and 0.5 s after a swipe.
                    PlayerLoop.Run(0.2f);
                    return "";
                case "type":
                    GObject input = GObject.FindTopmost(arg);
                    if (input == null || input.asTextInput == null)
                    {
                        return "no text field named " + arg + "\n";
                    }
                    input.asTextInput.SimulateType(parts.Length > 2 ? parts[2] : "");
                    PlayerLoop.Run(0.1f);
                    return "";
                case "key":
                    // Key names are matched to KeyCode members ignoring case, so "key escape"
                    // gives KeyCode.Escape, which FGUI.Update handles as the back key.
                    Input.SimulateKeyDown(Enum.Parse<KeyCode>(arg, true));
                    PlayerLoop.Run(0.2f);
                    return "";
                case "wait":
                    // The invariant culture makes "0.5" parse as half a second whatever the
                    // machine's locale.
                    PlayerLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    return "";
                case "swipe":
                    GObject list = GObject.FindTopmost(arg);
                    if (list == null || list.asList == null)
                    {
                        return "no list named " + arg + "\n";
                    }
                    // Only the exact word "left" swipes left. Anything else, including a missing
                    // direction, passes false.
                    list.asList.scrollPane.SimulateSwipe(parts.Length > 2 && parts[2] == "left");
                    PlayerLoop.Run(0.5f);
                    return "";
                case "open":
                    if (!Openable.Contains(arg))
                    {
                        return "open adds only the screens that nothing in the game opens: " + string.Join(", ", Openable) + "\n";
                    }
                    // The type is found by its short Name in the assembly that holds GlobalData.
                    // First throws when there is no match, and Main reports that as an error.
                    Type type = typeof(GlobalData).Assembly.GetTypes().First(t => t.Name == arg);
                    // The screen is added to the GlobalData object, which is the same object whose
                    // FGUI components Print checks for a focus frame.
                    GlobalData.Instance.gameObject.AddComponent(type);
                    PlayerLoop.Run(0.2f);
                    return "";
                case "screen":
                    // screen only reports and does not advance the loop.
                    return Screen();
                default:
                    return "commands: click NAME, type NAME TEXT, key KEY, swipe NAME left|right, wait SECONDS, screen, open CLASS, quit\n";
            }
        }

        //FairyGUI first (what is on top), then the buttons of the active uGUI canvases
        static bool Click(string name)
        {
            // FairyGUI is searched first. A FairyGUI object with the name hides any uGUI button
            // with the same name.
            GObject obj = GObject.FindTopmost(name);
            if (obj != null)
            {
                obj.SimulateClick();
                return true;
            }
            foreach (GameObject canvas in Canvases())
            {
                foreach (Button button in canvas.GetComponentsInChildren<Button>())
                {
                    // activeInHierarchy skips buttons under inactive parents, such as
                    // Btn_OtherLogin on the QR canvas. Canvases are searched in a fixed order, so
                    // with several Btn_Close buttons the first active canvas wins.
                    if (button.gameObject.name == name && button.gameObject.activeInHierarchy)
                    {
                        button.onClick.Invoke();
                        return true;
                    }
                }
            }
            return false;
        }

        static GameObject[] Canvases()
        {
            // Canvases that are missing or inactive are dropped. The result may be empty, and it
            // is always in the order StartLogo, Camera, QRCode.
            return new[] { "StartLogoCanvas", "CameraCanvas", "QRCodeCanvas" }
                .Select(n => GameObject.Find(n)).Where(c => c != null && c.activeSelf).ToArray();
        }

        /// <summary>What a person sees: the visible UI tree with texts, the active canvases, the pop-up.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            // Only the top-level GRoot children are started here; Print skips the hidden ones and
            // recurses into the rest.
            for (int i = 0; i < GRoot.inst.numChildren; i++)
            {
                Print(GRoot.inst.GetChildAt(i), 0, sb);
            }
            foreach (GameObject canvas in Canvases())
            {
                sb.Append("[canvas] " + canvas.name + "\n");
                // GetComponentsInChildren includes the canvas's own Transform, which is why the
                // next check skips it. Every descendant is listed flat with two spaces, whatever
                // its depth.
                foreach (Transform t in canvas.GetComponentsInChildren<Transform>())
                {
                    if (t.gameObject.activeInHierarchy && t.gameObject != canvas)
                    {
                        Text text = t.GetComponent<Text>();
                        sb.Append("  " + t.gameObject.name + (text != null ? " \"" + text.text + "\"" : "") + "\n");
                    }
                }
            }
            // A non-null static popTipPanel means a pop-up is open, and the text of its "content"
            // child is shown.
            if (PopTip.popTipPanel != null)
            {
                sb.Append("[pop-up] " + PopTip.popTipPanel.GetChild("content").asTextField.text + "\n");
            }
            //正在播放的音效（人听到的）：片段名
            foreach (AudioSource source in new[] { AudioManager._AudioSource_AudioEffectA, AudioManager._AudioSource_AudioEffectB })
            {
                // Only the two effect sources are checked, and each is listed only while it is
                // playing a clip.
                if (source != null && source.isPlaying && source.clip != null)
                {
                    sb.Append("[sound] " + source.clip.name + "\n");
                }
            }
            return sb.ToString();
        }

        //图片载入器：它的 url，或它显示的图片的名字
        static string LoaderImage(GLoader loader)
        {
            // The url takes priority. Otherwise the loaded texture's name is shown in brackets,
            // and null means Print shows no text.
            if (!string.IsNullOrEmpty(loader.url))
            {
                return loader.url;
            }
            return loader.texture != null && loader.texture.nativeTexture != null ? "[" + loader.texture.nativeTexture.name + "]" : null;
        }

        static void Print(GObject obj, int depth, StringBuilder sb)
        {
            // A hidden object, or one inside a hidden group, is skipped together with its whole
            // subtree.
            if (!obj.visible || (obj.group != null && !obj.group.visible))
            {
                return;
            }
            // The text comes from the first kind that applies: text field, then button title, then
            // loader image.
            string text = obj.asTextField != null ? obj.asTextField.text : obj.asButton != null ? obj.asButton.title : obj.asLoader != null ? LoaderImage(obj.asLoader) : null;
            string kind = obj.GetType().Name;
            //遥控器焦点框：说出它框着的对象
            FGUI owner = GlobalData.Instance == null ? null : GlobalData.Instance.GetComponents<FGUI>().FirstOrDefault(f => f.frame == obj && f.raycom != null);
            if (owner != null)
            {
                text = "on " + owner.raycom.name;
            }
            //选中的按钮、不是默认黑色的字
            string state = obj.asButton != null && obj.asButton.selected ? " [selected]" : "";
            // Colours are written as six hex digits, so pure red prints " [color #FF0000]". Black
            // text is left unmarked.
            if (obj.asTextField != null && obj.asTextField.color != Color.black)
            {
                Color32 c = obj.asTextField.color;
                state += " [color #" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + "]";
            }
            // Each depth level adds two spaces. A button named Btn_Ok titled "OK" at depth 2
            // prints as four spaces, then Btn_Ok (GButton) "OK".
            sb.Append(new string(' ', depth * 2) + obj.name + " (" + kind + ")" + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + state + "\n");
            GComponent com = obj.asCom;
            if (com != null)
            {
                for (int i = 0; i < com.numChildren; i++)
                {
                    Print(com.GetChildAt(i), depth + 1, sb);
                }
            }
        }
    }
}
