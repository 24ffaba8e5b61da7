/*
 * Serializable Unity event carrying a Color, so the inspector can wire it.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<UnityEngine.Color>
{
}
