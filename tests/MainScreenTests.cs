/*
 * Drives the built game through the Game helper and checks the main screen, its maps and progress,
 * notices, suggestion box, navigation, the VIP and update flows and the head photo. Each test
 * makes a fresh Game, most often signs in, then presses buttons and advances PlayerLoop's game
 * clock while it polls GObject.FindTopmost, the components on GlobalData.Instance and GlobalData
 * statics. Every direct read or write of the server's Data, Users or Requests sits inside lock on
 * Server.Gate, and server data meant to shape sign-in is changed before SignIn runs.
 * AnswerParentCheck gets through the parent check that guards several buttons, and WithWebcam
 * supplies a generated picture to the camera through WEBCAM_IMAGE for the photo tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>The main screen (maps, progress, notices, suggestion box, navigation) and the profile photo.</summary>
    public class MainScreenTests
    {
        //the parent check: type the sum of the two numbers
        static void AnswerParentCheck(Game game)
        {
            // Both numbers are waited for and parsed, so text that is not an integer throws; for
            // example 23 and 38 give 61.
            int sum = int.Parse(game.WaitFor("Text_Num1").text) + int.Parse(game.WaitFor("Text_Num2").text);
            // The digits are pressed left to right, so 61 clicks Num_6 and then Num_1, each Click
            // waiting for its button and running 0.2 s.
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
        }

        /// <summary>
        /// Four map pages start on map 1 with no back arrow. Each Btn_Next moves both currentMapID
        /// and the list's zero-based scroll page, the forward arrow is gone on the last map, and
        /// one step back brings it back.
        /// </summary>
        [Fact]
        public void MapPagesWithArrows()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                MainUI main = game.Screen<MainUI>();
                Assert.Equal(4, main.List_Map.numChildren);
                Assert.Equal(1, MainUI.currentMapID);
                Assert.Null(GObject.FindTopmost("Btn_Last"));
                for (int map = 2; map <= 4; map++)
                {
                    game.Click("Btn_Next");
                    // Half a second of frames lets the page scroll settle before the page index is
                    // read.
                    PlayerLoop.Run(0.5f);
                    Assert.Equal(map, MainUI.currentMapID);
                    // currentPageX counts from zero, so map 2 is page 1 and map 4 is page 3.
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

        //lessons 501–590 and 901+ are days 181–270 and 271+: the map of the day and the progress text follow the fold
        [Fact]
        public void ProgressFoldsLessonNumbersOntoDays()
        {
            // Lesson 505 is marked finished today, so sign-in lands on the map and day that lesson
            // folds to.
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    //lessons 505 and 901 teach the characters of lesson 1
                    JsonObject groups = game.Server.Data["groups"].AsObject();
                    // Each lesson gets its own DeepClone, because a System.Text.Json node that
                    // already has a parent cannot be attached under a second key.
                    groups["505"] = groups["1"].DeepClone();
                    groups["901"] = groups["1"].DeepClone();
                    // Together with LastFinish set to now, this makes 505 today's finished lesson.
                    game.Server.Users[1001].Finished.Add(505);
                    game.Server.Users[1001].LastFinish = DateTime.Now;
                }
                game.SignIn();
                // Folding 501 onto day 181 puts 505 on day 185, inside days 181 to 270, which is
                // map 3 and so scroll page 2.
                Assert.Equal(3, MainUI.currentMapID);
                Assert.Equal(2, game.Screen<MainUI>().List_Map.scrollPane.currentPageX);
                Assert.Equal("学习进度:185/360天", game.WaitFor("Text_LearnProgress").text);

                //the next day's lesson is 901, still open: the periodic refresh shows 271 - 1
                lock (game.Server.Gate)
                {
                    // Setting the last finish to yesterday reopens the day, and the lessons list
                    // now offers only 901.
                    game.Server.Users[1001].LastFinish = DateTime.Today.AddDays(-1);
                    game.Server.Data["days"] = new JsonArray(901);
                }
                // Advances 601 seconds of game clock so that the periodic refresh happens inside
                // the run.
                PlayerLoop.Run(601);
                // 901 folds to day 271, and because it is still open the progress counts the 270
                // days before it.
                Assert.Equal("学习进度:270/360天", game.WaitFor("Text_LearnProgress").text);
                Assert.Equal(271, GlobalData.LearnZuId);
            }
        }

        //a lessons answer with no Data: an error at sign-in, no lesson left at the periodic refresh, an expired session when the mode changes
        [Fact]
        public void LessonsAnswerWithoutDataKeepsTheMainScreen()
        {
            // Three separate Games run one after another, and each using block stops its server
            // and resets the frame loop before the next one starts.
            using (Game game = new Game())
            {
                // The LearnWords route is replaced by a failure with code 1, and its message is
                // expected verbatim as the pop-up text.
                game.Server.Route("/api/Home/LearnWords", r => GameServer.Server.Fail(1, "服务器繁忙"));
                game.SignIn("13900000002", "222222");
                Assert.Equal("服务器繁忙", game.PopUp());
                game.CloseBadges();
                game.WaitFor("Btn_LearnCenter");
                Assert.Empty(PlayerLoop.Exceptions);
            }
            // This account has every day done, so the refresh finds no lesson left and the
            // progress stays at 360.
            using (Game game = new Game())
            {
                game.SignIn("13900000001", "111111");
                PlayerLoop.Run(601);
                Assert.Equal("学习进度:360/360天", game.WaitFor("Text_LearnProgress").text);
                Assert.Empty(PlayerLoop.Exceptions);
            }
            using (Game game = new Game())
            {
                game.SignIn("13900000002", "222222");
                game.CloseBadges();
                lock (game.Server.Gate)
                {
                    // Changing the token on the server makes the client's saved token stale for
                    // the mode change that follows.
                    game.Server.Users[2002].Token = "signed-in-elsewhere";
                }
                // The mode change path is setting, parent check, mode button, then the same mode
                // pick and continue that a first sign-in uses.
                game.Click("Btn_Setting");
                AnswerParentCheck(game);
                game.Click("Btn_Model");
                game.Click("Btn_ZiShi");
                game.Click("Btn_Continue");
                PlayerLoop.Run(2);
                // The stale session must leave ZiAllLearnDone false and throw nothing in the frame
                // loop.
                Assert.False(GlobalData.ZiAllLearnDone);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void NoticesRotateAndScrollOnTheGameClock()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                string[] notices;
                lock (game.Server.Gate)
                {
                    // Titles are read under the lock so that the shown text can be matched against
                    // the server's notice list.
                    notices = game.Server.Data["notices"].AsArray().Select(n => n["Title"].GetValue<string>()).ToArray();
                }
                GObject text = game.WaitFor("Text_Notice");
                string first = text.text;
                Assert.Contains(first, notices);
                PlayerLoop.Run(6);
                // After six seconds the long notice has moved left of its origin.
                Assert.True(text.x < 0, "the long notice scrolls");
                // The wait's result is not asserted here, because the next two assertions catch a
                // notice that never changed.
                PlayerLoop.RunUntil(() => text.text != first, 10);
                Assert.Contains(text.text, notices);
                Assert.NotEqual(first, text.text);
            }
        }

        [Fact]
        public void SuggestionBehindParentCheckRefusesEmptyAndReachesServer()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                //cancel the parent check: no suggestion box
                game.Click("Btn_JY");
                game.Click("Btn_Close");
                Assert.Null(game.Screen<JiaZhangQueRen>());
                Assert.Null(GObject.FindTopmost("Text_Message"));

                //19 is never the sum of two numbers from 10 to 49: wrong, and nothing opens until it is deleted
                game.Click("Btn_JY");
                game.Click("Num_1");
                game.Click("Num_9");
                // The wrong sum shows a tip, and the box stays closed while that answer is still
                // typed.
                Assert.Equal("答错了！", game.WaitFor("Text_Tip").text);
                // Two deletes remove both typed digits, and the tip goes with them.
                game.Click("Btn_Delete");
                game.Click("Btn_Delete");
                Assert.Null(GObject.FindTopmost("Text_Tip"));
                AnswerParentCheck(game);
                // Sending with an empty message is refused by the client with a pop-up, and Btn_No
                // dismisses it.
                game.Click("Btn_Send");
                Assert.Equal("建议不能为空！", game.PopUp());
                game.Click("Btn_No");

                game.Type("Text_Message", "希望多一些唐诗朗读");
                game.Click("Btn_Send");
                // The success pop-up only comes once the server has answered, so the test waits
                // for it.
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("留下建议成功！", game.PopUp());
                lock (game.Server.Gate)
                {
                    // The server stores the message exactly as typed, once.
                    Assert.Equal(new[] { "希望多一些唐诗朗读" }, game.Server.Users[1001].Feedback);
                }
                // Confirming the success pop-up also closes the suggestion box.
                game.Click("Btn_Yes");
                Assert.Null(GObject.FindTopmost("Text_Message"));
            }
        }

        //every navigation button opens its screen, and that screen's close hands MainUI back
        [Fact]
        public void NavigationButtonsOpenTheirScreensAndCloseBack()
        {
            // Each row holds the button to press, the component type its screen adds to
            // GlobalData.Instance, whether a parent check comes first, and the button that closes
            // it; XiaoGuoJiaBei closes with Btn_Exit rather than Btn_Return.
            var table = new (string button, Type screen, bool parentCheck, string close)[]
            {
                ("Btn_Achievement", typeof(AchievementUI), false, "Btn_Return"),
                ("Btn_GuanZhu", typeof(MyGuanZhu), false, "Btn_Return"),
                ("Btn_ZiKu", typeof(ZiKu), false, "Btn_Return"),
                ("Btn_TBTX", typeof(TongBanTongXue), false, "Btn_Return"),
                ("Btn_Help", typeof(UserHelpUI), false, "Btn_Return"),
                ("Btn_XiaoGuo", typeof(XiaoGuoJiaBei), false, "Btn_Exit"),
                ("Btn_HuoDong", typeof(HuoDongUI), false, "Btn_Return"),
                ("Btn_Setting", typeof(SettingView), true, "Btn_Return"),
                ("Btn_SJKC", typeof(VIPUI), true, "Btn_Return"),
                ("Btn_LearnCenter", typeof(LearnSetup1), false, "Btn_Return"),
                ("Btn_Review", typeof(ReserveUI), false, "Btn_Return"),
                ("Btn_TangPoetry", typeof(TangShiList), false, "Btn_Return"),
                ("Btn_ChildStory", typeof(StoryListUI), false, "Btn_Return"),
                ("Btn_LeYuan", typeof(HappySquareUI), false, "Btn_Return"),
                ("Btn_ChengYu", typeof(ChengYuListUI), false, "Btn_Return"),
                ("Btn_SLQM", typeof(SLQMListUI), false, "Btn_Return"),
                ("Btn_SZJ", typeof(SZJListUI), false, "Btn_Return"),
                ("Btn_LWDJ", typeof(LWDYListUI), false, "Btn_Return"),
                ("Btn_DZG", typeof(DiZiGuiListUI), false, "Btn_Return"),
            };
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    // This is set before sign-in so that the client reads it with the config.
                    game.Server.Data["config"]["huodong"] = 1;
                }
                game.SignIn();
                foreach (var row in table)
                {
                    game.Click(row.button);
                    if (row.parentCheck)
                    {
                        AnswerParentCheck(game);
                    }
                    // Opening counts only once both the component and its close button exist, and
                    // the failure message names the row.
                    Assert.True(PlayerLoop.RunUntil(() => GlobalData.Instance.GetComponent(row.screen) != null && GObject.FindTopmost(row.close) != null, 20), row.button + " did not open " + row.screen.Name);
                    // One more second of frames passes before the close is pressed.
                    PlayerLoop.Run(1);
                    game.Click(row.close);
                    // Closing counts once the component is gone and MainUI's suggestion button can
                    // be found again.
                    Assert.True(PlayerLoop.RunUntil(() => GlobalData.Instance.GetComponent(row.screen) == null && GObject.FindTopmost("Btn_JY") != null, 10), row.screen.Name + " did not close back to MainUI");
                }
            }
        }

        //a VIP user (marked paid by the test) sees the end date, and without a phone number is asked to bind one
        [Fact]
        public void VipUserSeesEndDateAndBindsPhone()
        {
            using (Game game = new Game())
            {
                // MarkPaid and the empty phone number are set before sign-in, so the VIP state and
                // the bind prompt come from the sign-in answer.
                game.Server.MarkPaid(1001);
                lock (game.Server.Gate)
                {
                    game.Server.Users[1001].Tel = "";
                }
                //as in a freshly started app (the flag is static and outlives an earlier test's run)
                GlobalData.IsPhoneNumberConfirmed = false;
                game.SignIn();
                // A VIP user gets no upgrade button on the main screen.
                Assert.Null(GObject.FindTopmost("Btn_SJKC"));
                // A seven-digit number is refused on the client with a pop-up, and Btn_Yes closes
                // it.
                game.Type("Text_PhoneNum", "1380000");
                game.Click("Btn_GetCode");
                Assert.Equal("请输入正确的手机号码!", game.PopUp());
                game.Click("Btn_Yes");
                game.Type("Text_PhoneNum", "13700000007");
                game.Click("Btn_GetCode");
                PlayerLoop.Run(1.5f);
                // After an accepted number the get-code button is no longer touchable.
                Assert.False(game.WaitFor("Text_PhoneNum").parent.GetChild("Btn_GetCode").touchable);
                // LastSmsCode gives the code the server issued for that number, which is typed as
                // the user would.
                game.Type("Text_Code", game.Server.LastSmsCode("13700000007"));
                game.Click("Btn_Confirm");
                PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                Assert.Equal("绑定手机成功!", game.PopUp());
                game.Click("Btn_Yes");
                Assert.Null(GObject.FindTopmost("Text_PhoneNum"));
                lock (game.Server.Gate)
                {
                    // The server now holds the newly bound number for the account.
                    Assert.Equal("13700000007", game.Server.Users[1001].Tel);
                }

                game.Click("Btn_Vip");
                Assert.Equal("您的VIP的截止时间为：" + GlobalData.VipEndTime + ",如有疑问请联系客服，客服电话：400-000-0000！", game.PopUp());
                // This makes sure the pop-up compare above did not pass against an empty date.
                Assert.NotEqual("", GlobalData.VipEndTime);
            }
        }

        //without VIP, from day 3 the learn button opens the upgrade reminder; upgrading goes through the parent check
        [Fact]
        public void LessonPastFreeDaysOpensUpgradeReminder()
        {
            using (Game game = new Game())
            {
                //the seeded account on day 3
                game.SignIn("13900000004", "444444");
                // The first press opens the upgrade reminder, and its close removes it again.
                game.Click("Btn_LearnCenter");
                Assert.NotNull(game.Screen<ShengJiTiXing>());
                game.Click("Btn_Close");
                Assert.Null(game.Screen<ShengJiTiXing>());
                game.Click("Btn_LearnCenter");
                // Upgrading from the reminder goes through the parent check to VIPUI, and IsVIP
                // stays false because nothing was paid.
                game.Click("Btn_ShengJi");
                AnswerParentCheck(game);
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<VIPUI>() != null, 10));
                Assert.False(GlobalData.IsVIP);
            }
        }

        //a newer version in the config: MainUI opens the update notice and waits for it to close
        [Fact]
        public void UpdateNoticeHoldsTheMainScreenUntilClosed()
        {
            using (Game game = new Game())
            {
                lock (game.Server.Gate)
                {
                    // A flagged update with a higher app version is set before sign-in so the
                    // config the client reads carries both.
                    game.Server.Data["config"]["isupdate"] = true;
                    game.Server.Data["config"]["appversion"] = "9.0.0";
                }
                // These are the same presses SignIn starts with, written out so that the test can
                // stop at the update notice instead of SignIn's wait for the main screen.
                game.Click("Btn_Again");
                game.Click("Btn_Agree");
                game.Type("Input_Tel", "13800000000");
                game.Type("Input_Pwd", "123456");
                game.Click("Btn_Login");
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<UpdateVersion>() != null && GObject.FindTopmost("Btn_Return") != null, 20));
                // Two more seconds show that ModelChoiceUI stays closed while the notice is up.
                PlayerLoop.Run(2);
                Assert.Null(game.Screen<ModelChoiceUI>());
                game.Click("Btn_Return");
                // Closing the notice clears ISUpdate, and only then does ModelChoiceUI open.
                Assert.False(GlobalData.ISUpdate);
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<ModelChoiceUI>() != null, 10));
            }
        }

        //the preview nothing opens (the player's `open YuGao`) loads its bundle from the server even on the phone
        [Fact]
        public void PreviewComesFromTheServerAndClosesBack()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                // MainUI is hidden and YuGao is added by hand, so its close has to show MainUI
                // again.
                game.Screen<MainUI>().contentPane.visible = false;
                GlobalData.Instance.gameObject.AddComponent<SZ.YuGao>();
                game.Click("Btn_Close");
                Assert.Null(game.Screen<SZ.YuGao>());
                Assert.True(game.Screen<MainUI>().contentPane.visible);
                lock (game.Server.Gate)
                {
                    // The bundle path carries the Game's default platform, android.
                    Assert.Contains(game.Server.Requests, r => r.Path == "/unity/android/yugao.unity3d");
                }
            }
        }

        //the date changed while in the background: confirm, and the scene starts again and signs in by itself
        [Fact]
        public void DateChangeReloadsTheScene()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                MainUI before = game.Screen<MainUI>();
                // ReLoadGame is called on the MainUI seen at sign-in, which lets the later check
                // tell a new instance from this one.
                before.ReLoadGame();
                PlayerLoop.Run(0.2f);
                Assert.Equal("日期已变更，将重新加载学习数据", game.PopUp());
                game.Click("Btn_Yes");
                // A different MainUI showing the user's name proves that the scene was built again
                // and signed in without help.
                Assert.True(PlayerLoop.RunUntil(() => game.Screen<MainUI>() != null && game.Screen<MainUI>() != before && GObject.FindTopmost("Text_AgeAndName") != null && GObject.FindTopmost("Text_AgeAndName").text != "", 30));
            }
        }

        //a 64x48 picture for the webcam stand-in
        static string MakeImage()
        {
            // Each pixel gets its own colour, with red following x, green following y and blue
            // fixed at 0.5, so the encoded picture is a real gradient.
            Texture2D picture = new Texture2D(64, 48);
            for (int y = 0; y < 48; y++)
            {
                for (int x = 0; x < 64; x++)
                {
                    picture.SetPixel(x, y, new Color(x / 64f, y / 48f, 0.5f));
                }
            }
            // A unique temp name keeps runs apart, and WithWebcam deletes the file afterwards.
            string path = Path.Combine(Path.GetTempPath(), "dorronor-face-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, picture.EncodeToPNG());
            return path;
        }

        //Android: the head opens the parent check, the phone's camera permission, then the camera; the shot is saved as <Uid>.jpg
        static void TakePhoto(Game game)
        {
            game.Click("Loader_Head");
            AnswerParentCheck(game);
            // The camera screen counts as open only when CameraUI is present and CameraCanvas is
            // active.
            Assert.True(PlayerLoop.RunUntil(() => game.Screen<CameraUI>() != null && GlobalData.Instance.CameraCanvas.activeSelf, 10));
            // The camera panel is a UnityEngine.UI canvas, not FairyGUI, so its buttons are found
            // through the Transform and their onClick is invoked directly.
            GlobalData.Instance.CameraCanvas.transform.GetChild(0).Find("Btn_Camera").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // The shot is saved under persistentDataPath in Head, named by the uid of the default
            // account, 1001.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Head", "1001.jpg")));
            // The upload button shows that PhotoUp has opened with the shot.
            game.WaitFor("Btn_Upload");
        }

        /// <summary>
        /// The path of the generated picture is handed over through WEBCAM_IMAGE.
        /// </summary>
        static void WithWebcam(Action run)
        {
            string image = MakeImage();
            Environment.SetEnvironmentVariable("WEBCAM_IMAGE", image);
            try
            {
                run();
            }
            finally
            {
                // The finally block clears the variable and deletes the file even when an
                // assertion throws, so a later Game sees no picture.
                Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
                File.Delete(image);
            }
        }

        [Fact]
        public void HeadPhotoIsTakenUploadedAndShown()
        {
            WithWebcam(() =>
            {
                using (Game game = new Game())
                {
                    lock (game.Server.Gate)
                    {
                        // The added login binds the account to the messaging app, which the upload
                        // needs on a phone without it.
                        game.Server.Users[1001].Logins.Add("wx:xiaoming");
                    }
                    game.SignIn();
                    TakePhoto(game);
                    game.Click("Btn_Upload");
                    PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                    Assert.Equal("头像上传完成！", game.PopUp());
                    string face;
                    lock (game.Server.Gate)
                    {
                        face = game.Server.Users[1001].Face;
                        // The upload request is recorded with the signed-in uid.
                        Assert.Contains(game.Server.Requests, r => r.Path == "/api/Upload/Face" && r.Uid == "1001");
                    }
                    Assert.NotEqual("", face);
                    game.Click("Btn_Yes");
                    //the head shows the uploaded picture, fetched from the address the server gave
                    string picture = Path.GetFileNameWithoutExtension(face);
                    GLoader head = game.WaitFor("Loader_Head").asLoader;
                    Assert.True(PlayerLoop.RunUntil(() => head.texture != null && head.texture.nativeTexture.name == picture, 10));
                    Assert.Equal(400, head.texture.nativeTexture.width);
                    Assert.Null(game.Screen<CameraUI>());
                    Assert.Null(game.Screen<PhotoUp>());
                    Assert.False(GlobalData.Instance.CameraCanvas.activeSelf);
                    //a second photo in the same run opens one PhotoUp, leaves none behind and becomes the head
                    TakePhoto(game);
                    // A second photo must open exactly one PhotoUp component.
                    Assert.Single(GlobalData.Instance.GetComponents<PhotoUp>());
                    game.Click("Btn_Upload");
                    game.Click("Btn_Yes");
                    lock (game.Server.Gate)
                    {
                        face = game.Server.Users[1001].Face;
                    }
                    // The head follows the newer face address once the second upload is confirmed.
                    Assert.True(PlayerLoop.RunUntil(() => head.texture.nativeTexture.name == Path.GetFileNameWithoutExtension(face), 10));
                    Assert.Null(game.Screen<PhotoUp>());
                }
            });
        }

        //an account not bound to WeChat, on a phone without it, gets the code's message; retake goes back to the camera, close to MainUI
        [Fact]
        public void UnboundPhoneRefusesUploadAndCameraClosesBack()
        {
            WithWebcam(() =>
            {
                using (Game game = new Game())
                {
                    game.SignIn();
                    TakePhoto(game);
                    game.Click("Btn_Upload");
                    // Without the binding, the upload stops at the message and nothing reaches the
                    // server.
                    Assert.StartsWith("您的当前设备没有安装微信", game.PopUp());
                    game.Click("Btn_No");
                    // Retake brings the camera canvas back, and its close returns to MainUI.
                    game.Click("Btn_Replay");
                    PlayerLoop.Run(1);
                    Assert.True(GlobalData.Instance.CameraCanvas.activeSelf);
                    GlobalData.Instance.CameraCanvas.transform.GetChild(0).Find("Btn_Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    PlayerLoop.Run(0.2f);
                    Assert.Null(game.Screen<CameraUI>());
                    Assert.NotNull(GObject.FindTopmost("Btn_JY"));
                    lock (game.Server.Gate)
                    {
                        Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/api/Upload/Face");
                    }
                }
            });
        }

        //the editor opens the camera straight away; with no webcam there is no shot, and the upload says so
        [Fact]
        public void EditorWithoutWebcamSaysToShootFirst()
        {
            // With UNITY_PLATFORM set to WindowsEditor, the head opens the camera at once, without
            // the parent check.
            using (Game game = new Game("android", "WindowsEditor"))
            {
                game.SignIn();
                game.Click("Loader_Head");
                Assert.Null(game.Screen<JiaZhangQueRen>());
                Assert.NotNull(game.Screen<CameraUI>());
                // No WEBCAM_IMAGE is set here, so there is no shot, and the photo button asks for
                // one first.
                GlobalData.Instance.CameraCanvas.transform.GetChild(0).Find("Btn_Photo").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                PlayerLoop.Run(0.2f);
                Assert.Equal("请先拍照后再上传头像！", game.PopUp());
                GlobalData.Instance.CameraCanvas.transform.GetChild(0).Find("Btn_Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                PlayerLoop.Run(0.2f);
                Assert.NotNull(GObject.FindTopmost("Btn_JY"));
            }
        }

        //on the editor the photo button uploads the shot saved under Head/<Uid>.jpg (UploadHead), and the head shows it
        [Fact]
        public void EditorUploadsTheSavedShot()
        {
            WithWebcam(() =>
            {
                using (Game game = new Game("android", "WindowsEditor"))
                {
                    game.SignIn();
                    game.Click("Loader_Head");
                    Transform panel = GlobalData.Instance.CameraCanvas.transform.GetChild(0);
                    //the editor starts the preview with the switch-camera button
                    panel.Find("Btn_Change").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    PlayerLoop.Run(1);
                    panel.Find("Btn_Camera").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    // Retake is a FairyGUI button and goes through Click, unlike the canvas
                    // buttons.
                    game.Click("Btn_Replay");
                    PlayerLoop.Run(1);
                    // On the editor the photo button uploads the shot saved in Head.
                    panel.Find("Btn_Photo").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    PlayerLoop.RunUntil(() => game.PopUp() != null, 10);
                    Assert.Equal("头像上传完成！", game.PopUp());
                    game.Click("Btn_Yes");
                    string face = "";
                    // The face is read under the lock on every poll, until the server has stored
                    // one.
                    PlayerLoop.RunUntil(() => { lock (game.Server.Gate) { return (face = game.Server.Users[1001].Face) != ""; } }, 10);
                    Assert.NotEqual("", face);
                    GLoader head = game.WaitFor("Loader_Head").asLoader;
                    Assert.True(PlayerLoop.RunUntil(() => head.texture != null && head.texture.nativeTexture.name == Path.GetFileNameWithoutExtension(face), 10));
                    // Once the head shows the upload, no UploadHead component is left behind.
                    Assert.Null(game.Screen<UploadHead>());
                }
            });
        }
    }
}
