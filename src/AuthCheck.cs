/*
 * Gates the scene behind an unlock. On Start the object destroys itself if an in-app purchase or a
 * saved device flag already unlocks it; otherwise it shows key entry. A typed code is normalized
 * and checked locally for format and a check digit. It is then looked up on Parse, where its use
 * count is raised and saved before the device flag is stored. Purchase and restore share one
 * callback that unsubscribes itself and destroys the object on success.
 */
using UnityEngine;
using System.Collections;
using Parse;

/// <summary>
/// Lets us know if this player is authorized to use unlocked activities
/// - uses key codes to unlock
/// - every device can go through IAP to unlock also
/// </summary>
public class AuthCheck : MonoBehaviour
{
    /// <summary>
    /// Shown while a code is being checked, and turned off again after the switch in CheckCode on
    /// every outcome.
    /// </summary>
    public GameObject inputBlock;
    public UIInput codeEntry;
    public GameObject keyHelp;
    public GameObject keyEntry;

    public void ShowHelp()
    {
        StartCoroutine(Helping());
    }

    IEnumerator Helping()
    {
        keyEntry.SetActive(false);
        keyHelp.SetActive(true);
        // Waiting one frame keeps the click that opened the help from also closing it in the same
        // frame.
        yield return null;

        while (!Input.GetMouseButtonDown(0))
            yield return null;

        keyEntry.SetActive(true);
        keyHelp.SetActive(false);
    }

    public void OnCodeSubmit()
    {
        StartCoroutine(CheckCode());
    }

    /// <summary>
    /// Checks the key locally before any network call. Example: "00120035" gives 0x0012 + 0x003 =
    /// 0x15, whose last hex digit 5 matches the final character, so it is Good. Non-hex characters
    /// throw and end as FailedCheck.
    /// </summary>
    CodeCheck ValidateFormat(string key)
    {
        Debug.Log(key);
        //8 characters, first four are 1st number, second 3 are 2nd number, last one is check sum
        if (key.Length < 8)
            return CodeCheck.TooShort;

        if (key.Length > 8)
            return CodeCheck.TooLong;

        try
        {
            string part1 = key.Substring(0, 4);
            int no1 = System.Convert.ToInt32(part1, 16);

            string part2 = key.Substring(4, 3);
            int no2 = System.Convert.ToInt32(part2, 16);

            // ToString("X") gives uppercase hex, so the check character must be uppercase, which
            // CheckCode ensures before calling.
            string result = (no1 + no2).ToString("X");
            result = result.Substring(result.Length - 1, 1);

            string check = key.Substring(7, 1);

            if (check == result)
                return CodeCheck.Good;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        return CodeCheck.FailedCheck;
    }

    IEnumerator CheckCode()
    {
        inputBlock.SetActive(true);
        yield return null;

        codeEntry.label.text = "Checking";
        string code = codeEntry.value;
        // Look-alike letters are mapped to digits and '|' is removed before the length check, so
        // removed characters do not count toward the eight.
        code = code.ToUpper().Replace("O", "0").Replace("I", "1").Replace("L", "1").Replace("|", string.Empty);

        switch (ValidateFormat(code))
        {
            case CodeCheck.Good:
                {
                    var keyTask = ParseObject.GetQuery("Authentication").WhereMatches("Key", code).FirstAsync();

                    while (!keyTask.IsCompleted)
                        yield return null;

                    if (keyTask.IsCanceled || keyTask.IsFaulted)
                    {
                        codeEntry.label.text = "Failed";
                    }
                    else
                    {
                        var key = keyTask.Result;

                        if (key == null)
                        {
                            codeEntry.label.text = "Bad Key";
                            break;
                        }

                        int used = key.Get<int>("Used");

                        // Stored counts 0, 1 and 2 pass and are incremented; at 3 the key is
                        // rejected.
                        if (used < 3)
                        {
                            key.Increment("Used");

                            var saveTask = key.SaveAsync();

                            while (!saveTask.IsCompleted)
                            {
                                yield return null;
                            }

                            if (saveTask.IsCanceled || saveTask.IsFaulted)
                            {
                                codeEntry.label.text = "Failed";
                                break;
                            }

                            codeEntry.label.text = "Accepted!";
                            // Start reads this flag on later launches to skip the gate.
                            PlayerPrefs.SetInt("isAuthorizedDevice", 1);
                            PlayerPrefs.Save();
                        }  
                        else
                        {
                            codeEntry.label.text = "Max Uses Reached";
                            break;
                        }
                        
                        // Destroy takes effect at the end of the frame, so the code after the
                        // switch still runs and hides the blocker.
                        Destroy(gameObject);
                    }
                    break;
                }


            case CodeCheck.TooShort:
                codeEntry.label.text = "Too Short";
                break;
            case CodeCheck.TooLong:
                codeEntry.label.text = "TooLong";
                break;
            case CodeCheck.FailedCheck:
            default:
                codeEntry.label.text = "Invalid";
                break;
        }

        inputBlock.SetActive(false);

    }

    void Start()
    {
        bool IAPUnlocked = IAPHandler.IsProductUnlocked("dinobook_fullunlock");
        bool hardwareUnlocked = PlayerPrefs.GetInt("isAuthorizedDevice") != 0;

        if (IAPUnlocked || hardwareUnlocked)      
            Destroy(gameObject);

        keyEntry.SetActive(true);
        keyHelp.SetActive(false);
    }

    public void PurchaseKey()
    {
        IAPHandler.OnPurchaseFinished += HandleOnPurchaseFinished;
        IAPHandler.MakePurchase("dinobook_fullunlock");
    }

    void HandleOnPurchaseFinished(bool wasSuccessful, string productID)
    {
        Debug.Log(wasSuccessful + " : " + productID);

        // Both events are removed so the handler detaches whichever of purchase or restore
        // triggered it.
        IAPHandler.OnPurchaseFinished -= HandleOnPurchaseFinished;
        IAPHandler.OnRestoreFinished -= HandleOnPurchaseFinished;

        if (wasSuccessful && productID == "dinobook_fullunlock")
            Destroy(gameObject);
    }

    public void RestoreKey()
    {
        IAPHandler.OnRestoreFinished += HandleOnPurchaseFinished;
        IAPHandler.RestorePurchase("dinobook_fullunlock");
    }

    private enum CodeCheck
    {
        Good,
        TooShort,
        TooLong,
        FailedCheck
    }
}
