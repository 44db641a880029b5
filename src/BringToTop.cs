using UnityEngine;

public class BringToTop : MonoBehaviour
{
    void OnEnable()
    {
        transform.SetAsLastSibling();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
