/*
 * Tests the character library, the skip setting and the settings screens by signing in, clicking
 * named objects, and then checking on-screen text and colors, `GlobalData` fields, and the fake
 * server's user records and request log. All server reads take `game.Server.Gate`.
 * `LearnedGroupOne` changes the seeded user, and the tests call it before signing in.
 * `OpenSettings` gets past the parent check by adding two shown numbers. `SignInAgain` rebuilds
 * the app on an empty data folder, so anything seen afterwards had to come back from the server.
 */
using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>The character library (groups, review, skipping characters) and the settings.</summary>
    public class SettingsTests
    {
        //the seeded user has learned group 1 (yesterday), so group 2 is today's and still locked
        static void LearnedGroupOne(Game game)
        {
            lock (game.Server.Gate)
            {
                // Group 1 is added to the finished list, with the last finish set to yesterday.
                game.Server.Users[1001].Finished.Add(1);
                game.Server.Users[1001].LastFinish = DateTime.Today.AddDays(-1);
            }
        }

        static int Requests(Game game, string path)
        {
            lock (game.Server.Gate)
            {
                // Counts logged requests by path prefix, under the same lock as every other read
                // of server state.
                return game.Server.Requests.Count(r => r.Path.StartsWith(path));
            }
        }

        //Btn_Setting, then the parent check: the sum of the two numbers
        static void OpenSettings(Game game)
        {
            // Lets the main screen settle before `Btn_Setting` is clicked.
            PlayerLoop.Run(1);
            game.Click("Btn_Setting");
            int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
            // Types the sum one digit at a time. For example, 7 + 8 = 15 clicks `Num_1` and then
            // `Num_5`.
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
            // The nickname field showing proves the check passed and the settings page is open.
            game.WaitFor("Input_NickName");
        }

        //the app started again on a fresh phone, and the same user signs in
        static void SignInAgain(Game game)
        {
            PlayerLoop.Reset();
            // Removes and disposes every UI object, and then every package, so the rebuilt scene
            // starts with no UI from the first session.
            GRoot.inst.RemoveChildren(0, -1, true);
            UIPackage.RemoveAllPackages();
            WebRequestDownloadItem.DownLoadStr.Clear();
            // Points the data folder at a new, uniquely named temporary directory, so no locally
            // saved value can carry over.
            Environment.SetEnvironmentVariable("UNITY_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dorronor-test-" + Guid.NewGuid().ToString("N")));
            Player.Scene.ApplySettings();
            Player.Scene.Build();
            // Signs in as the default user, the same one as the first session.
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
                // The red color tag marks the first character of the learned group 1.
                Assert.StartsWith("[color=#C41313]", game.WaitFor("Zi1").asCom.GetChild("List_Zi").asList.GetChildAt(0).asCom.GetChild("Text_Zi").text);
                game.Click("Zi2");
                PlayerLoop.Run(1);
                // Clicking the locked group 2 must not fetch its characters or leave the library.
                Assert.Equal(0, Requests(game, "/api/Home/GetZuWordInfo"));
                Assert.NotNull(game.Screen<ZiKu>());
                game.Click("Zi1");
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<LearnSetup1>() != null, 10));
                Assert.True(GlobalData.IsReview);
                // Group 1 opens the first learning step in review mode, with group 1 loaded.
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
                // After one click, the character turns blue locally and is sent to the server as
                // skipped.
                Assert.Equal(Color.blue, zi.color);
                Assert.Equal("5", GlobalData.TiaoZi);
                lock (game.Server.Gate)
                {
                    Assert.Equal(new[] { 5 }, game.Server.Users[1001].TiaoZi);
                }
                game.Click("Id5");
                PlayerLoop.Run(1);
                Assert.Equal(Color.black, zi.color);
                // A second click on the same character clears the skip, leaving an empty skip
                // string.
                Assert.Equal("", GlobalData.TiaoZi);
                game.Click("Btn_Return");
                PlayerLoop.Run(1);
                Assert.Null(game.Screen<TiaoZiSetting>());
                Assert.NotNull(game.WaitFor("Zi1"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //a learned group's cell scrolled out and back in takes no skip click
        [Fact]
        public void LearnedCharacterScrolledBackIntoViewStaysRedWhenTapped()
        {
            using (Game game = new Game())
            {
                // This seeded user has already learned group 1.
                game.SignIn("13900000002", "222222");
                game.CloseBadges();
                game.Click("Btn_ZiKu");
                game.Click("Btn_TiaoZi");
                GList groups = game.WaitFor("List_LineZi").asList;
                PlayerLoop.Run(1);
                // Scrolls the list down and back up before tapping, which is the case this test
                // covers.
                groups.scrollPane.ScrollDown();
                PlayerLoop.Run(0.5f);
                groups.scrollPane.ScrollUp();
                PlayerLoop.Run(0.5f);
                // The row is looked up by its label rather than by index.
                GComponent row = Enumerable.Range(0, groups.numChildren).Select(i => groups.GetChildAt(i).asCom).First(r => r.GetChild("Text_Group").text == "第1组");
                GComponent zi = row.GetChild("List_Zi").asList.GetChildAt(0).asCom;
                zi.SimulateClick();
                PlayerLoop.Run(1);
                Assert.Equal(Color.red, zi.GetChild("Text_Zi").asTextField.color);
                // The tapped learned character keeps red and sends no skip update.
                Assert.Equal(0, Requests(game, "/api/Home/UpdateTiaoZi"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //a skipped character is left out of the lesson from the next start on
        [Fact]
        public void SkippedCharacterLeavesTheLesson()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_ZiKu");
                game.Click("Btn_TiaoZi");
                game.Click("Id2");
                PlayerLoop.Run(1);
                // Reloads the first scene to start the app again, then waits up to 30 for the main
                // screen's progress text.
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_LearnProgress")?.text == "学习进度:0/360天", 30);
                game.Click("Btn_LearnCenter");
                game.WaitFor("Text_Ju");
                // Group 1's six characters without 口, the one skipped through `Id2`, leave five
                // words in the lesson.
                Assert.Equal("人|大|小|手|足", GlobalData.LearnJson["Data"]["Word"].ValueAsString());
                Assert.Equal(5, GlobalData.LearnZiCount);
            }
        }

        //the library of map 2 opens ZiKu2; its skip setting lists the same groups, with their six characters
        //(the data file has characters for the first days only), skips one and returns to it
        [Fact]
        public void SkipSettingFromSecondMapLibrary()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_Next");
                PlayerLoop.Run(0.5f);
                game.Click("Btn_ZiKu");
                // `Zi91` showing means the second map's library has opened.
                game.WaitFor("Zi91");
                game.Click("Btn_TiaoZi");
                PlayerLoop.Run(1);
                GList groups = game.Screen<TiaoZiSetting>().contentPane.GetChild("List_LineZi").asList;
                Assert.Equal("第91组", groups.GetChildAt(0).asCom.GetChild("Text_Group").text);
                GList zi = groups.GetChildAt(0).asCom.GetChild("List_Zi").asList;
                // The first six cells must hold six distinct single characters, so no cell is
                // empty or a placeholder.
                Assert.Equal(6, Enumerable.Range(0, 6).Select(i => zi.GetChildAt(i).asCom.GetChild("Text_Zi").text).Where(z => z.Length == 1).Distinct().Count());
                string id = zi.GetChildAt(1).name;
                game.Click(id);
                PlayerLoop.Run(1);
                Assert.Equal(Color.blue, game.WaitFor(id).asCom.GetChild("Text_Zi").asTextField.color);
                lock (game.Server.Gate)
                {
                    // The cell name without its two-letter prefix is the id sent to the server.
                    // For example, "Id7" sends 7.
                    Assert.Equal(new[] { int.Parse(id.Substring(2)) }, game.Server.Users[1001].TiaoZi);
                }
                game.Click("Btn_Return");
                PlayerLoop.Run(1);
                // Returning from the skip setting lands on the second map's library, not the
                // first.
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
                // Waits for the save to answer with a popup before checking it.
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("保存成功！", game.PopUp());
                game.Click("Btn_Yes");
                game.Click("Btn_XueXi");
                // Picks the second time option, which sets `LearnTime` to 30.
                game.Click("Btn_TimeSwitch2");
                PlayerLoop.Run(1);
                Assert.Equal(30, GlobalData.LearnTime);
                game.Click("Btn_Close");
                game.Click("Btn_Return");
                Assert.EndsWith("小红", game.WaitFor("Text_AgeAndName").text);

                SignInAgain(game);
                // After the fresh start, the nickname and time come back from the server.
                Assert.EndsWith("小红", game.WaitFor("Text_AgeAndName").text);
                Assert.Equal(30, GlobalData.LearnTime);
                OpenSettings(game);
                Assert.Equal("小红", game.WaitFor("Input_NickName").text);
                game.Click("Btn_XueXi");
                game.WaitFor("Btn_Close");
                GComponent options = game.Screen<SZ.XueXiCanShuSetting>().contentPane;
                // Only the second time button stays selected after signing in again.
                Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => options.GetChild("Btn_TimeSwitch" + i).asButton.selected).ToArray());
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //each group keeps exactly one button; the form is read by position, so only the changed options move on the server
        [Fact]
        public void StudyOptionsSaveOnlyTheChangedOptions()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenSettings(game);
                game.Click("Btn_XueXi");
                game.Click("Btn_PYSwitch2");
                game.Click("Btn_BgSwitch2");
                PlayerLoop.Run(1);
                GComponent options = game.Screen<SZ.XueXiCanShuSetting>().contentPane;
                // Each group of option buttons must have exactly one selected. Time has three
                // buttons and every other group has two.
                foreach (string group in new[] { "ZU", "Time", "PD", "PY", "TS", "FX", "Bg", "Ms" })
                {
                    int count = group == "Time" ? 3 : 2;
                    Assert.Equal(1, Enumerable.Range(1, count).Count(i => options.GetChild("Btn_" + group + "Switch" + i).asButton.selected));
                }
                Assert.True(options.GetChild("Btn_PYSwitch2").asButton.selected);
                // The two switched groups turned pinyin and background music off locally.
                Assert.False(GlobalData.PinYinSwitch);
                Assert.False(GlobalData.IsPlayBackMusic);
                lock (game.Server.Gate)
                {
                    var setting = game.Server.Users[1001].Setting;
                    // On the server, only pinyin and music changed. The other options keep their
                    // true values, and the day group stays at 1.
                    Assert.False((bool)setting["PinYin"]);
                    Assert.False((bool)setting["YingYue"]);
                    Assert.True((bool)setting["PinDu"]);
                    Assert.True((bool)setting["FuXi"]);
                    Assert.True((bool)setting["IsTangShi"]);
                    Assert.Equal(1, (int)setting["DayGroup"]);
                }
                game.Click("Btn_Close");
                // Closing the options goes back to the settings page that holds `Btn_XueXi`.
                Assert.NotNull(game.WaitFor("Btn_XueXi"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //the learning mode picked from the settings is saved, and the library then lists the other mode's characters
        [Fact]
        public void LearningModeFromSettingsChangesTheLibrary()
        {
            using (Game game = new Game())
            {
                LearnedGroupOne(game);
                game.SignIn();
                OpenSettings(game);
                game.Click("Btn_Model");
                game.Click("Btn_XiaoXue");
                // Picks the other learning mode and confirms it. `Btn_Model` reappearing marks the
                // return to settings.
                game.Click("Btn_Continue");
                game.WaitFor("Btn_Model");
                Assert.False(GlobalData.ISTangShi);
                lock (game.Server.Gate)
                {
                    // The server must have stored the mode change as well as the local flag.
                    Assert.False((bool)game.Server.Users[1001].Setting["IsTangShi"]);
                }
                game.Click("Btn_Return");
                game.Click("Btn_ZiKu");
                // In the other mode, group 1 starts with 天, still marked red as learned.
                Assert.Equal("[color=#C41313]天[/color]", game.WaitFor("Zi1").asCom.GetChild("List_Zi").asList.GetChildAt(0).asCom.GetChild("Text_Zi").text);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //the help course pages, opens the messaging account page and comes back to its first page; from MainUI the page closes back to it
        [Fact]
        public void HelpCourseAndMessagingAccountPage()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                PlayerLoop.Run(1);
                game.Click("Btn_Help");
                // The help course starts on page 1 of 6, and `Btn_Next` moves to page 2.
                Assert.Equal("1/6", game.WaitFor("Text_Page").text);
                game.Click("Btn_Next");
                Assert.Equal("2/6", game.WaitFor("Text_Page").text);
                game.Click("Btn_XiaoGuo");
                // The account page has no page counter of its own.
                Assert.Null(GObject.FindTopmost("Text_Page"));
                game.Click("Btn_Exit");
                // Leaving the account page brings the course back to its first page, not the one
                // it was on.
                Assert.Equal("1/6", game.WaitFor("Text_Page").text);
                game.Click("Btn_Return");
                game.Click("Btn_XiaoGuo");
                game.Click("Btn_Exit");
                // Opened from the main screen, the account page closes back to it.
                Assert.Null(game.Screen<XiaoGuoJiaBei>());
                Assert.NotNull(game.WaitFor("Btn_Help"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //a wrong birthday is refused on the phone; the whole profile goes with UpdateUserInfo and the age follows it
        [Fact]
        public void ProfileSavedWithBirthdaySexAndRegion()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenSettings(game);
                // Month 13 is refused with a popup, and nothing is sent.
                game.Type("Input_Birthday", "2019-13-01");
                game.Click("Btn_Save");
                Assert.Equal("请输入正确的生日，例如2018-06-01！", game.PopUp());
                game.Click("Btn_Yes");
                // The date is typed without leading zeros and is five years back, so the age shows
                // as 5.
                game.Type("Input_Birthday", DateTime.Today.AddYears(-5).ToString("yyyy-M-d"));
                game.Click("Btn_Girl");
                game.Type("Input_City", "天津");
                game.Click("Btn_Save");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("保存成功！", game.PopUp());
                Assert.Equal("5岁", game.WaitFor("Text_Age").text);
                Assert.False(game.WaitFor("Btn_Boy").asButton.selected);
                lock (game.Server.Gate)
                {
                    Assert.Equal("女", game.Server.Users[1001].Sex);
                    Assert.Equal("天津", game.Server.Users[1001].City);
                    // The server stores the birthday with two-digit month and day, plus a midnight
                    // time.
                    Assert.Equal(DateTime.Today.AddYears(-5).ToString("yyyy-MM-dd") + " 00:00:00", game.Server.Users[1001].Birthday);
                }
                // Exactly one update request, because the refused save sent none.
                Assert.Equal(1, Requests(game, "/api/Account/UpdateUserInfo"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //unbinding the phone with the code sent to it
        [Fact]
        public void RelievePhoneNeedsTheRightCode()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenSettings(game);
                game.Click("Btn_RelieveTel");
                game.Click("Btn_SendCode");
                PlayerLoop.Run(1);
                // Reads the code the fake server last sent to the default user's phone number.
                game.Type("Input_Code", game.Server.LastSmsCode("13800000000"));
                game.Click("Btn_Confirm");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("解除绑定成功！", game.PopUp());
                Assert.Equal("未绑定", game.WaitFor("Text_Tel").text);
                lock (game.Server.Gate)
                {
                    // The server's phone number is cleared to an empty string, and the screen
                    // shows "未绑定".
                    Assert.Equal("", game.Server.Users[1001].Tel);
                }
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }
    }
}
