/*
 * Watches the sibling InputField and, on every text change, fires one of two events depending on
 * whether the text has at least minLength characters.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputFieldController : MonoBehaviour
{
    public int minLength;

    public UnityEngine.Events.UnityEvent onLengthReached, onLengthNotReached;

    private void Start()
    {
        GetComponent<InputField>().onValueChanged.AddListener(OnTextChanged);
    }

    public void OnTextChanged(string text)
    {
        // The test is inclusive: with minLength 3, "abc" raises onLengthReached and "ab" raises
        // onLengthNotReached.
        if (text.Length >= minLength)
        {
            onLengthReached.Invoke();
        }
        else
        {
            onLengthNotReached.Invoke();
        }
    }
}
