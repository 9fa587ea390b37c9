/*
 * Holds editor-set references: glass and crack sprites, explosion parent object.
 */
using UnityEngine;

public class ProgressionDupe : MonoBehaviour
{
    public SpriteRenderer glass;
    public SpriteRenderer cracks;

    public GameObject explosionParent;
}
