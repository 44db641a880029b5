/*
 * Attaches an integer ID to its GameObject.
 */
using UnityEngine;

public class CustomWheel : MonoBehaviour
{
    public int ID;
}
