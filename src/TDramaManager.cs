/// <summary>
/// Top で取得したドラマと、選択中のドラマ・シチュエーションを保持する
/// </summary>
public class TDramaManager {

	/// <summary>
	/// A plain class, not a component, so its state stays in memory across scene loads for as long
	/// as the process runs.
	/// </summary>
	public static readonly TDramaManager instance = new TDramaManager();

	TDrama[] dramas;
	TDrama current;
	TSituation currentSituation;

	public TDrama[] get() {
		return dramas;
	}

	/// <summary>
	/// Filled by TopSceneController.Start when the drama request succeeds; it stays null until
	/// then.
	/// </summary>
	public void set(TDrama[] dramas_) {
		dramas = dramas_;
	}

	public void SetCurrent(TDrama drama) {
		current = drama;
	}

	public TDrama GetCurrent() {
		return current;
	}

	public void SetCurrentSituation(TSituation situation) {
		currentSituation = situation;
	}

	public TSituation GetCurrentSituation() {
		return currentSituation;
	}

	// 購入済みにする
	public void UpDateIsPurchased(string situation_id) {
		// Needs set to have run first. It marks every situation with that id in every drama, and
		// since these are the same objects GetCurrentSituation returns, the current situation
		// shows the change too.
		foreach (TDrama drama in dramas) {
			foreach (TSituation situation in drama.situations) {
				if (situation.situation_id.Equals(situation_id)) {
					// Flags are strings, "1" or "0", the same way the server sends them.
					situation.is_purchased = "1";
				}
			}
		}
	}
}
