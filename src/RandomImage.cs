/*
 * Shows one sprite picked at random from the list on this object's Image at start; an empty list
 * changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RandomImage : MonoBehaviour
{
    private Image image;
    public Sprite[] images = new Sprite[0];

    void Start()
    {
        image = this.GetComponent<Image>();
        if (images.Length > 0)
        {
            image.sprite = images[Random.Range(0, images.Length)];
        }
    }
}
