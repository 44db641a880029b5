/*
 * On each enable, instantiates the input prefab that matches InputManager.CurrentInputType as a
 * child, then raises onMobileInputCreated with its VehicleMobileInput component.
 */
using UnityEngine;

public class InputContainer : MonoBehaviour
{
    public TypedPrefab[] prefabs = new TypedPrefab[0];

    public event OnMobileInputCreatedDelegate onMobileInputCreated;

    private void OnEnable()
    {
        Transform parent = transform;

        InputType type = InputManager.CurrentInputType;

        Object targetPrefab = null;

        // The loop has no break, so when several entries share the type, the last one wins.
        foreach (TypedPrefab typedPrefab in prefabs)
        {
            if (typedPrefab.type == type)
            {
                targetPrefab = typedPrefab.prefab;
            }
        }

        // With no matching entry, nothing is created and subscribers are not notified.
        if (targetPrefab == null)
        {
            Debug.LogError("Target prefab is NULL! Current input type - " + type);
            return;
        }

        GameObject inputObject = Instantiate (targetPrefab) as GameObject;
        // Passing false keeps the prefab's local layout under this parent instead of its world
        // position.
        inputObject.transform.SetParent(parent, false);

        if (onMobileInputCreated != null)
        {
            // Subscribers receive null if the prefab has no VehicleMobileInput.
            onMobileInputCreated(inputObject.GetComponent <VehicleMobileInput>());
        }
    }

    [System.Serializable]
    public class TypedPrefab
    {
        public InputType type;

        public GameObject prefab;
    }

    public delegate void OnMobileInputCreatedDelegate(VehicleMobileInput input);
}
