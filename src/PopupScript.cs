/*
 * A popup that either offers a magatama choice or sends the player to the store, depending on how
 * many magatama they hold. It can also close itself, or leave the cube or block puzzle minigame
 * for the store. The store paths remove the minigame objects they find by scene path. They then
 * call SetEvent with false and StartEvent on the Manager's EventController, open the store through
 * the Canvas's UIController, and destroy the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupScript : MonoBehaviour {

	//ビジュアル的な部分
	[SerializeField]
	GameObject MagatamaSelect; //勾玉選択
	[SerializeField]
	GameObject ShopBtn; //オススメボタン
	[SerializeField]
	int magatama_count; //勾玉の数

	void Start () {
		// magatama_count is set in the inspector; with 2 magatama held and a threshold of 3, the
		// store button shows and the selection hides, while at 3 or more the selection shows.
		if(GameData.GetInstance().GetAllMagatama()<magatama_count){
			ShopBtn.SetActive(true);
			MagatamaSelect.SetActive(false);
		}
		else{
			ShopBtn.SetActive(false);
			MagatamaSelect.SetActive(true);
		}
	}
	
	
	public void OnDestroyObject()
	{
		// The flag lives in the GameData singleton, so it is reset here before this popup goes
		// away.
		GameData.GetInstance().CanPushUIFlg = false;
		Object.Destroy(this.gameObject);
	}

	public void PushStoreFromCube(){
		// GameObject.Find returns only active objects, so an inactive backdrop is not found and
		// stays in the scene.
		if(null!=GameObject.Find("FullImgCanvas/PREFAB_CUBE_BACK")){
			Object.Destroy(GameObject.Find("FullImgCanvas/PREFAB_CUBE_BACK"));
		}
		GameObject.Find("Manager").GetComponent<EventController> ().SetEvent ("EVENT_RUBIC_CUBE_GAME_END", false);
		GameObject.Find("Manager").GetComponent<EventController> ().StartEvent ();
		
		GameObject.Find("Canvas").GetComponent<UIController> ().DisplayStore();
		Object.Destroy(this.gameObject);
	}

	public void PushStoreFromBlockPuzzle(){
		if(null!=GameObject.Find("PREFAB_BLOCK_PUZZLE")){
			Object.Destroy(GameObject.Find("PREFAB_BLOCK_PUZZLE"));
		}
		if(null!=GameObject.Find("FullImgCanvas/PREFAB_BLOCK_PUZZLE_BACK")){
			Object.Destroy(GameObject.Find("FullImgCanvas/PREFAB_BLOCK_PUZZLE_BACK"));
		}
		// Only the block puzzle path turns the full-screen image back on; the cube path leaves it
		// as it is.
		GameObject.Find("FullImgCanvas/Image").GetComponent<UnityEngine.UI.Image>().enabled = true;
		GameObject.Find("Manager").GetComponent<EventController> ().SetEvent ("EVENT_MORTUARY_DOOR", false);
		GameObject.Find("Manager").GetComponent<EventController> ().StartEvent ();
		
		GameObject.Find("Canvas").GetComponent<UIController> ().DisplayStore();
		Object.Destroy(this.gameObject);
	}
}
