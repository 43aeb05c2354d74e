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
            using (Game game = new Game())
            {
                game.Click("Btn_Again");
                game.Click("Btn_Agree");
                game.Type("Input_Tel", "13800000000");
                game.Type("Input_Pwd", "111111");
                game.Click("Btn_Login");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("账号或密码错误！", game.PopUp());
                game.Click("Btn_Yes");
                game.Type("Input_Pwd", "123456");
                game.Click("Btn_Login");
                PlayerLoop.RunUntil(() => game.Screen<MainUI>() != null, 20);
                Assert.True(game.Screen<MainUI>() != null, string.Join("\n", PlayerLoop.Exceptions) + Player.Program.Screen());
            }
        }
    }
}
