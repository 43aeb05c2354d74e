using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 4 and 5: the main screen (maps, notices, suggestion box, navigation) and the profile photo.</summary>
    public class MainScreenTests
    {
        //sign in as the seeded user, pick the learning mode of the first login, wait for the main screen
        static MainUI SignIn(Game game)
        {
            game.Click("Btn_Again");
            game.Click("Btn_Agree");
            game.Type("Input_Tel", "13800000000");
            game.Type("Input_Pwd", "123456");
            game.Click("Btn_Login");
            game.Click("Btn_ZiShi");
            game.Click("Btn_Continue");
            PlayerLoop.RunUntil(() => GObject.FindTopmost("Btn_JY") != null, 20);
            PlayerLoop.Run(1);
            return game.Screen<MainUI>();
        }

        //the parent check: type the sum of the two numbers
        static void AnswerParentCheck(Game game)
        {
            int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
        }

        [Fact]
        public void MapPagesWithArrows()
        {
            using (Game game = new Game())
            {
                MainUI main = SignIn(game);
                Assert.Equal(4, main.List_Map.numChildren);
                Assert.Equal(1, MainUI.currentMapID);
                Assert.Null(GObject.FindTopmost("Btn_Last"));
                for (int map = 2; map <= 4; map++)
                {
                    game.Click("Btn_Next");
                    PlayerLoop.Run(0.5f);
                    Assert.Equal(map, MainUI.currentMapID);
                    Assert.Equal(map - 1, main.List_Map.scrollPane.currentPageX);
                }
                Assert.Null(GObject.FindTopmost("Btn_Next"));
                game.Click("Btn_Last");
                PlayerLoop.Run(0.5f);
                Assert.Equal(3, MainUI.currentMapID);
                Assert.NotNull(GObject.FindTopmost("Btn_Next"));
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }
    }
}
