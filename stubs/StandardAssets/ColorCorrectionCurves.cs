// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects.ColorCorrectionCurves): keeps the image effect's saturation; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : UnityEngine.MonoBehaviour
    {
        public float saturation = 1f;
    }
}
