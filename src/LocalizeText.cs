/*
 * On Russian systems, replaces the sibling Text with text_ru, turning [enter] into line breaks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
    public string text_ru;
    // Use this for initialization
    void Awake ()
    {
	    if(Application.systemLanguage == SystemLanguage.Russian)
        {
            GetComponent<Text>().text = text_ru.Replace("[enter]", "\n");
        }
	}
}
