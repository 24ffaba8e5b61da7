/*
 * Declares a Bullet subtype that adds no members of its own.
 */
using UnityEngine;

public class FrozenField : Bullet {
}
