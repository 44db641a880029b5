using System.Collections.Generic;
using UnityEngine;

// A quest of partsCount parts; GameController3 passes on each QuestPart completed with this questId.
public class Quest : MonoBehaviour
{
    public int questId;
    public int partsCount = 1;

    public bool IsComplete { get; private set; }

    readonly List<int> completedParts = new List<int>();

    public void OnQuestStageComplete(int partId)
    {
        if (!completedParts.Contains(partId))
        {
            completedParts.Add(partId);
        }
        if (!IsComplete && completedParts.Count >= partsCount)
        {
            SetQuestComplete(true);
        }
    }

    public virtual void SetQuestComplete(bool value)
    {
        IsComplete = value;
    }
}
