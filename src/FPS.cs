/*
 * Shows a smoothed frame time and frame rate in the top-left corner through immediate-mode GUI,
 * with the font size scaled to the screen height.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    private float deltaTime = 0.0f;

    public int Fontsize = 2;

    public Color TextColor = Color.white;

    private void Update()
    {
        // This is an exponential moving average. Each frame moves the stored value 10% of the way
        // toward the latest frame time, so a single slow frame barely shifts the readout.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 30);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * Fontsize / 30;
        style.normal.textColor = TextColor;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
