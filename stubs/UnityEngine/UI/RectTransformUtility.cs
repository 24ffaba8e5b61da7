// Stand-in for UnityEngine's RectTransformUtility (screen point in rectangle test).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Tests the point against the rectangle placed at the RectTransform's world position, as on
        /// an overlay canvas where world units are screen pixels; the camera is not used.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return rect != null && rect.ContainsWorldPoint(screenPoint);
        }
    }
}
