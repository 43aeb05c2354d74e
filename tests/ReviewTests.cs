/*
 * Drives the review feature end to end against an in-process game and its fake server, reading all
 * server state under `game.Server.Gate`. The tests sign in a seeded user, open unit 1's test
 * through `StartUnit1`, and answer with `Answer`, which reads the character being spoken from the
 * playing audio clip. They then check the result panel, the body of the CompleteReview request,
 * the server's stored reviews and wrong characters, the ranking, the unit list and the list of
 * learned groups. Other tests cover locked units, remote-key focus on the TV build, taking a test
 * again, and practising a wrong character until RemoveCuoZi is sent. Each test ends by asserting
 * that `PlayerLoop.Exceptions` is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The review test (units, the test with its score, ranking, wrong characters).</summary>
    public class ReviewTests
    {
        //种子用户：学过第 1、2 组（13900000004 / 444444）
        const int Reviewer = 2004;

        /// <summary>
        /// Builds the failure message for assertions: a dump of the current screen followed by
        /// every exception the player loop recorded, one per line.
        /// </summary>
        static string Log()
        {
            return Player.Program.Screen() + string.Join("\n", PlayerLoop.Exceptions);
        }

        //正在读的字（音效 B 的片段以字的 Id 命名）
        static string Heard()
        {
            AudioSource b = AudioManager._AudioSource_AudioEffectB;
            // Yields the clip name only while a clip is playing and its name parses as an integer,
            // so a non-numeric effect counts as nothing heard. The returned id string is compared
            // with the part of a tile's name after its first underscore.
            return b.isPlaying && b.clip != null && int.TryParse(b.clip.name, out int id) ? b.clip.name : null;
        }

        static bool Over(ReserveStartUI test)
        {
            // The test counts as finished when either result panel shows. In these tests
            // `Com_Result1` appears after an all-right run and `Com_Result2` after a run with a
            // miss.
            return test.contentPane.GetChild("Com_Result1").visible || test.contentPane.GetChild("Com_Result2").visible;
        }

        //从主界面进入第 1 单元并开始测试
        static ReserveStartUI StartUnit1(Game game)
        {
            // The steps must run in this order, because each click waits for the screen the
            // previous one opens. The returned screen is the one `Answer` and `Over` then work on.
            game.SignIn("13900000004", "444444");
            game.Click("Btn_Review");
            game.Click("ZP0");
            game.Click("Btn_Test");
            return game.Screen<ReserveStartUI>();
        }

        //每次听到的字都点对；第 wrongAt 题先点一个别的字
        static void Answer(Game game, ReserveStartUI test, int wrongAt)
        {
            GList tiles = test.contentPane.GetChild("List_Zi1").asList;
            // `question` counts only correct answers, so one wrong pick does not move it on.
            int question = 0;
            // `missed` makes sure at most one wrong pick is made in a whole run.
            bool missed = false;
            while (true)
            {
                string heard = null;
                // Waits up to 30 for either the end of the test or a touchable UI with a character
                // clip playing. `heard` is assigned inside the lambda, so after the wait it holds
                // the id that was being spoken.
                Assert.True(PlayerLoop.RunUntil(() => Over(test) || (GRoot.inst.touchable && (heard = Heard()) != null), 30), Log());
                if (Over(test))
                {
                    return;
                }
                // The miss happens only when `question` equals `wrongAt`, and only once. A
                // `wrongAt` of -1 never matches, so every pick is correct.
                bool miss = question == wrongAt && !missed;
                // The `!=` against `miss` flips the match. With "3" heard and no miss it picks the
                // tile whose id is 3. With a miss it picks the first tile whose id is not 3.
                GObject tile = Enumerable.Range(0, tiles.numChildren).Select(i => tiles.GetChildAt(i)).First(t => (t.name.Split('_')[1] == heard) != miss);
                if (miss)
                {
                    missed = true;
                }
                else
                {
                    // After a miss, `question` stays put, and the next clip heard is answered
                    // correctly.
                    question++;
                }
                tile.SimulateClick();
                // Lets the click be handled before the loop polls the screen and audio again.
                PlayerLoop.Run(0.2f);
            }
        }

        static System.Text.Json.Nodes.JsonNode CompleteReview(Game game)
        {
            lock (game.Server.Gate)
            {
                // Returns the earliest matching request. After a second run of the same test, this
                // is still the first run's report. `First` throws if no CompleteReview was sent.
                return System.Text.Json.Nodes.JsonNode.Parse(game.Server.Requests.First(r => r.Path.StartsWith("/api/Review/CompleteReview")).Body);
            }
        }

        [Fact]
        public void ReviewWithOneWrongPickIsScoredAndRankedInTheServersOrder()
        {
            using (Game game = new Game())
            {
                // Seeds another child's unit-1 review with score 100 and time 30, so the ranking
                // has a row above the reviewer.
                lock (game.Server.Gate)
                {
                    //另一个孩子考得更好，排在前面
                    game.Server.Users[2001].Reviews.Add(new GameServer.ReviewRecord { UnitId = 1, Score = 100, YTime = 30, AddTime = DateTime.Now });
                }
                ReserveStartUI test = StartUnit1(game);
                // With `wrongAt` of 1, the second question gets one wrong pick before its correct
                // one.
                Answer(game, test, 1);

                GComponent result = test.contentPane.GetChild("Com_Result2").asCom;
                Assert.True(result.visible, Log());
                GList wrong = result.GetChild("List_CuoZi").asList;
                Assert.Equal(1, wrong.numChildren);
                string zi = wrong.GetChildAt(0).asCom.GetChild("Text_Zi").text;
                // Maps the shown character to its id by position in the two parallel arrays: 人→1,
                // 口→2, 大→3, 小→4. Any other character gives index -1 and throws.
                string id = new[] { "1", "2", "3", "4" }[Array.IndexOf(new[] { "人", "口", "大", "小" }, zi)];
                // 100 - 3 for the one character missed
                System.Text.Json.Nodes.JsonNode sent = CompleteReview(game);
                Assert.Equal(0, (int)sent["Id"]);
                Assert.Equal(97, (int)sent["Score"]);
                Assert.Equal(zi, (string)sent["CuoZi"]);
                Assert.Equal(id, (string)sent["CuoZiId"]);
                lock (game.Server.Gate)
                {
                    // `Single` also proves the server stored exactly one review and exactly one
                    // wrong character for this user.
                    Assert.Equal(97, game.Server.Users[Reviewer].Reviews.Single().Score);
                    Assert.Equal(int.Parse(id), game.Server.Users[Reviewer].CuoZi.Single().WordId);
                }

                game.Click("Btn_PaiHang");
                GList ranking = game.WaitFor("List_PaiHang").asList;
                // Gives the ranking list time to fill after the screen appears.
                PlayerLoop.Run(0.5f);
                Assert.Equal("第1单元", GObject.FindTopmost("Text_Tip").text);
                // Each row reads as level plus name. The seeded child with 100 comes first and the
                // reviewer with 97 second, in the order the server returned them.
                Assert.Equal(new[] { "1 朵朵", "2 思思" }, Enumerable.Range(0, ranking.numChildren).Select(i => ranking.GetChildAt(i).asCom).Select(c => c.GetChild("Text_Level").text + " " + c.GetChild("Text_Name").text));
                //用时和客户端一样截去小数：结果页、排行和单元列表显示同一秒数
                int ytime = (int)sent["YTime"].GetValue<double>();
                // The result page shows minutes fixed at "00" and two-digit seconds, so this only
                // holds for runs under a minute. For example, a YTime of 12.7 truncates to 12 and
                // gives "00分12秒".
                Assert.Equal("00分" + ytime.ToString("00") + "秒", result.GetChild("Text_Time").text);
                // The ranking row shows the same truncated seconds, without minutes.
                Assert.Equal(ytime + "秒", ranking.GetChildAt(1).asCom.GetChild("Text_Time").text);

                //回到单元列表：第 1 单元显示这次的用时
                game.Click("Btn_Return");
                game.Click("Btn_Exit");
                // `Text_Time` is a sibling of the unit tile, so it is read from the tile's parent.
                GComponent unit = game.WaitFor("ZP0").parent.asCom;
                // Waits until the placeholder "没有数据" is replaced. The result is not asserted here,
                // because the next line fails if the time never arrives.
                PlayerLoop.RunUntil(() => unit.GetChild("Text_Time").text != "没有数据", 10);
                Assert.Equal(ytime + "秒", unit.GetChild("Text_Time").text);

                //温故：学过的每一组显示它的全部字
                game.Click("Btn_WenGu");
                GList group = game.WaitFor("List1").asCom.GetChild("List_Zi").asList;
                // The first group's tiles, read in order, must spell all six characters of group
                // 1.
                Assert.Equal("人口大小手足", string.Concat(Enumerable.Range(0, group.numChildren).Select(i => group.GetChildAt(i).asCom.GetChild("Text_Zi").text)));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void AllRightScores100AndAMissThenReturnStillSendsTheScore()
        {
            using (Game game = new Game())
            {
                ReserveStartUI test = StartUnit1(game);
                // A `wrongAt` of -1 means every pick is correct.
                Answer(game, test, -1);
                Assert.True(test.contentPane.GetChild("Com_Result1").visible, Log());
                System.Text.Json.Nodes.JsonNode sent = CompleteReview(game);
                Assert.Equal(100, (int)sent["Score"]);
                // With nothing missed, the wrong-character id field is sent as an empty string
                // rather than left out.
                Assert.Equal("", (string)sent["CuoZiId"]);

                //听完鼓励再来一次：第一题点错后返回，成绩照样上报
                PlayerLoop.Run(3);
                game.Click("Btn_Again");
                // Waits for the result panel to hide before looking for the next clip, so the
                // first question of the new run is the one heard.
                PlayerLoop.RunUntil(() => !test.contentPane.GetChild("Com_Result1").visible, 5);
                string heard = null;
                Assert.True(PlayerLoop.RunUntil(() => GRoot.inst.touchable && (heard = Heard()) != null, 30), Log());
                GList tiles = test.contentPane.GetChild("List_Zi1").asList;
                // Clicks the first tile whose id differs from the spoken one, which is a
                // deliberate wrong pick on the first question.
                Enumerable.Range(0, tiles.numChildren).Select(i => tiles.GetChildAt(i)).First(t => t.name.Split('_')[1] != heard).SimulateClick();
                PlayerLoop.RunUntil(() => GRoot.inst.touchable, 10);
                game.Click("Btn_Return");
                PlayerLoop.RunUntil(() => game.Screen<ReserveStartUI>() == null, 10);
                lock (game.Server.Gate)
                {
                    // The server holds both runs in order. The second run reports 97 even though
                    // it was left after one miss.
                    Assert.Equal(new[] { 100, 97 }, game.Server.Users[Reviewer].Reviews.Select(r => r.Score));
                }
                Assert.True(game.Screen<ReserveUI>().contentPane.visible);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void UnitsStayLockedUntilThreeGroupsAreLearned()
        {
            using (Game game = new Game())
            {
                //第 1 天还没学：全部单元都盖着，点了不进测试
                game.SignIn();
                game.Click("Btn_Review");
                GObject unit = game.WaitFor("ZP0");
                Assert.True(unit.parent.asCom.GetChild("Mask").visible);
                Assert.Equal("学习到第3组字打开", unit.parent.asCom.GetChild("Text_Introduce").text);
                unit.SimulateClick();
                PlayerLoop.Run(1);
                // A masked unit must not open the test screen when clicked.
                Assert.Null(game.Screen<ReserveStartUI>());
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void RemoteKeysMoveTheFocusFramesOnTheTv()
        {
            // The extra constructor argument starts the TV build, where navigation is by remote
            // keys and the focused object is exposed as `raycom`.
            using (Game game = new Game("dbtv"))
            {
                game.SignInOnTv("13900000004", "444444");
                //主界面：方向键走遍登记的按钮，确定键打开复习
                PlayerLoop.Run(2);
                MainUI main = game.Screen<MainUI>();
                List<string> reached = new List<string>();
                // The 19 letters produce 19 recorded focus names, ending back on `Btn_Review`.
                foreach (char c in "UURRRRDLDLLLLLLURUL")
                {
                    // Any letter other than U, D or L maps to the right arrow.
                    Key(c == 'U' ? KeyCode.UpArrow : c == 'D' ? KeyCode.DownArrow : c == 'L' ? KeyCode.LeftArrow : KeyCode.RightArrow);
                    reached.Add(main.raycom.name);
                }
                Assert.Equal("Btn_Review Btn_XiaoGuo Btn_SaoSao Btn_JY Btn_Help Btn_Setting Btn_Next Btn_ChildStory Btn_BBWork Btn_SJKC Btn_TBTX Btn_HuoDong"
                    + " Btn_Achievement Btn_GuanZhu Btn_ZiKu Btn_LearnCenter Btn_TangPoetry Btn_LeYuan Btn_Review", string.Join(" ", reached));
                Key(KeyCode.Return);
                // Waits until the unit list has placed its focus before checking it.
                PlayerLoop.RunUntil(() => game.Screen<ReserveUI>()?.raycom != null, 10);
                ReserveUI units = game.Screen<ReserveUI>();
                // Focus moves around the unit grid: ZP0, right to ZP1, down to Grade2, left to
                // Grade1, up to ZP0, and up again to Btn_Return.
                Assert.Equal("ZP0", units.raycom?.name);
                Key(KeyCode.RightArrow);
                Assert.Equal("ZP1", units.raycom.name);
                Key(KeyCode.DownArrow);
                Assert.Equal("Grade2", units.raycom.name);
                Key(KeyCode.LeftArrow);
                Assert.Equal("Grade1", units.raycom.name);
                Key(KeyCode.UpArrow);
                Assert.Equal("ZP0", units.raycom.name);
                Key(KeyCode.UpArrow);
                Assert.Equal("Btn_Return", units.raycom.name);
                Key(KeyCode.DownArrow);
                // Down brings focus off `Btn_Return` again, and Return must then open the test,
                // which the next wait depends on.
                Key(KeyCode.Return);

                //测试界面：框在字上，上键到返回，确定键返回单元列表
                PlayerLoop.RunUntil(() => game.Screen<ReserveStartUI>()?.raycom != null, 10);
                ReserveStartUI test = game.Screen<ReserveStartUI>();
                // On the test screen, focus starts on a character tile named with the `Zi_`
                // prefix.
                Assert.StartsWith("Zi_", test.raycom.name);
                Key(KeyCode.UpArrow);
                Assert.Equal("Btn_Return", test.raycom.name);
                Key(KeyCode.Return);
                PlayerLoop.RunUntil(() => game.Screen<ReserveStartUI>() == null, 5);
                Assert.True(units.contentPane.visible);
                // Returning restores focus to the unit it was opened from.
                Assert.Equal("ZP0", units.raycom.name);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //电视上考完再来一次：框回到字上
        [Fact]
        public void AgainOnTheTvPutsTheFocusBackOnTheCharacters()
        {
            using (Game game = new Game("dbtv"))
            {
                // The same path as `StartUnit1`, but signed in through the TV login.
                game.SignInOnTv("13900000004", "444444");
                PlayerLoop.Run(2);
                game.Click("Btn_Review");
                game.Click("ZP0");
                game.Click("Btn_Test");
                ReserveStartUI test = game.Screen<ReserveStartUI>();
                Answer(game, test, -1);
                Assert.True(test.contentPane.GetChild("Com_Result1").visible, Log());
                PlayerLoop.Run(3);
                game.Click("Btn_Again");
                PlayerLoop.RunUntil(() => !test.contentPane.GetChild("Com_Result1").visible, 5);
                // Gives the replay time to set its focus before it is read.
                PlayerLoop.Run(0.5f);
                // The `?? ""` turns missing focus into an ordinary assertion failure instead of a
                // null argument.
                Assert.StartsWith("Zi_", test.raycom?.name ?? "");
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        //错字练习：学习三步和三个游戏，每次都选对，直到服务器收到 RemoveCuoZi
        static void Practise(Game game)
        {
            // Checks, under the lock, whether any RemoveCuoZi request has been logged.
            Func<bool> removed = () =>
            {
                lock (game.Server.Gate)
                {
                    return game.Server.Requests.Any(r => r.Path.StartsWith("/api/Review/RemoveCuoZi"));
                }
            };
            string word = GlobalData.LearnJson["Data"]["Word"].ValueAsString(), id = GlobalData.LearnJson["Data"]["WordId"].ValueAsString();
            string pinyin = GlobalData.LearnJson["Data"]["Zipingyin"].ValueAsString();
            // At most 60 rounds. Each round handles whatever screen or popup is current, and the
            // loop stops once RemoveCuoZi has been sent.
            for (int n = 0; n < 60 && !removed(); n++)
            {
                // The newest `FGUI` component on the shared instance counts as the current screen.
                // The wait below ends when a newer one appears or a popup opens.
                FGUI before = GlobalData.Instance.GetComponents<FGUI>().Last();
                PlayerLoop.RunUntil(() => game.PopUp() != null || GlobalData.Instance.GetComponents<FGUI>().Last() != before, 10);
                // Lets the new screen finish appearing before its children are searched.
                PlayerLoop.Run(1.5f);
                if (game.PopUp() != null)
                {
                    GObject.FindTopmost("Btn_Yes")?.SimulateClick();
                }
                else if (game.Screen<Game2>() != null)
                {
                    GComponent pane = game.Screen<Game2>().contentPane;
                    // Finds which of the four `Text_Zi1`–`Text_Zi4` fields shows the practised
                    // word. It is null if the pane or the field is missing.
                    GObject pick = pane == null ? null : Enumerable.Range(1, 4).Select(i => pane.GetChild("Text_Zi" + i)).FirstOrDefault(t => t != null && t.text == word);
                    if (pick != null)
                    {
                        // `Substring(7)` takes what follows "Text_Zi", so "Text_Zi3" leads to a
                        // click on "Btn_Zi3".
                        GObject.FindTopmost("Btn_Zi" + pick.name.Substring(7))?.SimulateClick();
                    }
                }
                else if (game.Screen<Game1>() != null)
                {
                    // In this game the button is named by the word's id, not by its position, and
                    // it is clicked twice, 0.2 apart.
                    GObject.FindTopmost("Btn_Zi" + id)?.SimulateClick();
                    PlayerLoop.Run(0.2f);
                    GObject.FindTopmost("Btn_Zi" + id)?.SimulateClick();
                }
                else if (game.Screen<Game0>() != null)
                {
                    GComponent pane = game.Screen<Game0>().contentPane;
                    GObject pick = pane == null ? null : Enumerable.Range(1, 4).Select(i => pane.GetChild("Text_Zi" + i)).FirstOrDefault(t => t != null && t.text == word);
                    if (pick != null)
                    {
                        GObject.FindTopmost("Btn_Zi" + pick.name.Substring(7))?.SimulateClick();
                    }
                }
                else if (game.Screen<LearnSetup2>() != null && GObject.FindTopmost("Text_JD") != null)
                {
                    GComponent pane = game.Screen<LearnSetup2>().contentPane;
                    // Picks, among the six cards, the one whose character is the practised word.
                    // It assumes each `Com_Zi` child exists and is a component.
                    GObject card = Enumerable.Range(1, 6).Select(i => pane.GetChild("Com_Zi" + i)).FirstOrDefault(c => c.asCom.GetChild("Text_Zi").text == word);
                    card?.SimulateClick();
                }
                else
                {
                    // Any other screen is advanced with `Btn_Next` when one is showing.
                    GObject.FindTopmost("Btn_Next")?.SimulateClick();
                }
            }
            Assert.True(removed(), Log());
        }

        [Fact]
        public void AWrongCharacterIsPractisedAndCleared()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    // Seeds one wrong character, 口 with id 2, for the reviewer before signing in.
                    game.Server.Users[Reviewer].CuoZi.Add(new GameServer.CuoZi { WordId = 2, Word = "口", AddTime = DateTime.Now });
                }
                game.SignIn("13900000004", "444444");
                game.Click("Btn_Review");
                game.Click("Btn_WrongZi");
                Assert.Equal("共有1个错字需要消除", game.WaitFor("Text_Tip").text);
                GComponent item = game.WaitFor("List_WrongZi").asList.GetChildAt(0).asCom;
                Assert.Equal("口", item.GetChild("List_Zi").asList.GetChildAt(0).asCom.GetChild("Text_Zi").text);

                // Opens practice for that wrong character.
                game.Click("Zi0_2");
                game.WaitFor("Text_Ju");
                Assert.Equal("口", GlobalData.LearnJson["Data"]["Word"].ValueAsString());
                // The loaded lesson data must be for 口, with the phrase 人口.
                Assert.Equal("人口", GlobalData.LearnJson["Data"]["Ciyu"].ValueAsString());
                Practise(game);
                // Confirms any popup that shows up while waiting, up to 20, until the tip reports
                // no wrong characters left.
                PlayerLoop.RunUntil(() =>
                {
                    if (game.PopUp() != null)
                    {
                        GObject.FindTopmost("Btn_Yes")?.SimulateClick();
                    }
                    return GObject.FindTopmost("Text_Tip")?.text == "共有0个错字需要消除";
                }, 20);
                Assert.Equal("共有0个错字需要消除", GObject.FindTopmost("Text_Tip").text);
                lock (game.Server.Gate)
                {
                    // The removal request carries the wrong character's id as a string, and the
                    // server's list is then empty.
                    Assert.Equal("2", (string)System.Text.Json.Nodes.JsonNode.Parse(game.Server.Requests.First(r => r.Path.StartsWith("/api/Review/RemoveCuoZi")).Body)["CuoZiId"]);
                    Assert.Empty(game.Server.Users[Reviewer].CuoZi);
                }
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }
    }
}
