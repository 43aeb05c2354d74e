/*
 * End-to-end tests for the story and idiom screens. They cover locking by learning progress, page
 * playback and swipes, and the learn-centre steps that hand over to Game0. NextDay rewrites the
 * server's list of learning days under Gate before sign-in, so the client sees that progress. It
 * clones day 1's group for any day without one. OpenIdiomDay builds on NextDay to reach the idiom
 * step as a paid user. PagesUntilPopUp records each change of the first visible page during
 * playback, and Masked reads whether an item's mask child is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Stories and idioms, their unlock rules, pages and the hand-off to Game0.</summary>
    public class StoryTests
    {
        //the server's next learning day (and so GlobalData.LearnZuId), its characters those of day 1;
        //none left means every group is learned
        static void NextDay(Game game, params int[] days)
        {
            lock (game.Server.Gate)
            {
                JsonArray list = new JsonArray();
                foreach (int d in days)
                {
                    list.Add(d);
                    // ??= adds a group only when that day has none, so a group a test set earlier
                    // is kept; DeepClone is needed because a JsonNode can have only one parent.
                    game.Server.Data["groups"][d.ToString()] ??= game.Server.Data["groups"]["1"].DeepClone();
                }
                // The whole days list is replaced, so each call sets the progress from scratch.
                game.Server.Data["days"] = list;
            }
        }

        //the learn centre reopens the idiom step of that day's lesson; past day 2 the lessons need VIP
        static void OpenIdiomDay(Game game, int day)
        {
            NextDay(game, day);
            // MarkPaid comes before SignIn so the signed-in user is already VIP.
            game.Server.MarkPaid(1001);
            game.SignIn();
            // LearnSetup is set after sign-in and before Btn_LearnCenter, which opens that step.
            PlayerPrefs.SetInt("LearnSetup", 4);
            game.Click("Btn_LearnCenter");
            game.WaitFor("Btn_Next");
        }

        static bool Masked(string item, string mask = "Mask")
        {
            // A missing item throws here rather than counting as unmasked.
            return GObject.FindTopmost(item).asCom.GetChild(mask).visible;
        }

        //the pages shown in turn (first child in view) until the pop-up shows
        static List<int> PagesUntilPopUp(Game game, GList list)
        {
            List<int> pages = new List<int>();
            PlayerLoop.RunUntil(() =>
            {
                int page = list.GetFirstChildInView();
                // Only changes are kept: frames showing 0,0,1,1,2 give [0,1,2].
                if (pages.Count == 0 || pages[pages.Count - 1] != page)
                {
                    pages.Add(page);
                }
                return game.PopUp() != null;
            }, 90);
            return pages;
        }

        [Fact]
        public void StoryChapterPlaysThroughItsPages()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_ChildStory");
                // Story1 must not open StoryUI at the default progress, while Story0 opens its
                // chapters.
                game.Click("Story1");
                Assert.Null(game.Screen<StoryUI>());
                game.Click("Story0");
                game.WaitFor("Story1_1");
                Assert.Equal("童话故事", GObject.FindTopmost("Text_Type").text);
                // Likewise Story1_2 must not start playback, while Story1_1 does.
                game.Click("Story1_2");
                Assert.Null(game.Screen<StoryPlayUI>());
                game.Click("Story1_1");
                GList list = game.WaitFor("List_Story").asList;
                Assert.NotNull(game.Screen<StoryPlayUI>());
                List<int> pages = PagesUntilPopUp(game, game.Screen<StoryPlayUI>().contentPane.GetChild("List_Story").asList);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, pages);
                Assert.Equal("故事播放完了！", game.PopUp());
                lock (game.Server.Gate)
                {
                    // Picture requests for chapter 1_1, deduplicated; the five characters after
                    // the last slash must read 1_1_1 to 1_1_5 in request order.
                    List<string> pics = game.Server.Requests.Select(r => r.Path).Where(p => p.Contains("gushi/pic/1_1_")).Distinct().ToList();
                    Assert.Equal(new[] { "1_1_1", "1_1_2", "1_1_3", "1_1_4", "1_1_5" }, pics.Select(p => p.Substring(p.LastIndexOf('/') + 1, 5)));
                }
                // Btn_No on the end pop-up closes playback and shows the story list again.
                game.Click("Btn_No");
                Assert.Null(game.Screen<StoryPlayUI>());
                Assert.True(game.Screen<StoryUI>().contentPane.visible);
            }
        }

        [Fact]
        public void SwipesTurnTheChapterPageAndSwipingBackStopsTheAutoTurn()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_ChildStory");
                game.Click("Story0");
                game.WaitFor("Story1_1");
                game.Click("Story1_1");
                GList list = game.Screen<StoryPlayUI>().contentPane.GetChild("List_Story").asList;
                AudioSource narration = AudioManager._AudioSource_AudioEffectB;
                // Waits until all five pages exist and page 1's narration plays, so the swipes act
                // on a ready list.
                Assert.True(PlayerLoop.RunUntil(() => list.numChildren == 5 && narration.isPlaying && narration.clip.name == "1_1_1", 10));
                // A forward swipe switches the narration to 1_1_2; a backward swipe returns it to
                // 1_1_1.
                list.scrollPane.SimulateSwipe(true);
                PlayerLoop.Run(0.5f);
                Assert.Equal("1_1_2", narration.clip.name);
                list.scrollPane.SimulateSwipe(false);
                PlayerLoop.Run(0.5f);
                Assert.Equal("1_1_1", narration.clip.name);
                // Five more seconds must leave the first page in view, so the automatic turn has
                // stopped.
                PlayerLoop.Run(5);
                Assert.Equal(0, list.GetFirstChildInView());
            }
        }

        [Fact]
        public void IdiomOpensAndPlaysEveryPage()
        {
            using (Game game = new Game())
            {
                // With no days left every group counts as learned, so CY2 is open.
                NextDay(game);
                game.SignIn();
                game.Click("Btn_ChengYu");
                game.Click("CY2");
                Assert.NotNull(game.Screen<ChengYuPlayUI>());
                List<int> pages = PagesUntilPopUp(game, game.Screen<ChengYuPlayUI>().contentPane.GetChild("List_Story").asList);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, pages);
                Assert.Equal("成语故事播放完了！", game.PopUp());
                // Four seconds after the end pop-up the idiom player has closed and the idiom list
                // is visible.
                PlayerLoop.Run(4);
                Assert.Null(game.Screen<ChengYuPlayUI>());
                Assert.True(game.Screen<ChengYuListUI>().contentPane.visible);
            }
        }

        [Fact]
        public void StoriesAndChaptersOpenWithReadingProgress()
        {
            using (Game game = new Game())
            {
                // At day 7, Story0 and Story1 are open and Story2 is masked with its tip. Among
                // Story1's chapters, numbered Story2_n, the first two are open and the third is
                // masked.
                NextDay(game, 7);
                game.SignIn();
                game.Click("Btn_ChildStory");
                game.WaitFor("Story0");
                Assert.False(Masked("Story0"));
                Assert.False(Masked("Story1"));
                Assert.True(Masked("Story2"));
                Assert.Equal("识字第11组进度时候打开", GObject.FindTopmost("Story2").asCom.GetChild("Text_Tip").text);
                game.Click("Story1");
                game.WaitFor("Story2_1");
                Assert.False(Masked("Story2_1", "Group_Mask"));
                Assert.False(Masked("Story2_2", "Group_Mask"));
                Assert.True(Masked("Story2_3", "Group_Mask"));
                game.Click("Btn_Return");
                game.Click("Btn_Return");
                game.Click("Btn_ChengYu");
                game.WaitFor("CY1");
                // CY1 is still masked at day 7, and clicking it opens no player.
                Assert.True(Masked("CY1"));
                game.Click("CY1");
                Assert.Null(game.Screen<ChengYuPlayUI>());
            }
        }

        [Fact]
        public void IdiomsOpenPastDayNinetyAndAllOnceEverythingIsLearned()
        {
            using (Game game = new Game())
            {
                // Day 91 opens CY1 but not CY2. A second Game with no days left opens Story17 and
                // its chapter Story18_5.
                NextDay(game, 91);
                game.SignIn();
                game.Click("Btn_ChengYu");
                game.WaitFor("CY1");
                Assert.False(Masked("CY1"));
                Assert.True(Masked("CY2"));
            }
            using (Game game = new Game())
            {
                NextDay(game);
                game.SignIn();
                game.Click("Btn_ChildStory");
                game.WaitFor("Story17");
                Assert.False(Masked("Story17"));
                game.Click("Story17");
                game.WaitFor("Story18_5");
                Assert.False(Masked("Story18_5", "Group_Mask"));
            }
        }

        [Fact]
        public void StoryDayNarratesThenHandsOverToTheGame()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                //the learn centre reopens the story step that a day's lesson reached
                PlayerPrefs.SetInt("LearnSetup", 4);
                game.Click("Btn_LearnCenter");
                game.WaitFor("Btn_Next");
                Assert.NotNull(game.Screen<StoryLearnUI>());
                // The pref still reads 4 after the step opens.
                Assert.Equal(4, PlayerPrefs.GetInt("LearnSetup"));
                //once the narration has turned to page 2 by itself, the back button shows and goes back to page 1
                Assert.True(PlayerLoop.RunUntil(() => StoryLearnUI.step == 2, 20));
                game.Click("Btn_Last");
                Assert.Equal(1, StoryLearnUI.step);
                // The 90 s wait covers the rest of the narration; by then step has reached 7 and
                // the closing 1_1end.mp3 has been requested.
                Assert.True(PlayerLoop.RunUntil(() => GObject.FindTopmost("Btn_Continue") != null, 90), Player.Program.Screen());
                Assert.Equal(7, StoryLearnUI.step);
                lock (game.Server.Gate)
                {
                    Assert.Contains(game.Server.Requests, r => r.Path.EndsWith("gushi/mp3/1_1end.mp3"));
                }
                // Game0 opens by itself within 5 s of Btn_Continue showing, replacing
                // StoryLearnUI.
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<Game0>() != null, 5));
                Assert.Null(game.Screen<StoryLearnUI>());
            }
        }

        [Fact]
        public void NextPastTheLastPageOpensTheGameOverlay()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                PlayerPrefs.SetInt("LearnSetup", 4);
                game.Click("Btn_LearnCenter");
                game.WaitFor("Btn_Next");
                // Five Next clicks pass the last page; Btn_Continue then opens Game0 in place of
                // StoryLearnUI.
                for (int i = 0; i < 5; i++)
                {
                    game.Click("Btn_Next");
                }
                game.Click("Btn_Continue");
                Assert.Null(game.Screen<StoryLearnUI>());
                Assert.NotNull(game.Screen<Game0>());
            }
        }

        [Fact]
        public void IdiomDayNarratesItsStoryThenContinueStartsTheGame()
        {
            using (Game game = new Game())
            {
                OpenIdiomDay(game, 91);
                Assert.NotNull(game.Screen<ChengYuLearnUI>());
                // maxcount of 5 matches the idiom's pages; the last narration fetched is
                // chengyu/mp3/1_5.mp3.
                Assert.Equal(5, ChengYuLearnUI.maxcount);
                Assert.True(PlayerLoop.RunUntil(() => GObject.FindTopmost("Btn_Continue") != null, 60), Player.Program.Screen());
                lock (game.Server.Gate)
                {
                    Assert.Contains(game.Server.Requests, r => r.Path.EndsWith("chengyu/mp3/1_5.mp3"));
                }
                game.Click("Btn_Continue");
                Assert.Null(game.Screen<ChengYuLearnUI>());
                Assert.NotNull(game.Screen<Game0>());
            }
        }

        //揠苗助长 has four pages: Next past the fourth opens the game overlay
        [Fact]
        public void NextPastAnIdiomsLastPageOpensTheGameOverlay()
        {
            using (Game game = new Game())
            {
                OpenIdiomDay(game, 93);
                // One click per page; Btn_Continue must exist after the fourth.
                for (int i = 0; i < 4; i++)
                {
                    game.Click("Btn_Next");
                }
                Assert.NotNull(GObject.FindTopmost("Btn_Continue"));
            }
        }

        //an idiom left on page 3 starts again from page 1 when the day's poem leads into it
        [Fact]
        public void IdiomReachedFromThePoemStartsOnItsFirstPage()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    //the day's lesson has the characters and poem of day 1
                    game.Server.Data["groups"]["91"] = game.Server.Data["groups"]["1"].DeepClone();
                }
                OpenIdiomDay(game, 91);
                // Two Next clicks leave the idiom on page 3 before Btn_Return leaves the step.
                game.Click("Btn_Next");
                game.Click("Btn_Next");
                game.Click("Btn_Return");
                // LearnSetup 3 reopens the poem step, whose end leads into the idiom.
                PlayerPrefs.SetInt("LearnSetup", 3);
                game.Click("Btn_LearnCenter");
                game.Click("Btn_Next");
                PlayerLoop.RunUntil(() => game.Screen<TSLearnUI>() != null, 10);
                // Next is clicked at most ten times, stopping once Btn_Continue shows at the
                // poem's end.
                for (int i = 0; i < 10 && GObject.FindTopmost("Btn_Continue") == null; i++)
                {
                    game.Click("Btn_Next");
                }
                game.Click("Btn_Continue");
                AudioSource narration = AudioManager._AudioSource_AudioEffectB;
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<ChengYuLearnUI>() != null && narration.isPlaying, 20), Player.Program.Screen());
                // Clip 1_1 is the idiom's first page, not page 3 where it was left.
                Assert.Equal("1_1", narration.clip.name);
            }
        }
    }
}
