/*
 * Drives the game through its community screens with the `Game` helper, and checks both what the
 * screens show and what the server recorded. Each step clicks a named object, then runs
 * `PlayerLoop` frames until a condition holds or the time runs out. `OpenFansPage` ends by calling
 * `OpenUserPage`, so a test that uses it starts on the fan's page. Server-side user records are
 * only read while `game.Server.Gate` is locked. The TV test moves focus with `Key` presses and
 * reads the focused object from `raycom`.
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
    /// <summary>Follows and fans, another user's page and messages, achievements.</summary>
    public class CommunityTests
    {
        //the seeded fan 天天 (2003) opened from MyGuanZhu's fans tab
        static void OpenFansPage(Game game)
        {
            // `SignIn` returns only once the main screen shows the user, so `Btn_GuanZhu` here is
            // the main screen's button.
            game.SignIn();
            game.Click("Btn_GuanZhu");
            // While the follows screen loads, the tip may be missing; the `?.` with `== true`
            // counts that as "not yet" instead of throwing.
            PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Tip")?.text.StartsWith("我关注了") == true, 10);
            game.Click("Btn_Fan");
            // The same tip object is rewritten when the tab changes, so the wait is for its text
            // to switch from the follow count to the fan count.
            PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Tip").text.StartsWith("我有"), 10);
            // The seeded account has exactly one fan; this count must change if the seed data
            // changes.
            Assert.Equal("我有1位粉丝了！", game.WaitFor("Text_Tip").text);
            OpenUserPage(game);
        }

        static void OpenUserPage(Game game)
        {
            // `ZP0` is the first entry of whichever list is showing, so the caller's tab decides
            // whose page opens.
            game.Click("ZP0");
            // The page counts as loaded once its age-and-name text reads the seeded fan's age and
            // name; the 10 is seconds.
            PlayerLoop.RunUntil(() => game.Screen<PlayerStateUI>()?.contentPane?.GetChild("Text_AgeAndName").text == "9岁 天天", 10);
        }

        //on the phone, where following and messages need WeChat
        [Fact]
        public void FollowAFanBackAndMessageThem()
        {
            // Setting `weiXin` fills the `WEIXIN_ACCOUNT` setting, which lets following and
            // messaging through; without it they stop at the no-WeChat pop-up.
            using (Game game = new Game(weiXin: "xiaoming"))
            {
                OpenFansPage(game);
                game.Click("Btn_GuanZhu");
                // One second of frames lets the follow request reach the server before its records
                // are read.
                PlayerLoop.Run(1);
                lock (game.Server.Gate)
                {
                    // 1001 is the signed-in seeded user's record.
                    Assert.Contains(2003, game.Server.Users[1001].Follows);
                }

                game.Click("Btn_LiuYan");
                game.Type("Text_Message", "你好");
                game.Click("Btn_Send");
                // A two-character message is refused with the too-short pop-up.
                Assert.Equal("留言太短，请重新编辑!", game.PopUp());
                // `Btn_No` dismisses that pop-up so the message box can be typed into again.
                game.Click("Btn_No");
                game.Type("Text_Message", "你读得真好听！");
                game.Click("Btn_Send");
                PlayerLoop.Run(1);
                GList messages = game.WaitFor("List_Message").asList;
                // The sent message is expected as the list's first child.
                Assert.Equal("你读得真好听！", messages.GetChildAt(0).asCom.GetChild("Text_Message").text);

                game.Click("Btn_Return");
                // Back on the follows screen, the friends tab now counts the one follow made
                // above.
                game.Click("Btn_Friend");
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Tip").text.StartsWith("我关注了"), 10);
                Assert.Equal("我关注了1位小朋友！", game.WaitFor("Text_Tip").text);

                // The followed fan is now `ZP0` on the friends tab, so the same user page opens.
                OpenUserPage(game);
                game.Click("Btn_GuanZhu");
                PlayerLoop.Run(1);
                lock (game.Server.Gate)
                {
                    Assert.DoesNotContain(2003, game.Server.Users[1001].Follows);
                }
            }
        }

        //following from a classmate's work asks to bind WeChat first; once bound the follow is sent
        [Fact]
        public void FollowFromAWorkIsSentOnceWeChatIsBound()
        {
            using (Game game = new Game(weiXin: "xiaoming"))
            {
                game.SignIn();
                game.Click("Btn_TBTX");
                game.Click("ZP0");
                game.WaitFor("Btn_GuanZhu");
                PlayerLoop.Run(1);
                // The author's id is read from the open work, so the check holds whichever
                // classmate's work is listed first.
                OtherWork work = game.Screen<OtherWork>();
                int author = int.Parse(work.userid);
                game.Click("Btn_GuanZhu");
                // Binding WeChat is expected to send the follow that was waiting on it; the two
                // seconds let it reach the server.
                game.Click("Btn_BuildWeiXin");
                PlayerLoop.Run(2);
                lock (game.Server.Gate)
                {
                    Assert.Contains(author, game.Server.Users[1001].Follows);
                }
                // The follow button ends up selected, showing the followed state on the work
                // screen.
                Assert.True(work.contentPane.GetChild("Btn_GuanZhu").asButton.selected);
                // No frame threw during the bind and the follow.
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void PhoneWithoutWeChatCannotFollow()
        {
            // With no `weiXin`, the phone has no WeChat account.
            using (Game game = new Game())
            {
                OpenFansPage(game);
                game.Click("Btn_GuanZhu");
                Assert.Equal("您的设备没有安装微信,不能使用此功能！", game.PopUp());
                lock (game.Server.Gate)
                {
                    // Nothing was sent, so the seeded user's follows stay empty.
                    Assert.Empty(game.Server.Users[1001].Follows);
                }
            }
        }

        [Fact]
        public void AnotherChildsWorksOpenWithAllKindsTwelveAPage()
        {
            using (Game game = new Game())
            {
                OpenFansPage(game);
                game.Click("Btn_More");
                // 天天: one work on each of the 16 seeded pieces, 4 of them poems
                Assert.True(PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_ZPCount")?.text == "16", 5), GObject.FindTopmost("Text_ZPCount")?.text);
                // The same `GList` is reused across pages and filters, so its child count always
                // shows the current page.
                GList works = game.WaitFor("List_Work").asList;
                Assert.Equal("1/2", game.WaitFor("Text_Page").text);
                // Twelve works fit on a page: 16 works give "1/2" with 12 here and 4 on the next
                // page.
                Assert.Equal(12, works.numChildren);
                game.Click("Btn_Next");
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_Page").text == "2/2", 5);
                Assert.Equal(4, works.numChildren);
                // `Btn_TangShi` narrows the list to poems: 4 works give one page.
                game.Click("Btn_TangShi");
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_ZPCount").text == "4", 5);
                Assert.Equal("1/1", game.WaitFor("Text_Page").text);
                Assert.Equal(4, works.numChildren);
            }
        }

        [Fact]
        public void OwnBadgesShowEarnedAndLocked()
        {
            using (Game game = new Game())
            {
                // A second seeded account, which already holds badges.
                game.SignIn("13900000001", "111111");
                //the main screen first announces the badges not yet seen, one at a time
                for (int i = 0; i < 2; i++)
                {
                    game.WaitFor("AchieveOpen");
                    game.Click("Btn_Close");
                }
                game.Click("Btn_Achievement");
                GComponent earned = game.WaitFor("JZ1").asCom;
                GComponent locked = game.WaitFor("JZ3").asCom;
                // Controller `c1` marks the state: index 0 is earned (`JZ1`) and index 1 is locked
                // (`JZ3`).
                Assert.Equal(0, earned.GetController("c1").selectedIndex);
                //seeded badges were earned on the last day learned
                Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), earned.GetChild("Text_AddTime").text);
                Assert.Equal(1, locked.GetController("c1").selectedIndex);
                Assert.Equal("奖章3", locked.GetChild("Text_Name").text);

                game.Click("JZ3");
                // Tapping a badge loads its condition text; the wait is for that text to be
                // filled.
                PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_GetCondition")?.text != "", 5);
                Assert.Equal("完成学习任务获得", GObject.FindTopmost("Text_GetCondition").text);
            }
        }

        //on the TV, 天天 follows 朵朵 and 小明: the remote walks the follows and 朵朵's page, Escape leaves each
        [Fact]
        public void RemoteWalksFollowsAndAChildsPageOnTheTv()
        {
            // The "dbtv" platform runs the TV build, driven only by remote keys.
            using (Game game = new Game("dbtv"))
            {
                game.SignInOnTv("13900000003", "333333");
                PlayerLoop.Run(2);
                MainUI main = game.Screen<MainUI>();
                // `ShowFarme` puts focus on the main screen's follow button, so the Return key
                // below opens the follows screen.
                main.ShowFarme(main.contentPane.GetChild("Btn_GuanZhu"));
                Key(KeyCode.Return);
                // `raycom` is the focused object; once it is set, the follows screen has taken the
                // remote.
                PlayerLoop.RunUntil(() => game.Screen<MyGuanZhu>()?.raycom != null, 10);
                MyGuanZhu follows = game.Screen<MyGuanZhu>();
                List<string> reached = new List<string> { follows.raycom.name };
                // Traced from `ZP0`: Right goes to `ZP1`, Up to `Btn_Fan`, Left to `Btn_Friend`,
                // Left again to `Btn_Return`, and Down back to `ZP0`.
                foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow })
                {
                    Key(k);
                    reached.Add(follows.raycom.name);
                }
                Assert.Equal("ZP0 ZP1 Btn_Fan Btn_Friend Btn_Return ZP0", string.Join(" ", reached));

                // Return on `ZP0` opens that user's page, with focus starting on the page's own
                // `ZP0`.
                Key(KeyCode.Return);
                PlayerLoop.RunUntil(() => game.Screen<PlayerStateUI>()?.raycom != null, 10);
                PlayerStateUI page = game.Screen<PlayerStateUI>();
                Assert.EndsWith("朵朵", page.contentPane.GetChild("Text_AgeAndName").text);
                Assert.Equal("ZP0", page.raycom.name);
                Key(KeyCode.UpArrow);
                Assert.Equal("Btn_GuanZhu", page.raycom.name);
                //no WeChat on the TV: closing the pop-up hands the remote back to the page
                Key(KeyCode.Return);
                Assert.Equal("您的设备没有安装微信,不能使用此功能！", game.PopUp());
                // This Return closes the pop-up; the Right press then moves from `Btn_GuanZhu` to
                // `Btn_Gift`, which shows focus is back on the page.
                Key(KeyCode.Return);
                Key(KeyCode.RightArrow);
                Assert.Equal("Btn_Gift", page.raycom.name);

                // Escape closes the user page, and the follows screen keeps the focus it had
                // (`ZP0`).
                Key(KeyCode.Escape);
                Assert.Null(game.Screen<PlayerStateUI>());
                Assert.Equal("ZP0", follows.raycom.name);
                Key(KeyCode.Escape);
                Assert.Null(game.Screen<MyGuanZhu>());
                // The main screen gets its focus back on `Btn_GuanZhu`, so Return reopens the
                // follows screen.
                Assert.Equal("Btn_GuanZhu", main.raycom.name);
                Key(KeyCode.Return);
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<MyGuanZhu>() != null, 5));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }
    }
}
