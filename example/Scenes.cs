// The player's scene builders: what Unity's scene files would do for "Splash" and "Top". They
// create the objects and components and wire the public fields. Prefabs sit under an inactive holder.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs when Engine loads its scene, and Engine.Build wakes the new objects only after
/// the builder returns, so every public field is wired before any Awake reads it.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Must run before a scene is loaded by name, since Engine.LoadScene logs an error and loads
	/// nothing for an unregistered name.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("Splash", Splash);
		Engine.RegisterScene("Top", Top);
	}

	/// <summary>
	/// Passing active = false leaves the object and its subtree inactive, so Build does not wake
	/// them; their Awake runs later, when SetActive(true) reaches Engine.Activated.
	/// </summary>
	static GameObject Child(GameObject parent, string name, bool active = true) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform);
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// Makes a one-second clip, 44100 samples at 44100 Hz on one channel, not streamed; only its
	/// name matters, because BgmPlayer.SetBGM matches clips by name and Commands.Show prints it.
	/// </summary>
	static AudioClip Blank(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

	/// <summary>
	/// Loading, PopupManager, BgmPlayer and NativeReciver each call DontDestroyOnLoad in their own
	/// Awake, so they outlive the load of Top.
	/// </summary>
	public static void Splash() {
		new GameObject("SplashSceneController").AddComponent<SplashSceneController>();
		new GameObject("FabricInit").AddComponent<Fabric.Internal.FabricInit>();
		new GameObject("NativeReciver").AddComponent<NativeReciver>();

		GameObject popupObject = new GameObject("PopupManager");
		PopupManager popup = popupObject.AddComponent<PopupManager>();
		// The alert starts hidden; its Text children are active themselves but stay inactive in
		// the hierarchy until ShowAlert activates AlertView.
		popup.AlertView = Child(popupObject, "AlertView", false);
		popup.TitleText = Child(popup.AlertView, "Title").AddComponent<Text>();
		popup.MessageText = Child(popup.AlertView, "Message").AddComponent<Text>();
		popup.ButtonText = Child(popup.AlertView, "OKButton").AddComponent<Text>();

		GameObject loadingObject = new GameObject("Loading");
		Loading loading = loadingObject.AddComponent<Loading>();
		// Both loading views start hidden until Loading.ViewLoading or ViewLoading2 is called.
		loading.LoadingView = Child(loadingObject, "LoadingView", false);
		loading.LoadingView2 = Child(loadingObject, "LoadingView2", false);
		loading.Gauge = Child(loading.LoadingView2, "Gauge").AddComponent<Image>();
		loading.GaugeText = Child(loading.LoadingView2, "GaugeText").AddComponent<Text>();

		GameObject bgm = new GameObject("BgmPlayer");
		// Adding the AudioSource first is not needed for Awake, which runs after the builder, but
		// both must sit on this object for BgmPlayer's GetComponent to find it.
		bgm.AddComponent<AudioSource>();
		// The names "Top" and "Story" are what SetBGM is asked for; TopSceneController.Start asks
		// for "Top".
		bgm.AddComponent<BgmPlayer>().clips = new AudioClip[] { Blank("Top"), Blank("Story") };

		GameObject effect = new GameObject("SoundEffectPlayer");
		effect.AddComponent<AudioSource>();
		SoundEffectPlayer player = effect.AddComponent<SoundEffectPlayer>();
		player.Ok = Blank("Ok");
		player.Cancel = Blank("Cancel");
		new GameObject("SoundEffectAdapter").AddComponent<SoundEffectAdapter>();
	}

	// A node prefab of the Top list: an Image, an Animator and its loading mark.
	static GameObject Banner(GameObject prefabs, string name) {
		GameObject g = Child(prefabs, name);
		g.AddComponent<Image>();
		g.AddComponent<Animator>();
		Child(g, "MiniLoading");
		return g;
	}

	public static void Top() {
		GameObject root = new GameObject("TopSceneController");
		TopSceneController top = root.AddComponent<TopSceneController>();
		new GameObject("SoundEffectAdapter").AddComponent<SoundEffectAdapter>();
		// Prefabs is a separate root object, kept inactive so that no template inside it wakes or
		// shows up in Find or Show.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		top.TopView = Child(root, "Top");
		top.DramaGrid = Child(top.TopView, "DramaGrid");
		top.BannerGrid = Child(top.TopView, "BannerGrid");
		top.DramaNode = Banner(prefabs, "DramaNode");
		// FindChild looks up the MiniLoading child that Banner has just made, so the name passed
		// here must match the one in Banner.
		top.DramaNode.AddComponent<DramaNode>().MiniLoading = top.DramaNode.transform.FindChild("MiniLoading").gameObject;
		top.CampaignBannerNode = Banner(prefabs, "CampaignBannerNode");
		top.CampaignBannerNode.AddComponent<CampaignBannerNode>().MiniLoading = top.CampaignBannerNode.transform.FindChild("MiniLoading").gameObject;

		GameObject voiceList = Child(prefabs, "VoiceList");
		VoiceListNode voice = voiceList.AddComponent<VoiceListNode>();
		voice.Titile = Child(voiceList, "Titile").AddComponent<Text>();
		// PlayMark starts hidden; VoiceListNode.IsPlay switches it on for the row that is playing.
		voice.PlayMark = Child(voiceList, "PlayMark", false);

		GameObject albumList = Child(prefabs, "AlbumList");
		albumList.AddComponent<Animator>();
		AlbumListNode node = albumList.AddComponent<AlbumListNode>();
		node.Titile = Child(albumList, "Titile").AddComponent<Text>();
		node.Title_Text = Child(albumList, "Title_Text").AddComponent<Text>();
		node.Thum = Child(albumList, "Thum").AddComponent<Image>();
		node.MiniLoading = Child(albumList, "MiniLoading");
		node.BuyButton = Child(albumList, "BuyButton");
		node.Grid = Child(albumList, "Grid");
		// VoiceList is the row template that lives under Prefabs, not a child of this album row.
		node.VoiceList = voiceList;

		// Of the four views wired into TopSceneController, only Top starts active, which matches
		// ShowView's rule of one visible view.
		top.StoryListView = Child(root, "StoryList", false);
		// The list and Story views each get their own AudioSource, separate from BgmPlayer's.
		top.StoryListView.AddComponent<AudioSource>();
		Album album = top.StoryListView.AddComponent<Album>();
		album.Grid = Child(top.StoryListView, "Grid");
		album.AlbumList = albumList;
		album.AlbumSpace = Child(prefabs, "AlbumSpace");
		album.Popup = Child(top.StoryListView, "Popup", false);
		album.StoryTitile = Child(album.Popup, "StoryTitile").AddComponent<Text>();
		album.StoryDetail = Child(album.Popup, "StoryDetail").AddComponent<Text>();
		album.StoryThum = Child(album.Popup, "StoryThum").AddComponent<Image>();
		album.MiniLoading = Child(album.Popup, "MiniLoading");
		album.FreeReadBtn = Child(album.Popup, "FreeReadBtn");
		album.ReadBtn = Child(album.Popup, "ReadBtn");
		album.BuyBtn = Child(album.Popup, "BuyBtn");
		album.BuyBtnText = Child(album.BuyBtn, "BuyBtnText").AddComponent<Text>();

		top.PrologueView = Child(root, "Prologue", false);
		Prolouge prologue = top.PrologueView.AddComponent<Prolouge>();
		prologue.backGroundImage = Child(top.PrologueView, "BackGround").AddComponent<Image>();
		prologue.Story = Child(top.PrologueView, "PrologueText").AddComponent<Text>();
		prologue.CharaNamePlate = Child(top.PrologueView, "CharaNamePlate", false);
		prologue.CharaName = Child(prologue.CharaNamePlate, "CharaName").AddComponent<Text>();

		top.StoryView = Child(root, "Story", false);
		top.StoryView.AddComponent<AudioSource>();
		Story story = top.StoryView.AddComponent<Story>();
		story.backGroundImage = Child(top.StoryView, "BackGround").AddComponent<Image>();
		story.TextArea = Child(top.StoryView, "TextArea");
		story.StoryText = Child(story.TextArea, "StoryText").AddComponent<Text>();
		story.CloseButton = Child(top.StoryView, "CloseButton");
		// The four FreeFinishPopUp views start hidden; FreeFinishPopUp3 and FreeFinishPopUp4 get
		// no children.
		story.FreeFinishPopUp = Child(top.StoryView, "FreeFinishPopUp", false);
		story.StoryThum = Child(story.FreeFinishPopUp, "StoryThum").AddComponent<Image>();
		story.MiniLoading = Child(story.FreeFinishPopUp, "MiniLoading");
		story.FreeFinishPopUp2 = Child(top.StoryView, "FreeFinishPopUp2", false);
		story.StoryThum2 = Child(story.FreeFinishPopUp2, "StoryThum2").AddComponent<Image>();
		story.MiniLoading2 = Child(story.FreeFinishPopUp2, "MiniLoading2");
		story.CommonButton = Child(story.FreeFinishPopUp2, "CommonButton");
		story.FreeFinishPopUp3 = Child(top.StoryView, "FreeFinishPopUp3", false);
		story.FreeFinishPopUp4 = Child(top.StoryView, "FreeFinishPopUp4", false);
	}
}
