/*
 * Runs the Top scene: Start switches the music to "Top" and sends the drama and banner requests.
 * Each successful reply instantiates one node per item under its grid, and dramas are also stored
 * in TDramaManager; a failure shows the network error dialog. The two replies are handled
 * separately, so either may arrive first and one can fail while the other still fills its grid.
 * The buttons show exactly one of the four views.
 */
using UnityEngine;
using Api;

/// <summary>
/// Top シーン。ドラマとバナーの一覧、ストーリーリスト、プロローグ、ストーリーの4画面を切り替える。
/// </summary>
public class TopSceneController : MonoBehaviour {

	// 画面
	public GameObject TopView;
	public GameObject StoryListView;
	public GameObject PrologueView;
	public GameObject StoryView;

	public GameObject DramaGrid;
	public GameObject BannerGrid;
	public GameObject DramaNode;
	public GameObject CampaignBannerNode;

	TDramaAPI tDramaAPI;
	TBannerAPI tBannerAPI;
	ResRequest resR;

	/// <summary>
	/// The API components are added in Awake so that they exist when Start sends its requests.
	/// </summary>
	void Awake() {
		tDramaAPI = gameObject.AddComponent<TDramaAPI>();
		tBannerAPI = gameObject.AddComponent<TBannerAPI>();
		resR = gameObject.AddComponent<ResRequest>();
	}

	void Start() {
		BgmPlayer.instance.SetBGM("Top");

		tDramaAPI.RequestAll((bool isSuccess, TDrama[] dramas) => {
			if (isSuccess) {
				TDramaManager.instance.set(dramas);
				for (int i = 0; i < dramas.Length; i++) {
					GameObject g = Instantiate(DramaNode);
					g.GetComponent<DramaNode>().SetData(i, dramas[i], resR);
					g.transform.SetParent(DramaGrid.transform);
					// SetParent keeps the world scale by default, so the local scale is set back
					// to 1 to make the copy take the grid's scale.
					g.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				}
			} else {
				PopupManager.instance.ShowNetWorkErrDialog();
			}
		});

		tBannerAPI.RequestAll((bool isSuccess, TBanner[] banners) => {
			if (isSuccess) {
				for (int i = 0; i < banners.Length; i++) {
					GameObject g = Instantiate(CampaignBannerNode);
					g.GetComponent<CampaignBannerNode>().SetData(i, banners[i], resR);
					g.transform.SetParent(BannerGrid.transform);
					g.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				}
			} else {
				PopupManager.instance.ShowNetWorkErrDialog();
			}
		});
	}

	// 1画面だけ表示する
	void ShowView(GameObject view) {
		TopView.SetActive(false);
		StoryListView.SetActive(false);
		PrologueView.SetActive(false);
		StoryView.SetActive(false);
		view.SetActive(true);
	}

	public void TappedStroyList() {
		ShowView(StoryListView);
	}

	public void TappedStory() {
		ShowView(StoryView);
	}

	// ストーリーリストを開いて、選択中のシチュエーションの詳細を出す
	public void TappedStroyListForPro() {
		ShowView(StoryListView);
		// FindObjectOfType finds only active objects, so StoryListView, which holds the Album,
		// must be shown first; the current situation must already be set.
		FindObjectOfType<Album>().TappedDetailPopUP(TDramaManager.instance.GetCurrentSituation());
	}

	// 詳細ポップアップの FreeReadBtn, ReadBtn
	public void TappedRead() {
		FindObjectOfType<Album>().TappedCloseDetailPopUP();
		// A with_story of "1" opens the Prologue; any other value, "0" included, goes straight to
		// the Story.
		if (TDramaManager.instance.GetCurrentSituation().with_story.Equals("1")) {
			ShowView(PrologueView);
		} else {
			ShowView(StoryView);
		}
	}
}
