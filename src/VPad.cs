using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

/// <summary>
/// Popup panel that slides padRect between showV3 and hideV3, instantly or with a DOTween tween.
/// </summary>
public class VPad : MonoBehaviour
{
	[Header("UI и объекты")]
	public RectTransform padRect; //PanelRect, которая скрывается/показывается

	[Header("Настройки")]
	public int showType; //Тип анимации отображения. 0 - anchoredPosition; 1 - DoTween
	public int hideType; //Тип анимации уничтожения. 0 - anchoredPosition; 1 - DoTween
	public bool isShowOnEnable; //Показывать сразу
	public Vector3 showV3; //Позиция отображения
	public Vector3 hideV3; //Позиция уничтожения

	[Header("Параметры")]
	public BoolReactiveProperty isOpen; //Элемент открыт
	/// <summary>
	/// isShow drives padRect's active state; isOpen turns true only once the show has finished.
	/// </summary>
	public BoolReactiveProperty isShow; //Элемент производит анимацию открытия или закрытия

	//2 переменных для контроля анимации Show и Hide
	private DG.Tweening.Tweener showTween;
	private DG.Tweening.Tweener hideTween;
	public float timeAnima = 0.3f; //время исполнения анимации
	private SerialDisposable showSubscription = new SerialDisposable();

	/// <summary>
	/// Must be called by the owner; it subscribes isShow to the panel's active state until this
	/// component is disabled.
	/// </summary>
	public void OnEnableInScene()
	{
		//Отображает/скрывает объект в зависимости от isShow
		isShow.TakeUntilDisable(this)
			.Subscribe(padRect.gameObject.SetActive);

		//Сразу скрывать или отображать паннель
		if (!isShowOnEnable)
			Hide(0);
		else
			Show(0);
	}

	/// <summary>
	/// Отображение
	/// </summary>
	/// <param name="type">Тип открытия PopUp (-1 - значению показа по дефолту, 0 - моментально, 1 - анимация)</param>
	public void BtnShow(int type)
	{
		// Each call replaces the previous call's subscription, which lives until this component is
		// disabled.
		showSubscription.Disposable = isShow.TakeUntilDisable(this)
			.Subscribe(padRect.gameObject.SetActive);

		VSound.Play("popupOpen");

		//Показ реклам при переключении сцен
		if (type == 0)
		{
			AdmobController.Instance.SceneLoading();

			//Если не хочет показывать сразу (по реклама)
			Observable.Timer(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ => Show(type == -1 ? showType : type));
		}
		else
		{
			Show(type == -1 ? showType : type);
		}
	}

	/// <summary>
	/// Скрытие
	/// </summary>
	/// <param name="type">Тип закрытия PopUp (-1 - значению скрытия по дефолту, 0 - моментально, 1 - анимация)</param>
	public void BtnHide(int type)
	{
		VSound.Play("popupClose");
		Hide(type == -1 ? hideType : type);
	}

	//Отображение в зависимости от типа
	private void Show(int type)
	{
		switch (type)
		{
			//Сразу
			case 0:
				isOpen.Value = true;
				isShow.Value = true;
				padRect.anchoredPosition = showV3;
				break;

			//Анимация DoTween
			case 1:
				//Показывать если еще не показываем
				if (!isOpen.Value)
				{
					isShow.Value = true;
					showTween?.Kill();
					// Killing the previous tween keeps two show tweens from fighting over
					// anchoredPosition.
					showTween = padRect.DOAnchorPos(showV3, timeAnima).OnComplete(() => isOpen.Value = true);
				}
				else
				{
					Hide(1);
				}
				break;
		}
	}

	//Скрытие в зависимости от типа
	private void Hide(int type)
	{
		switch (type)
		{
			//Сразу
			case 0:
				// Instant hide moves the panel first, then deactivates it through isShow.
				padRect.anchoredPosition = hideV3;
				isOpen.Value = false;
				isShow.Value = false;
				break;

			//Анимация DoTween
			case 1:
				hideTween?.Kill();
				// The show tween is not killed here, so a show still running can overlap this
				// hide.
				hideTween = padRect.DOAnchorPos(hideV3, timeAnima).OnComplete(() =>
				{
					isOpen.Value = false;
					isShow.Value = false;
				});
				break;
		}
	}
}
