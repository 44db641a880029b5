/*
 * Per-mission transforms that GirlController.Reset copies onto its shared start, target and
 * trigger objects.
 */
using UnityEngine;

public class GirlMissionData : MonoBehaviour
{
    public Transform startPosition;
    public Transform targetPosition;

    [Space]
    public Transform startTriggerPosition;
    public Transform endTriggerPosition;
}
