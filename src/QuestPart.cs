/*
 * Reports its quest and part IDs to the subscribers of onQuestPartComplete; with no subscriber,
 * Complete does nothing.
 */
using UnityEngine;

public class QuestPart : MonoBehaviour
{
    public delegate void QuestPartDelegate(int questId, int partId);
    public event QuestPartDelegate onQuestPartComplete;

    public int questId;
    public int partId;

    public void Complete()
    {
        if (onQuestPartComplete != null)
        {
            onQuestPartComplete(questId, partId);
        }
    }
}
