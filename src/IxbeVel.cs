using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IxbeVel : MonoBehaviour
{
	//Поиск сложного объекта
	public static GameObject findChildObj(Transform trans, string name)
	{
		Transform[] childTransform = trans.GetComponentsInChildren<Transform>(true);
		Transform child = childTransform.FirstOrDefault(x => x.name == name);
		return (child) ? child.gameObject : null;
	}

	//Парсинг строки
	public static List<string> parseString(string sourceText, string separator = "|")
	{
		List<string> strArray = new List<string>();
		string tempStr = string.Empty;

		// A null source is not caught here and fails on sourceText.Length.
		if (sourceText == string.Empty)
		{
			Debug.LogError("Источник, пустая строка");
			return strArray;
		}

		//Посимвольно читаем строку
		for (int i = 0; i < sourceText.Length; i++)
		{
			string readStr = sourceText[i].ToString();

			//начинаем новую подстроку, как только встречаю разделитель
			if (readStr == separator)
			{
				strArray.Add(tempStr);
				tempStr = string.Empty;
			}
			//игнорируем пробелы в начале новой строки
			else if (tempStr != string.Empty || readStr != " ")
			{
				tempStr += readStr;

				//добовление в массив последней строки, так как нет разделителя
				if (i == (sourceText.Length - 1))
					strArray.Add(tempStr);
			}
		}

		return strArray;
	}

	//Уничтожить всех потомков, кроме исключения
	public static void destroyAllChild(Transform trans, GameObject exceptObj = null)
	{
		List<GameObject> childObj = new List<GameObject>();

		//Записываем потомков в оперативную память
		for (int i = 0; i < trans.childCount; i++)
		{
			if (!exceptObj || exceptObj != trans.GetChild(i).gameObject)
				childObj.Add(trans.GetChild(i).gameObject);
		}

		//Удаление объектов и вычистка оперативной памяти
		for (int i = 0; i < childObj.Count; i++)
		{
			Destroy(childObj[i]);
		}
	}

	//Перемешать List
	public static void mixList(IList list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			int rnd = Random.Range(i, list.Count);
			object temp = list[i];
			list[i] = list[rnd];
			list[rnd] = temp;
		}
	}

	//Получить время в строке
	public static string timeString(float time, int kol = 1)
	{
		switch (kol)
		{
			//x
			case 0:
				return time.ToString("0");

			//x:xx
			case 1:
				return $"{Mathf.Floor(time / 60):00}:{(int)time % 60:00}";

			//x:xx:xxx
			case 2:
				return $"{Mathf.Floor(time / 60):00}:{(int)time % 60:00}:{(int)(time % 1 * 100):00}";

			default:
				return time.ToString();
		}
	}

	//Создание объекта в указанной позиции
	public static GameObject spawnObj(GameObject obj, Transform parent, Vector3 pos, Vector3 scale, bool isLocal)
	{
		GameObject obj0 = Instantiate(obj, parent);
		obj0.transform.localScale = scale;
		if (isLocal)
			obj0.transform.localPosition = pos;
		else
			obj0.transform.position = pos;

		return obj0;
	}

	//Создание объекта в локальной позиции. С дефолтными scale и localPosition
	public static GameObject spawnObj(GameObject obj, Transform parent)
	{
		GameObject obj0 = Instantiate(obj, parent);
		obj0.transform.localScale = Vector3.one;
		obj0.transform.localPosition = Vector3.zero;

		return obj0;
	}
}
