// Stand-in for the Unity engine API (UnityEngine.Canvas, CanvasGroup): not Unity, only what the game's scripts call; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
