using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 8 and 9: the character library (groups, review, skipping characters) and the settings.</summary>
    public class SettingsTests
    {
        //the seeded user has learned group 1 (yesterday), so group 2 is today's and still locked
        static void LearnedGroupOne(Game game)
        {
            lock (game.Server.Gate)
            {
                game.Server.Users[1001].Finished.Add(1);
                game.Server.Users[1001].LastFinish = DateTime.Today.AddDays(-1);
            }
        }

        static int Requests(Game game, string path)
        {
            lock (game.Server.Gate)
            {
                return game.Server.Requests.Count(r => r.Path.StartsWith(path));
            }
        }

        //Btn_Setting, then the parent check: the sum of the two numbers
        static void OpenSettings(Game game)
        {
            PlayerLoop.Run(1);
            game.Click("Btn_Setting");
            int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
            game.WaitFor("Input_NickName");
        }

        //the app started again on a fresh phone, and the same user signs in
        static void SignInAgain(Game game)
        {
            PlayerLoop.Reset();
            GRoot.inst.RemoveChildren(0, -1, true);
            UIPackage.RemoveAllPackages();
            WebRequestDownloadItem.DownLoadStr.Clear();
            Environment.SetEnvironmentVariable("UNITY_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dorronor-test-" + Guid.NewGuid().ToString("N")));
            Player.Scene.ApplySettings();
            Player.Scene.Build();
            game.SignIn();
        }

        [Fact]
        public void LibraryOpensUnlockedGroupNotLocked()
        {
            using (Game game = new Game())
            {
                LearnedGroupOne(game);
                game.SignIn();
                game.Click("Btn_ZiKu");
                Assert.StartsWith("[color=#C41313]", game.WaitFor("Zi1").asCom.GetChild("List_Zi").asList.GetChildAt(0).asCom.GetChild("Text_Zi").text);
                game.Click("Zi2");
                PlayerLoop.Run(1);
                Assert.Equal(0, Requests(game, "/api/Home/GetZuWordInfo"));
                Assert.NotNull(game.Screen<ZiKu>());
                game.Click("Zi1");
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<LearnSetup1>() != null, 10));
                Assert.True(GlobalData.IsReview);
                Assert.Equal(1, GlobalData.LoadZuId);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void SkippedCharacterTurnsBlueAndBack()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_ZiKu");
                game.Click("Btn_TiaoZi");
                game.Click("Id5");
                PlayerLoop.Run(1);
                GTextField zi = game.WaitFor("Id5").asCom.GetChild("Text_Zi").asTextField;
                Assert.Equal(Color.blue, zi.color);
                Assert.Equal("5", GlobalData.TiaoZi);
                lock (game.Server.Gate)
                {
                    Assert.Equal(new[] { 5 }, game.Server.Users[1001].TiaoZi);
                }
                game.Click("Id5");
                PlayerLoop.Run(1);
                Assert.Equal(Color.black, zi.color);
                Assert.Equal("", GlobalData.TiaoZi);
                game.Click("Btn_Return");
                PlayerLoop.Run(1);
                Assert.Null(game.Screen<TiaoZiSetting>());
                Assert.NotNull(game.WaitFor("Zi1"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //the library of map 2 opens ZiKu2; its skip setting lists the same groups and returns to it
        [Fact]
        public void SkipSettingFromSecondMapLibrary()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_Next");
                PlayerLoop.Run(0.5f);
                game.Click("Btn_ZiKu");
                game.WaitFor("Zi91");
                game.Click("Btn_TiaoZi");
                PlayerLoop.Run(1);
                GList groups = game.Screen<TiaoZiSetting>().contentPane.GetChild("List_LineZi").asList;
                Assert.Equal("第91组", groups.GetChildAt(0).asCom.GetChild("Text_Group").text);
                game.Click("Btn_Return");
                PlayerLoop.Run(1);
                Assert.NotNull(game.Screen<ZiKu2>());
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void NicknameAndStudyOptionKeptAfterSigningInAgain()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenSettings(game);
                game.Type("Input_NickName", "小红");
                game.Click("Btn_Save");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("保存成功！", game.PopUp());
                game.Click("Btn_Yes");
                game.Click("Btn_XueXi");
                game.Click("Btn_TimeSwitch2");
                PlayerLoop.Run(1);
                Assert.Equal(30, GlobalData.LearnTime);
                game.Click("Btn_Close");
                game.Click("Btn_Return");
                Assert.EndsWith("小红", game.WaitFor("Text_AgeAndName").text);

                SignInAgain(game);
                Assert.EndsWith("小红", game.WaitFor("Text_AgeAndName").text);
                Assert.Equal(30, GlobalData.LearnTime);
                OpenSettings(game);
                Assert.Equal("小红", game.WaitFor("Input_NickName").text);
                game.Click("Btn_XueXi");
                Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => game.WaitFor("Btn_TimeSwitch" + i).asButton.selected));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void WrongOldPasswordRefused()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenSettings(game);
                game.Click("Btn_UpdatePwd");
                game.Type("Input_OldPwd", "654321");
                game.Type("Input_NewPwd", "abcdef");
                game.Type("Input_NewPwd2", "abcdef");
                game.Click("Btn_Confirm");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("原密码错误！", game.PopUp());
                lock (game.Server.Gate)
                {
                    Assert.Equal("123456", game.Server.Users[1001].Password);
                }
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }
    }
}
