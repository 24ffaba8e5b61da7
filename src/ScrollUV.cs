/*
 * Holds two scroll speeds that the constructor sets to 0.5; Update and Main are empty, so nothing
 * moves.
 */
using UnityEngine;

[System.Serializable]
public class ScrollUV : MonoBehaviour
{
    public float scrollSpeed_X;
    public float scrollSpeed_Y;

    public ScrollUV()
    {
        this.scrollSpeed_X = 0.5f;
        this.scrollSpeed_Y = 0.5f;
    }

    public virtual void Update()
    {
    }
    public virtual void Main()
    {
    }
}
