using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class CarColorChanger : MonoBehaviour {

    private MeshRenderer meshRenderer;

    void Awake() {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public void SetColor(Color color) {

        if (meshRenderer == null) {
            return;
        }

        Material mat = meshRenderer.material;

        // Look carefully the materials of the cars and you'll see that 4 channels (R,G,B,A) are packed in one texure. So to tine all the colors we need to change
        // all of this channels.
        mat.SetColor("_RedColor", color);
        mat.SetColor("_GreenColor", color);
        mat.SetColor("_BlueColor", color);
        mat.SetColor("_AlphaColor", color);
        meshRenderer.material = mat;
    }
}
