/*
 * UnityEvent subclass whose listeners receive three float values per invoke.
 */
using UnityEngine.Events;

public class HSVChangedEvent : UnityEvent<float, float, float>
{
}
