using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>The daily character lesson (three steps, three games, result, done screens).</summary>
    public class LessonTests
    {
        static string[] Field(string key)
        {
            return GlobalData.LearnJson["Data"][key].ValueAsString().Split('|');
        }

        static GComponent Pane<T>(Game game) where T : FGUI
        {
            return game.Screen<T>().contentPane;
        }

        //from MainUI through the three steps (each card asked is picked right) and the poem and story pages to Game0
        static void ToGames(Game game)
        {
            game.Click("Btn_LearnCenter");
            game.WaitFor("Text_Ju");
            game.Click("Btn_Next");
            game.WaitFor("Text_JD");
            for (int round = 0; round < GlobalData.LearnZiCount; round++)
            {
                GComponent pane = Pane<LearnSetup2>(game);
                string asked = pane.GetChild("Text_Zi").text;
                int card = Enumerable.Range(1, 6).First(i => pane.GetChild("Com_Zi" + i).asCom.GetChildAt(1).text == asked);
                game.Click("Com_Zi" + card);
                PlayerLoop.RunUntil(() => game.Screen<LearnSetup2>() == null || Pane<LearnSetup2>(game).GetChild("Text_JD").text != (round + 1) + "/" + GlobalData.LearnZiCount, 10);
            }
            game.WaitFor("Btn_ReadSelf");
            PlayerLoop.RunUntil(() =>
            {
                GObject next = GObject.FindTopmost("Btn_Next");
                if (next != null)
                {
                    next.SimulateClick();
                }
                PlayerLoop.Run(0.5f);
                return game.Screen<Game0>() != null && GObject.FindTopmost("Text_Num") != null;
            }, 60);
        }

        //Game0: the pinyin is asked, the character picked; wrong picks first pick a wrong character
        static void PlayGame0(Game game, int wrong)
        {
            string[] words = Field("Word"), pinyin = Field("Zipingyin");
            for (int n = GlobalData.LearnZiCount + wrong; n > 0; n--)
            {
                GComponent pane = Pane<Game0>(game);
                string asked = words[Array.IndexOf(pinyin, pane.GetChild("Text_py").text)];
                int k = Enumerable.Range(1, 4).First(i => (pane.GetChild("Text_Zi" + i).text == asked) == (wrong == 0));
                wrong = Math.Max(0, wrong - 1);
                game.Click("Btn_Zi" + k);
                PlayerLoop.Run(1.5f);
            }
        }

        //Game1: the character is asked, a button (named by character id) is tapped once to select and again to confirm
        static void PlayGame1(Game game)
        {
            string[] words = Field("Word"), ids = Field("WordId");
            PlayerLoop.RunUntil(() => game.Screen<Game1>()?.contentPane != null, 20);
            for (int n = 0; n < GlobalData.LearnZiCount; n++)
            {
                string asked = Pane<Game1>(game).GetChild("Text_py").text;
                string id = ids[Array.IndexOf(words, asked)];
                game.Click("Btn_Zi" + id);
                game.Click("Btn_Zi" + id);
                PlayerLoop.Run(1.5f);
            }
        }

        //Game2: the word with a blank is shown; the hidden tip is the character to pick
        static void PlayGame2(Game game)
        {
            PlayerLoop.RunUntil(() => game.Screen<Game2>()?.contentPane != null, 20);
            for (int n = 0; n < GlobalData.LearnZiCount; n++)
            {
                GComponent pane = Pane<Game2>(game);
                GObject tip1 = pane.GetChild("Text_Tip1");
                string asked = tip1.visible ? pane.GetChild("Text_Tip2").text : tip1.text;
                game.Click("Btn_Zi" + Enumerable.Range(1, 4).First(i => pane.GetChild("Text_Zi" + i).text == asked));
                PlayerLoop.Run(1.5f);
            }
            game.Click("Btn_Yes");
        }

        //on a phone with WeChat (the setting) the finished lesson offers the check-in, which the server records;
        //the share leaves for WeChat and comes back, which closes the check-in
        [Fact]
        public void CheckInAfterTheLessonWhereWeChatIsInstalled()
        {
            using (Game game = new Game(weiXin: "xiaoming"))
            {
                game.SignIn();
                ToGames(game);
                PlayGame0(game, 0);
                PlayGame1(game);
                PlayGame2(game);
                game.Click("Btn_DaKa");
                PlayerLoop.Run(1);
                lock (game.Server.Gate)
                {
                    Assert.Contains(game.Server.Requests, r => r.Path == "/api/Home/PunchClock" && r.Body.Contains("\"ZuId\":1"));
                }
                Assert.Null(game.Screen<DaKa>());
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void LessonWithWrongPicksEndsInResultAndFinishWords()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                Assert.Equal("学习进度:0/360天", GObject.FindTopmost("Text_LearnProgress").text);
                ToGames(game);
                PlayGame0(game, 2);
                PlayGame1(game);
                PlayGame2(game);
                game.WaitFor("Text_LearnAccuracy");
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Introduce")?.text.Length > 0, 20);

                // Game0: 6 right of 8 picks = 75; Game1 and Game2 100; the mean, truncated
                Assert.Equal(75, Game0.game0Rate);
                Assert.Equal(100, Game1.game1Rate);
                Assert.Equal(100, Game2.game2Rate);
                Assert.Equal("91%", GObject.FindTopmost("Text_LearnAccuracy").text);
                // the index is the rate times the speed, a whole number (0.91f * speed * 100 is not)
                int speed = int.Parse(GObject.FindTopmost("Text_LearnNum").text);
                Assert.Equal((91 * speed).ToString(), GObject.FindTopmost("Text_LearnIndex").text);
                Assert.Equal("6", GObject.FindTopmost("Text_LearnNew").text);
                Assert.Contains("识字小秀才", GObject.FindTopmost("Text_Introduce").text);
                lock (game.Server.Gate)
                {
                    GameServer.Received finish = game.Server.Requests.Single(r => r.Path == "/api/Home/FinishWords");
                    Assert.Contains("\"ZuId\":1", finish.Body);
                    Assert.Contains("\"RightRate\":91", finish.Body);
                    Assert.Equal(new[] { 1 }, game.Server.Users[1001].Finished);
                }

                game.Click("Btn_Close");
                game.Click("Btn_Next");
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_LearnProgress")?.text == "学习进度:1/360天", 10);
                Assert.Equal("学习进度:1/360天", GObject.FindTopmost("Text_LearnProgress").text);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void DoneTodayOpensTheDoneScreenAndTheNextDayTheNextLesson()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    game.Server.Users[1001].Finished.Add(1);
                    game.Server.Users[1001].LastFinish = DateTime.Now;
                }
                game.SignIn();
                Assert.True(GlobalData.IsTodayTaskDone);
                game.Click("Btn_LearnCenter");
                game.WaitFor("List_Zi3");
                GComponent pane = Pane<DayTaskLearnDoneUI>(game);
                Assert.Equal("人", pane.GetChild("List_Zi3").asList.GetChildAt(0).asCom.GetChild("n1").text);
                Assert.Equal("上", pane.GetChild("List_Zi4").asList.GetChildAt(0).asCom.GetChild("n1").text);
                Assert.False(pane.GetChild("Btn_FuXi").touchable);
                // 再学一遍 carries today's group
                game.Click("Group1");
                game.WaitFor("Text_Ju");
                Assert.Equal("人", Pane<LearnSetup1>(game).GetChild("Text_Zi").text);
                Assert.True(GlobalData.IsReview);
                game.Click("Btn_Return");
                game.WaitFor("List_Zi3");
                game.Click("Btn_Return");
                game.WaitFor("Btn_LearnCenter");

                // the next day, the app starts again: the saved sign-in gives the next lesson
                lock (game.Server.Gate)
                {
                    game.Server.Users[1001].LastFinish = DateTime.Today.AddDays(-1);
                }
                SceneManager.LoadScene(0);
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_LearnProgress")?.text == "学习进度:1/360天" && !GlobalData.IsTodayTaskDone, 30);
                Assert.Equal(2, GlobalData.LearnZuId);
                game.Click("Btn_LearnCenter");
                game.WaitFor("Text_Ju");
                Assert.Equal("上", Pane<LearnSetup1>(game).GetChild("Text_Zi").text);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void AllDaysDoneOpensTheGroupListAndReviewsOne()
        {
            using (Game game = new Game())
            {
                game.SignIn("13900000001", "111111");
                game.CloseBadges();
                Assert.True(GlobalData.ZiAllLearnDone);
                Assert.Equal("学习进度:360/360天", GObject.FindTopmost("Text_LearnProgress").text);
                game.Click("Btn_LearnCenter");
                game.WaitFor("List2");
                game.Click("List2");
                game.WaitFor("Text_Ju");
                Assert.Equal("上", Pane<LearnSetup1>(game).GetChild("Text_Zi").text);
                Assert.Equal(2, GlobalData.LoadZuId);
                game.Click("Btn_Return");
                game.Click("Btn_Return");
                game.WaitFor("Btn_LearnCenter");
                Assert.False(GlobalData.IsReview);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //on the second map the done group list reviews that map's group, not the first map's
        [Fact]
        public void DoneGroupOnTheSecondMapReviewsThatMapsGroup()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    game.Server.Users[2001].Finished.AddRange(Enumerable.Range(91, 5));
                }
                game.SignIn("13900000001", "111111");
                game.CloseBadges();
                // the second map's learn centre, group 5 of that map
                game.Click("Btn_Next");
                PlayerLoop.Run(0.5f);
                game.Click("Btn_LearnCenter");
                game.Click("List5");
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<LearnSetup1>() != null, 10));
                Assert.Equal(95, GlobalData.LoadZuId);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //a character tapped in the pause after a character's sound is the only one selected, and stays so;
        //after the last character's sound a tap still picks it
        [Fact]
        public void TappingACharacterInThePauseSelectsOnlyThatOne()
        {
            // the pause after the first character (the third is tapped), then after the last (the first is tapped)
            foreach (int after in new[] { 0, 5 })
            {
                using (Game game = new Game())
                {
                    game.SignIn();
                    game.Click("Btn_LearnCenter");
                    game.WaitFor("Text_Ju");
                    GList list = Pane<LearnSetup1>(game).GetChild("List_Com1").asList;
                    Func<int[]> selected = () => Enumerable.Range(0, list.numChildren).Where(i => list.GetChildAt(i).asCom.GetChildAt(0).asButton.selected).ToArray();
                    float quiet = 0;
                    Assert.True(PlayerLoop.RunUntil(() => selected().SequenceEqual(new[] { after }), 60));
                    // the character's sound is over: the 3 s pause before the next one
                    Assert.True(PlayerLoop.RunUntil(() => (quiet = AudioManager._AudioSource_AudioEffectB.isPlaying ? 0 : quiet + Time.deltaTime) >= 1, 30));
                    int tap = after == 0 ? 2 : 0;
                    game.Click("Btn_Zi" + (tap + 1));
                    Assert.Equal(new[] { tap }, selected());
                    PlayerLoop.Run(4);
                    Assert.Equal(new[] { tap }, selected());
                    Assert.Empty(PlayerLoop.Exceptions);
                }
            }
        }
    }
}
