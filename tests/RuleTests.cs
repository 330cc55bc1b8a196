// The rules and error paths that the jobs rest on.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class RuleTests {

	/// <summary>
	/// A drama whose image request gets a 404 keeps its MiniLoading spinner, has no sprite and its
	/// Animator stays at speed 0. A drama whose image loads hides the spinner and starts at speed
	/// 0, then reaches speed 1 within one second.
	/// </summary>
	[Fact]
	public void MissingImageKeepsItsSpinnerAndALoadedOneStartsAfterItsDelay() {
		ToTop();
		TopSceneController top = Object.FindObjectOfType<TopSceneController>();
		Api.ResRequest resR = top.GetComponent<Api.ResRequest>();
		GameObject missing = Object.Instantiate(top.DramaNode);
		missing.GetComponent<DramaNode>().SetData(0, new TDrama { drama_id = "9" }, resR);
		GameObject found = Object.Instantiate(top.DramaNode);
		found.GetComponent<DramaNode>().SetData(2, new TDrama { drama_id = "1" }, resR);
		// The checks below run only once the 404 for the missing drama has been logged.
		Assert.True(Until(() => Log.ToString().Contains("404 Not Found")));
		Assert.True(missing.transform.FindChild("MiniLoading").gameObject.activeSelf);
		Assert.Null(missing.GetComponent<Image>().sprite);
		Assert.False(found.transform.FindChild("MiniLoading").gameObject.activeSelf);
		Assert.Equal(0, found.GetComponent<Animator>().speed);
		Assert.True(Until(() => found.GetComponent<Animator>().speed == 1, 1));
		Assert.Equal(0, missing.GetComponent<Animator>().speed);
	}

	/// <summary>
	/// Points the server at an unreachable port, so the banner can only come from the local cache,
	/// while the path that climbs out with ../.. must call back false.
	/// </summary>
	[Fact]
	public void ImagesComeFromTheCacheAndPathsOutsideItAreRefused() {
		ToTop();
		Api.ResRequest resR = Find("TopSceneController").GetComponent<Api.ResRequest>();
		List<string> results = new List<string>();
		Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:9");
		try {
			// Clearing the in-memory pool forces the cache lookup rather than a pooled sprite.
			AppUtil.ImageDataPool.Clear();
			resR.GetThumbnailImage("top_banner/top_banner_1.png", (ok, sp) => results.Add(ok + " " + sp.name));
			resR.GetThumbnailImage("../../outside.png", (ok, sp) => results.Add(ok.ToString()));
			Assert.True(Until(() => results.Count == 2));
		} finally {
			Environment.SetEnvironmentVariable("STANDIN_SERVER", Server);
		}
		// Results are sorted because the two callbacks may arrive in either order.
		Assert.Equal(new[] { "False", "True top_banner/top_banner_1.png" }, results.OrderBy(r => r));
	}

	/// <summary>
	/// With the server unreachable, each API callback receives false. Loading Top then raises the
	/// alert with no drama nodes. A returning device also gets the alert and is still on the splash
	/// scene after 1.2 seconds.
	/// </summary>
	[Fact]
	public void FailedRequestsCallBackFalseAndShowTheNetworkError() {
		ToTop();
		GameObject g = Find("TopSceneController");
		List<string> results = new List<string>();
		Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:9");
		try {
			g.AddComponent<Api.TStoryAPI>().Request("1", (ok, storys) => results.Add("story " + ok));
			g.AddComponent<Api.TPaymentAPI>().SendPayment("1", "situation_item_1", "o", "s", "r", "{}", (ok, status) => results.Add("payment " + ok));
			g.AddComponent<Api.TProductAPI>().RequestAll((ok, products) => results.Add("product " + ok));
			Assert.True(Until(() => results.Count == 3));
			Assert.All(results, r => Assert.EndsWith("False", r));

			AppUtil.LoadLevel("Top");
			Assert.True(Until(() => Find("AlertView") != null));
			Assert.Equal("通信エラー", Text("Title"));
			Assert.Null(Find("DramaNode(Clone)"));

			Start(newDevice: false);
			Assert.True(Until(() => Find("AlertView") != null));
			// The condition is never true, so this is a fixed 1.2 second wait.
			Until(() => false, 1.2);
			Assert.NotNull(Find("SplashSceneController"));
		} finally {
			Environment.SetEnvironmentVariable("STANDIN_SERVER", Server);
		}
		bool? loaded = null;
		// Runs after the real server is restored. An asset bundle named none still reports
		// failure, and a null bundle also counts as failure.
		Find("SplashSceneController").AddComponent<CachingLoadAssetBundle>().LoadAssetBundle("none", 2, (ok, bundle) => loaded = ok && bundle != null);
		Assert.True(Until(() => loaded != null));
		Assert.False(loaded);
	}

	/// <summary>
	/// Auto-play on the second album neither plays list audio nor shows a loading view. Buying and
	/// reading skips the prologue. The last tap shows the purchased popup, and its story list keeps
	/// the detail text and the price label.
	/// </summary>
	[Fact]
	public void PaidEpisodeGoesStraightToTheStoryAndEndsWithThePurchasedPopup() {
		ToList();
		Click("AlbumList(Clone)#2", "TappedAutoPlay");
		// Fixed 0.3 second wait, giving auto-play time to start any audio it would.
		Until(() => false, 0.3);
		Assert.False(Audio("StoryList").isPlaying);
		Assert.Null(Find("LoadingView"));

		Click("AlbumList(Clone)#2", "TappedBuy");
		Click("TopSceneController", "TappedRead");
		Assert.Null(Find("Prologue"));
		Assert.True(Until(() => Find("LoadingView2") == null && Audio("Story").isPlaying));
		// After the text area is hidden, the next tap brings it back and plays the voice_2_3 clip,
		// and two further taps reach the end.
		Click("Story", "HideTextArea");
		Click("Story", "tappedScreen");
		Assert.NotNull(Find("TextArea"));
		Assert.Equal("voice_2_3", Audio("Story").clip.name);
		Click("Story", "tappedScreen");
		Click("Story", "tappedScreen");
		Assert.NotNull(Find("FreeFinishPopUp2"));
		Assert.NotNull(Find("CommonButton"));
		Assert.True(Until(() => Find("MiniLoading2") == null));
		Assert.Equal("product_thum_big/product_thum_big_2.png", Find("StoryThum2").GetComponent<Image>().sprite.name);
		Click("Story", "TappedStoryList2");
		Assert.Equal("突然の雨、駅のひさしの下で。", Text("StoryDetail"));
		Assert.Equal("360円で購入", Text("BuyBtnText"));
	}
}
