/*
 * Stores serializable objects in PlayerPrefs by binary-serializing them and saving the bytes as a
 * Base64 string under the given key. Both load methods reverse this with the one shared formatter.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using System.Linq;

public class PlayerPrefsSerializer {

    public static BinaryFormatter bf = new BinaryFormatter();

    public static void Save(string prefKey, object serializableObject) {

        MemoryStream memoryStream = new MemoryStream();

        bf.Serialize(memoryStream, serializableObject);

        string prefValue = Convert.ToBase64String(memoryStream.ToArray());
        PlayerPrefs.SetString(prefKey, prefValue);
    }

    public static object Load(string prefKey) {

        string prefValue = PlayerPrefs.GetString(prefKey, string.Empty);
        // A missing key gives back the empty default, so this yields null.
        if (prefValue == string.Empty) return null;

        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(prefValue));

        return bf.Deserialize(memoryStream);
    }
    
    public static object Load<T>(string prefKey)  
    {
        // Here absence is detected with HasKey and yields default(T) instead.
        if(!PlayerPrefs.HasKey(prefKey)) return default(T);
        string prefValue = PlayerPrefs.GetString(prefKey);
        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(prefValue));
        return (T) bf.Deserialize(memoryStream);
    }
}
