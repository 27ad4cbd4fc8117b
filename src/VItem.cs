using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Pooled UI element: caches child components by object name so callers can fetch them without
/// repeated GetComponent searches.
/// </summary>
public class VItem : MonoBehaviour
{
	/// <summary>
	/// Static and shared by every VItem; VPool subscribes to it and removes the sender from its
	/// pool.
	/// </summary>
	public static Subject<VItem> destroyEvent = new Subject<VItem>(); //Событие при уничтожении любого элемента

	[Header("Настройки")]
	public string nameItem; //Имя префаба
	public bool isTakeImage; //Нужно ли брать картинки
	public bool isTakeText; //Нужно ли брать тексты
	public bool isTakeBtn; //Нужно ли брать кнопки
	public bool isTakeRect = true; //Нужно ли брать RectTransform
	[HideInInspector]
	public int numberTypeItem; //Номер типа элемента
	public bool isFixed; //Фиксирован ли элемент
	public bool isUseScreenControl;// Использует ли элемент управление экраном 
	/// <summary>
	/// Set means ClearNotUseItemPool skips this item, and lastUseTime is not updated on activation
	/// changes.
	/// </summary>
	public bool isNotDestroy; //Элемент существует всегда. Не уничтожается через timeAutoClearPool

	[Header("Парметры")]
	public BoolReactiveProperty isActive; //Активен ли элемент
	public bool isEngaged; //Занят ли данный элемент
	[HideInInspector]
	public float lastUseTime; //Время последнего использования. Нужно для чистки пула

	[Header("Ресурсы")]
	public List<Res> res; //Картинка, текст, кнопка

	[System.Serializable]
	public class Res
	{
		public string nameObject; //Имя объекта у дочернего
		public RectTransform rect; //ResctTransform объекта у дочернего
		public Image image; //Картинка дочернего объекта
		public Text txt; //Текст дочернего объекта
		public Button btn; //Кнопка дочернего объекта

		public Res(string nameObject, RectTransform rect, Image image, Text txt, Button btn)
		{
			this.nameObject = nameObject;
			this.rect = rect;
			this.image = image;
			this.txt = txt;
			this.btn = btn;
		}
	}

	/// <summary>
	/// Resources must be collected before anything calls GetRect/GetImage/GetText/GetBtn, so this
	/// runs in Awake rather than Start.
	/// </summary>
	private void Awake()
	{
		TakeRes();

		// Every change of isActive (on or off) stamps lastUseTime, so the pool's idle timer counts
		// from the last enable or disable.
		isActive
			.Where(_ => !isNotDestroy)
			.Subscribe(_ => lastUseTime = Time.time)
			.AddTo(this);
	}

	/// <summary>
	/// Rebuilds res from scratch; the root object is stored under the name "self" and children
	/// under their own names, so duplicate child names resolve to the first one in hierarchy order.
	/// </summary>
	public void TakeRes()
	{
		res.Clear();

		// The true argument includes inactive children, so hidden parts of the element are still
		// found.
		Transform[] childTransform = GetComponentsInChildren<Transform>(true);

		//Парсанг всех объектов
		for (int i = 0; i < childTransform.Length; i++)
		{
			RectTransform r_rect = null;
			Image r_image = null;
			Text r_txt = null;
			Button r_btn = null;

			//Если нужно RectTransform
			if (isTakeRect)
				r_rect = childTransform[i].GetComponent<RectTransform>();

			//Если нужна Image
			if (isTakeImage)
				r_image = childTransform[i].GetComponent<Image>();

			//Если нужен Text
			if (isTakeText)
				r_txt = childTransform[i].GetComponent<Text>();

			//Если нужна Button
			if (isTakeBtn)
				r_btn = childTransform[i].GetComponent<Button>();

			//Если нужен хоть 1 элемент
			if (isTakeRect || isTakeImage || isTakeText || isTakeBtn)
				res.Add(new Res((childTransform[i].gameObject == gameObject) ? "self" : childTransform[i].name, r_rect, r_image, r_txt, r_btn));
		}
	}

	/// <summary>
	/// isActive mirrors the object's enabled state; VPool treats an item with isActive false as
	/// free for reuse.
	/// </summary>
	private void OnEnable()
	{
		isActive.Value = true;
	}

	private void OnDisable()
	{
		isActive.Value = false;
	}

	//Уничтожить данный объект
	public void DestroyItem()
	{
		destroyEvent.OnNext(this);
		Destroy(this);
	}

	//Получить RectTransform
	public RectTransform GetRect(string nameObject = "self")
	{
		Res resBlock = res.FirstOrDefault(x => x.nameObject == nameObject);
		if (resBlock == null)
		{
			Debug.Log($"Не найден объект <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		if (resBlock.rect == null)
		{
			Debug.Log($"Не найден <color=#ffff44>RectTransform</color> у объекта <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		return resBlock.rect;
	}

	//Получить Image
	public Image GetImage(string nameObject = "self")
	{
		Res resBlock = res.FirstOrDefault(x => x.nameObject == nameObject);
		if (resBlock == null)
		{
			Debug.Log($"Не найден объект <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		if (resBlock.image == null)
		{
			Debug.Log($"Не найден <color=#ffff44>Image</color> у объекта <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		return resBlock.image;
	}

	//Получить Text
	public Text GetText(string nameObject = "self")
	{
		Res resBlock = res.FirstOrDefault(x => x.nameObject == nameObject);
		if (resBlock == null)
		{
			Debug.Log($"Не найден объект <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		if (resBlock.txt == null)
		{
			Debug.Log($"Не найден <color=#ffff44>Text</color> у объекта <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		return resBlock.txt;
	}

	//Получить Button
	public Button GetBtn(string nameObject = "self")
	{
		Res resBlock = res.FirstOrDefault(x => x.nameObject == nameObject);
		if (resBlock == null)
		{
			Debug.Log($"Не найден объект <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		if (resBlock.btn == null)
		{
			Debug.Log($"Не найден <color=#ffff44>Button</color> у объекта <color=#ff4444><b>{nameObject}</b></color>");
			return null;
		}

		return resBlock.btn;
	}
}
