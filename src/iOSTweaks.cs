using UnityEngine;

/// <summary>
/// Holds inspector-assigned lists of objects to disable and to enable, plus one RectTransform.
/// </summary>
public class iOSTweaks : MonoBehaviour {
	public GameObject[] disableGameObjects;
	public GameObject[] enableGameObject;
	public RectTransform choose;
}
