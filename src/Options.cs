/*
 * Loads the shadows option from PlayerPrefs as the int 1 or 0 and exposes it through the static
 * shadowsEnabled. Each time the object is enabled, it counts the records in the saved-questions
 * file and shows the count; resetting empties the file and the in-memory answers.
 */
using UnityEngine;
using System.IO;

public class Options : MonoBehaviour {

	public static bool shadowsEnabled;

	public UIToggle shadowsToggle;

	public UILabel questionCountLabel;

	void Awake() {
		shadowsEnabled = PlayerPrefs.GetInt ("shadowsEnabled") == 1;
		shadowsToggle.value = shadowsEnabled;
	}
	void OnEnable() {
		CountQuestions ();
	}

	public void SetShadows() {
		shadowsEnabled = UIToggle.current.value;
		PlayerPrefs.SetInt ("shadowsEnabled", shadowsEnabled ? 1 : 0);
		PlayerPrefs.Save ();
	}

	void CountQuestions()
	{
		// OpenOrCreate makes an empty file when none exists, which counts as zero questions.
		var f = File.Open(DTQuestions.SAVED_QUESTIONS_PATH, FileMode.OpenOrCreate);
		var bin = new BinaryReader(f);
		int numQuestions = 0;
		// Each record is an Int32 char count, that many chars, and another Int32; for example,
		// records of 5 and 8 chars leave a count of 2 at end of file.
		while (f.Position < f.Length) {
			bin.ReadChars(bin.ReadInt32());
			bin.ReadInt32();
			numQuestions++;
		}

		bin.Close ();
		f.Close ();

		questionCountLabel.text = "Digital Toy Correct Answers: [ff0000]" + numQuestions;
	}

	public void ResetQuestionCount()
	{
		// Truncates the file to zero length and clears the in-memory answers, so the recount shows
		// 0.
		File.Create(DTQuestions.SAVED_QUESTIONS_PATH).Close();
		if (DTQuestions.answeredQuestions != null)
			DTQuestions.answeredQuestions.Clear ();
		CountQuestions ();
	}
	
}
