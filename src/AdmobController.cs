using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Keeps one AdMob interstitial requested and shows it when the screen changes.
/// </summary>
public class AdmobController : MonoBehaviour
{
	public static AdmobController Instance;

	public string interstitialId; //ID межстраничной рекламы

	private InterstitialAd interstitial;

	private void Awake()
	{
		Instance = this;
		RequestInterstitial();
	}

	//Запрос новой межстраничной рекламы
	private void RequestInterstitial()
	{
		interstitial = new InterstitialAd(interstitialId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	//Показ рекламы при смене экрана, если она загружена
	public void SceneLoading()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
			RequestInterstitial();
		}
	}
}
