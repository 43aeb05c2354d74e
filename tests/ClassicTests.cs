/*
 * Drives the game end to end through the Game harness: each test signs in, clicks objects by name,
 * waits for them, then checks which screens exist and what they show while PlayerLoop advances
 * frames and Time. One helper answers the parent check by adding the two shown numbers and
 * clicking one keypad button per digit of the sum; another polls the topmost Text_Page each frame
 * and records each new page text until a pop-up appears. Unpaid runs check that lessons stop at
 * the parent check or VIP page, and runs that first mark account 1001 paid check playback, its
 * timing and the return paths.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Three-Character Classic, Di Zi Gui, rhyme couplets and recitations behind the VIP check.</summary>
    public class ClassicTests
    {
        //the parent check: the sum of the two numbers
        static void AnswerParentCheck(Game game)
        {
            // Example: Text_Num1 "7" and Text_Num2 "15" give 22, so Num_2 is clicked twice, once
            // per digit of the sum.
            int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
        }

        //the page texts shown in turn until the pop-up shows
        static List<string> PagesUntilPopUp(Game game)
        {
            List<string> pages = new List<string>();
            // Runs frames until a pop-up appears or the limit of 90 passes; the collected texts
            // are returned either way.
            PlayerLoop.RunUntil(() =>
            {
                GObject page = GObject.FindTopmost("Text_Page");
                // Only a text that differs from the last one recorded is added, so a page shown
                // over many frames counts once.
                if (page != null && (pages.Count == 0 || pages[pages.Count - 1] != page.text))
                {
                    pages.Add(page.text);
                }
                return game.PopUp() != null;
            }, 90);
            return pages;
        }

        [Fact]
        public void LessonsNeedVipAndGoToTheVipPage()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_SZJ");
                // Before any payment the first lesson's card already shows its opening text and
                // the VIP badge.
                Assert.Equal("人之初", game.WaitFor("CY1").asCom.GetChild("Text_SZJ").text);
                Assert.True(GObject.FindTopmost("CY1").asCom.GetChild("Img_Vip").visible);
                game.Click("CY1");
                // A locked lesson asks for the parent check first; Btn_SixYear is waited for as
                // the sign that the VIP page has opened.
                AnswerParentCheck(game);
                game.WaitFor("Btn_SixYear");
                Assert.NotNull(game.Screen<VIPUI>());
                Assert.Null(game.Screen<SZJPlayUI>());
                //return from the VIP page shows the list again, not the main screen with its music
                AudioManager._AudioSource_BackgroundAudio.clip = null;
                game.Click("Btn_Return");
                PlayerLoop.Run(0.5f);
                Assert.Null(game.Screen<VIPUI>());
                Assert.True(game.Screen<SZJListUI>().contentPane.visible);
                Assert.False(game.Screen<MainUI>().contentPane.visible);
                Assert.Null(AudioManager._AudioSource_BackgroundAudio.clip);
            }
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_DZG");
                // Without payment DZG2 also opens the parent check, and closing it with Btn_Close
                // must open neither the play screen nor the VIP page.
                game.Click("DZG2");
                Assert.NotNull(game.Screen<JiaZhangQueRen>());
                game.Click("Btn_Close");
                Assert.Null(game.Screen<DZGPlayUI>());
                Assert.Null(game.Screen<VIPUI>());
                game.Click("Btn_Return");
                game.Click("Btn_LWDJ");
                //the list draws 90 couplets and opens around the 88th: each drawn one shows its name and asks for its picture
                Assert.Equal("笠翁对韵·十五咸（三）", game.WaitFor("LW64303").asCom.GetChild("Text_Name").text);
                // Server.Gate is held while reading the request log, which is shared with the test
                // server.
                Assert.True(PlayerLoop.RunUntil(() => { lock (game.Server.Gate) return game.Server.Requests.Any(r => r.Path == "/tangshi/pic/64303_1.png"); }, 5));
                game.Click("LW641");
                Assert.NotNull(game.Screen<JiaZhangQueRen>());
                Assert.Null(game.Screen<LWDYUI>());
            }
        }

        [Fact]
        public void PaidUserPlaysBothClassicsPageByPage()
        {
            using (Game game = new Game())
            {
                // With account 1001 marked paid before sign-in, the lessons open straight into
                // play with no parent check.
                game.Server.MarkPaid(1001);
                game.SignIn();
                game.Click("Btn_SZJ");
                game.Click("CY1");
                Assert.NotNull(game.Screen<SZJPlayUI>());
                // Six pages are expected in order, each shown as "n/6", before the end pop-up.
                Assert.Equal(new[] { "1/6", "2/6", "3/6", "4/6", "5/6", "6/6" }, PagesUntilPopUp(game));
                Assert.Equal("三字经播放完了！", game.PopUp());
                //a lesson over five pages has every page in its list from the start
                Assert.Equal(6, game.Screen<SZJPlayUI>().contentPane.GetChild("List_Story").asList.numChildren);
                // After the pop-up the play screen closes by itself within these 4 time units.
                PlayerLoop.Run(4);
                Assert.Null(game.Screen<SZJPlayUI>());
                game.Click("Btn_Return");
                game.Click("Btn_DZG");
                game.Click("DZG1");
                Assert.NotNull(game.Screen<DZGPlayUI>());
                Assert.Equal(new[] { "1/5", "2/5", "3/5", "4/5", "5/5" }, PagesUntilPopUp(game));
                Assert.Equal(5, game.Screen<DZGPlayUI>().contentPane.GetChild("List_Story").asList.numChildren);
                //played through, every page still has its picture
                GList dzg = game.Screen<DZGPlayUI>().contentPane.GetChild("List_Story").asList;
                for (int i = 0; i < dzg.numChildren; i++)
                {
                    // A non-null nativeTexture means each page's loaded picture is still attached
                    // after playback has passed it.
                    Assert.NotNull(dzg.GetChildAt(i).asCom.GetChild("Loader_Story").asLoader.texture.nativeTexture);
                }
            }
        }

        [Fact]
        public void CoupletLinesLightInTurnAndNotesOpenOnTheTranslation()
        {
            using (Game game = new Game())
            {
                game.Server.MarkPaid(1001);
                game.SignIn();
                game.Click("Btn_LWDJ");
                game.Click("LW641");
                GList lines = game.WaitFor("List_Shi").asList;
                GList title = GObject.FindTopmost("List_Title").asList;
                // Time.time here is the reference for the two timing checks below.
                float start = Time.time;
                Assert.True(title.GetChildAt(0).asCom.GetChild("Panel_Zi").visible);
                //interval "1|3|3": the title for 1 s, then each line for 3 s
                PlayerLoop.RunUntil(() => lines.GetChildAt(0).asCom.GetChild("Panel_Line").visible, 10);
                // The first line should light 1 s after start, once the title's turn ends; the 0.8
                // to 1.3 window allows for frame steps.
                Assert.InRange(Time.time - start, 0.8f, 1.3f);
                Assert.False(title.GetChildAt(0).asCom.GetChild("Panel_Zi").visible);
                Assert.False(lines.GetChildAt(1).asCom.GetChild("Panel_Line").visible);
                PlayerLoop.RunUntil(() => lines.GetChildAt(1).asCom.GetChild("Panel_Line").visible, 10);
                // The second line lights after the title's 1 s plus the first line's 3 s, so near
                // 4 s, checked within 3.8 to 4.3.
                Assert.InRange(Time.time - start, 3.8f, 4.3f);
                Assert.False(lines.GetChildAt(0).asCom.GetChild("Panel_Line").visible);
                // The first click opens the notes screen on its translation tab, with Btn_YiWen
                // selected.
                game.Click("Btn_ZhuShi");
                Assert.Equal("天和地相对，雨和风相对。", game.WaitFor("Text_Introduce").text);
                Assert.True(game.Screen<LWDYZSUI>().contentPane.GetChild("Btn_YiWen").asButton.selected);
                // A second click while the notes screen is open switches Text_Introduce from the
                // translation to the word notes.
                game.Click("Btn_ZhuShi");
                Assert.Equal("长空：辽阔的天空。", GObject.FindTopmost("Text_Introduce").text);
                // Returning from the notes closes that screen and shows the couplet screen again.
                game.Click("Btn_Return");
                Assert.Null(game.Screen<LWDYZSUI>());
                Assert.True(game.Screen<LWDYUI>().contentPane.visible);
            }
        }

        [Fact]
        public void RecitationOpensFromItsListAndClosesBackToIt()
        {
            using (Game game = new Game())
            {
                game.Server.MarkPaid(1001);
                game.SignIn();
                game.Click("Btn_SLQM");
                game.Click("SL631");
                game.WaitFor("List_Shi");
                // The recitation screen opens while its list screen stays created but hidden.
                Assert.NotNull(game.Screen<SLQMUI>());
                Assert.False(game.Screen<SLQMListUI>().contentPane.visible);
                game.Click("Btn_Return");
                Assert.Null(game.Screen<SLQMUI>());
                Assert.True(game.Screen<SLQMListUI>().contentPane.visible);
                // After closing, the list still offers the next item, SL632.
                game.WaitFor("SL632");
            }
        }
    }
}
