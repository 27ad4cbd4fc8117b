using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// Shows the imageTrash child only while the pointer is held down on this object's Button. The
/// child is hidden at start and again on release.
/// </summary>
public class trashScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var button = GetComponent<Button>();
		var image = IxbeVel.findChildObj (transform, "imageTrash");
		image.SetActive (false);

		//按下去显示图片
		button.OnPointerDownAsObservable ().Subscribe (_ => {
			image.SetActive(true);
		});

		button.OnPointerUpAsObservable ().Subscribe (_ => {
			image.SetActive(false);
		});
	}
}
