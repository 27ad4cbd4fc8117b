/*
 * Runs the main menu of the game. Awake loads or builds the saved progress from PlayerPrefs,
 * copies its coins into the reactive COIN value, draws the item buttons and wires up Rx
 * subscriptions, in that order. Item buttons either open the play screen or open a popup that
 * unlocks the item through an ad or coins, or grants coins for an ad. changeScreen slides or fades
 * between the canvas groups in screenCanvasGroup. Every change to coins or locks is written back
 * through SaveProgress.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Advertisements;
using UniRx;
using UniRx.Triggers;

public class Game : MonoBehaviour {
	public static Game instance;
	/// <summary>
	/// Set once in Awake: a Russian system language gives ru, and any other language gives en.
	/// </summary>
	public static LanguageApp lang;
	public enum LanguageApp{en, ru}

	[Header("Контроллеры")]
	public RxPopup rxPopup;
	public VSharedPreferences preferences;
	public GameMode gameMode;
	public DataBase db;
	//--------------------
	public DataSave dataSave;
	//--------------------

	[Header("Параметры и Настройки")]
	public IntReactiveProperty COIN;

	[Header("Экраны")]
	public List<CanvasGroup> screenCanvasGroup;
	public RectTransform mainCanvasRect;

	[Header("Share")]
	public CanvasGroup shareCanvasGroup;
	public RectTransform shareRect;

	[Header("Выбор итема")]
	public List<Button> btnChooseList;
	/// <summary>
	/// Index of the last pressed item button; btnShowAds uses it to pick the typeData entry that
	/// receives the reward.
	/// </summary>
	public int choose;

	/// <summary>
	/// Holds the handlers for the current popup result. It is cleared before each new popup so that
	/// earlier handlers stop reacting.
	/// </summary>
	public CompositeDisposable adsDisposible;

	//Аниация перехода между экранами
	public int typeAnimaNum = 2;

	void Awake(){
		instance = this;

		preferences.init();
		dataSave = LoadProgress();
		// Deleting the key makes the second LoadProgress call take its no-key branch and rebuild a
		// default save.
		if(dataSave == null || dataSave.itemLockList.Count == 0 ){
			PlayerPrefs.DeleteKey("data");
			dataSave = LoadProgress();	
		}
		// From here on COIN is the live balance; it is copied back into dataSave.coin before each
		// save.
		COIN.Value = dataSave.coin;

		showChoose();
		rxSubscribe();

		lang = (Application.systemLanguage == SystemLanguage.Russian)? LanguageApp.ru : LanguageApp.en;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		VSound.Play("music2", true, true, false);
	}

	void loadOpenItem(){
	}

	void rxSubscribe(){
		adsDisposible = new CompositeDisposable();

		var cd = new CompositeDisposable();

		// Holding this button for five seconds clears every lock in memory only. The change is
		// written on the next SaveProgress, for example when screen 0 is enabled again.
		if(GameObject.Find("cheatBtn")){
			var btn = GameObject.Find("cheatBtn").GetComponent<Image>();
			btn.OnPointerDownAsObservable().Subscribe(_ => {
				Observable.Timer(System.TimeSpan.FromSeconds(5))
				.Subscribe(__ => { for(int i=0; i<dataSave.itemLockList.Count; i++){dataSave.itemLockList[i] = false;} })
				.AddTo(cd);
			})
			.AddTo(this);
			// The release cancels only the pending timer.
			btn.OnPointerUpAsObservable().Subscribe(_ => { cd.Clear(); }).AddTo(this);
		}

		for (int i = 0; i < btnChooseList.Count; i++) {
			// A per-iteration copy, so each click lambda captures its own index instead of the
			// shared loop counter.
			int ii = i;
			btnChooseList[i].OnClickAsObservable()
				.Subscribe(_ => { btnChoose(ii); })
				.AddTo(this);
		}

		// Fires every time the main screen is enabled: it closes any popup, saves the coins and
		// restarts the menu music.
		screenCanvasGroup[0].gameObject.OnEnableAsObservable()
			.Subscribe(_ => {
				rxPopup.gameObject.SetActive(false);

				dataSave.coin = COIN.Value;
				SaveProgress(dataSave);
				VSound.Pause("music1", true);
				VSound.Pause("music2", true);
				VSound.Play("music2", true, true, false);
			})
			.AddTo(this);
	}	

	/// <summary>
	/// An unlocked item opens screen 2. A locked item with cost -1 unlocks after a finished ad
	/// (popup 3). A cost the player can afford unlocks on OK and deducts the price (popup 2).
	/// Otherwise popup 1 only adds coinForAds after an ad. Example: cost 100 with 40 coins leads to
	/// popup 1.
	/// </summary>
	public void btnChoose(int num){
		VSound.Click();
		choose = num;
		if(!dataSave.itemLockList[num]){
			
			changeScreen(screenCanvasGroup[2], screenCanvasGroup[1], typeAnimaNum);
				
		}else{
			
			adsDisposible.Clear();

			if(db.itemCostList[num] == -1){
				//Реклама
				rxPopup.init (3);
				rxPopup.getResult.Where (r => r == ShowResult.Finished)
					.Take (1)
					.Subscribe (_ => {
						rxPopup.gameObject.SetActive (false);

						dataSave.itemLockList[num] = false;

						SaveProgress(dataSave);
						showChoose();
					})
					.AddTo(adsDisposible);
			}else if(COIN.Value >= db.itemCostList[num]){
				//Монеты
				rxPopup.init (2, db.itemCostList[num]);
				// There is no Take(1) here, so this handler stays subscribed until adsDisposible
				// is next cleared.
				rxPopup.isPressedOkBtn
					.Where(b => b)
					.Subscribe(_ => {

						dataSave.itemLockList[num] = false;
						COIN.Value -= db.itemCostList[num];

						dataSave.coin = COIN.Value;
						SaveProgress(dataSave);
						showChoose();
						rxPopup.gameObject.SetActive (false);
					})
					.AddTo(adsDisposible);

			}else{
				//Awards
				rxPopup.init (1, db.itemCostList[num]);
				rxPopup.getResult.Where (r => r == ShowResult.Finished)
					.Take (1)
					.Subscribe (_ => {
						COIN.Value += db.coinForAds;

						dataSave.coin = COIN.Value;
						SaveProgress(dataSave);
						rxPopup.gameObject.SetActive (false);
					})
					.AddTo(adsDisposible);

			}
		}
	}

	public void btnBack(){
		VSound.Play("back", false, true, true);
		changeScreen(screenCanvasGroup[0], screenCanvasGroup[2], typeAnimaNum);
			

	}
	public void btnBack2(){
		VSound.Play("back", false, true, true);
		changeScreen(screenCanvasGroup[0], screenCanvasGroup[1], typeAnimaNum);
	}

	/// <summary>
	/// Both screens are non-interactable during the transition, so Update's Escape checks skip
	/// them. In modes 1 and 2 they are re-enabled after the 0.3 s timer, which matches the tween
	/// length.
	/// </summary>
	public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0){ //0 - First example, 1 - FadeIn-FadeOut, 2 - DOMove
		AdmobController.Instance.SceneLoading();

		hide.interactable = false;
		show.interactable = false;
		// Restores full opacity in case an earlier mode 1 transition faded this screen to 0.
		show.alpha = 1;
		switch (mode) {
		case 0:
			hide.gameObject.SetActive (false);
			show.gameObject.SetActive (true);
			hide.interactable = true;
			show.interactable = true;
			break;
		case 1:
			show.alpha = 0;
			show.gameObject.SetActive (true);
			show.DOFade (1, 0.3f);
			hide.DOFade (0, 0.3f);

			Observable.Timer (System.TimeSpan.FromSeconds (0.3f))
				.Subscribe (_ => {
					hide.gameObject.SetActive (false);
					hide.interactable = true;
					show.interactable = true;
				});
			break;
		case 2:
			// isForward is true when the shown screen comes later in screenCanvasGroup than the hidden
			// one. Going from 0 to 1, the new screen starts one canvas width to the right and the
			// old one slides one width to the left.
			var isForward = screenCanvasGroup.FindIndex(x => x == show) > screenCanvasGroup.FindIndex(x => x == hide);
			show.transform.localPosition = new Vector3(mainCanvasRect.rect.width * (isForward ? 1 : -1) , 0);
			show.gameObject.SetActive (true);
			show.transform.DOLocalMoveX (0, 0.3f);
			hide.transform.DOLocalMoveX (-mainCanvasRect.rect.width * (isForward ? 1 : -1), 0.3f);

			Observable.Timer (System.TimeSpan.FromSeconds (0.3f))
				.Subscribe (_ => {
					hide.gameObject.SetActive (false);
					// Re-centres the hidden screen so it starts from the middle the next time it
					// is shown.
					hide.transform.localPosition = Vector3.zero;
					hide.interactable = true;
					show.interactable = true;
				});
			break;
		}
	}

	/// <summary>
	/// Coin-priced items (cost &gt; 0) show icon and cost while locked. Costs of 0 or -1 show the
	/// lock instead. For example, a locked item with cost -1 shows only the lock. The cost text is
	/// written whatever the lock state.
	/// </summary>
	public void showChoose(){
		for (int i = 0; i < btnChooseList.Count; i++) {
			var isLocked = dataSave.itemLockList[i];
			var isCoinPriced = db.itemCostList[i] > 0;
			if(IxbeVel.findChildObj(btnChooseList[i].transform, "icon"))
				IxbeVel.findChildObj(btnChooseList[i].transform, "icon").SetActive(isLocked && isCoinPriced);
			if(IxbeVel.findChildObj(btnChooseList[i].transform, "cost"))
				IxbeVel.findChildObj(btnChooseList[i].transform, "cost").SetActive(isLocked && isCoinPriced);
			if(IxbeVel.findChildObj(btnChooseList[i].transform, "lock"))
				IxbeVel.findChildObj(btnChooseList[i].transform, "lock").SetActive(isLocked && !isCoinPriced);
			if (IxbeVel.findChildObj (btnChooseList [i].transform, "cost"))
				IxbeVel.findChildObj (btnChooseList [i].transform, "cost").GetComponent<Text> ().text = db.itemCostList [i].ToString ();
		}
	}

	//Buttons

	public void btnPlay(){
		VSound.Click();
		changeScreen(screenCanvasGroup[1], screenCanvasGroup[0], typeAnimaNum);

	}

	public void btnMoreGames(){
		// Reads field 1 of the account entry whose code matches db.accountID.
		Application.OpenURL("market://search?q=pub:"+db.accounts.FirstOrDefault(x => x.code == db.accountID).value[1]);
	}

	public void btnPolicy(){
		Application.OpenURL(db.accounts.FirstOrDefault(x => x.code == db.accountID).value[4]);
	}

	public void btnShare(){
		VSound.Click();
		string url_app = db.accounts.FirstOrDefault(x => x.code == db.accountID).value[2]+" ссылка на апу";
		string message = LanguageController.GetString("iplay")+" "+LanguageController.GetString("inapp")+" "+LanguageController.GetString("app_name")+" "+url_app;

		shareCanvasGroup.alpha = 0;
		// Time in milliseconds with the decimal point removed; for example, 12.3456 s gives
		// "12345.6" and then "img_123456".
		string fileName = "img_"+(Time.time*1000).ToString().Replace(".", string.Empty);
		GetComponent<Share>().OnShareTextWithImage(message, fileName, shareRect);
		Debug.Log ("btn_share_click"+"\nText: "+message);
		// The share panel is hidden while the image is captured and becomes visible again two
		// frames later.
		Observable.TimerFrame(2).Subscribe(_ => shareCanvasGroup.alpha = 1);

	}
	public void sndButton(string name){
		VSound.Play(name, false, true, true);
	}

	public void btnSaveImage(){
		VSound.Click();
		SaveImage();
	}

	private void SaveImage(){
		shareCanvasGroup.alpha = 0;
		string folderName = "/"+LanguageController.GetString("app_name")+"/";
		// The "u" timestamp format has its trailing Z removed and its colons replaced by
		// underscores to form the file name.
		string fileName = "img_"+System.DateTime.Now.ToString("u").Replace("Z", string.Empty).Replace(":", "_")+".png";

		GetComponent<Share>().OnSaveImage(folderName, fileName, shareRect);
		Debug.Log ("btn_save_click");
		Observable.TimerFrame (2).Subscribe (_ => shareCanvasGroup.alpha = 1);
	}

	public void btnShowAds(){
		VSound.Click();
		adsDisposible.Clear();

		rxPopup.init(0);
		rxPopup.getResult.Where (r => r == ShowResult.Finished).Take (1)
			.Subscribe(_ => {
				// The reward is the current coins times coinKAds, truncated, but never less than
				// coinForAds. With 200 coins, coinKAds 0.5 and coinForAds 150, 100 is raised to
				// 150, giving 350.
				gameMode.currentCoin.Value += Mathf.Clamp(((int)(gameMode.currentCoin.Value * db.coinKAds)), db.coinForAds, int.MaxValue);
				// The new total is stored in the progress entry of the last chosen item.
				dataSave.typeData[choose].coin = gameMode.currentCoin.Value;
				gameMode.Save();
				rxPopup.gameObject.SetActive (false);

				VSound.Play("coinAds", false, true, true);
			})
			.AddTo(adsDisposible);
	}

	//Data
	public DataSave LoadProgress(){

		// A new save locks every item whose cost is not 0. It adds one typeData per item with
		// evolution entries indexed 0 through names.Count, and stores it at once so later calls
		// read it back.
		if(!PlayerPrefs.HasKey("data")) {
			DataSave ds = new DataSave();
			ds.coin = 0;
			ds.itemLockList = new List<bool>();
			for (int i = 0; i < db.itemCostList.Count; i++)
			{
				ds.itemLockList.Add(db.itemCostList[i] == 0 ? false : true);
			}

			ds.typeData = new List<DataSave.TypeData>();
			for (int i = 0; i < ds.itemLockList.Count; i++)
			{
				ds.typeData.Add(new DataSave.TypeData("choose"+i, 1, 0, new List<DataSave.ItemEvolutionData>()));
				ds.typeData[i].itemsData = new List<DataSave.ItemEvolutionData>();
				for (int j = 0; j <= db.setupItems[i].names.Count; ++j)
				{
					ds.typeData[i].itemsData.Add(new DataSave.ItemEvolutionData(j, 0, 0));
				}
			}

			print(ds.itemLockList.Count+" = ds.itemLockList.Count");
			PlayerPrefsSerializer.Save("data", ds);

			return ds;
		}
		return (DataSave) PlayerPrefsSerializer.Load("data");
	}

	public void SaveProgress(DataSave ds){
		PlayerPrefsSerializer.Save("data", ds);
	}
	//Data-Event

	void Update(){
		// Escape quits from the main screen. From screen 1 or 2 it goes back only when that screen
		// is interactable, so the key does nothing mid-transition.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(screenCanvasGroup[0].gameObject.activeSelf)
				Application.Quit();
			if(!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[1].gameObject.activeSelf && screenCanvasGroup[1].interactable )
				btnBack2();
			if(!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[2].gameObject.activeSelf && screenCanvasGroup[2].interactable )
				btnBack();
		}
	}

	/// <summary>
	/// An editor context-menu action that wipes every PlayerPrefs key, including the "data" save.
	/// </summary>
	[ContextMenu("Delete Prefs")]
	void deletePrefs(){
		PlayerPrefs.DeleteAll();
	}

}
