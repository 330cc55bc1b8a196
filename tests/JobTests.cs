// One short test a job, through the program's own code as the player joins it.
using UnityEngine;
using Xunit;
using static Game;

public class JobTests {

	[Fact]
	public void StartUpRegistersTheUserLogsAnswersAndOpensTopAfterASecond() {
		Start();
		// Timing starts after Start's first frame, so the check below proves the splash holds at
		// least a second before the top controller exists.
		DateTime started = DateTime.Now;
		Assert.True(Until(() => Object.FindObjectOfType<TopSceneController>() != null));
		Assert.True(DateTime.Now - started >= TimeSpan.FromSeconds(1));
		// The server's own user row for this uuid must carry the id the program stored.
		string userId = (string)Post("t_user.php", "uuid=" + Me.instance.getUuId())[0]["user_id"];
		Assert.Equal(userId, Me.instance.getUserId());
		Assert.Equal("360", Object.FindObjectOfType<NativeReciver>().GetProductById("2").price);
		Assert.Contains("Answers: SignUp", Log.ToString());
		Assert.Contains("Answers: Login", Log.ToString());
		Assert.Contains("FabricInitializer.JNI_InitializeFabric", Log.ToString());

		// A restart that keeps the PlayerPrefs file reuses the stored user, so the fresh log has a
		// Login but no SignUp.
		Start(newDevice: false);
		Assert.True(Until(() => Object.FindObjectOfType<TopSceneController>() != null));
		Assert.DoesNotContain("Answers: SignUp", Log.ToString());
		Assert.Contains("Answers: Login", Log.ToString());
	}

	[Fact]
	public void OfflineStartUpShowsTheNetworkErrorAndStays() {
		// Application.internetReachability reads this variable, and the finally clears it even
		// when the test fails, so the tests that follow (never run in parallel) are online again.
		Environment.SetEnvironmentVariable("STANDIN_OFFLINE", "1");
		try {
			Start();
			// This gives the splash 1.5 seconds of frames to notice it is offline and show its
			// alert.
			Until(() => false, 1.5);
		} finally {
			Environment.SetEnvironmentVariable("STANDIN_OFFLINE", null);
		}
		Assert.Equal("通信エラー", Text("Title"));
		Assert.NotNull(Find("SplashSceneController"));
		Click("PopupManager", "TappedOK");
		Assert.Null(Find("AlertView"));
	}

