using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// Named pools of VItem prefabs; poolList is static, so the most recently awakened VPool defines
/// the pools for every caller.
/// </summary>
public class VPool : MonoBehaviour
{
	public static List<Pool> poolList; //Лист поулов

	[Header("Настройки")]
	public float timeAutoClearPool; //Через какое время чистить пулы
	public List<Pool> poolSetupList; //Определние пулов. В каждом пуле прописаны свои обекты

	[Serializable]
	public class Pool
	{
		public string name; //Имя пула
		public GameObject prefab; //Префаб объекта
		public Transform parent; //Родитель прификса
		public List<VItem> items; //Листа обектов созданных из префаба
	}

	/// <summary>
	/// Инициализация настроек и пулов
	/// </summary>
	private void Awake()
	{
		poolList = new List<Pool>(poolSetupList);
		// Items that call DestroyItem are removed from their pool via this event.
		VItem.destroyEvent.Subscribe(x => RemoveItem(x)).AddTo(this);

		// The clear check runs every 10 seconds, so an item is removed between timeAutoClearPool
		// and timeAutoClearPool plus 10 s after its last use.
		if (timeAutoClearPool > 0)
			Observable.Interval(TimeSpan.FromSeconds(10))
				.Subscribe(_ => ClearNotUseItemPool()).AddTo(this);
	}

	//Добавление нового объекта в пул
	static VItem AddItem(Pool pool)
	{
		GameObject item = Instantiate(pool.prefab, pool.parent);
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;

		VItem itemVitem = item.GetComponent<VItem>();
		itemVitem.nameItem = pool.name;
		pool.items.Add(itemVitem);

		return itemVitem;
	}

	/// <summary>
	/// Получение объекта из указанного пула
	/// </summary>
	/// <param name="namePool">Имя пула</param>
	/// <returns></returns>
	public static VItem GetItem(string namePool, bool enable = true)
	{
		Pool pool = poolList.FirstOrDefault(x => x.name == namePool);
		if (pool == null)
			return null;

		//Есть ли свободный объект в пуле
		VItem availableItemBlock = pool.items.FirstOrDefault(x => !x.isActive.Value);
		if (availableItemBlock != null)
		{
			availableItemBlock.transform.SetAsLastSibling();

			//Включение объекта
			if (enable)
				availableItemBlock.gameObject.SetActive(true);
			//Только пометка объекта как активного
			else
				availableItemBlock.isActive.Value = true;

			return availableItemBlock;
		}

		//Если небыло свободного, то создается новый объект
		return AddItem(pool);
	}

	/// <summary>
	/// Уничтожение объекта пула
	/// </summary>
	/// <param name="itm">Ссылка на объект</param>
	/// <param name="isDestroy">Уничтожать или нет объект</param>
	public static void RemoveItem(VItem itm, bool isDestroy = true)
	{
		// Items whose nameItem matches no pool are left alive; otherwise the item leaves its pool
		// and its GameObject is destroyed when isDestroy is set.
		Pool pool = poolList.FirstOrDefault(x => x.name == itm.nameItem);
		if (pool == null)
			return;

		pool.items.Remove(itm);
		if (isDestroy)
			Destroy(itm.gameObject);
	}

	/// <summary>
	/// Метод истребления неиспользуемых объектов
	/// </summary>
	public void ClearNotUseItemPool()
	{
		float time = Time.time;
		// Removal is deferred to a second pass because RemoveItem changes pool.items, which cannot
		// be altered while it is being enumerated.
		List<VItem> removeStack = new List<VItem>();

		foreach (Pool pool in poolList)
		{
			foreach (VItem block in pool.items)
			{
				if (!block.gameObject.activeInHierarchy &&
					time - block.lastUseTime >= timeAutoClearPool && 
					!block.isNotDestroy)
					removeStack.Add(block);
			}
		}

		foreach (VItem remBlock in removeStack)
			RemoveItem(remBlock);
	}
}
