/*
 * Drives the game through its screens against the test's server and checks the lists of works,
 * their paging, messages, flowers and re-recording. Each test opens a Game in a using block, signs
 * in, clicks UI objects by name and runs the player loop until text changes. It then checks both
 * the screen and the server's collections. Tests that add works do so before signing in, and all
 * server state is read or changed under the server's Gate lock.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>My works and others' works: lists paged by blocks of 60, ranking and new tabs, a work's messages, deleting one and recording it again.</summary>
    public class WorksTests
    {
        /// <summary>
        /// Returns the bodies of the recorded requests whose path contains /GetZuWorks, in recorded
        /// order. Tests use the count to tell whether a new block was fetched, and the last entry
        /// to see which block.
        /// </summary>
        static string[] Pages(Game game)
        {
            // ToArray takes the snapshot while Gate is held, so the returned array is not read
            // from the live Requests list after the lock is released.
            lock (game.Server.Gate)
            {
                return game.Server.Requests.Where(r => r.Path.Contains("/GetZuWorks")).Select(r => r.Body).ToArray();
            }
        }

        // 朵朵 has two badges; each shows once on the main screen
        static void CloseAchievements(Game game)
        {
            // The limit of five stops the loop if a badge popup never closes; otherwise it ends as
            // soon as no AchieveOpen is on top.
            for (int i = 0; i < 5 && GObject.FindTopmost("AchieveOpen") != null; i++)
            {
                game.Click("Btn_Close");
            }
        }

        [Fact]
        public void OthersWorksPageAcrossTheBlockOfSixty()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_LeYuan");
                game.Click("ZP711");
                game.Click("Btn_OtherWork");
                GTextField page = game.WaitFor("Text_Page").asTextField;
                // 66 seeded works of the song (65 generated and one more), 12 a page
                Assert.Equal("1/6", page.text);
                Assert.Equal(12, game.Screen<OtherErGeWork>().contentPane.GetChild("List_Works").asList.numChildren);
                // Four clicks move from page 1 to page 5. Pages 1 to 5 hold works 1 to 60, all
                // from the first block of 60, so only one GetZuWorks request is expected.
                for (int i = 0; i < 4; i++)
                {
                    game.Click("Btn_Next");
                }
                Assert.Equal("5/6", page.text);
                Assert.Single(Pages(game));
                // Page 6 needs works 61 to 66, which lie in the second block, so a request with
                // pageindex 2 must be recorded and the list shows 66 - 60 = 6 works.
                game.Click("Btn_Next");
                Assert.Equal("6/6", page.text);
                Assert.Contains("\"pageindex\":2", Pages(game).Last());
                Assert.Equal(6, game.Screen<OtherErGeWork>().contentPane.GetChild("List_Works").asList.numChildren);
                // Going back across the boundary makes the last recorded request one for pageindex
                // 1, so block 1 is fetched again rather than reused.
                game.Click("Btn_Last");
                Assert.Equal("5/6", page.text);
                Assert.Contains("\"pageindex\":1", Pages(game).Last());
                Assert.Equal(12, game.Screen<OtherErGeWork>().contentPane.GetChild("List_Works").asList.numChildren);
            }
        }

        [Fact]
        public void OwnWorkShowsItsMessagesAndDeletesOne()
        {
            // The previous value is restored in the finally block, so the environment other tests
            // see is unchanged even if an assertion fails.
            string microphone = System.Environment.GetEnvironmentVariable("MICROPHONE_SOUND");
            System.Environment.SetEnvironmentVariable("MICROPHONE_SOUND", SquareTests.Voice());
            try
            {
                using (Game game = new Game())
                {
                    game.SignIn("13900000001", "111111");
                    CloseAchievements(game);
                    game.Click("Btn_BBWork");
                    game.Click("ZP0");
                    GList list = game.WaitFor("List_Message").asList;
                    Assert.True(PlayerLoop.RunUntil(() => list.numChildren == 2, 5));
                    Assert.Equal("向你学习！", list.GetChildAt(0).asCom.GetChild("Text_Message").text);
                    // The message's server Id is needed because its delete button is named "PJLiu"
                    // plus that Id.
                    int lid;
                    lock (game.Server.Gate)
                    {
                        lid = game.Server.Messages.Single(m => m.Text == "向你学习！").Id;
                    }
                    // the recording has loaded through the screen's loader before the delete uses it
                    PlayerLoop.Run(1f);
                    game.Click("PJLiu" + lid);
                    lock (game.Server.Gate)
                    {
                        Assert.DoesNotContain(game.Server.Messages, m => m.Id == lid);
                    }
                    // opened again, the work shows the message that is left
                    game.Click("Btn_Return");
                    game.Click("ZP0");
                    list = game.WaitFor("List_Message").asList;
                    Assert.True(PlayerLoop.RunUntil(() => list.numChildren == 1, 5));
                    Assert.Equal("读得真好听！", list.GetChildAt(0).asCom.GetChild("Text_Message").text);
                    // her other work shows none of them
                    game.Click("Btn_Return");
                    game.Click("ZP1");
                    list = game.WaitFor("List_Message").asList;
                    PlayerLoop.Run(1f);
                    Assert.Equal(0, list.numChildren);

                    // recorded again from the teacher's review, the poem's one work takes the new recording and time and keeps its flowers, rating and review
                    game.Click("Btn_Return");
                    game.Click("ZP0");
                    // The current time text is kept so the test can later wait for it to change
                    // once the new upload lands.
                    string before = game.WaitFor("Text_AddTime").text;
                    PlayerLoop.Run(1f);
                    // the panel's buttons take their clicks once it has slid in
                    game.Click("Btn_LSDP");
                    PlayerLoop.Run(1f);
                    game.Click("Btn_LuYin");
                    game.Click("Btn_Record");
                    // Two and a half seconds of loop time pass between Record and Stop, giving the
                    // upload some audio.
                    PlayerLoop.Run(2.5f);
                    game.Click("Btn_Stop");
                    game.Click("Btn_Upload");
                    // The popup text is passed as the failure message, so a timeout shows which
                    // popup came up instead.
                    Assert.True(PlayerLoop.RunUntil(() => game.PopUp() == "作品上传成功！", 10), game.PopUp());
                    game.Click("Btn_Yes");
                    MyWork work = game.Screen<MyWork>();
                    Assert.True(PlayerLoop.RunUntil(() => work.contentPane.GetChild("Text_AddTime").text != before, 5));
                    // Flowers 3, rating 5 and a visible review button show that these survived the
                    // re-recording.
                    Assert.Equal("3", work.contentPane.GetChild("Text_Zan").text);
                    Assert.Equal("5", work.contentPane.GetChild("Text_HaoPing").text);
                    Assert.True(work.contentPane.GetChild("Btn_LSDP").visible);
                    lock (game.Server.Gate)
                    {
                        // Single with !Deleted requires exactly one live work for this user and
                        // ZuId. Id 3001 shows the existing work was updated rather than a second
                        // one being added.
                        GameServer.Work w = game.Server.Works.Single(x => x.UserId == 2001 && x.ZuId == 3 && !x.Deleted);
                        Assert.Equal(3001, w.Id);
                        // The stored upload is looked up by the path of the work's FileUrl. Its
                        // first four bytes must read RIFF, the header of a WAV file.
                        Assert.StartsWith("RIFF", System.Text.Encoding.ASCII.GetString(game.Server.Uploads[new System.Uri(w.FileUrl).AbsolutePath], 0, 4));
                    }
                    game.Click("Btn_Return");
                    Assert.Equal("16", game.WaitFor("Text_ZPCount").text);
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("MICROPHONE_SOUND", microphone);
            }
        }

        // 朵朵's two recitation works and eleven more make two pages; the label counts them from the first response,
        // and each page lists its own works
        [Fact]
        public void OwnRecitationWorksCountTheirPages()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    for (int i = 0; i < 11; i++)
                    {
                        // Eleven added works plus her two give 13. At 12 a page that is 2 pages,
                        // with 13 - 12 = 1 work on the second.
                        game.Server.Works.Add(new GameServer.Work { Id = 9000 + i, UserId = 2001, ZuId = 631, Type = 5, biaoti = "上卷·一东", AddTime = System.DateTime.Now.AddDays(-30) });
                    }
                }
                game.SignIn("13900000001", "111111");
                CloseAchievements(game);
                game.Click("Btn_SLQM");
                game.Click("Btn_MyWork");
                Assert.Equal("13", game.WaitFor("Text_ZPCount").text);
                Assert.Equal("1/2", GObject.FindTopmost("Text_Page").text);
                GList works = GObject.FindTopmost("List_Work").asList;
                Assert.Equal(12, works.numChildren);
                game.Click("Btn_Next");
                Assert.Equal("2/2", GObject.FindTopmost("Text_Page").text);
                // On the last page the Next button is hidden.
                Assert.False(game.Screen<MYSLQMWork>().contentPane.GetChild("Btn_Next").visible);
                // The list is waited on because the second page's rows arrive after its response,
                // while the page label changes at once.
                Assert.True(PlayerLoop.RunUntil(() => works.numChildren == 1, 5));
                game.Click("Btn_Last");
                Assert.Equal("1/2", GObject.FindTopmost("Text_Page").text);
                Assert.True(PlayerLoop.RunUntil(() => works.numChildren == 12, 5));
            }
        }

        //on the TV, another child's recitation works: a tab switched to from page 2 starts on its own first page
        [Fact]
        public void SwitchingTabsInOthersRecitationWorksStartsFromTheFirstPage()
        {
            using (Game game = new Game("dbtv"))
            {
                lock (game.Server.Gate)
                {
                    // Twelve works by child 2002 for ZuId 631 give this account's NewPost tab two
                    // pages.
                    for (int i = 0; i < 12; i++)
                    {
                        game.Server.Works.Add(new GameServer.Work { Id = 9000 + i, UserId = 2002, ZuId = 631, Type = 5, biaoti = "上卷·一东", AddTime = System.DateTime.Now.AddDays(-30) });
                    }
                }
                // MarkPaid is applied to 2004 before the TV sign-in with that account's
                // credentials.
                game.Server.MarkPaid(2004);
                game.SignInOnTv("13900000004", "444444");
                // The loop runs between clicks so each slide or load finishes before the next
                // input.
                PlayerLoop.Run(2);
                //the TV shows one map at a time: the recitations are on the third
                game.Click("Btn_Next");
                PlayerLoop.Run(0.5f);
                game.Click("Btn_Next");
                PlayerLoop.Run(0.5f);
                game.Click("Btn_SLQM");
                game.Click("SL631");
                game.WaitFor("List_Shi");
                PlayerLoop.Run(1);
                //the focus starts on the others' works button
                Game.Key(KeyCode.Return);
                GTextField page = game.WaitFor("Text_Page").asTextField;
                PlayerLoop.Run(1);
                OtherSLQMWork others = game.Screen<OtherSLQMWork>();
                game.Click("Btn_NewPost");
                PlayerLoop.Run(1);
                Assert.Equal("1/2", page.text);
                game.Click("Btn_Next");
                PlayerLoop.Run(1);
                Assert.Equal("2/2", page.text);
                // The other tab has one page, so it shows 1/1 with Last hidden.
                game.Click("Btn_LingDuYuan");
                PlayerLoop.Run(1);
                Assert.Equal("1/1", page.text);
                Assert.False(others.contentPane.GetChild("Btn_Last").visible);
                // Coming back, the tab shows 1/2 rather than the 2/2 it left. Switching tabs
                // resets paging to the first page of the chosen tab.
                game.Click("Btn_NewPost");
                PlayerLoop.Run(1);
                Assert.Equal("1/2", page.text);
                Assert.True(others.contentPane.GetChild("Btn_Next").visible);
                // Any exception caught by the player loop during the tab switches fails the test.
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void AnotherChildsWorkTakesAMessageAndFlowers()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    // two flowers on 乐乐's older work put it above 朵朵's newest
                    GameServer.Work w = game.Server.Works.Single(x => x.Id == 3002);
                    // Each of two children adds a three-star flower and a zan to work 3002, which
                    // raises it in the ranking tab.
                    foreach (int from in new[] { 2003, 2004 })
                    {
                        w.Flowers.Add(new GameServer.Flower { UserId = from, Stars = 3, AddTime = System.DateTime.Now });
                        w.Zans.Add(from);
                    }
                }
                game.SignIn();
                game.Click("Btn_TBTX");
                Assert.Equal("乐乐", game.WaitFor("ZP0").asCom.GetChild("Text_AgeAndName").text);
                game.Click("Btn_NewPost");
                // The result is not asserted: the wait only lets the new tab's content load, and
                // the next line checks it.
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Introduce").text.StartsWith("同学们"), 5);
                Assert.Equal("朵朵", game.WaitFor("ZP0").asCom.GetChild("Text_AgeAndName").text);
                game.Click("Btn_PaiHang");
                PlayerLoop.RunUntil(() => game.WaitFor("ZP0").asCom.GetChild("Text_AgeAndName").text == "乐乐", 5);
                game.Click("ZP0");
                game.WaitFor("Btn_LiuYan");
                PlayerLoop.Run(1);
                game.Click("Btn_LiuYan");
                // The first message is expected to be rejected with the too-short popup. Btn_No
                // dismisses it and the longer text is typed in its place.
                game.Type("Text_Message", "好听");
                game.Click("Btn_Send");
                Assert.Equal("留言太短，请重新编辑!", game.PopUp());
                game.Click("Btn_No");
                game.Type("Text_Message", "读得真好听呀");
                game.Click("Btn_Send");
                // The message list becomes visible after sending. Its rows are then searched for
                // the new text, which may be at any position.
                PlayerLoop.RunUntil(() => game.Screen<OtherWork>().contentPane.GetChild("List_ZanCom").visible, 5);
                GList messages = game.Screen<OtherWork>().contentPane.GetChild("List_ZanCom").asList;
                Assert.Contains("读得真好听呀", Enumerable.Range(0, messages.numChildren).Select(i => messages.GetChildAt(i).asCom.GetChild("Text_Message").text));
                game.Click("Btn_No");

                //the rating flowers come up once most of the recording has played
                game.Click("Btn_Play");
                // The test waits for the flower button, because it appears only after playback has
                // run long enough.
                game.WaitFor("Btn_Hua2");
                game.Click("Btn_Hua2");
                PlayerLoop.Run(1);
                lock (game.Server.Gate)
                {
                    // The flowers of every work are searched for one from user 1001 with two
                    // stars, the value expected from Btn_Hua2.
                    Assert.Contains(game.Server.Works.SelectMany(w => w.Flowers), f => f.UserId == 1001 && f.Stars == 2);
                }
            }
        }
    }
}
