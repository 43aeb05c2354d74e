/*
 * Drives a signed-in Game through clicks while advancing the PlayerLoop clock. One test opens the
 * ZP711 row. It checks that the title panel is lit first, then each line panel in turn. It then
 * checks that Btn_Play pauses the fourth AudioSource on AudioMananger and resumes it from the same
 * spot. The other test points MICROPHONE_SOUND at voice.wav, records and uploads a ZP601 piece,
 * then checks the server's stored work and the Btn_MyWork list. Voice finds the sound file from
 * this source file's folder, and Lit reads a named panel's visibility.
 */
using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>The happy square pieces with their timed lines, and a recording uploaded as a work.</summary>
    public class SquareTests
    {
        /// <summary>The microphone's sound file (MICROPHONE_SOUND) beside this file.</summary>
        internal static string Voice([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            // CallerFilePath fills here with this source file's compile-time path, so voice.wav is
            // found beside it whatever the working directory.
            return Path.Combine(Path.GetDirectoryName(here), "voice.wav");
        }

        static bool Lit(GComponent row, string panel)
        {
            GObject p = row.GetChild(panel);
            // A missing child counts as not lit instead of throwing, so a renamed panel fails the
            // assertion rather than crashing it.
            return p != null && p.visible;
        }

        [Fact]
        public void SongRevealsTitleThenEachLineOnTheClock()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                game.Click("Btn_LeYuan");
                // the row's cover is read from StreamingAssets/tangshi/pic
                GLoader cover = game.WaitFor("ZP711").asCom.GetChild("Loader_Img").asLoader;
                // The cover picture must load within 5 s before the row is opened.
                Assert.True(PlayerLoop.RunUntil(() => cover.texture != null, 5));
                game.Click("ZP711");
                game.WaitFor("List_Shi");
                ErGeUI erge = game.Screen<ErGeUI>();
                GList title = erge.contentPane.GetChild("List_Title").asList;
                GList lines = erge.contentPane.GetChild("List_Shi").asList;
                // interval "2|3|3": the title for 2 s, then each line for 3 s
                Assert.True(Lit(title.GetChildAt(0).asCom, "Panel_Zi"));
                Assert.False(Lit(lines.GetChildAt(0).asCom, "Panel_Line"));
                PlayerLoop.Run(2.2f);
                Assert.False(Lit(title.GetChildAt(0).asCom, "Panel_Zi"));
                Assert.True(Lit(lines.GetChildAt(0).asCom, "Panel_Line"));
                Assert.False(Lit(lines.GetChildAt(1).asCom, "Panel_Line"));
                PlayerLoop.Run(3f);
                Assert.False(Lit(lines.GetChildAt(0).asCom, "Panel_Line"));
                Assert.True(Lit(lines.GetChildAt(1).asCom, "Panel_Line"));
                // paused and played again, the song goes on from where it stopped
                AudioSource reading = GameObject.Find("AudioMananger").GetComponents<AudioSource>()[3];
                game.Click("Btn_Play");
                Assert.False(reading.isPlaying);
                float at = reading.time;
                game.Click("Btn_Play");
                Assert.True(reading.isPlaying);
                // The resumed position may lie up to half a second past the paused one; a restart
                // from zero would fall below at, which is past 5 s.
                Assert.InRange(reading.time, at, at + 0.5f);
                Assert.Empty(PlayerLoop.Exceptions);
            }
        }

        [Fact]
        public void RhymeRecordingIsUploadedAsARhymeWorkAndListed()
        {
            // The old value is kept so the finally block can restore it for later tests.
            string before = Environment.GetEnvironmentVariable("MICROPHONE_SOUND");
            Environment.SetEnvironmentVariable("MICROPHONE_SOUND", Voice());
            try
            {
                using (Game game = new Game())
                {
                    game.SignIn();
                    game.Click("Btn_LeYuan");
                    game.Click("Btn_TongYao");
                    game.Click("ZP601");
                    game.Click("Btn_Try");
                    game.Click("Btn_Record");
                    // 2.5 s of game time is recorded between Btn_Record and Btn_Stop.
                    PlayerLoop.Run(2.5f);
                    game.Click("Btn_Stop");
                    game.Click("Btn_Upload");
                    // The current pop-up text is the failure message, so an unexpected pop-up
                    // shows in the test output.
                    Assert.True(PlayerLoop.RunUntil(() => game.PopUp() == "作品上传成功！", 10), game.PopUp());
                    // The server is read under Gate because it serves requests on other threads.
                    // Single fails if user 1001 has no work or more than one.
                    lock (game.Server.Gate)
                    {
                        GameServer.Work w = game.Server.Works.Single(x => x.UserId == 1001);
                        Assert.Equal(601, w.ZuId);
                        Assert.Equal(1, w.Type);
                        // The uploaded bytes are looked up by FileUrl's path and must begin with a
                        // WAV file's RIFF tag.
                        Assert.StartsWith("RIFF", System.Text.Encoding.ASCII.GetString(game.Server.Uploads[new Uri(w.FileUrl).AbsolutePath], 0, 4));
                    }
                    game.Click("Btn_Yes");
                    game.Click("Btn_MyWork");
                    Assert.Equal("小星星", game.WaitFor("ZP0").asCom.GetChild("Text_ShiName").text);
                    Assert.Equal("1", game.Screen<MyTongYaoWork>().contentPane.GetChild("Text_ZPCount").text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("MICROPHONE_SOUND", before);
            }
        }
    }
}
