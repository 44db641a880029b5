/*
 * Exposes a single Image reference on its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogHolder : MonoBehaviour
{
    public Image image;
}
