/*
 * Shows a tutorial panel for a Quest. OnEnter fills the shared panel, shows it and points its
 * button at onQuestStart, OnExit hides it, and completing the quest fires onQuestEnd.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialQuest : Quest
{
    [Space]
    public string tutorialTextId;

    public Sprite tutorialPreview;

    [Space]
    public TutorialInfoHolder infoHolder;

    [Space]
    public UnityEvent onQuestStart;
    public UnityEvent onQuestEnd;

    public void OnEnter()
    {
        infoHolder.gameObject.SetActive(true);

        // RemoveAllListeners clears only listeners added from code, so quests sharing one panel do
        // not stack their clicks.
        infoHolder.button.onClick.RemoveAllListeners();
        infoHolder.button.onClick.AddListener(OnQuestStart);

        infoHolder.image.sprite = tutorialPreview;

        infoHolder.localizedText.TextID = tutorialTextId;
    }

    public void OnExit()
    {
        infoHolder.gameObject.SetActive(false);
    }

    void OnQuestStart()
    {
        onQuestStart.Invoke();
    }

    public override void SetQuestComplete(bool value)
    {
        base.SetQuestComplete(value);

        if(value)
        {
            onQuestEnd.Invoke();
        }
    }
}
