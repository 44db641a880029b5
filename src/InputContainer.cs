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

        foreach (TypedPrefab i in prefabs)
        {
            if (i.type == type)
            {
                targetPrefab = i.prefab;
            }
        }

        if (targetPrefab == null)
        {
            Debug.LogError("Target prefab is NULL! Current input type - " + type);
            return;
        }

        GameObject t = Instantiate (targetPrefab) as GameObject;
        t.transform.SetParent(parent, false);

        if (onMobileInputCreated != null)
        {
            onMobileInputCreated(t.GetComponent <VehicleMobileInput>());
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
