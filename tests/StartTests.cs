/*
 * End-to-end tests of start-up: password and SMS sign-in, a restart that reuses the saved token,
 * HTTP error handling in the download helpers, QR sign-in in both directions over the server's
 * WebSocket, scanning with no camera, and remote-key focus on the login screen. Restart rebuilds
 * the scene over the same data and server. PlayerPrefs therefore survives it, while static caches
 * are cleared. Socket tests call NoSyncContext first and poll with RealTimeUntil, since messages
 * arrive in wall-clock time. Connect, Send and Receive play the other device by talking to
 * GlobalData.SocketServer directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using dorronor;
using Xunit;
using static Tests.Game;
using ZXing;
using ZXing.QrCode;

namespace Tests
{
    /// <summary>Auto sign-in, first login, the TV's QR sign-in and remote keys.</summary>
    public class StartTests
    {
        /// <summary>
        /// Goes from the start screen through the agreement to a password login; it does not wait
        /// for the main screen, so callers do.
        /// </summary>
        static void SignIn(Game game, string tel, string pwd)
        {
            game.Click("Btn_Again");
            game.Click("Btn_Agree");
            game.Type("Input_Tel", tel);
            game.Type("Input_Pwd", pwd);
            game.Click("Btn_Login");
        }

        //再次启动：同一个数据目录和服务器，场景重建
        static void Restart()
        {
            // Each step below clears state kept in statics or on GRoot, which would otherwise
            // carry the first run into the rebuilt scene.
            PlayerLoop.Reset();
            GRoot.inst.RemoveChildren(0, -1, true);
            PopTip.popTipPanel = null;
            UIPackage.RemoveAllPackages();
            // The download caches are static, so they are emptied; otherwise the second start
            // would find the first run's entries.
            WebRequestDownloadItem.DownLoadStr.Clear();
            WebRequestDownloadItem.LearnSetupClear();
            // The builder is registered before the scene is built again.
            SceneManager.sceneBuilder = Player.Scene.Build;
            Player.Scene.Build();
        }

        //SaoMaLogin 的 socket 是 async void：续延要在线程池上跑，不能排队等测试线程
        static void NoSyncContext()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        //socket 的消息按真实时间到达（游戏时间不等它）：一帧一帧地跑，其间稍等
        static bool RealTimeUntil(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                PlayerLoop.Step();
                // The short sleep gives thread-pool continuations time to run between frames.
                Thread.Sleep(5);
            }
            // done is checked once more after the loop, so a message that arrives during the last
            // sleep still counts.
            return done();
        }

        //主界面显示了名字和年龄
        static bool MainUIShown()
        {
            MainUI main = GlobalData.Instance.GetComponent<MainUI>();
            // contentPane can be null while MainUI is starting, so both nulls are checked before
            // the label is read; an empty label means the user data has not been shown yet.
            return main != null && main.contentPane != null && main.contentPane.GetChild("Text_AgeAndName").text != "";
        }

        [Fact]
        public void SecondStartSignsInWithSavedToken()
        {
            using (Game game = new Game())
            {
                SignIn(game, "13900000001", "111111");
                // The result of Player.Program.Screen() becomes the failure message, so a stalled
                // sign-in reports what was on screen.
                Assert.True(PlayerLoop.RunUntil(MainUIShown, 20), Player.Program.Screen());

                // The second start must reach the main screen without typing, and the server must
                // have seen a TokenLogin request.
                Restart();
                Assert.True(PlayerLoop.RunUntil(MainUIShown, 20), Player.Program.Screen());
                Assert.Contains("朵朵", game.Screen<MainUI>().contentPane.GetChild("Text_AgeAndName").text);
                lock (game.Server.Gate)
                {
                    Assert.Contains(game.Server.Requests, r => r.Path.EndsWith("/TokenLogin"));
                }

                // 在别处登录换了Token：保存的Token失效，回到登录界面
                lock (game.Server.Gate)
                {
                    game.Server.Users[2001].Token = "other";
                }
                Restart();
                game.WaitFor("Btn_Login");
                Assert.Null(game.Screen<MainUI>());
                // The Token pref is emptied, so the stale token is discarded and not only
                // rejected.
                Assert.Equal("", PlayerPrefs.GetString("Token"));
            }
        }

        //an answer with an HTTP error status (the stand-in's 404) fails the load with the network tip and is not cached as the file or picture
        [Fact]
        public void HttpErrorAnswersFailTheLoad()
        {
            using (Game game = new Game())
            {
                game.WaitFor("Btn_Again");
                int failed = 0;
                WebRequestDownloadItem files = new WebRequestDownloadItem();
                // nothing.unity3d is absent on the server, so the request ends with an HTTP error
                // status.
                files.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "nothing.unity3d", "nothing");
                files.StartLoad(null, () => failed++);
                // The error callback raises failed; the wait ends once it reaches 1.
                Assert.True(PlayerLoop.RunUntil(() => failed == 1, 10));
                Assert.Equal("网络错误，请检查网络后重新尝试！", game.PopUp());
                // A failed bundle must not be stored in DownLoadAss under its name.
                Assert.False(WebRequestDownloadItem.DownLoadAss.ContainsKey("nothing"));

                WebRequestDownloadItem posts = new WebRequestDownloadItem();
                // A JSON POST to an unknown endpoint takes the same error path and raises failed
                // to 2.
                posts.AddList(GlobalData.WebServer + "api/Nothing", "{}", PostType.POST_JSON_TYPE, "Nothing");
                posts.StartLoad(null, () => failed++);
                Assert.True(PlayerLoop.RunUntil(() => failed == 2, 10));

                MyGLoader picture = new MyGLoader();
                picture.AddUrl(GlobalData.WebServer + "nothing.gif");
                // One second of game time lets the picture request fail; its URL must then be
                // absent from DownLoadTex.
                PlayerLoop.Run(1);
                Assert.False(MyGLoader.DownLoadTex.ContainsKey(GlobalData.WebServer + "nothing.gif"));
                // No exception may have been recorded by the loop during the three failures.
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void FirstSmsSignInOpensModelChoice()
        {
            using (Game game = new Game())
            {
                game.Click("Btn_Again");
                game.Type("Input_Tel", "13811112222");
                game.Click("Btn_GetCode");
                // The code typed is whatever the server stored under smsCode after Btn_GetCode.
                game.Type("Input_Pwd", game.Server.Data["smsCode"].ToString());
                game.Click("Btn_Login");
                game.Click("Btn_Confirm");
                game.Click("Btn_ZiShi");
                game.Click("Btn_Continue");
                Assert.True(PlayerLoop.RunUntil(MainUIShown, 20), Player.Program.Screen());
                // After the model choice, neither ModelChoiceUI nor UpdateVersion may remain, and
                // the new user's IsTangShi setting must be true.
                Assert.Null(game.Screen<ModelChoiceUI>());
                Assert.Null(game.Screen<UpdateVersion>());
                lock (game.Server.Gate)
                {
                    GameServer.User user = game.Server.Users.Values.Single(u => u.PassPort == "13811112222");
                    Assert.True(user.Setting["IsTangShi"].GetValue<bool>());
                }
            }
        }

        [Fact]
        public void TvQrCodeSignsInWhenPhoneScansIt()
        {
            // Must run before the Game is created so the socket's continuations are not posted to
            // a context the test thread never pumps.
            NoSyncContext();
            using (Game game = new Game("dbtv"))
            {
                game.Click("Btn_Again");
                game.Click("Btn_SaoMa");
                SaoMaLogin tv = game.Screen<SaoMaLogin>();
                // The QR sprite appears only after the socket has answered, so the wait runs in
                // real time.
                Assert.True(RealTimeUntil(() => tv.m_QRCode.sprite != null));
                // 手机扫的是电视上的这张码
                Texture2D qr = tv.m_QRCode.sprite.texture;
                // ZXing reads the key back from the sprite's pixels, as a phone camera would.
                string key = new BarcodeReader().Decode(qr.GetPixels32(), qr.width, qr.height).Text;

                // 手机那边（另一个进程里的同一段代码）直接经服务器的 socket 发 postkey
                string token = Guid.NewGuid().ToString("N");
                lock (game.Server.Gate)
                {
                    game.Server.Users[2001].Token = token;
                }
                using (ClientWebSocket phone = Connect())
                {
                    Send(phone, "{\"Id\":\"\",\"Type\":\"postkey\",\"Data\":{\"Uid\":\"2001\",\"Token\":\"" + token + "\",\"Key\":\"" + key + "\"}}");
                    Assert.True(RealTimeUntil(MainUIShown), Player.Program.Screen());
                }
                Assert.Contains("朵朵", game.Screen<MainUI>().contentPane.GetChild("Text_AgeAndName").text);
                // After sign-in the QR canvas is hidden and Uid is saved as 2001.
                Assert.False(GlobalData.Instance.QRCodeCanvas.activeSelf);
                Assert.Equal("2001", PlayerPrefs.GetString("Uid"));
            }
        }

        [Fact]
        public void PhoneScanOfTvCodeSignsInTheTv()
        {
            // A unique temp name keeps runs from sharing one image; the finally block deletes it.
            string image = Path.Combine(Path.GetTempPath(), "start-qr-" + Guid.NewGuid().ToString("N") + ".png");
            NoSyncContext();
            try
            {
                using (Game game = new Game())
                using (ClientWebSocket tv = Connect())
                {
                    // 电视那边直接经服务器的 socket 要码；码图做成手机摄像头看到的画面
                    Send(tv, "{\"Id\":\"\",\"Type\":\"getimg\",\"Data\":\"\"}");
                    // The reply to getimg is read as the key issued for this connection.
                    string key = (string)JsonMapper.ToObject(Receive(tv))["Data"];
                    // 256 by 256 with a margin of 3 leaves a quiet zone around the code so the
                    // scanner can find it.
                    BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Width = 256, Height = 256, Margin = 3 } };
                    Texture2D texture = new Texture2D(256, 256);
                    texture.SetPixels32(writer.Write(key));
                    File.WriteAllBytes(image, texture.EncodeToPNG());
                    // WEBCAM_IMAGE makes the game's camera see this picture.
                    Environment.SetEnvironmentVariable("WEBCAM_IMAGE", image);

                    game.SignIn();
                    game.Click("Btn_SaoSao");
                    // Two seconds of game time let the scanner take frames before the real-time
                    // wait for a postkey request.
                    PlayerLoop.Run(2);
                    Assert.True(RealTimeUntil(() => { lock (game.Server.Gate) { return game.Server.Requests.Any(r => r.Body.Contains("postkey")); } }), string.Join("\n", PlayerLoop.Exceptions) + Player.Program.Screen());
                    // The TV socket then gets an Ewmlogin message carrying user 1001 and that
                    // user's current token.
                    JsonData login = JsonMapper.ToObject(Receive(tv));
                    Assert.Equal("Ewmlogin", (string)login["Type"]);
                    Assert.Equal("1001", (string)login["Data"]["Uid"]);
                    lock (game.Server.Gate)
                    {
                        Assert.Equal(game.Server.Users[1001].Token, (string)login["Data"]["Token"]);
                    }
                    // 扫到一次就不再扫：之后不再发 postkey
                    PlayerLoop.Run(3);
                    // The extra real-time sleep lets any late socket request land before the
                    // single-postkey check.
                    Thread.Sleep(500);
                    lock (game.Server.Gate)
                    {
                        Assert.Single(game.Server.Requests, r => r.Body.Contains("postkey"));
                    }
                }
            }
            finally
            {
                // Setting null removes the variable, so later tests start with no camera image.
                Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
                File.Delete(image);
            }
        }

        //没有摄像头的手机：扫一扫提示没有摄像头，关掉扫码画面后界面又能点
        [Fact]
        public void ScanOnAPhoneWithoutCameraSaysSoAndCloses()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_SaoSao");
                PlayerLoop.Run(1);
                Assert.Equal("该设备没有摄像头功能！", game.PopUp());
                Assert.Null(game.Screen<SaoMaLogin>());
                // The close button is a uGUI Button under QRCodeCanvas's first child, so its
                // onClick is invoked directly instead of through a FairyGUI click.
                GlobalData.Instance.QRCodeCanvas.transform.GetChild(0).Find("Btn_Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                PlayerLoop.Run(0.2f);
                Assert.False(GlobalData.Instance.QRCodeCanvas.activeSelf);
                // GRoot must be touchable again after closing, or the FairyGUI screens would
                // ignore input.
                Assert.True(GRoot.inst.touchable);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void RemoteKeysMoveFocusAndTypeOnLoginScreen()
        {
            using (Game game = new Game("dbtv"))
            {
                game.WaitFor("Btn_Again");
                // 不同意 → 提示；关提示的那次确定键不会再点到协议界面
                Key(KeyCode.DownArrow);
                Key(KeyCode.Return);
                Assert.Equal("不确定协议，将无法进入识字课程！", game.PopUp());
                Key(KeyCode.Return);
                Assert.Null(game.PopUp());
                // Up then Return accepts and opens LoginView.
                Key(KeyCode.UpArrow);
                Key(KeyCode.Return);

                LoginView login = game.Screen<LoginView>();
                // raycom is the focused control; focus starts on Btn_SaoMa, and Down moves it to
                // Input_Tel.
                Assert.Equal("Btn_SaoMa", login.raycom.name);
                Key(KeyCode.DownArrow);
                Key(KeyCode.Return);
                Assert.Equal("Input_Tel", login.raycom.name);
                Key(KeyCode.RightArrow);
                Assert.Equal("Btn_GetCode", login.raycom.name);
                Key(KeyCode.LeftArrow);
                // Return on Input_Tel opens the TVKey on-screen keyboard.
                Key(KeyCode.Return);

                // 屏幕键盘：上到数字行，输入 1、2，再到“确定”
                TVKey tvKey = game.Screen<TVKey>();
                Key(KeyCode.UpArrow);
                Key(KeyCode.Return);
                Key(KeyCode.RightArrow);
                Key(KeyCode.Return);
                // Three downs and seven rights lead from the digit row to Btn_Confirm on this
                // keyboard layout.
                foreach (KeyCode k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow })
                {
                    Key(k);
                }
                Assert.Equal("Btn_Confirm", tvKey.raycom.name);
                Key(KeyCode.Return);
                Assert.Null(game.Screen<TVKey>());
                // The two digits land in Input_Tel, and focus goes back to it once the keyboard
                // closes.
                Assert.Equal("12", GObject.FindTopmost("Input_Tel").text);
                Assert.Equal("Input_Tel", login.raycom.name);
            }
        }

        static ClientWebSocket Connect()
        {
            ClientWebSocket ws = new ClientWebSocket();
            // Wait(5000) returns false on timeout without throwing, so the socket is returned even
            // if still connecting.
            ws.ConnectAsync(new Uri(GlobalData.SocketServer), CancellationToken.None).Wait(5000);
            return ws;
        }

        static void Send(ClientWebSocket ws, string text)
        {
            // Each message goes out as one complete text frame.
            ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000);
        }

        static string Receive(ClientWebSocket ws)
        {
            // One receive call fills a 4096-byte buffer, so only replies that fit in one call come
            // back whole.
            byte[] buffer = new byte[4096];
            // The token cancels after 10 s, so a missing reply fails the test instead of hanging
            // it.
            WebSocketReceiveResult res = ws.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(10000).Token).Result;
            return Encoding.UTF8.GetString(buffer, 0, res.Count);
        }
    }
}
