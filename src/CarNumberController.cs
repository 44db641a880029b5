/*
 * Pushes one number string to every CarNumber listed; an empty array does nothing.
 */
using UnityEngine;

public class CarNumberController : MonoBehaviour
{
    public CarNumber[] carNumbers = new CarNumber[0];

    public void SetNumber(string number)
    {
        foreach(CarNumber carN in carNumbers)
        {
            carN.SetText(number);
        }
    }
}
