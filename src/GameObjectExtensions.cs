/*
 * Lets callers ask a GameObject whether it is active in the hierarchy.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Returns activeInHierarchy, so the result is false whenever any parent is inactive, even if
    /// the object itself is set active.
    /// </summary>
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
