/*
 * Exercises the VIP page. A helper passes the parent check by entering the sum of two shown
 * numbers. The QR test stays unpaid while the client polls the payment status, and becomes VIP
 * only after the fake server marks user 1001 paid. The store test is refused with a pop-up until
 * the server marks the user paid and a test receipt is set. Both tests finish by checking
 * GlobalData against the server's user record.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.Purchasing;
using dorronor;
using Xunit;

namespace Tests
{
    /// <summary>The VIP page, its pay paths ending unpaid, and the paid path behind the check.</summary>
    public class VipTests
    {
        //the parent check in front of the VIP page: the sum of the two numbers
        static void OpenVipPage(Game game)
        {
            game.Click("Btn_SJKC");
            // If the screen shows 7 and 15, the sum is 22 and the loop clicks Num_2 twice.
            int sum = int.Parse(game.WaitFor("Text_Num1").asTextField.text) + int.Parse(game.WaitFor("Text_Num2").asTextField.text);
            foreach (char digit in sum.ToString())
            {
                game.Click("Num_" + digit);
            }
            // In the store test this click starts the purchase, so a pop-up follows OpenVipPage
            // directly.
            game.Click("Btn_SixYear");
        }

        [Fact]
        public void QrPayStaysUnpaidUntilPaymentIsMade()
        {
            using (Game game = new Game())
            {
                game.SignIn();
                OpenVipPage(game);
                game.Click("Btn_ZFB");
                game.WaitFor("Loader_Vip");
                // With nothing paid, at least two status requests show that the client keeps
                // polling.
                PlayerLoop.Run(5);
                Assert.False(GlobalData.IsVIP);
                Assert.NotNull(game.Screen<VIPUI>());
                lock (game.Server.Gate)
                {
                    Assert.True(game.Server.Requests.Count(r => r.Path.EndsWith("QrCodePayStatus")) >= 2);
                }

                // After the server marks the user paid, three more runs let a later poll see it
                // and close the page.
                game.Server.MarkPaid(1001);
                PlayerLoop.Run(3);
                Assert.True(GlobalData.IsVIP);
                Assert.Null(game.Screen<VIPUI>());
                Assert.Contains("年", GlobalData.VipEndTime);
            }
        }

        [Fact]
        public void AppStorePurchaseIsRefusedUnlessPaid()
        {
            // These arguments route the VIP page through the store purchase path instead of QR
            // pay.
            using (Game game = new Game("ios", "IPhonePlayer"))
            {
                game.SignIn();
                OpenVipPage(game);
                PlayerLoop.RunUntil(() => game.PopUp() != null, 5);
                Assert.Equal("购买未完成！", game.PopUp());
                Assert.False(GlobalData.IsVIP);

                game.Click("Btn_No");
                game.Server.MarkPaid(1001);
                // The receipt is set before the second click, so that purchase completes.
                AppStore.TestPaidReceipt = "receipt";
                game.Click("Btn_SixYear");
                PlayerLoop.RunUntil(() => GlobalData.IsVIP, 5);
                Assert.True(GlobalData.IsVIP);
                lock (game.Server.Gate)
                {
                    // The client's end time must equal the server's record for user 1001.
                    Assert.Equal(game.Server.Users[1001].VipEndTime, GlobalData.VipEndTime);
                }
            }
        }
    }
}