	[Fact]
	public void TopListsDramasAndBannersAndABannerOpensItsUrlWithTheUuid() {
		ToTop();
		Assert.Null(Find("DramaNode(Clone)#3"));
		Assert.Null(Find("CampaignBannerNode(Clone)#2"));
		// The second drama node shows the sprite named by the path of its downloaded banner image.
		Assert.Equal("top_banner/top_banner_2.png", Find("DramaNode(Clone)#2").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Click("CampaignBannerNode(Clone)", "TappedThis");
		// The newline that Console.WriteLine adds proves the uuid is the very end of the printed
		// URL.
		Assert.Contains("OpenURL: https://campaign.example/spring?" + Me.instance.getUuId() + "\n", Log.ToString());
	}

	[Fact]
	public void StoryListHasASituationEachWithItsVoicesAndBuyOnlyOnUnpaid() {
		ToList();
		Assert.NotNull(Find("AlbumList(Clone)#2"));
		Assert.Null(Find("AlbumList(Clone)#3"));
		Assert.Equal("ねえ、まだ帰らないの？", Text("Titile#2"));
		Assert.NotNull(Find("voice_1_2"));
		Assert.NotNull(Find("voice_2_3"));
		Assert.Null(Find("BuyButton#2"));
		// The only BuyButton sits in the row titled episode 2, so the first episode offers none.
		Assert.Equal("第2話", Find("BuyButton").transform.parent.FindChild("Titile").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void DetailPopupOffersFreeReadingReadingOrThePrice() {
		ToList();
		// The first situation is free to read, so its detail shows neither Read nor Buy.
		Click("AlbumList(Clone)#1", "TappedBuy");
		Assert.NotNull(Find("FreeReadBtn"));
		Assert.Null(Find("ReadBtn"));
		Assert.Null(Find("BuyBtn"));
		Click("AlbumList(Clone)#2", "TappedBuy");
		Assert.Null(Find("FreeReadBtn"));
		Assert.Equal("240円で購入", Text("BuyBtnText"));
		// The thumbnail arrives by a separate download, so the test waits for its sprite.
		Assert.True(Until(() => Find("StoryThum").GetComponent<UnityEngine.UI.Image>().sprite != null));
		Assert.Equal("product_thum_big/product_thum_big_2.png", Find("StoryThum").GetComponent<UnityEngine.UI.Image>().sprite.name);

		// The payment is recorded straight on the server, and a restart that keeps PlayerPrefs
		// keeps the same uuid, so the reloaded list treats the second situation as bought and its
		// detail offers Read.
		Post("t_payment.php", "uuid=" + Me.instance.getUuId(), "product_id=1");
		Start(newDevice: false);
		Assert.True(Until(() => Find("DramaNode(Clone)") != null));
		Click("DramaNode(Clone)", "TappedThis");
		Click("AlbumList(Clone)#2", "TappedBuy");
		Assert.NotNull(Find("ReadBtn"));
		Assert.Null(Find("BuyBtn"));
		Assert.Null(Find("BuyButton"));
	}

	[Fact]
	public void BuyingUnpaidFailsAndPaidIsRecordedAndReloadsTheList() {
		ToList();
		Click("AlbumList(Clone)#2", "TappedBuy");
		Click("StoryList", "TappedBuy");
		Assert.True(Until(() => Find("AlertView") != null));
		Assert.Equal("購入に失敗しました", Text("Message"));
		Assert.Equal("0", Purchased("2"));
		Click("PopupManager", "TappedOK");

		// The finally puts the unpaid answer back, so no later test buys by accident.
		AndroidStandIn.BillingPlugin.AnswerPaidForTest(true);
		try {
			Click("StoryList", "TappedBuy");
			Assert.True(Until(() => Find("ReadBtn") != null && Find("BuyButton") == null));
		} finally {
			AndroidStandIn.BillingPlugin.AnswerPaidForTest(false);
		}
		Assert.Equal("購入完了！", Text("Title"));
		Assert.Null(Find("BuyBtn"));
		// Only situation 2 changed; situation 3 stays unbought.
		Assert.Equal("1", Purchased("2"));
		Assert.Equal("0", Purchased("3"));
	}

	[Fact]
	public void VoicesAutoPlayInOrderAndASecondTapStopsASinglePlay() {
		ToList();
		// The stub AudioSource counts as playing for the clip's WAV length in Time.time, so Until
		// can wait both for a clip to start and for it to end.
		AudioSource audio = Audio("StoryList");
		TProductVoice second = TDramaManager.instance.GetCurrent().situations[0].voices[1];
		// With the bundle named none, the test expects an alert while the first voice still plays,
		// and silence after it.
		second.assete_bundle = "none";
		Click("AlbumList(Clone)#1", "TappedAutoPlay");
		Assert.True(Until(() => Find("LoadingView") == null && Find("AlertView") != null && audio.isPlaying));
		Assert.True(Until(() => !audio.isPlaying));
		// With the name restored, both voices play in order, and PlayMark sits on the row being
		// played.
		second.assete_bundle = "voice_1_2";
		Click("PopupManager", "TappedOK");
		Click("AlbumList(Clone)#1", "TappedAutoPlay");
		Assert.True(Until(() => audio.isPlaying && audio.clip.name == "voice_1_1"));
		Assert.Equal("voice_1_1", Find("PlayMark").transform.parent.name);
		Assert.True(Until(() => audio.isPlaying && audio.clip.name == "voice_1_2"));
		Assert.True(Until(() => !audio.isPlaying));
		// These 0.3 s of frames come after playback ends, and by then both rows show their lines.
		Until(() => false, 0.3);
		Assert.Equal("ねえ、まだ帰らないの？", Text("Titile#2"));
		Assert.Equal("じゃあ、一緒に帰ろうよ。", Text("Titile#3"));

		// A tap on one row plays only that voice, and while it plays the row's title is not its
		// line. A second tap stops it, removes PlayMark and restores the line at once, with no
		// frame in between.
		Click("voice_1_2", "TappedThis");
		Assert.True(Until(() => audio.isPlaying && audio.clip.name == "voice_1_2"));
		Until(() => false, 0.3);
		Assert.NotEqual("じゃあ、一緒に帰ろうよ。", Text("Titile#3"));
		Click("voice_1_2", "TappedThis");
		Assert.False(audio.isPlaying);
		Assert.Null(Find("PlayMark"));
		Assert.Equal("じゃあ、一緒に帰ろうよ。", Text("Titile#3"));
	}

	[Fact]
	public void PrologueTypesLinesShowsTheNameAndEndsInTheStory() {
		ToList();
		Click("AlbumList(Clone)#1", "TappedBuy");
		Click("TopSceneController", "TappedRead");
		Assert.Null(Find("Popup"));
		// The line is typed over several frames, so the first text seen is not yet the whole line,
		// and a Tap completes it.
		Assert.True(Until(() => Text("PrologueText").Length > 0));
		Assert.NotEqual("放課後の教室。", Text("PrologueText"));
		Tap();
		Assert.Equal("放課後の教室。", Text("PrologueText"));
		Assert.Null(Find("CharaNamePlate"));
		// Each line takes two taps here, one to start it and one to complete it, and the name
		// plate shows only for the character's line.
		Tap();
		Assert.Equal("あかり", Text("CharaName"));
		Tap();
		Assert.Equal("ねえ、まだ帰らないの？", Text("PrologueText"));
		Tap();
		Tap();
		Assert.Equal("夕日が差していた。", Text("PrologueText"));
		Assert.Null(Find("CharaNamePlate"));
		Tap();
		// A tap after the last line opens the story and removes the prologue.
		Assert.True(Until(() => Find("Story") != null));
		Assert.Null(Find("Prologue"));

		// The story's loading view must be gone before the list is opened again.
		Assert.True(Until(() => Find("LoadingView2") == null));
		Click("TopSceneController", "TappedStroyList");
		Click("AlbumList(Clone)#1", "TappedBuy");
		// Sending requests away from the test server makes the prologue download fail. The address
		// is restored before any assert, so a failing check still leaves the real server for later
		// tests.
		Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:9");
		Click("TopSceneController", "TappedRead");
		bool alerted = Until(() => Find("AlertView") != null);
		Environment.SetEnvironmentVariable("STANDIN_SERVER", Server);
		Assert.True(alerted);
		// A failed load leaves the prologue text empty.
		Assert.Equal(string.Empty, Text("PrologueText"));
	}

	[Fact]
	public void StoryLoadsWithTheGaugePlaysALineATapAndOffersTheNextEpisode() {
		ToList();
		Click("AlbumList(Clone)#1", "TappedBuy");
		Click("TopSceneController", "TappedStory");
		// The gauge already ends in /4 as the story opens, before anything has loaded.
		Assert.EndsWith("/4", Text("GaugeText"));
		AudioSource audio = Audio("Story");
		Assert.True(Until(() => Find("LoadingView2") == null && audio.isPlaying));
		Assert.Equal("voice_1_1", audio.clip.name);
		Assert.Equal("still/still_1_1.png", Find("BackGround").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.True(Until(() => Text("StoryText") == "ねえ、まだ帰らないの？"));
		// Each tap moves at once to the next voice and its still.
		Click("Story", "tappedScreen");
		Assert.Equal("voice_1_2", audio.clip.name);
		Assert.Equal("still/still_1_2.png", Find("BackGround").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Click("Story", "tappedScreen");
		// After the last free line the free-finish popup shows and the current situation is 2, and
		// its button opens the list with that episode's title and price.
		Assert.NotNull(Find("FreeFinishPopUp"));
		Assert.Equal("2", TDramaManager.instance.GetCurrentSituation().situation_id);
		Click("Story", "TappedStoryList4");
		Assert.Null(Find("Story"));
		Assert.Equal("第2話", Text("StoryTitile"));
		Assert.Equal("240円で購入", Text("BuyBtnText"));

		Click("AlbumList(Clone)#1", "TappedBuy");
		TProductVoice second = TDramaManager.instance.GetCurrentSituation().voices[1];
		// With the second voice's still and bundle both named none, the first voice still plays
		// beside an alert, and tapping on leaves no clip and no background sprite.
		second.still_file = "none";
		second.assete_bundle = "none";
		Click("TopSceneController", "TappedStory");
		Assert.True(Until(() => Find("LoadingView2") == null && audio.isPlaying));
		Assert.NotNull(Find("AlertView"));
		Click("Story", "tappedScreen");
		Assert.Null(audio.clip);
		Assert.Null(Find("BackGround").GetComponent<UnityEngine.UI.Image>().sprite);
	}

	[Fact]
	public void SoundsPlayOkAtTheSavedVolumeAndEachScreenSetsItsBgm() {
		Start();
		Click("SoundEffectAdapter", "PlayOk");
		// A new device plays effects at 0.25, and after PlayerPrefs changes to 0.5 the next sound
		// uses it, so the volume is read at each play.
		Assert.Contains("SoundEffectPlayer audio=Ok volume=0.25 playing", Commands.Show());
		PlayerPrefs.SetFloat("effect", 0.5f);
		Click("SoundEffectAdapter", "PlayOk");
		Assert.Contains("SoundEffectPlayer audio=Ok volume=0.5 playing", Commands.Show());

		Assert.True(Until(() => Find("DramaNode(Clone)") != null));
		Click("SoundEffectAdapter", "PlayCancel");
		Assert.Contains("SoundEffectPlayer audio=Cancel volume=0.5 playing", Commands.Show());
		AudioSource bgm = Audio("BgmPlayer");
		// Each screen sets the BgmPlayer clip: Top on the top screen, Story in the story, and Top
		// again after returning to the list.
		Assert.Equal("Top", bgm.clip.name);
		Click("DramaNode(Clone)", "TappedThis");
		Click("AlbumList(Clone)#1", "TappedBuy");
		Click("TopSceneController", "TappedStory");
		Assert.Equal("Story", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Click("Story", "TappedStoryList");
		Assert.Equal("Top", bgm.clip.name);
	}

	[Fact]
	public void UserUpdatesReachTheServerAndTakeoverChecksThePassword() {
		ToTop();
		// The API is added to a live object, and its answers come through callbacks, so the test
		// waits until all five have arrived.
		Api.TUserAPI api = Find("TopSceneController").AddComponent<Api.TUserAPI>();
		List<bool> results = new List<bool>();
		api.UserUpdateName("山田", "花子", ok => results.Add(ok));
		api.UserUpdateBirthDay("4", "1", ok => results.Add(ok));
		api.UserUpdateColor("blue", ok => results.Add(ok));
		api.UserUpdateFood("curry", ok => results.Add(ok));
		api.UserUpdatePasswd(Me.instance.getUuId(), Me.instance.getUserId(), "secret", ok => results.Add(ok));
		Assert.True(Until(() => results.Count == 5));
		Assert.All(results, Assert.True);
		var user = Post("t_user.php", "uuid=" + Me.instance.getUuId())[0];
		// All five updates must be stored in the server's row for this uuid.
		Assert.Equal("山田花子4/1bluecurrysecret", (string)user["last_name"] + user["first_name"] + user["birth_m"] + "/" + user["birth_d"] + user["color"] + user["food"] + user["passwd"]);

		bool? right = null, wrong = null;
		// A takeover from another device id succeeds only with the password just set.
		api.UserTakeOver("other-device", Me.instance.getUserId(), "secret", "1", ok => right = ok);
		api.UserTakeOver("other-device", Me.instance.getUserId(), "wrong", "1", ok => wrong = ok);
		Assert.True(Until(() => right != null && wrong != null));
		Assert.True(right);
		Assert.False(wrong);
	}

	[Fact]
	public void ZipIsSavedToTheCacheAndASecondCallAnswersFromIt() {
		ToTop();
		Api.ZipRequest zip = Find("TopSceneController").AddComponent<Api.ZipRequest>();
		string saved = null;
		zip.SaveZipFile("sample.zip", (ok, path, dir) => saved = ok ? path : "failed");
		Assert.True(Until(() => saved != null));
		Assert.True(File.Exists(saved));
		// The zip lands under temporaryCachePath, byte for byte the server's file.
		Assert.StartsWith(Application.temporaryCachePath, saved);
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "assets/voice/sample.zip")), File.ReadAllBytes(saved));

		string again = null;
		// With the file already cached, the callback runs before SaveZipFile returns, so no Until
		// is needed.
		zip.SaveZipFile("sample.zip", (ok, path, dir) => again = path);
		Assert.Equal(saved, again);

		bool? unknown = null;
		// A zip the server does not have reports failure through the same callback.
		zip.SaveZipFile("none.zip", (ok, path, dir) => unknown = ok);
		Assert.True(Until(() => unknown != null));
		Assert.False(unknown);
	}

	[Fact]
	public void DataTableKeepsRowsByColumn() {
		DataTable table = new DataTable();
		table.Columns.Add("id");
		table.Columns.Add("name");
		table.AddRow(new object[] { 1, "あかり" });
		Assert.Equal("あかり", table[0]["name"]);
		// A column that was never added reads as null.
		Assert.Null(table[0]["age"]);
		// A row with fewer values than columns throws and is not kept, so only the first row
		// remains.
		Assert.Throws<IndexOutOfRangeException>(() => table.AddRow(new object[] { 2 }));
		Assert.Single(table.Rows);
	}
}
