using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataSave
{
    [Serializable] public class TypeData
    {
        public string name;   //Имя типа иконок
        public int maxLevel; //Максимальный уровень сборки в иконке
        public int coin; //Кол-во накоплений
        public List<ItemEvolutionData> itemsData; //Список всех элементов данного типа
        public TypeData(string name, int maxLevel, int coin, List<ItemEvolutionData> itemsData)
        {
            this.name = name;
            this.maxLevel = maxLevel; 
            this.coin = coin; 
            this.itemsData = itemsData; 
        }
    }
  
    [Serializable] public class ItemEvolutionData
    {
        public int level;  //Уровень эволюции иконки
        public int count;  //Сколько всего нужно кликов
        public int buyCount; //Сколько было куплено кликов
        public ItemEvolutionData(int level, int count, int buyCount)
        {
            this.level = level;
            this.count = count; 
            this.buyCount = buyCount; 
        }
    }

    public int version;
    public int coin;  //Текущее кол-во монет
    public List<bool> itemLockList; //Список заблокированных видео по уровню
    public List<TypeData> typeData;  //Данные по всем доступным иконкам
}
