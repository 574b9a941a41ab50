/*
 * Holds a TypeScreen value set in the Inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class FarmBriefingUiFix : MonoBehaviour
{
    public TypeScreen TypeScreen;
}
