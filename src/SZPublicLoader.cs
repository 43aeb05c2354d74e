/*
 * Queues and starts downloads for several learning and game screens, each on its own static
 * WebRequestDownloadItem, so every instance of the class shares the same loaders and counters.
 * Each XxxLoad method calls Init on its loader, queues audio, images and, when IsWeb is set, asset
 * bundles whose URLs and keys come from GlobalData.LoadZuId or GlobalData.LearnJson, then calls
 * StartLoad; its failure callback calls Init again. The matching XxxLoadAdd subscribes a handler
 * to that loader's OnLoadDownEvent, which adds the screen's component to GlobalData.Instance's
 * game object, calls ShowUI and unsubscribes itself. StopAllPublicLoad calls Init on all of the
 * loaders at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using FairyGUI;
using System;


namespace dorronor
{
	public class SZPublicLoader:FGUI
	{
		/// <summary>
		/// Character ids from the latest setup or game load; each of those methods overwrites it,
		/// so it only reflects the most recent call on this instance.
		/// </summary>
		private string[] ziIdArray;
		/// <summary>
		/// Feedback clip names; each is appended to gameSound for the URL and used unchanged as the
		/// load key.
		/// </summary>
		private List<string> m_RightMP3 = new List<string> { "right11.mp3", "right12.mp3", "right13.mp3" };
		private List<string> m_WrongMP3 = new List<string> { "wrong10.mp3", "wrong11.mp3", "wrong12.mp3" };
		/// <summary>
		/// Base URL for the feedback clips and the per-platform game bundles.
		/// </summary>
		private string gameSound = GlobalData.LibRemote + "ziciju/zi/game/";
		public static WebRequestDownloadItem chengyuLearnLoad = new WebRequestDownloadItem();
		public static WebRequestDownloadItem storyLearn1Load = new WebRequestDownloadItem();
		public static WebRequestDownloadItem learnSetup1Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem learnSetup2Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem learnSetup3Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem Game0Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem Game1Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem Game2Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem TangShiListLoader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem TangShiTempLoader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem TangShiLoader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem WrongGame0Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem WrongGame1Loader = new WebRequestDownloadItem();
		public static WebRequestDownloadItem TSLearnLoader = new WebRequestDownloadItem();
		/// <summary>
		/// Set by the game loads and copied into each game's num field by the matching Remove
		/// handler.
		/// </summary>
		public static int game0Num;
		public static int game1Num;
		public static int game2Num;
		public static int wrongGame0Num;
		public static int wrongGame1Num;
		public static int tangshizuid;
		public static JsonData tangshiJd;

        /// <summary>
        /// Calls Init on all fourteen static loaders, the same reset each load method does before
        /// queueing.
        /// </summary>
        public static void StopAllPublicLoad()
        {
			chengyuLearnLoad.Init();
			storyLearn1Load.Init();
			learnSetup1Loader.Init();
			learnSetup2Loader.Init();
			learnSetup3Loader.Init();
			Game0Loader.Init();
			Game1Loader.Init();
			Game2Loader.Init();
			TangShiListLoader.Init();
			TangShiTempLoader.Init();
			TangShiLoader.Init();
			WrongGame0Loader.Init();
			WrongGame1Loader.Init();
			TSLearnLoader.Init();
		}

		/// <summary>
		/// Runs in two stages on one loader: the first StartLoad fetches the list queued by
		/// XmlCommand.GetChengyuList, and its callback queues the media and starts the loader a
		/// second time.
		/// </summary>
		public void ChengYuLearnLoad(Action ac=null)
        {
			chengyuLearnLoad.Init();
			XmlCommand.GetChengyuList(0,chengyuLearnLoad);
			chengyuLearnLoad.StartLoad(delegate ()
            {
				// The entry is picked by LoadZuId minus 91, so LoadZuId 93 reads element 2 and its
				// Mp3Num; a LoadZuId of 90 or less gives a negative index.
				int num = JsonMapper.ToObject(loader.GetString("GetChengyuList", true)) ["Data"].ValueAsArray()[GlobalData.LoadZuId-90-1]["Mp3Num"].ValueAsInt();
				ChengYuLearnUI.maxcount = num;
				// With Mp3Num 3 and LoadZuId 93 this queues 3_1 to 3_3 as both mp3 and png, keyed
				// chengyuMp33_1 and chengyuImg33_1 and so on; a count of 0 queues no media.
				for (int i = 1; i <= num; i++)
                {
					chengyuLearnLoad.AddList(LoadFileType.Audio, GlobalData.LibRemote + "chengyu/mp3/" + (GlobalData.LoadZuId-90) + "_" + i + ".mp3", "chengyuMp3" + (GlobalData.LoadZuId - 90) + "_" + i);
					chengyuLearnLoad.AddList(LoadFileType.Images, GlobalData.LibRemote + "chengyu/pic/" + (GlobalData.LoadZuId - 90) + "_" + i + ".png", "chengyuImg" + (GlobalData.LoadZuId - 90) + "_" + i);
				}

				if(IsWeb)
                {
					chengyuLearnLoad.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "chengyulearnui.unity3d");
					chengyuLearnLoad.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game0turn.unity3d");
				}

				// The game0turn package is registered with FairyGUI before ac runs, so ac can
				// build components from it; a failure in this second stage also resets the loader.
				chengyuLearnLoad.StartLoad(delegate () {
					if (IsWeb)
					{
						UIPackage.AddPackage(chengyuLearnLoad.GetAssetBundle(GlobalData.WebServer + "game0turn.unity3d"));
					}
					if (ac != null)
					{
						ac();
					}
				}, delegate () {
					chengyuLearnLoad.Init();
				});
			}, delegate () {
				chengyuLearnLoad.Init();
			});
        }

        /// <summary>
        /// Each call adds one more subscription; two calls before the event fires add two
        /// components, because each handler removes only one copy of itself.
        /// </summary>
        public void ChengYuLearnLoadAdd()
		{
			chengyuLearnLoad.OnLoadDownEvent += ChengYuLearnLoadRemove;
		}

        /// <summary>
        /// Unsubscribes after showing the screen, so one subscription opens one ChengYuLearnUI.
        /// </summary>
        private void ChengYuLearnLoadRemove()
        {
			GlobalData.Instance.gameObject.AddComponent<ChengYuLearnUI>().ShowUI();
			chengyuLearnLoad.OnLoadDownEvent -= ChengYuLearnLoadRemove;
		}

		public void StoryLearn1Load(Action ac = null)
		{
			storyLearn1Load.Init();
			// Splits LoadZuId into a set of five and a position within it: LoadZuId 13 gives
			// Ceil(2.6) = 3 and position 13 - 2*5 = 3, so the clips are 3_3begin.mp3 and
			// 3_3end.mp3.
			storyLearn1Load.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f)-1) *5) + "begin.mp3");
			storyLearn1Load.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "end.mp3");

			// Queues parts 1 to 5 as mp3 and png, keyed like storyMp33_3_1 and storyImg33_3_1 for
			// LoadZuId 13; the begin and end clips get no explicit key.
			for (int i = 1; i < 6; i++)
			{
				storyLearn1Load.AddList(LoadFileType.Audio, GlobalData.LibRemote + "gushi/mp3/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i + ".mp3", "storyMp3" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i);
				storyLearn1Load.AddList(LoadFileType.Images, GlobalData.LibRemote + "gushi/pic/" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i + ".png", "storyImg" + Mathf.Ceil(GlobalData.LoadZuId / 5f) + "_" + (GlobalData.LoadZuId - (Mathf.Ceil(GlobalData.LoadZuId / 5f) - 1) * 5) + "_" + i);
			}

			if (IsWeb)
			{
				storyLearn1Load.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "storylearnui.unity3d");
				storyLearn1Load.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game0turn.unity3d");
			}

			// Registers game0turn with FairyGUI before ac runs, as in ChengYuLearnLoad.
			storyLearn1Load.StartLoad(delegate () {
				if (IsWeb)
				{
					UIPackage.AddPackage(storyLearn1Load.GetAssetBundle(GlobalData.WebServer + "game0turn.unity3d"));
				}
				if (ac != null)
				{
					ac();
				}
			}, delegate () {
				storyLearn1Load.Init();
			});
		}

		public void StoryLearn1LoadAdd()
		{
			storyLearn1Load.OnLoadDownEvent += StoryLearn1LoadRemove;
		}

		private void StoryLearn1LoadRemove()
		{
			GlobalData.Instance.gameObject.AddComponent<StoryLearnUI>().ShowUI();
			storyLearn1Load.OnLoadDownEvent -= StoryLearn1LoadRemove;
		}

		/// <summary>
		/// Reads WordId as a '|' list such as "12|34"; each entry must parse as an int, and an
		/// empty string splits into one empty entry that makes int.Parse throw before anything is
		/// started.
		/// </summary>
		public void LearnSetup1Load(Action ac=null)
		{
			learnSetup1Loader.Init();
			ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');

			if (IsWeb)
			{
				learnSetup1Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d");
			}

			for (int i = 0; i < ziIdArray.Length; i++)
			{
				int ziid = int.Parse(ziIdArray[i]);
				// Three clips per id from GlobalData.Zi with kinds 1, 2 and 3, keyed ZI12, ci12
				// and ju12 for id 12.
				learnSetup1Loader.AddList(LoadFileType.Audio, GlobalData.Zi(ziid, 1), "ZI" + ziid);
				learnSetup1Loader.AddList(LoadFileType.Audio, GlobalData.Zi(ziid, 2), "ci" + ziid);
				learnSetup1Loader.AddList(LoadFileType.Audio, GlobalData.Zi(ziid, 3), "ju" + ziid);
			}

			// Re-reads and re-splits WordId on every pass; each card image is keyed by the raw id
			// plus ".png", such as 12.png.
			for (int j = 0; j < GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length; j++)
            {
				learnSetup1Loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "ziciju/zi/card/" + GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png", GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png");
			}

			learnSetup1Loader.StartLoad(delegate ()
            {
				if (ac != null)
				{
					ac();
				}
			}, delegate ()
            {
				learnSetup1Loader.Init();
			});
		}

		public void LearnSetup1LoadAdd()
		{
			learnSetup1Loader.OnLoadDownEvent += LearnSetup1LoadRemove;
		}

		private void LearnSetup1LoadRemove()
		{
			GlobalData.Instance.gameObject.AddComponent<LearnSetup1>().ShowUI();
			learnSetup1Loader.OnLoadDownEvent -= LearnSetup1LoadRemove;
		}

		/// <summary>
		/// Clips come from PeichenziId while card images still come from WordId, so the two lists
		/// may differ in length; the feedback clips are also queued.
		/// </summary>
		public void LearnSetup2Load(Action ac = null)
		{
			learnSetup2Loader.Init();
			ziIdArray = GlobalData.LearnJson["Data"]["PeichenziId"].ValueAsString().Split('|');

			if (IsWeb)
			{
				learnSetup2Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d");
			}

			for (int i = 0; i < ziIdArray.Length; i++)
			{
				// Keys use the raw string entry, so "ZI" + "12" matches the ZI12 key that
				// LearnSetup1Load builds from the parsed int.
				learnSetup2Loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i]);
			}

			for (int j = 0; j < GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|').Length; j++)
			{
				learnSetup2Loader.AddList(LoadFileType.Images, GlobalData.LibRemote + "ziciju/zi/card/" + GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png", GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|')[j] + ".png");
			}

            foreach (string ms in m_RightMP3)
            {
				learnSetup2Loader.AddList(LoadFileType.Audio, gameSound + ms, ms);
			}
			foreach (string ws in m_WrongMP3)
			{
				learnSetup2Loader.AddList(LoadFileType.Audio, gameSound + ws, ws);
			}

			learnSetup2Loader.StartLoad(delegate ()
			{
				if (ac != null)
                {
					ac();
                }
			}, delegate ()
			{
				learnSetup2Loader.Init();
			});
		}

		public void LearnSetup2LoadAdd()
		{
			learnSetup2Loader.OnLoadDownEvent += LearnSetup2LoadRemove;
		}

		private void LearnSetup2LoadRemove()
		{
			GlobalData.Instance.gameObject.AddComponent<LearnSetup2>().ShowUI();
			learnSetup2Loader.OnLoadDownEvent -= LearnSetup2LoadRemove;
		}

		/// <summary>
		/// On web builds the learntsturn bundle is queued and registered as a FairyGUI package
		/// before ac runs.
		/// </summary>
		public void LearnSetup3Load(Action ac = null)
        {
			learnSetup3Loader.Init();
			ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');

			if (IsWeb)
			{
				learnSetup3Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learnsetup.unity3d");
				learnSetup3Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "learntsturn.unity3d");
			}

			// Zipingyinc is grouped by '$' and then by '|': "ma|ba$ni" queues GlobalData.PinYin of
			// ma, ba and ni, each keyed by the syllable itself.
			for (int i=0;i< GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$').Length;i++)
            {
				string zpyz = GlobalData.LearnJson["Data"]["Zipingyinc"].ValueAsString().Split('$')[i];
				for (int j=0;j<zpyz.Split('|').Length;j++)
                {
					learnSetup3Loader.AddList(LoadFileType.Audio, GlobalData.PinYin(zpyz.Split('|')[j]), zpyz.Split('|')[j]);
				}
            }
			for (int i = 0; i < ziIdArray.Length; i++)
			{
				learnSetup3Loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i]);
			}

			learnSetup3Loader.StartLoad(delegate ()
			{
				if (IsWeb)
				{
					UIPackage.AddPackage(learnSetup3Loader.GetAssetBundle(GlobalData.WebServer + "learntsturn.unity3d"));
				}
				if (ac != null)
				{
					ac();
				}
			}, delegate ()
			{
				learnSetup3Loader.Init();
			});
		}

		public void LearnSetup3LoadAdd()
		{
			learnSetup3Loader.OnLoadDownEvent += LearnSetup3LoadRemove;
		}

		private void LearnSetup3LoadRemove()
		{
			GlobalData.Instance.gameObject.AddComponent<LearnSetup3>().ShowUI();
			learnSetup3Loader.OnLoadDownEvent -= LearnSetup3LoadRemove;
		}

		/// <summary>
		/// Picks the first game bundle for the current day and platform, plus the word clips and
		/// feedback sounds; unlike the learn loads it takes no callback, so the screen opens only
		/// through Game0LoadAdd.
		/// </summary>
		public void Game0Load()
		{
			Game0Loader.Init();
			ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
			// UnityEngine.Random.Range with equal int bounds returns that bound, so game0Num is 1.
			game0Num = UnityEngine.Random.Range(1, 1);
			int learnDay = 1;
			// In review the day is LoadZuId; otherwise ZuId from LearnJson, with 501 to 590
			// shifted down by 320 (505 gives 185) and 901 or more shifted down by 630 (905 gives
			// 275).
			if (GlobalData.IsReview)
				learnDay = GlobalData.LoadZuId;
			else
			{
				learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
				if (learnDay >= 501 && learnDay <= 590)
					learnDay -= 320;
				else if (learnDay >= 901)
					learnDay -= 630;
			}
			// A non-zero TestLearnay replaces whichever day was chosen.
			if (GlobalData.TestLearnay != 0)
				learnDay = GlobalData.TestLearnay;
			// The game bundles use the same five-per-set naming as the stories. For example, learnDay
			// 13 gives r=3 and position 3, so the file is learngame3_3_1.unity3d. The final _1, _2
			// or _3 selects the game.
			int r = (int)Mathf.Ceil(learnDay / 5f);
			// Windows editor and player take the Android bundle, Android takes the Web bundle when
			// IsWeb is set, iPhone and the macOS editor take the Ios bundle, and WebGL takes the
			// Web bundle; any other platform queues no game bundle.
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				if (IsWeb)
				{
					Game0Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game1turn.unity3d");
				}
				// The key drops the learngame prefix, so the bundle for day 13 is stored as
				// 3_3_1.unity3d.
				Game0Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d");
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				if (IsWeb)
				{
					Game0Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) +"_1.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d");
				}
				else
				{
					Game0Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) +"_1.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d");
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				Game0Loader.AddList(LoadFileType.AssetBundles, gameSound+ "Ios/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d");
			}
			else if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				Game0Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_1.unity3d");
				Game0Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game1turn.unity3d");
			}

			for (int i = 0; i < ziIdArray.Length; i++)
			{
				Game0Loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i]);
			}

			foreach (string ms in m_RightMP3)
			{
				Game0Loader.AddList(LoadFileType.Audio, gameSound + ms, ms);
			}
			foreach (string ws in m_WrongMP3)
			{
				Game0Loader.AddList(LoadFileType.Audio, gameSound + ws, ws);
			}

			// On web builds the game1turn package is registered with FairyGUI when loading
			// completes; a failure resets the loader.
			Game0Loader.StartLoad(delegate ()
			{
				if (IsWeb)
				{
					UIPackage.AddPackage(Game0Loader.GetAssetBundle(GlobalData.WebServer + "game1turn.unity3d"));
				}
			}, delegate ()
			{
				Game0Loader.Init();
			});
		}

		public void Game0LoadAdd()
		{
			Game0Loader.OnLoadDownEvent += Game0LoadRemove;
		}

		/// <summary>
		/// Hands the same static loader to Game0 through SetLoader before ShowUI, so the game reads
		/// the downloaded items from it by key.
		/// </summary>
		private void Game0LoadRemove()
		{
			Game0 game0 = GlobalData.Instance.gameObject.AddComponent<Game0>();
			game0.SetLoader(Game0Loader);
			game0.num = game0Num;
			game0.ShowUI();
			Game0Loader.OnLoadDownEvent -= Game0LoadRemove;
		}

		/// <summary>
		/// Refills ziIdArray from WordId before queueing Game1's character clips.
		/// </summary>
		public void Game1Load()
		{
			Game1Loader.Init();
			ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
			game1Num = UnityEngine.Random.Range(1, 1);
			int learnDay =1;

			if (GlobalData.IsReview)
				learnDay = GlobalData.LoadZuId;
			else
			{
				learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
				if (learnDay >= 501 && learnDay <= 590)
					learnDay -= 320;
				else if (learnDay >= 901)
					learnDay -= 630;
			}
			if (GlobalData.TestLearnay != 0)
				learnDay = GlobalData.TestLearnay;

			int r = (int)Mathf.Ceil(learnDay / 5f);
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				if (IsWeb)
				{
					Game1Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game2turn.unity3d");
				}
				Game1Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d");
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				if (IsWeb)
				{
					Game1Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d");
				}
				else
				{
					Game1Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d");
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				Game1Loader.AddList(LoadFileType.AssetBundles, gameSound + "Ios/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d");
			}
			else if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				Game1Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_2.unity3d");
				Game1Loader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "game2turn.unity3d");
			}

			for (int i = 0; i < ziIdArray.Length; i++)
			{
				Game1Loader.AddList(LoadFileType.Audio, GlobalData.Zi(int.Parse(ziIdArray[i]), 1), "ZI" + ziIdArray[i]);
			}

			foreach (string ms in m_RightMP3)
			{
				Game1Loader.AddList(LoadFileType.Audio, gameSound + ms, ms);
			}
			foreach (string ws in m_WrongMP3)
			{
				Game1Loader.AddList(LoadFileType.Audio, gameSound + ws, ws);
			}

			Game1Loader.StartLoad(delegate ()
			{
				if (IsWeb)
				{
					UIPackage.AddPackage(Game1Loader.GetAssetBundle(GlobalData.WebServer + "game2turn.unity3d"));
				}
			}, delegate ()
			{
				Game1Loader.Init();
			});
		}

		public void Game1LoadAdd()
		{
			Game1Loader.OnLoadDownEvent += Game1LoadRemove;
		}

		private void Game1LoadRemove()
		{
			Game1 game1 = GlobalData.Instance.gameObject.AddComponent<Game1>();
			game1.SetLoader(Game1Loader);
			game1.num = game1Num;
			game1.ShowUI();
			Game1Loader.OnLoadDownEvent -= Game1LoadRemove;
		}

		/// <summary>
		/// Same day and platform selection with suffix _3; no turn package is queued or registered
		/// here, and Windows adds no extra web bundle.
		/// </summary>
		public void Game2Load()
		{
			Game2Loader.Init();
			// Writes game1Num, the value Game2LoadRemove later passes to game2.num.
			game1Num = UnityEngine.Random.Range(1, 1);
			int learnDay = 1;
			if (GlobalData.IsReview)
				learnDay = GlobalData.LoadZuId;
			else
			{
				learnDay = GlobalData.LearnJson["Data"]["ZuId"].ValueAsInt();
				if (learnDay >= 501 && learnDay <= 590)
					learnDay -= 320;
				else if (learnDay >= 901)
					learnDay -= 630;
			}
			if (GlobalData.TestLearnay != 0)
				learnDay = GlobalData.TestLearnay;
			int r= (int)Mathf.Ceil(learnDay / 5f);
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				Game2Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d");
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				if (IsWeb)
				{
					Game2Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d");
				}
				else
				{
					Game2Loader.AddList(LoadFileType.AssetBundles, gameSound + "Android/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d");
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				Game2Loader.AddList(LoadFileType.AssetBundles, gameSound + "Ios/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d");
			}
			else if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				Game2Loader.AddList(LoadFileType.AssetBundles, gameSound + "Web/learngame" + r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d", r + "_" + (learnDay - 5 * (r - 1)) + "_3.unity3d");
			}

			// Game2 needs only the ci clips (GlobalData.Zi kind 2), keyed like ci12, plus the
			// feedback sounds.
			ziIdArray = GlobalData.LearnJson["Data"]["WordId"].ValueAsString().Split('|');
			for (int i = 0; i < ziIdArray.Length; i++)
			{
				int ziid = int.Parse(ziIdArray[i]);
				Game2Loader.AddList(LoadFileType.Audio, GlobalData.Zi(ziid, 2), "ci" + ziid);
			}

			foreach (string ms in m_RightMP3)
			{
				Game2Loader.AddList(LoadFileType.Audio, gameSound + ms, ms);
			}
			foreach (string ws in m_WrongMP3)
			{
				Game2Loader.AddList(LoadFileType.Audio, gameSound + ws, ws);
			}

			// The completion callback calls Init on the loader and no failure callback is passed.
			Game2Loader.StartLoad(delegate ()
			{
				Game2Loader.Init();
			}, null);
		}

		public void Game2LoadAdd()
		{
			Game2Loader.OnLoadDownEvent += Game2LoadRemove;
		}

		/// <summary>
		/// Passes the loader to Game2 and sets its num before ShowUI, then unsubscribes so the
		/// screen opens once per subscription.
		/// </summary>
		private void Game2LoadRemove()
		{
			Game2 game2 = GlobalData.Instance.gameObject.AddComponent<Game2>();
			game2.SetLoader(Game2Loader);
			game2.num = game1Num;
			game2.ShowUI();
			Game2Loader.OnLoadDownEvent -= Game2LoadRemove;
		}

		/// <summary>
		/// Two stages like ChengYuLearnLoad: the first StartLoad fetches the record queued by
		/// XmlCommand.GetZuWordInfo for LoadZuId, and its callback parses it, queues the media and
		/// restarts the same loader.
		/// </summary>
		public void TSLearnLoad(Action ac = null)
        {
			TSLearnLoader.Init();
			XmlCommand.GetZuWordInfo(GlobalData.LoadZuId, TSLearnLoader);
			TSLearnLoader.StartLoad(delegate () {
				JsonData jd = JsonMapper.ToObject(TSLearnLoader.GetString("GetZuWordInfo", true));
				// The parsed record is stored in the static TSLearnUI.jd, so the screen reads the
				// same data the media list was built from.
				TSLearnUI.jd = jd;
				// For ZuId 7 this queues 7_bt.mp3, the picture 7.png under the key 7_bt.png, and
				// 7_zz.mp3.
				TSLearnLoader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_bt.mp3", jd["Data"]["ZuId"] + "_bt.mp3");
				TSLearnLoader.AddList(LoadFileType.Images, GlobalData.LibRemote + "tangshi/pic/" + jd["Data"]["ZuId"] + ".png", jd["Data"]["ZuId"] + "_bt.png");
				TSLearnLoader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_zz.mp3", jd["Data"]["ZuId"] + "_zz.mp3");
				// One numbered clip per '$' segment of ju1: four segments queue 7_1.mp3 to
				// 7_4.mp3.
				for (int i = 0; i < jd["Data"]["ju1"].ValueAsString().Split('$').Length; i++)
				{
					TSLearnLoader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "tangshi/mp3/" + jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3", jd["Data"]["ZuId"] + "_" + (i + 1) + ".mp3");
				}
				for (int i = 0; i < jd["Data"]["WordId"].ValueAsString().Split('|').Length; i++)
				{
					// Character clips are keyed with "Zi" plus the id, which is a different key
					// from the "ZI" prefix the other loads use.
					TSLearnLoader.AddList(LoadFileType.Audio, GlobalData.LibRemote + "ziciju/zi/mp3/" + jd["Data"]["WordId"].ValueAsString().Split('|')[i] + ".mp3", "Zi" + jd["Data"]["WordId"].ValueAsString().Split('|')[i]);
				}

				if (IsWeb)
				{
					TSLearnLoader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "tslearnui.unity3d");
					TSLearnLoader.AddList(LoadFileType.AssetBundles, GlobalData.WebServer + "storyturn.unity3d");
				}

				// On web builds storyturn is registered with FairyGUI before ac runs; a failure in
				// either stage resets the loader.
				TSLearnLoader.StartLoad(delegate () {
					if (IsWeb)
					{
						UIPackage.AddPackage(TSLearnLoader.GetAssetBundle(GlobalData.WebServer + "storyturn.unity3d"));
					}
					if (ac != null)
					{
						ac();
					}
				}, delegate () {
					TSLearnLoader.Init();
				});
			}, delegate () {
				TSLearnLoader.Init();
			});
		}

		public void TSLearnLoadAdd()
        {
			TSLearnLoader.OnLoadDownEvent += TSLearnLoadAddRemove;
		}

		/// <summary>
		/// Gives TSLearnUI the loader before ShowUI, then removes itself so later completions do
		/// not add another component.
		/// </summary>
		private void TSLearnLoadAddRemove()
        {
			TSLearnUI ts = GlobalData.Instance.gameObject.AddComponent<TSLearnUI>();
			ts.SetLoader(TSLearnLoader);
			ts.ShowUI();
			TSLearnLoader.OnLoadDownEvent -= TSLearnLoadAddRemove;
		}
	}
}
