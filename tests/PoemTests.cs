/*
 * Exercises the Tang poem screens through `Game`. `OpenList` signs in and opens the poem list,
 * first marking user 1001 paid on the server when `vip` is set. `OpenPoem` scrolls that list to a
 * card and taps it. `Texts` and `Line` read the character and pinyin cells of a poem. Camera and
 * microphone input come from the `WEBCAM_IMAGE` and `MICROPHONE_SOUND` environment variables.
 * These are set before the action and cleared in `finally`, so the next test does not start with
 * them.
 */
using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>Tang poems (list, one poem with pinyin, learning steps, recording, community, scan).</summary>
    public class PoemTests
    {
        //signs in (the seeded user; paid first if asked) and opens the poem list
        static GList OpenList(Game game, bool vip = false)
        {
            if (vip)
            {
                // Marking 1001 paid before `SignIn` means the sign-in already sees the VIP state.
                game.Server.MarkPaid(1001);
            }
            game.SignIn();
            game.Click("Btn_TangPoetry");
            game.WaitFor("TS1");
            // The list's `List_Shi` is returned so `OpenPoem` can scroll it.
            return game.Screen<TangShiList>().List_Shi;
        }

        //swipes the list left until the poem's card is on screen, then taps it
        static void OpenPoem(Game game, GList list, int num)
        {
            // Each pass scrolls one step right while the card is missing and then checks again;
            // after 5 seconds the assert fails.
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (GObject.FindTopmost("TS" + num) == null)
                {
                    list.scrollPane.ScrollRight();
                }
                return GObject.FindTopmost("TS" + num) != null;
            }, 5));
            game.Click("TS" + num);
        }

        static string[] Texts(GList list, string child)
        {
            return Enumerable.Range(0, list.numChildren).Select(i => list.GetChildAt(i).asCom.GetChild(child)).Select(o => o.visible ? o.text : null).ToArray();
        }

        static GList Line(int i)
        {
            // The cells of poem line `i`, taken from the open poem's `List_Shi`.
            return GObject.FindTopmost("List_Shi").asList.GetChildAt(i).asCom.GetChild("List_Line").asList;
        }

        [Fact]
        public void PoemShowsPinyinAndHighlightsLinesWithTheReading()
        {
            using (Game game = new Game())
            {
                OpenPoem(game, OpenList(game), 3);
                GList title = game.WaitFor("List_Title").asList;
                Assert.Equal(new[] { "静", "夜", "思" }, Texts(title, "Text_Zi"));
                Assert.Equal(new[] { "jìng", "yè", "sī" }, Texts(title, "Text_PY"));
                Assert.Equal(new[] { "lǐ", "bái" }, Texts(GObject.FindTopmost("List_ZuoZhe").asList, "Text_PY"));
                //the comma takes no pinyin and the next line goes on with the next entry
                Assert.Equal(new[] { "床", "前", "明", "月", "光", "，" }, Texts(Line(0), "Text_Zi"));
                Assert.Equal(new[] { "chuáng", "qián", "míng", "yuè", "guāng", null }, Texts(Line(0), "Text_PY"));
                Assert.Equal("yí", Texts(Line(1), "Text_PY")[0]);
                //interval 1|1|2|2|2|2: title, author, then each line two seconds on the game clock
                GList lines = GObject.FindTopmost("List_Shi").asList;
                // `Single` also fails when no line or more than one line of the four is
                // highlighted, so each check proves exactly one line is lit.
                Func<int> lit = () => Enumerable.Range(0, 4).Single(i => lines.GetChildAt(i).asCom.GetChild("Panel_Line").visible);
                PlayerLoop.RunUntil(() => lines.GetChildAt(0).asCom.GetChild("Panel_Line").visible, 5);
                PlayerLoop.Run(1);
                Assert.Equal(0, lit());
                PlayerLoop.Run(2);
                Assert.Equal(1, lit());
                PlayerLoop.Run(4);
                Assert.Equal(3, lit());
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void PinyinSwitchedOffShowsNone()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    // The pinyin setting is changed on the server before sign-in, so the game
                    // loads it off.
                    game.Server.Users[1001].Setting["PinYin"] = false;
                }
                OpenPoem(game, OpenList(game), 3);
                Assert.Equal(new[] { "静", "夜", "思" }, Texts(game.WaitFor("List_Title").asList, "Text_Zi"));
                Assert.All(Texts(GObject.FindTopmost("List_Title").asList, "Text_PY").Concat(Texts(Line(0), "Text_PY")), Assert.Null);
                // The first line keeps all six cells, five characters and the comma, so only the
                // pinyin is hidden.
                Assert.Equal(6, Line(0).numChildren);
            }
        }

        [Fact]
        public void LockedPoemSendsANonVipUserToTheVipPage()
        {
            using (Game game = new Game())
            {
                GList list = OpenList(game);
                // Poem 4 is locked for a user who has not paid; the tap goes to the parent check
                // instead of the poem.
                OpenPoem(game, list, 4);
                Assert.Null(game.Screen<TangShi>());
                // The parent check asks for the sum of two shown numbers, which is typed digit by
                // digit.
                int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
                foreach (char digit in sum.ToString())
                {
                    game.Click("Num_" + digit);
                }
                //two digits confirm by themselves
                if (game.Screen<JiaZhangQueRen>() != null)
                {
                    // For example, a sum of 7 leaves the check open and needs this confirm, while
                    // a sum of 12 closes it without one.
                    game.Click("Btn_Comfirm");
                }
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<VIPUI>() != null, 10));
                Assert.Null(game.Screen<TangShi>());
                //the scan button is hidden by the list; a scanned card is refused too
                Environment.SetEnvironmentVariable("WEBCAM_IMAGE", FindQr());
                try
                {
                    // `SimulateClick` reaches the button even though the list hides it.
                    game.Screen<TangShiList>().contentPane.GetChild("Btn_Show").SimulateClick();
                    Assert.True(PlayerLoop.RunUntil(() => game.PopUp() != null, 10));
                    Assert.Equal("您还不是VIP用户,暂时无法使用扫一扫唐诗字卡功能!", game.PopUp());
                    Assert.Null(game.Screen<TangShi>());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
                }
            }
        }

        static string FindQr([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            // `CallerFilePath` gives this source file's path at build time, so the picture is
            // looked up beside it.
            return Path.Combine(Path.GetDirectoryName(here), "poem3-qr.png");
        }

        [Fact]
        public void ScanningAPoemCardOpensThePoem()
        {
            using (Game game = new Game())
            {
                // The user is marked paid, so scanning is allowed.
                OpenList(game, true);
                try
                {
                    //a picture with no code keeps the scanner going
                    Environment.SetEnvironmentVariable("WEBCAM_IMAGE", Path.Combine(Environment.GetEnvironmentVariable("PROJECT_ROOT"), "Resources", "TV1.png"));
                    game.Screen<TangShiList>().contentPane.GetChild("Btn_Show").SimulateClick();
                    // After 3 seconds with a picture that holds no code, the scanner is still open
                    // and no poem has opened.
                    PlayerLoop.Run(3);
                    Assert.NotNull(game.Screen<SaoMaTangShi>());
                    Assert.Null(game.Screen<TangShi>());
                    // The scanner's close button is on a Unity UI canvas, not FairyGUI, so it is
                    // pressed through `Button.onClick`.
                    GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).Find("Btn_Close").GetComponent<Button>().onClick.Invoke();
                    PlayerLoop.Run(0.2f);
                    Assert.Null(game.Screen<SaoMaTangShi>());
                    //the card of poem 3
                    Environment.SetEnvironmentVariable("WEBCAM_IMAGE", FindQr());
                    game.Screen<TangShiList>().contentPane.GetChild("Btn_Show").SimulateClick();
                    Assert.True(PlayerLoop.RunUntil(() => GObject.FindTopmost("List_Title") != null, 10));
                    // The scanned card selects poem 3, the same poem opened from the list in the
                    // tests above.
                    Assert.Equal(3, TangShi.zuid);
                    Assert.Equal(new[] { "静", "夜", "思" }, Texts(GObject.FindTopmost("List_Title").asList, "Text_Zi"));
                    Assert.Null(game.Screen<SaoMaTangShi>());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
                }
            }
        }

        [Fact]
        public void LearnedPoemIsRecordedUploadedAndListed()
        {
            // A unique temporary file holding 3 seconds of silent MP3 serves as what the
            // microphone hears.
            string sound = Path.Combine(Path.GetTempPath(), "poem-reading-" + Guid.NewGuid().ToString("N") + ".mp3");
            File.WriteAllBytes(sound, GameServer.Media.SilentMp3(3));
            Environment.SetEnvironmentVariable("MICROPHONE_SOUND", sound);
            try
            {
                using (Game game = new Game())
                {
                    OpenPoem(game, OpenList(game), 1);
                    // `Btn_Listen` opens the learning steps, starting with the title.
                    game.Click("Btn_Listen");
                    Assert.Equal("鹿柴", game.WaitFor("Text_ShiName").text);
                    //title, author, four lines, then the last step
                    for (int i = 0; i < 6; i++)
                    {
                        game.Click("Btn_Next");
                    }
                    Assert.NotNull(game.Screen<TSLearnStep4>());
                    // `Btn_Last` steps back one step, which shows the poem's last line.
                    game.Click("Btn_Last");
                    Assert.Equal("复照青苔上", GObject.FindTopmost("Text_ShiName").text);
                    game.Click("Btn_Next");
                    // The two steps forward leave the learning screens, and the poem page shows
                    // again.
                    game.Click("Btn_Next");
                    Assert.Null(game.Screen<TSLearnUI>());
                    Assert.True(game.Screen<TangShi>().contentPane.visible);

                    game.Click("Btn_PostLuYin");
                    game.Click("Btn_Record");
                    // Two seconds of recording from the microphone file, then stop and upload.
                    PlayerLoop.Run(2);
                    game.Click("Btn_Stop");
                    game.Click("Btn_Upload");
                    Assert.True(PlayerLoop.RunUntil(() => game.PopUp() != null, 10));
                    Assert.Equal("作品上传成功！", game.PopUp());
                    lock (game.Server.Gate)
                    {
                        // Exactly one matching work is stored: user 1001, group 1, type 0, titled
                        // with the poem.
                        Assert.Single(game.Server.Works, w => w.UserId == 1001 && w.ZuId == 1 && w.Type == 0 && w.biaoti == "鹿柴");
                    }
                    game.Click("Btn_Yes");
                    // `Btn_Yes` closes the recording screen.
                    Assert.Null(game.Screen<LuYin>());

                    game.Click("Btn_MyWork");
                    Assert.Equal("鹿柴", game.WaitFor("ZP0").asCom.GetChild("Text_ShiName").text);
                    Assert.Equal("1", GObject.FindTopmost("Text_ZPCount").text);
                    game.Click("Btn_Return");

                    //the community page, as `open TSShow` adds it
                    GlobalData.Instance.gameObject.AddComponent<TSShow>();
                    GList works = game.WaitFor("List_UpLoad").asList;
                    Assert.Contains("鹿柴", Texts(works, "Text_ShiName"));
                    // The first entry's city text ends with the seeded user's name.
                    Assert.EndsWith(" 小明", Texts(GObject.FindTopmost("List_LD").asList, "Text_City")[0]);
                    Assert.Empty(PlayerLoop.Exceptions);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("MICROPHONE_SOUND", null);
                // The `finally` clears the variable and deletes the file even when an assert
                // fails.
                File.Delete(sound);
            }
        }
    }
}
