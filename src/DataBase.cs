using System;
using System.Collections.Generic;
using UnityEngine;

public class DataBase : MonoBehaviour
{
    [Serializable]
    public class EvolutionSetup
    {
        public List<string> names; //Имена объекта эволюции для каждого уровня
        public List<string> namesRU; //Имена объекта эволюции для каждого уровня
        public List<int> giveCoins;    //Монетки выдаваемые за катрку данного уровня
        public List<int> costs;    //Стоимость покупки иконки данного уровня
        public List<Sprite> sprites;   //Спрайты данного уровня
        public List<Sprite> shopSprites;   // Спрайты данного уровня для магаза
        public List<Rect> eyesRects;  //Прямоугольники векторных глаз объекта для каждого уровня
        public List<int> numverZone; //Вес слияния данного уровня
    }
    
    [Serializable]
    public class ZoneMove
    {
        public Transform leftUpTrans;
        public Transform rightDownTrans;
    }
    
    public class Accounts
    {
        public string code;
        public string[] value;

        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }
    
    public Accounts[] accounts = {
        new Accounts("BB", new string[]{"com.jalsazo.*", "JalsaZo", "#jalsazo", "white", "https://docs.example/privacy/bb"}),
        new Accounts("BBA", new string[]{"com.norrirel.*", "NorriRel+Apps", "#norrirelapps", "white", "https://docs.example/privacy/bba"}),
        new Accounts("YMA", new string[]{"com.zaldadex.*", "Zaldadex+Apps", "#yamiapps", "white", "https://docs.example/privacy/yma"}),
        new Accounts("BA", new string[]{"com.seltemex.*", "SelteMex", "#seltemex", "black", "https://docs.example/privacy/ba"}),
        new Accounts("BRB", new string[]{"com.belrodor.*", "BelroDor", "#belrodor", "black", "https://docs.example/privacy/brb"}),
        new Accounts("BNT", new string[]{"com.meltania.*", "MeltaniaGames", "#meltaniagames", "black", "https://docs.example/privacy/bnt"})
    };

    public string accountID;

    public int coinForAds = 50; //стоимость за просмотр рекламы
    public float coinKAds = 1.3f; //текущее кол-во монет * эту константу
    
    
    public float timeForGetCoin;  //Если прошло более этого времени с момента последнего получения монетки - дать монетку
    public float timeForGetBox;   //Если прошло более этого времени с момента последнего получения объекта на столе - дать перо
    public int itemsMaxInScreenCount; //максимально допустимое кол-во объектов на столе
    public float increaseCostK; //Коэффициент удорожания фигурок
    public List<int> itemCostList; //Список стоимости объектов для разных уровней
    public List<ZoneMove> zones;
   
    public List<EvolutionSetup> setupItems;  //Контейнер для всех настроек объектов по листам, для каждого уровня  
}
