/*
 * Holds the cost label and claim button that BankomatController fills and wires.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankomatUIHolder : MonoBehaviour {

    public Text costText;
    public Button button;
	
}
