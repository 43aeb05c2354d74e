using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using dorronor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game as the player starts it: a fresh server stand-in on a free loopback port,
    /// a fresh data folder, the scene built, and the frame loop driven by the test.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public readonly GameServer.Server Server = new GameServer.Server();

        //the game's static values (numbers, flags, strings) as a new process starts with them
        static Dictionary<FieldInfo, object> startValues;

        /// <param name="weiXin">the WeChat account on the phone (the WEIXIN_ACCOUNT setting); null: no WeChat</param>
        public Game(string platform = "android", string unityPlatform = "Android", string weiXin = null, [System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            Environment.SetEnvironmentVariable("PROJECT_ROOT", Path.GetDirectoryName(Path.GetDirectoryName(here)));
            PlayerLoop.Reset();
            RestoreStaticValues();
            GRoot.inst.RemoveChildren(0, -1, true);
            GRoot.inst.touchable = true;
            PopTip.popTipPanel = null;
            UIPackage.RemoveAllPackages();
            WebRequestDownloadItem.DownLoadStr.Clear();
            MyGLoader.AllClaer();
            AudioManager.Clear_AudioEffectBDic();
            WebRequestDownloadItem.LearnSetupClear();
            string url = Server.StartOnFreePort();
            Environment.SetEnvironmentVariable("GAME_SERVER", url);
            Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", unityPlatform);
            Environment.SetEnvironmentVariable("WEIXIN_ACCOUNT", weiXin);
            Environment.SetEnvironmentVariable("UNITY_DATA", Path.Combine(Path.GetTempPath(), "dorronor-test-" + Guid.NewGuid().ToString("N")));
            Player.Scene.ApplySettings();
            SceneManager.sceneBuilder = Player.Scene.Build;
            Player.Scene.Build();
        }

        static void RestoreStaticValues()
        {
            if (startValues == null)
            {
                startValues = typeof(GlobalData).Assembly.GetTypes()
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)))
                    .ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (KeyValuePair<FieldInfo, object> start in startValues)
            {
                start.Key.SetValue(null, start.Value);
            }
        }

        /// <summary>Runs the game until the named object is on screen (or fails after the time).</summary>
        public GObject WaitFor(string name, float seconds = 30)
        {
            GObject found = null;
            PlayerLoop.RunUntil(() => (found = GObject.FindTopmost(name)) != null, seconds);
            Assert.True(found != null, name + " did not show; screen:\n" + Player.Program.Screen() + string.Join("\n", PlayerLoop.Exceptions));
            return found;
        }

        /// <summary>Agrees to the terms, signs in with the seeded account and waits for the main screen
        /// to show the user (a first sign-in picks the character mode in ModelChoiceUI).</summary>
        public void SignIn(string tel = "13800000000", string password = "123456")
        {
            Click("Btn_Again");
            Click("Btn_Agree");
            Type("Input_Tel", tel);
            Type("Input_Pwd", password);
            Click("Btn_Login");
            PlayerLoop.RunUntil(() => Screen<ModelChoiceUI>() != null || MainShowsUser(), 20);
            if (Screen<ModelChoiceUI>() != null)
            {
                Click("Btn_ZiShi");
                Click("Btn_Continue");
            }
            Assert.True(PlayerLoop.RunUntil(MainShowsUser, 20), "MainUI did not show the user:\n" + Player.Program.Screen() + string.Join("\n", PlayerLoop.Exceptions));
        }

        /// <summary>Closes the unread badges that show after sign-in, each once it has loaded.</summary>
        public void CloseBadges()
        {
            for (int i = 0; i < 3 && GObject.FindTopmost("Text_GetCondition") != null; i++)
            {
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Introduce")?.text.Length > 0, 5);
                Click("Btn_Close");
                PlayerLoop.Run(1);
            }
        }

        /// <summary>Signs in on the TV with the account's number and password (the account button, then the tip's confirm).</summary>
        public void SignInOnTv(string tel, string password)
        {
            Click("Btn_Again");
            Click("Btn_Account");
            Type("Input_Tel", tel);
            Type("Input_Pwd", password);
            Click("Btn_Login");
            Click("Btn_Confirm");
        }

        /// <summary>Presses a key of the TV remote and lets the game answer it.</summary>
        public static void Key(KeyCode key)
        {
            Input.SimulateKeyDown(key);
            PlayerLoop.Run(0.3f);
        }

        static bool MainShowsUser()
        {
            GObject text = GObject.FindTopmost("Text_AgeAndName");
            return text != null && text.text != "";
        }

        public void Click(string name)
        {
            WaitFor(name).SimulateClick();
            PlayerLoop.Run(0.2f);
        }

        public void Type(string name, string text)
        {
            WaitFor(name).asTextInput.SimulateType(text);
        }

        public T Screen<T>() where T : Component
        {
            return GlobalData.Instance.GetComponent<T>();
        }

        public string PopUp()
        {
            return PopTip.popTipPanel == null ? null : PopTip.popTipPanel.GetChild("content").asTextField.text;
        }

        public void Dispose()
        {
            Server.Stop();
            PlayerLoop.Reset();
        }
    }
}
