/*
 * Makes the direct children of this object a single-choice group. Awake adds a RadioButton to each
 * child and wires any child Button to select that child's index. Selecting tints every item with
 * defaultColor and the chosen one with selectedColor, then notifies onSelectedItemChanged.
 * SelectItem is the outside entry point and ignores out-of-range indices.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioGroup : MonoBehaviour
{
    public delegate void SelectedItemChangedDelegate(int index);

    public SelectedItemChangedDelegate onSelectedItemChanged;

    public Color defaultColor = Color.grey;

    public Color selectedColor = Color.white;

    /// <summary>
    /// -1 means no initial choice; a valid index here is selected at the end of Awake.
    /// </summary>
    [Space] public int selectedItem = -1;

    private RadioButton[] radioButtons = new RadioButton[0];

    /// <summary>
    /// Zero until Awake has run, because the array starts empty.
    /// </summary>
    public int Count { get { return radioButtons.Length; } }

    private void Awake()
    {
        var trans = gameObject.transform;
        radioButtons = new RadioButton[trans.childCount];

        for (var i = 0; i < trans.childCount; ++i)
        {
            // The copy gives each listener its own index, since a for loop shares one variable
            // across iterations.
            var index = i;
            var child = trans.GetChild(i);
            radioButtons[index] = child.gameObject.AddComponent<RadioButton>();

            var button = child.gameObject.GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() => OnSelectedItemChanged(index));
            }
        }

        if (selectedItem != -1 && selectedItem >= 0 && selectedItem < radioButtons.Length)
        {
            OnSelectedItemChanged(selectedItem);
        }
    }

    private void OnSelectedItemChanged(int index)
    {
        foreach (var rb in radioButtons)
        {
            rb.SetColor(defaultColor);
        }

        radioButtons[index].SetColor(selectedColor);

        if (onSelectedItemChanged != null)
        {
            onSelectedItemChanged(index);
        }
    }

    public void SelectItem(int index)
    {
        if (index >= 0 && index < radioButtons.Length)
        {
            OnSelectedItemChanged(index);
        }
    }

    /// <summary>
    /// Per-child helper that only tints the child's Image; a child without an Image is left as it
    /// is.
    /// </summary>
    public class RadioButton : MonoBehaviour
    {
        private Button button;

        private Image image;

        private void Awake()
        {
            button = GetComponent<Button>();
            image = GetComponent<Image>();
        }

        public void SetColor(Color color)
        {
            if (image)
            {
                image.color = color;
            }
        }
    }
}
