/*
 * Drives the game from start-up to sign-in through the Game harness, stepping the player loop
 * until screens or pop-ups appear. The tests then check the pop-up text, the screen reached and
 * the fake server's user records.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Start-up to the login screen, and signing in.</summary>
    public class SignInTests
    {
        [Fact]
        public void StartUpReachesLoginAndSignsIn()
        {
            // The using block disposes the Game even when an assertion throws.
            using (Game game = new Game())
            {
                game.Click("Btn_Again");
                game.Click("Btn_Agree");
                game.Type("Input_Tel", "13800000000");
                game.Type("Input_Pwd", "111111");
                game.Click("Btn_Login");
                // RunUntil steps the loop until the pop-up shows or the limit of 10 runs out.
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("账号或密码错误！", game.PopUp());
                // The pop-up is dismissed first, then only the password is retyped before the
                // second login.
                game.Click("Btn_Yes");
                game.Type("Input_Pwd", "123456");
                game.Click("Btn_Login");
                PlayerLoop.RunUntil(() => game.Screen<MainUI>() != null, 20);
                // On failure, the message joins the loop's exceptions with a dump of the current
                // screen.
                Assert.True(game.Screen<MainUI>() != null, string.Join("\n", PlayerLoop.Exceptions) + Player.Program.Screen());
            }
        }

        //with WeChat on the phone a new WeChat account signs in (a new user, whose first sign-in picks the mode)
        [Fact]
        public void NewWeChatAccountSignsIn()
        {
            using (Game game = new Game(weiXin: "newchild"))
            {
                game.Click("Btn_Again");
                game.Click("Btn_WeiXin");
                game.Click("Btn_ZiShi");
                game.Click("Btn_Continue");
                // The result of RunUntil is asserted, so a timeout fails here with the screen
                // dump.
                Assert.True(PlayerLoop.RunUntil(() => GObject.FindTopmost("Text_AgeAndName")?.text.EndsWith("宝贝") == true, 20), Player.Program.Screen());
                lock (game.Server.Gate)
                {
                    // Exactly one user may carry this login, and its Id must equal the signed-in
                    // Uid, so a duplicate account also fails.
                    Assert.Single(game.Server.Users.Values, u => u.Logins.Contains("wx:newchild") && u.Id.ToString() == GlobalData.Uid);
                }
            }
        }
    }
}
