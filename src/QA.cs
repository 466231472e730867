/// <summary>
/// Plain data for one question: text, hint, answers and a setOrder flag.
/// </summary>
public class QA
{
    public string question;
    public string hint;
    public string[] answers;
    public bool setOrder = false;
}
