using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class RxPopup : MonoBehaviour
{
    public Text messageText;
    [HideInInspector] public int typePopup;
    public ISubject<ShowResult> getResult = new Subject<ShowResult>();
    public BoolReactiveProperty isPressedOkBtn;
    
    public CompositeDisposable disPopup;

    public void init(int num = 0, int cost = 0)
    {
#if DEBGUG__SHOW_ADS
        show_add_test();
#endif
        if (disPopup == null)
        {
            disPopup = new CompositeDisposable();
        }
        else
        {
            disPopup.Clear();
        }
        
        gameObject.SetActive(true);
        isPressedOkBtn.Value = false;
        typePopup = num;

        int curCoin = Mathf.Clamp((int) (Game.instance.gameMode.currentCoin.Value * Game.instance.db.coinKAds), Game.instance.db.coinForAds, int.MaxValue);

        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            if (num == 0)
            {
                messageText.text = "Посмотреть рекламу и получить <b>" + curCoin + "</b> монет?";    
            }

            if (num == 1)
            {
                messageText.text = "Не хватает <b>" + cost + "</b> монет.\nПосмотреть рекламу и получить <b>" + curCoin + "</b> монет?";
            }

            if (num == 2)
            {
                messageText.text = "Купить выбранный элемент за <b>" + cost + "</b> монет?";
            }
            
            if (num == 3)
            {
                messageText.text = "Открыть новый элемент за просмотр рекламы?";
            }
            
            if (num == 4)
            {
                messageText.text = "Игра закончена.\nНачать сначала?";
            }
        }
        else
        {
            if (num == 0)
            {
                messageText.text = "View ads and get <b>" + curCoin + "</b> coins?";    
            }

            if (num == 1)
            {
                messageText.text = "Not enough <b>" + cost + "</b> coins.\nView ads and get <b>" + curCoin + "</b> coins?";
            }
            if (num == 2)
            {
                messageText.text = "Buy the selected item for <b>" + cost + "</b> coins?";
            }
            if (num == 3)
            {
                messageText.text = "Open new element for viewing ads?";
            }
            
            if (num == 4)
            {
                messageText.text = "Game over.\nStart again?";
            }
        }
    }

    public void OnOkPopupButton()
    {
        isPressedOkBtn.Value = true;
        // Popups 0, 1 and 3 are paid with a rewarded ad; its result goes to getResult.
        if (typePopup == 0 || typePopup == 1 || typePopup == 3)
        {
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = r => getResult.OnNext(r) });
        }
    }

    public void OnClosePopupButton()
    {
        VSound.Play("popupClose", false, true, true);
        gameObject.SetActive(false);
    }
    
    void show_add_test()
    {
        GameObject root = new GameObject();
        root.AddComponent<Canvas>();
        root.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        
        GameObject panel = new GameObject();
        panel.transform.SetParent(root.transform);
        panel.AddComponent<Image>();
        panel.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        panel.GetComponent<RectTransform>().anchorMax = Vector2.one;
        panel.transform.localPosition = Vector3.zero;
        panel.GetComponent<Image>().color = new Color(0,0,0,0.9f);

        GameObject text = new GameObject();
        text.transform.SetParent(root.transform);
        text.AddComponent<Text>();
        text.transform.localScale = Vector3.one;
        text.transform.localPosition = Vector3.zero;
        text.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        text.GetComponent<RectTransform>().anchorMax = Vector2.one;
        text.GetComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        text.GetComponent<Text>().text = "ADS SHOW";
        text.GetComponent<Text>().fontSize = 50;
        text.GetComponent<Text>().color = Color.green;
        text.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        
        
        Destroy(root, 1);
    }
}
