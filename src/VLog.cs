using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class VLog : MonoBehaviour
{
	public CanvasGroup canvasGroup; //CanvasGroup контроллер окна логов
	public Text text; //Поле текста для вывода инфо логов
	public Slider slider; //Слайдер, управляющий размером шрифта
	public Button logBtn; //Кнопка для скрытия/отображения окна логов
	public Button cleanBtn; //Кнопка для очистки окна логов

	public BoolReactiveProperty isShow; //Показывать или не показывать лог
	/// <summary>
	/// When set, the window destroys itself on enable, before any log hook or subscription is made.
	/// </summary>
	public bool isDestroy; //Устанавливать до первой сцены False. Уничтожает окон логов 

	private string myLog = string.Empty;
	private string output;
	private string stack;
	private CompositeDisposable dis;

	private void OnEnable()
	{
		dis = new CompositeDisposable();

		if (isDestroy)
		{
			Destroy(gameObject);
			return;
		}

		//Запуск перехвата ошибок
		Application.logMessageReceived += Log;

		//Скрытие/отображение окна логов
		isShow.Subscribe(b =>
		{
			if (!b)
			{
				canvasGroup.alpha = 0;
				canvasGroup.interactable = false;
			}
			else
			{
				canvasGroup.alpha = 1;
				canvasGroup.interactable = true;
			}
		}).AddTo(dis);

		//Меняем размер текста в зависимости от слайдера
		slider.OnValueChangedAsObservable()
			.Subscribe(x => text.fontSize = (int)(15 + x * 30))
			.AddTo(dis);

		//Скрыть/Отобразить лог
		logBtn.OnClickAsObservable()
			.Subscribe(_ => isShow.Value = !isShow.Value)
			.AddTo(dis);

		//Очистить лог
		cleanBtn.OnClickAsObservable()
			.Subscribe(_ => text.text = output = stack = myLog = string.Empty)
			.AddTo(dis);
	}

	private void OnDisable()
	{
		Application.logMessageReceived -= Log;
		dis.Clear();
	}

	//Отображение ошибок
	public void Log(string logString, string stackTrace, LogType type)
	{
		output = logString;

		//Раскарска ошибок в зависимости от типа
		if (type == LogType.Error)
			output = "<color=#FF3333>" + output + "</color>";

		if (type == LogType.Exception)
			output = "<color=#FF8888>" + output + "</color>";

		if (type == LogType.Warning)
			output = "<color=#FFFF88>" + output + "</color>";

		stack = stackTrace;
		// New lines are appended at the end; past 5000 characters the text is cut to its last
		// 4000, so the oldest lines are the ones dropped.
		myLog = myLog + "\n" + output;
		if (myLog.Length > 5000)
			myLog = myLog.Substring(myLog.Length - 4000);

		text.text = myLog;
	}
}
