/*
 * Steps an Image through spriteList. Enabling shows the first sprite, each Next shows the
 * following one, and stepping past the last sprite fires onEnd instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent (typeof (Image))]
public class ImageList : MonoBehaviour
{
    public Sprite[] spriteList = new Sprite[0];

    public UnityEvent onEnd;

    private Image image;
    private int index;

    void Awake ()
    {
        image = GetComponent<Image>();
    }

    void OnEnable ()
    {
        index = 0;

        if (spriteList.Length > 0)
        {
            image.sprite = spriteList[index];
        }
    }

    public void Next ()
    {
        // index keeps growing past the end, so every later Next call fires onEnd again until the
        // component is re-enabled.
        index++;

        if (index < spriteList.Length)
        {
            image.sprite = spriteList[index];
        }
        else
        {
            onEnd.Invoke();
        }
    }
}
