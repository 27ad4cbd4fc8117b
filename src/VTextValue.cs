using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Writes the value of a reactive float into this object's Text component. Each change is formatted
/// as a whole number, a fixed-point number or the default string form, depending on the chosen
/// format.
/// </summary>
public class VTextValue : MonoBehaviour {
	public enum FormatValue {
		i,
		f,
		s
	}

	public string nameText;
	public FloatReactiveProperty value;
	public FormatValue format;
	Text text;
	CompositeDisposable dis;

	void OnEnable()
	{
		dis = new CompositeDisposable ();
		text = GetComponent<Text> ();
		// With format i, 7.8 shows as "8". With format f, it uses the culture's fixed-point
		// digits.
		value.Subscribe (x => {
			if (format == FormatValue.i)
			{
				text.text = x.ToString("0");
			}
			if (format == FormatValue.f)
			{
				text.text = x.ToString("F");
			}
			if (format == FormatValue.s)
			{
				text.text = x.ToString();
			}
		}).AddTo(dis);
	}

	void OnDisable()
	{
		// Clearing the subscription stops updates while the object is disabled, and OnEnable
		// creates a new one.
		dis.Clear ();
	}

	public static VTextValue FindText(string nameText) {
		// FindObjectsOfTypeAll also returns inactive objects. The result is null when no name
		// matches.
		return Resources.FindObjectsOfTypeAll <VTextValue>().FirstOrDefault (x => x.nameText == nameText);
	}
}
