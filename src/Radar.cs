/*
 * Each LateUpdate goes through CharacterStats.searhableCharacters and skips any character that
 * fails the filters. For each one left, it reuses the arrow stored on that character or creates
 * one, then colours it by team. A second pass over every arrow created so far drops, destroys or
 * hides those not shown this frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD radar: one arrow per other character (SearchableCharacter), turned toward it relative to
/// the direction the controlled body looks. StartRadar is called whenever that body changes.
/// </summary>
public class Radar : MonoBehaviour
{
    /// <summary>
    /// Set by each Awake, so the latest radar to wake holds the slot; StartRadar falls back to
    /// FindObjectOfType when it is empty.
    /// </summary>
    private static Radar instance;

    public RadarArrow arrowPrefab;
    private Color allyColor = Color.green;
    private Color enemyColor = Color.red;
    private float maxDistance = 100f;

    private Transform player;
    private Transform heading;
    private List<RadarArrow> arrows = new List<RadarArrow>();
    private List<RadarArrow> shownArrows = new List<RadarArrow>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Scenes without a radar (the menu demo) ignore the call.
    /// </summary>
    public static void StartRadar(Transform player)
    {
        if (instance == null)
        {
            instance = FindObjectOfType<Radar>();
        }
        if (instance != null)
        {
            instance.SetPlayer(player);
        }
    }

    private void SetPlayer(Transform newPlayer)
    {
        player = newPlayer;
        // heading falls back to the body itself; a horizontal look control, when the body has one,
        // replaces it so arrows follow the aim rather than the body's facing.
        heading = newPlayer;
        ComponentFinder componentFinder = newPlayer.GetComponent<ComponentFinder>();
        if (componentFinder.LookControlHorizontal != null)
        {
            heading = componentFinder.LookControlHorizontal;
        }
    }

    void LateUpdate()
    {
        // Rebuilt every frame; the pruning pass below hides any arrow not added here.
        shownArrows.Clear();

        if (player != null)
        {
            List<SearchableCharacter> characters = CharacterStats.searhableCharacters;
            for (int i = 0; i < characters.Count; i++)
            {
                SearchableCharacter sc = characters[i];
                // The root check skips every character under the same hierarchy root as the
                // player, so the controlled body never gets an arrow of its own.
                if (sc == null || sc.scTransform == null || sc.transform.root == player.root || sc.IsInvisible)
                {
                    continue;
                }

                Vector3 direction = sc.scTransform.position - player.position;
                // Flattened before the distance check, so height differences do not count toward
                // maxDistance.
                direction.y = 0f;
                if (direction.magnitude > maxDistance)
                {
                    continue;
                }

                RadarArrow arrow = sc.ScRadarArrow;
                if (arrow == null)
                {
                    arrow = Instantiate(arrowPrefab, transform);
                    arrow.Target = sc;
                    sc.ScRadarArrow = arrow;
                    arrows.Add(arrow);
                }

                Vector3 forward = heading.forward;
                forward.y = 0f;
                float angle = Vector3.Angle(forward, direction);
                // Vector3.Angle is unsigned, from 0 to 180; the dot with heading.right gives the
                // side, so a target 135 degrees away on the left becomes -135.
                if (Vector3.Dot(heading.right, direction) < 0f)
                {
                    angle = -angle;
                }

                bool ally = sc.scTeamId == PlayerSpawner.TeamId;
                arrow.UpdateArrow(angle, ally ? allyColor : enemyColor);
                if (!arrow.gameObject.activeSelf)
                {
                    arrow.gameObject.SetActive(true);
                }
                shownArrows.Add(arrow);
            }
        }

        // Arrows of removed characters go away; the others not shown this frame are hidden.
        for (int i = arrows.Count - 1; i >= 0; i--)
        {
            // Walking from the end keeps the indices of entries not yet visited valid after
            // RemoveAt.
            RadarArrow arrow = arrows[i];
            if (arrow == null)
            {
                arrows.RemoveAt(i);
            }
            else if (arrow.Target == null)
            {
                // Its character has been destroyed, so the arrow is destroyed instead of being
                // kept hidden.
                Destroy(arrow.gameObject);
                arrows.RemoveAt(i);
            }
            else if (!shownArrows.Contains(arrow) && arrow.gameObject.activeSelf)
            {
                arrow.gameObject.SetActive(false);
            }
        }
    }
}
