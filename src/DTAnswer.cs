/*
 * Handles a click on one quiz answer. A correct answer plays the win sound, reports to DTQuestions
 * and sets its winner flag; a wrong one shows the done object, plays the bad sound and reports
 * failure.
 */
using UnityEngine;

public class DTAnswer : MonoBehaviour
{
    public bool isGood = false;
    public UILabel label;

    public GameObject done;
    public AudioClip winSound;
    public AudioClip badSound;

    void Awake()
    {
        label = GetComponentInChildren<UILabel>();
    }

    void OnClick()
    {
        Debug.Log("Answer Hit");

        if (isGood)
        {
            NGUITools.PlaySound(winSound);
            DTQuestions.SelectGoodAnswer();
            DTQuestions.showAWinner = true;
        }
        else
        {
            done.SetActive(true);
            NGUITools.PlaySound(badSound);
            DTQuestions.SelectBadAnswer();
        }        
    }
}
