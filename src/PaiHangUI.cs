/*
 * Shows the ranking list for unit id. Start queues GetRankingList together with the UI package
 * load, then ShowUI parses the response and fills List_PaiHang with one row per entry, in array
 * order. Each row shows a rank, a nickname, an age worked out from Birthday, YTime and AddTime.
 * Closing the screen shows the ReserveStartUI screen again.
 */
using System;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace dorronor
{
	public class PaiHangUI : FGUI
	{
		public void Start()
		{
			if (this.IsWeb)
			{
				this.loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "paihangui.unity3d", "", false, "", "");
				XmlCommand.GetRankingList(this.id, this.loader);
				this.loader.StartLoad(delegate
				{
					this.AddGuiResByStream(this.loader.GetAssetBundle(GlobalData.WebServer + "paihangui.unity3d", false));
					this.ShowUI();
				}, delegate
				{
					this.Dispose(false);
				}, true, false);
				return;
			}
			this.AddGuiResByLocal("paihangui");
			XmlCommand.GetRankingList(this.id, this.loader);
			this.loader.StartLoad(this.ShowUI, delegate
			{
				this.Dispose(false);
			}, true, false);
		}

		private void ShowUI()
		{
			this.AddGuiToScreen("PaiHangBang", "PaiHangBang");
			this.List_PaiHang = this.contentPane.GetChild("List_PaiHang").asList;
			this.contentPane.GetChild("Btn_Return").onClick.Add(this.OnClick);
			this.contentPane.GetChild("Text_Tip").asTextField.text = "第" + this.id + "单元";
			this.jd = JsonMapper.ToObject(this.loader.GetString("GetRankingList", true));
			this.List_PaiHang.RemoveChildrenToPool();
			// The rank is the entry's position in the Data array plus one, so the order comes from
			// the response.
			for (int i = 0; i < this.jd["Data"].Count; i++)
			{
				GComponent item = this.List_PaiHang.AddItemFromPool().asCom;
				item.GetChild("Text_Level").asTextField.text = (i + 1).ToString();
				item.GetChild("Text_Name").asTextField.text = this.jd["Data"].ValueAsArray()[i]["NickName"].ValueAsString();
				// Entries without a Birthday show an age of 1.
				int age = 1;
				if (this.jd["Data"].ValueAsArray()[i]["Birthday"] != null)
				{
					// Birthday is cut at the first space and then split on '-' into year, month
					// and day.
					int year = int.Parse(this.jd["Data"].ValueAsArray()[i]["Birthday"].ValueAsString().Split(new char[]
					{
						' '
					})[0].Split(new char[]
					{
						'-'
					})[0]);
					int month = int.Parse(this.jd["Data"].ValueAsArray()[i]["Birthday"].ValueAsString().Split(new char[]
					{
						' '
					})[0].Split(new char[]
					{
						'-'
					})[1]);
					int day = int.Parse(this.jd["Data"].ValueAsArray()[i]["Birthday"].ValueAsString().Split(new char[]
					{
						' '
					})[0].Split(new char[]
					{
						'-'
					})[2]);
					DateTime now = DateTime.Now;
					age = now.Year - year;
					// One year is taken off while this year's birthday is still ahead: a year
					// difference of 9 in month 3 with a birth month of 6 gives 8. Results below 1
					// become 0.
					if (now.Month < month || (now.Month == month && now.Day < day))
					{
						age--;
					}
					if (age <= 0)
					{
						age = 0;
					}
				}
				item.GetChild("Text_Age").asTextField.text = age + "岁";
				item.GetChild("Text_Time").asTextField.text = this.jd["Data"].ValueAsArray()[i]["YTime"] + "秒";
				item.GetChild("Text_AddTime").asTextField.text = this.jd["Data"].ValueAsArray()[i]["AddTime"].ValueAsString();
			}
			this.AddFarme(this.contentPane.GetChild("Btn_Return"), false, 0f, 0f);
		}

		private void OnClick(EventContext e)
		{
			string name = (e.sender as GObject).name;
			Debug.Log(name);
			if (name == "Btn_Return")
			{
				this.Dispose(false);
			}
		}

		public override void Update()
		{
			base.Update();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// A ReserveStartUI must be present on GlobalData.Instance; its frames and pane are
			// shown again.
			GlobalData.Instance.GetComponent<ReserveStartUI>().ShowAllFarme();
			GlobalData.Instance.GetComponent<ReserveStartUI>().contentPane.visible = true;
		}

		/// <summary>
		/// Unit number passed to GetRankingList and shown in Text_Tip.
		/// </summary>
		public int id;

		private GList List_PaiHang;

		private JsonData jd;
	}
}
