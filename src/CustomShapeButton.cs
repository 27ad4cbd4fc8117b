/*
 * Limits clicks on a UI image to its visible pixels. When the canvas raycaster asks whether a
 * screen point hits, the point is mapped into the sprite's texture, and the hit counts only if
 * that texel's alpha is above zero. The image is cached in Start, and the sprite is read again on
 * every query so that sprite swaps are picked up.
 */
using UnityEngine;
 
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    private UnityEngine.UI.Image _image;
    private Sprite _sprite;
 
 
    void Start()
    {
       _image = GetComponent<UnityEngine.UI.Image>();
    }
 
    /// <summary>
    /// Detect input of the the mouse
    /// </summary>
    /// <param name="sp">Mouse position</param>
    /// <param name="eventCamera">Canvas Camera (if any)</param>
    /// <returns></returns>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        _sprite = _image.sprite;
 
        RectTransform rect = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, sp, eventCamera, out localPos);
        // Local coordinates are relative to the pivot; adding pivot times size shifts them to the
        // bottom-left corner. For example, with pivot 0.5 and width 200, a local x of -100 gives
        // p.x 0.
        Vector2 p = new Vector2(localPos.x + rect.pivot.x * rect.rect.width, localPos.y + rect.pivot.y * rect.rect.height);
        Rect textureRect = _sprite.textureRect;
        Rect rectRect = rect.rect;
        int x = 0;
        int y = 0;
 
        switch (_image.type)
        {
            case UnityEngine.UI.Image.Type.Sliced:
                //9sliced math adapted from UnityEngine.UI.Image
                var border = _sprite.border;
                // Sliced images keep their borders at one texture pixel per rect unit and stretch
                // only the centre. For example, with rect width 300, texture x 0 and width 100,
                // and borders of 20 and 20, p.x 160 maps to 20 + 140/260*60 ≈ 52.
                if (p.x < border.x)
                {
                    x = Mathf.FloorToInt(textureRect.x + p.x);
                }
                else if (p.x > rectRect.width - border.z)
                {
                    // The right border is measured back from the texture's right edge, so it stays
                    // unstretched however wide the rect is.
                    x = Mathf.FloorToInt(textureRect.x + textureRect.width - (rectRect.width - p.x));
                }
                else
                {
                    x = Mathf.FloorToInt(textureRect.x + border.x + ((p.x - border.x) / (rectRect.width - border.x - border.z))*(textureRect.width - border.x - border.z));
                }                   
                if (p.y < border.y)
                {
                    y = Mathf.FloorToInt(textureRect.y + p.y);
                }
                else if (p.y > rectRect.height - border.w)
                {
                    y = Mathf.FloorToInt(textureRect.y + textureRect.height - (rectRect.height - p.y));
                }
                else
                {
                    y = Mathf.FloorToInt(textureRect.y + border.y + ((p.y - border.y)/ (rectRect.height - border.y - border.w))*(textureRect.height-border.y-border.w));
                }
                break;
            default:
                //simple math here
                x = Mathf.FloorToInt(textureRect.x + textureRect.width * p.x / rectRect.width);
                y = Mathf.FloorToInt(textureRect.y + textureRect.height * p.y / rectRect.height);
                break;
        }
             
 
        //pixels not under rect return false in alpha test -> meaning you clicked outside of button
        try
        {
            Color c = _sprite.texture.GetPixel(x, y);
            return c.a > 0;
        }
        catch (UnityException e)
        {
            // GetPixel throws when the texture is not readable; the filter then removes itself and
            // reports this query as a miss.
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'\n" + e);
            Destroy(this);
            return false;
        }
    }
}
