/*
 * Shows a lock over a question button until DTQuestions reports it unlocked for the focused toy;
 * clicking selects that question.
 */
using UnityEngine;

public class DTLock : MonoBehaviour
{
    public int questionIndex;

    private GameObject mLock;

    void Awake()
    {
        mLock = transform.GetChild(0).gameObject;
    }

    void Update()
    {
        if (DigitalToyUI.FocusedToy == null)
            return;

        // The collider is enabled exactly while the lock shows.
        mLock.SetActive(collider.enabled = !DTQuestions.IsUnlocked(DigitalToyUI.FocusedToy.name, questionIndex));
    }

    void OnClick()
    {
        if (DigitalToyUI.FocusedToy == null)
            return;

        DTQuestions.SetQuestion(DigitalToyUI.FocusedToy.name, questionIndex);
    }
}
