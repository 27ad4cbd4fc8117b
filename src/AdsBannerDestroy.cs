using UnityEngine;

/// <summary>
/// прячем\убираем рекламный баннер, когда он попадает в эту сцену
/// </summary>
public class AdsBannerDestroy : MonoBehaviour
{
    public bool isDestroy;
    void Awake()
    {
        Destroy(gameObject);
    }
}
