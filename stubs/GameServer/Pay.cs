// Stands in for the payment host: every pay call answers unpaid, in the shape the client reads as a failure.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void RegisterPay()
        {
            // App 支付下单：订单交给手机上的支付应用或电视商店，在那里付款不会完成；订单一直未支付
            Route("/Alipay/AppPay", r => Ok("app_id=stand-in&out_trade_no=ZFB" + r.User.Id + "_" + NewId() + "&subject=VIP", "未支付"));
            Route("/WeChatPay/AppPay", r => Ok(new JsonObject { ["prepayid"] = "WX" + r.User.Id + "_" + NewId(), ["noncestr"] = NewId().ToString() }, "未支付"));
            Route("/HuaWei/AppPay", r =>
            {
                JsonObject order = new JsonObject { ["productName"] = "VIP会员", ["productDesc"] = "VIP会员", ["applicationID"] = "0", ["requestId"] = "HW" + r.User.Id + "_" + NewId() };
                foreach (string k in new[] { "amount", "merchantId", "serviceCatalog", "merchantName", "url", "currency", "country", "urlVer", "extReserved", "sign" }) order[k] = "";
                order["sdkChannel"] = 0;
                return Ok(order, "未支付");
            });
            foreach (string p in new[] { "/XiaoMi/AppPay", "/OPPO/AppPay" })
            {
                Route(p, r => Fail(1, "支付未完成，请稍后再试！"));
            }
            // 当贝：客户端不看 Code，直接用订单字段调起支付（支付在原生端失败）；订单状态为未支付
            Route("/DangBei/AppPay", r => Ok(new JsonObject
            {
                ["pid"] = r.Str("pid"),
                ["pname"] = "VIP会员",
                ["Total_fee"] = 0.0,
                ["pdesc"] = "VIP会员",
                ["order"] = "DB" + r.User.Id + "_" + NewId(),
                ["extra"] = r.User.Id.ToString(),
            }, "未支付"));
            // 苹果收据：只有测试调用 MarkPaid 付过款的用户验证通过；华为确认：未付费
            Route("/Apple/AppPay", r => r.User.IsVIP ? Ok(new JsonObject { ["VipEndTime"] = r.User.VipEndTime }, "已支付") : Fail(1, "支付未完成！"));
            Route("/HuaWei/ConfirmPurchase", r => Fail(1, "支付未完成！"));
            // 二维码支付状态：1 为已付（只有测试调用 MarkPaid 后才会是 1）
            Route("/Alipay/QrCodePayStatus", r => Ok(r.User.IsVIP ? 1 : 0, r.User.IsVIP ? "已支付" : "未支付"));
        }
    }
}
