/*
 * Buys the VIP membership. A click picks a product by index. The store takes payment, or the
 * server places the order when GlobalData.Platform is "oppo". The server's answer arrives on the
 * one shared loader and is read back in ShowResult under the request's key. Only Code 0 sets IsVIP
 * and VipEndTime.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using LitJson;

namespace dorronor
{
    /// <summary>
    /// 应用内购买（苹果商店；OPPO走服务器下单）。商店付款成功后把收据交给服务器验证，验证通过才开通VIP。
    /// </summary>
    public class PurchaseManager : MonoBehaviour
    {
        /// <summary>
        /// 商品，按VIPUI的序号
        /// </summary>
        public Products[] products = new Products[] { new Products { id = "com.dorronor.app.vip.year", productType = 1 } };
        WebRequestDownloadItem loader = new WebRequestDownloadItem();

        public void OnPurchaseClicked(int index)
        {
            // index follows the VIPUI order; an index past the end of products throws before any
            // payment starts.
            string pid = products[index].id;
            if (GlobalData.Platform == "oppo")
            {
                XmlCommand.OppoPay(pid, loader);
                loader.StartLoad(() => ShowResult("OppoPay"), null, true, false);
                return;
            }
            // Only a completed store purchase reaches the server, with its receipt; a failed or
            // cancelled one only shows a tip, and the reason is not shown.
            AppStore.Purchase(pid, receipt =>
            {
                XmlCommand.AppPay(pid, receipt, loader);
                loader.StartLoad(() => ShowResult("AppPay"), null, true, false);
            }, reason =>
            {
                GlobalData.Instance.popTip.Show("购买未完成！", PopType.POPTYPE_RIGTH_CLOSE);
            });
        }

        //服务器的验证结果：Code为0时开通VIP
        void ShowResult(string key)
        {
            // The answer is taken out of the loader's cache as it is read, so a later purchase is
            // not answered with this one.
            JsonData jd = JsonMapper.ToObject(loader.GetString(key, true));
            if (jd["Code"].ValueAsInt() == 0)
            {
                GlobalData.IsVIP = true;
                GlobalData.VipEndTime = jd["Data"]["VipEndTime"].ValueAsString();
                GlobalData.Instance.popTip.Show("开通成功，VIP到期时间：" + GlobalData.VipEndTime, PopType.POPTYPE_RIGTH_CLOSE);
            }
            else
            {
                GlobalData.Instance.popTip.Show(jd["Msg"].ValueAsString(), PopType.POPTYPE_RIGTH_CLOSE);
            }
        }
    }
}
