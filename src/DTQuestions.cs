/*
 * Runs a multiple-choice dinosaur quiz. A fixed table maps each category name to three QA entries,
 * and SetQuestion shows one of them on the panel with its answers placed in random slots. DTAnswer
 * objects then report back through SelectGoodAnswer or SelectBadAnswer. Answered questions are
 * kept in a static list that Awake rebuilds from a binary save file, and SetQuestion appends a
 * record to that file on each valid call. Awake copies the inspector references into static
 * fields, so every static method here needs an instance to have woken first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DTQuestions : MonoBehaviour {

	/// <summary>
	/// The four on-screen answer slots; SetQuestion fills indices 0 to 3, so this needs at least
	/// four entries.
	/// </summary>
	public DTAnswer[] answers;
	public GameObject hintPanel;
	public UILabel hintLabel;
	public UILabel questionLabel;
	public UIPanel winPanel;

	/// <summary>
	/// Static copies of the inspector fields, set in Awake, so the static quiz methods can reach
	/// the scene objects without an instance.
	/// </summary>
	static DTAnswer[] _answers;
	static GameObject _hintPanel;
	static UILabel _questionLabel;
	static UILabel _hintPanelLabel;

	/// <summary>
	/// First child of this object; it is shown while a question is open and hidden in Awake and on
	/// a correct answer.
	/// </summary>
	static GameObject content;
	/// <summary>
	/// Answered entries, shared across instances; the same QA can appear more than once when the
	/// save file holds repeated records.
	/// </summary>
	public static List<QA> answeredQuestions;
	/// <summary>
	/// The question being shown, or null when none is open; SelectBadAnswer and SelectGoodAnswer
	/// read it.
	/// </summary>
	static QA activeQuestion;
	/// <summary>
	/// Any code can set this to true to request the win fade; Update clears it and starts one fade
	/// per request.
	/// </summary>
	public static bool showAWinner = false;

	/// <summary>
	/// Each category has three entries, and in every entry the correct answer is stored at
	/// answers[0]; SetQuestion marks a slot good only when it shows index 0. Saved records refer to
	/// entries by key and array index, so reordering entries changes which saved ones count as
	/// answered.
	/// </summary>
	static Dictionary<string, QA[]> questions = new Dictionary<string, QA[]>()
	{
		{
			"Stegosaurus",
			new QA[]
			{
				new QA()
				{
					question = "The Stegosaurus is known for its bony plates. Aside from protection, what function do scientists believe they served?",
					hint = "The plates were hollow this allowed blood to flow through them, which was important since the dinosaur was cold blooded.",
					answers = new[]
					{
						"They helped regulate the dinosaur's temperature", 
						"Standing on its two back legs they were used to cut down trees",
						"Shaking the plates was a form of communication", 
						"While swimming they were used like paddles propelling the dinosaur forward"
					}
				},
				new QA()
				{
					question = "The Stegosaurus was the largest of the plated dinosaurs but was only a little larger then what modern animal?",
					hint = "The Stegosaurus was just a little larger than today's largest land-living mammal.",
					answers = new[]
					{
						"Elephant", 
						"Hippo",
						"Cow", 
						"Grizzly Bear"
					}
				},
				new QA()
				{
					question = "The Stegosaurus had large spikes along the tip of its tail. What were they used for?",
					hint = "The sharp and deadly tail spikes made any predator think twice.",
					answers = new[]
					{
						"Protection, the tail could be swung when fending off predators", 
						"Mothers used the spikes for digging holes to lay their eggs",
						"The spikes were prehensile and worked like fingers or tongs to pick things up", 
						"The spikes could close like scissors and were used to cut up thick vegetation before consumption"
					}
				}
			}
		},
		{
			"Triceratops",
			new QA[]
			{
				new QA()
				{
					question = "The name 'Triceratops' means what?",
					hint = "The name Triceratops comes from the dinosaur's signature horns.",
					answers = new[]
					{
						"Three Horned Face", 
						"Four Legged Ram",
						"Three Toed Dancer", 
						"Horned Leaf Eater"
					}
				},
				new QA()
				{
					question = "The Triceratops frill is located on which part of the body?",
					hint = "The frill was made of solid bone and acted like a shield to protect the triceratops from predators that would go straight for the neck.",
					answers = new[]
					{
						"Back of its head around the neck", 
						"The base of each foot underneath each toe",
						"The tip of its toothless beak", 
						"The cheek protrusion located under its eyes"
					}
				},
				new QA()
				{
					question = "Just like a bird, the Triceratops had a large beak why did such a massive animal have a beak?",
					hint = "The beak was useful because the Triceratops was an herbivore.",
					answers = new[]
					{
						"The beak was used to break, tear, or strip the strongest of vegetation", 
						"The beak was used like a shovel to dig sleeping holes and nests",
						"The beak made various 'clicks' that were used to communicate and intimidate predators", 
						"A mother could roll her eggs into the beak to be transported and removed from danger"
					}
				}
			}
		},
		{
			"Allosaurus",
			new QA[]
			{
				new QA()
				{
					question = "The Allosaurus was large growing to around 16 feet tall and 40 feet long roughly, how much did this dinosaur weigh?",
					hint = "The Allosaurus shared many characteristics with the T-Rex except they came from different time periods and the T-Rex was much larger weighing around 8,000 lbs (3,628 kg).",
					answers = new[]
					{
						"4,000 lbs (1,814 kg)", 
						"15,000 lbs (6,803 kg)",
						"2,000 lbs (907 kg)", 
						"8,000 lbs (3,628 kg)"
					}
				},
				new QA()
				{
					question = "True or False: The Allosaurus had short arms just like a T-Rex but they were still strong enough to attack and hold onto prey.",
					hint = "True. They were still strong enough to attack and grab onto prey due to their three-fingered hands.",
					answers = new[]
					{
						"True", 
						"False",
						string.Empty, 
						string.Empty
					}, 
					setOrder = true
				},
				new QA()
				{
					question = "Hundreds of Allosaurus skeletons have been found throughout the world what characteristic do scientists look for to easily identify the genus?",
					hint = "The genus is characterized by the protrusions on its skull.",
					answers = new[]
					{
						"They look for two large bony horns in front of their eyes and two lumps behind", 
						"They look for teeth that are curved and serrated",
						"They look at their feet for three toes pointing forward and a smaller fourth toe in the back", 
						"They look for around 40 vertebrae in the dinosaur's tail"
					}
				}
			}
		},
		{
			"Diplodocus",
			new QA[]
			{
				new QA()
				{
					question = "The Diplodocus is known for its very long what?",
					hint = "The Diplodocus was an herbivore who could reach the freshest vegetation along the tops of the trees.",
					answers = new[]
					{
						"Neck", 
						"Legs",
						"Teeth", 
						"Head"
					}
				},
				new QA()
				{
					question = "The Diplodocus had a massive tail that was twice as long as its neck how many vertebrae made up its tail?",
					hint = "The Diplodocus had a massive tail that was twice the size of its neck. The tail reached over 40 feet and had well over 40 vertebrae.",
					answers = new[]
					{
						"80", 
						"25",
						"16", 
						"40"
					}
				},
				new QA()
				{
					question = "The tail of the Diplodocus was massive and served as a counter balance but what other function was the tail used for?",
					hint = "Scientists believe that the Diplodocus could whip its tail at supersonic speeds close to 800 mph! (1,287 km/h)",
					answers = new[]
					{
						"Main defense against any predators", 
						"The tail would wrap around trees so they could be pulled down",
						"The tails brushed along the ground to leave a trail for others to follow and locate the herd", 
						"The tails were used to dig sleeping holes"
					}
				}
			}
		},
		{
			"Tyrannosaurus Rex",
			new QA[]
			{
				new QA()
				{
					question = "The T-Rex was the ultimate predator with heightened senses its eyes have been compared to a hawk and its smell has been compared to what?",
					hint = "The T-Rex's sense of smell has been compared to an animal that could smell a single drop of water in a swimming pool.",
					answers = new[]
					{
						"Shark", 
						"Wolf",
						"Pig", 
						"Sheep"
					}
				},
				new QA()
				{
					question = "How fast could the T-Rex run?",
					hint = "Due to the T-Rex's small arms scientists believe if it ran faster than 30 mph (48 km/h) it could fall and get seriously hurt.",
					answers = new[]
					{
						"25 mph (40 km/h)", 
						"35 mph (56 km/h)",
						"40 mph (64 km/h)", 
						"45 mph (72 km/h)"
					}
				},
				new QA()
				{
					question = "True or False: The T-Rex weighed between 6,000 - 8,000 lbs (2721-3628 kg).",
					hint = "True. The T-Rex weighed between 6,000-8,000 pounds, which is the equivalent of about three cars!",
					answers = new[]
					{
						"True", 
						"False",
						string.Empty, 
						string.Empty
					}, 
					setOrder = true
				}
			}
		},
		{
			"Spinosaurus",
			new QA[]
			{
				new QA()
				{
					question = "Why is the Spinosaurus named so?",
					hint = "The name comes from the large bones along the dinosaur's spine, which resemble a sail.",
					answers = new[]
					{
						"The giant spine protruding from its back", 
						"Scientists believed it would spin to intimidate predators",
						"The name was due to a unique curve in the dinosaur's spine", 
						"Due to a small bone found in-between each vertebrae not found in other dinosaurs"
					}
				},
				new QA()
				{
					question = "True or False: The Spinosaurus, a massive predator was just a bit smaller than the famous T-Rex.",
					hint = "False. The T-Rex was indeed huge standing at around 15 ft tall (4 m); 40 ft long (12 m); and weighing about 8,000 lbs (3,628 kg). Luckily for the T-Rex it didn’t live in the same time as the massive Spinosaurus, who was approximately 20 ft tall (6 m); 50 ft long (15 m); and around 18,000 lbs! (8,164 kg)",
					answers = new[]
					{
						"False", 
						"True",
						string.Empty, 
						string.Empty
					}, 
					setOrder = true
				},
				new QA()
				{
					question = "Scientists believe the Spinosaurus, a bipedal theropod had two small arms like a T-Rex; however, the arms still allowed the dinosaur too occasionally?",
					hint = "The Spinosaurus may have had smaller arms but they were still around 6 to 7 ft long (1.8 - 2 m) and they were both strong enough and long enough to support its weight.",
					answers = new[]
					{
						"Walk on all fours", 
						"Catch prey using only its hands",
						"Grooming its spine/sail", 
						"Carry its freshly caught prey away back to its den"
					}
				}
			}
		},
		{
			"Velociraptor",
			new QA[]
			{
				new QA()
				{
					question = "Due to Hollywood, what is the biggest misconception about the Velociraptor?",
					hint = "Hollywood has created several misconceptions about the Velociraptor. They were only around 2 feet tall (0.6 m) and about 50 lbs (22 kg). The biggest misconception was their physical appearance.",
					answers = new[]
					{
						"Velociraptors were covered in feathers and looked more like birds", 
						"Velociraptors were solitary hunters and didn't hunt in packs",
						"Velociraptors were much larger than depicted", 
						"Velociraptors didn't have an enlarged claw all of their claws were the same size"
					}
				},
				new QA()
				{
					question = "The Velociraptor tended to live what sort of environment?",
					hint = "Velociraptors lived in Asia and were primarily found in China and Mongolia 80 million years ago. They tended to live near a fresh water source this was very important considering the environment was dry, hot, and barren.",
					answers = new[]
					{
						"Hot desert-like climates near fresh water", 
						"Wetlands and swamp-like conditions with lots of fresh water",
						"Jungles, since there is a plethora of food and water", 
						"Forests for the large quantities of food, freshwater, and steady climate"
					}
				},
				new QA()
				{
					question = "The Velociraptor was one of the fastest dinosaurs capable of reaching speeds up to?",
					hint = "A T-Rex could run around 25 mph (40 km/h) but due to the Velociraptor's thin legs it could run almost double that speed, which gave it an advantage over the much slower plant-eating prey.",
					answers = new[]
					{
						"40 mph (64 km/h)", 
						"55 mph (88 km/h)",
						"25 mph (40 km/h)", 
						"60 mph (96 km/h)"
					}
				}
			}
		},
		{
			"Quetzalcoatlus",
			new QA[]
			{
				new QA()
				{
					// True/False entries set setOrder so the options keep their listed order, and
					// they blank the last two strings so those slots show nothing; the correct
					// choice still comes first, which is why the Spinosaurus entry lists False
					// first.
					question = "True or False: The Quetzalcoatlus was able to reach speeds of up to 100 mph.",
					hint = "True. Using its massive 50 foot (15 m) wingspan it could glide along air currents, which allowed it to travel great distances and reach speeds of up to 100 mph!",
					answers = new[]
					{
						"True", 
						"False",
						string.Empty, 
						string.Empty
					}, 
					setOrder = true
				},
				new QA()
				{
					question = "What characteristic made the Quetzalcoatlus different from other pterosaurs?",
					hint = "Pterosaurs were slow and clumsy on land but the Quetzalcoatlus was versatile in walking, running, and flying due to the Quetzalcoatlus being able to fold its wings like bat.",
					answers = new[]
					{
						"It was able to efficiently travel on land", 
						"Was only able to fly for very short distances",
						"It was capable of capturing and eating its favorite food, fish", 
						"The shape of its body made it much more aerodynamic"
					}
				},
				new QA()
				{
					question = "The Quetzalcoatlus was one of the largest flying animals to ever inhabit the Earth it had a wingspan around?",
					hint = "The Quetzalcoatlus was massive its name means 'Feathered God' which is perfect considering it had a wingspan well over 40 feet (12 m) across!",
					answers = new[]
					{
						"50 feet (15 m)", 
						"30 feet (9 m)",
						"15 feet (4 m)", 
						"25 feet (7 m)"
					}
				}
			}
		},
		{
			"Parasaurolophus",
			new QA[]
			{
				new QA()
				{
					question = "The Parasaurolophus was easily recognized due to its prominent head crest what do scientists believe it was used for?",
					hint = "The Parasaurolophus was able to use the crest as a horn by controlling the air flow within the crest. It was capable of making very loud calls that sounded similar to a foghorn and allowed for communication across great distances.",
					answers = new[]
					{
						"It was used for communicating with others", 
						"A snorkel for breathing underwater",
						"A catapult to fling rocks at predators", 
						"A shovel used for digging sleeping holes or finding insects."
					}
				},
				new QA()
				{
					question = "The Parasaurolophus had a narrow tail with bright vibrant colors that scientists think helped with?",
					hint = "The bright colors found on the narrow tail of the Parasaurolophus are pleasing to the eye and could possibly be considered attractive to the opposite sex.",
					answers = new[]
					{
						"Attracting a mate", 
						"Deterrent against predators",
						"Identifying each other", 
						"Camouflage from predators in thick, colorful vegetation"
					}
				},
				new QA()
				{
					question = "The Parasaurolophus belongs to the  Hadrosaurid family, which is otherwise known as?",
					hint = "The skull of Parasaurolophus is shaped very similarly to a modern day duck. The front of its skull is flat and then widens to form its toothless bill.",
					answers = new[]
					{
						"Duck-billed Dinosaurs", 
						"Running Lizards",
						"Thick Forest Lizard", 
						"Short-crested Lizard"
					}
				}
			}
		},
		{
			"Compsognathus",
			new QA[]
			{
				new QA()
				{
					question = "Why do scientists say the Compsognathus had a uniquely designed skull?",
					hint = "Most skulls have several plates of bone that form its shape but the skull of the Compsognathus was made of small bits of bone held together by flesh.",
					answers = new[]
					{
						"Made up of small pieces of bone", 
						"Its shape was unlike any other dinosaur",
						"A special bone located in its jaw", 
						"A head crest made of cartilage and not bone"
					}
				},
				new QA()
				{
					question = "Why was the Compsognathus so extremely light weight, quick, and agile?",
					hint = "The bones of the Compsognathus are similar to today's modern birds, which allowed it be very light weight, quick, and agile. Using its two long, thin legs the Compsognathus was able to reach speeds around 40 mph (64 km/h).",
					answers = new[]
					{
						"Hollow bones", 
						"Oversized adrenal glands",
						"The aerodynamic shape of its body", 
						"Its tail produced propulsion"
					}
				},
				new QA()
				{
					question = "How did the Compsognathus benefit from having a long and flexible neck?",
					hint = "The Compsognathus needed lightning fast reflexes in order to prey on its favorite food, lizards. The long neck allowed it to move its head from side to side without moving its body and it was able of reaching places within the undergrowth were its food would hide.",
					answers = new[]
					{
						"It allowed the Compsognathus to be a better predator", 
						"It helped the Compsognathus establish dominance",
						"Allowed the Compsognathus to attract a mate", 
						"It allowed the Compsognathus to generate much louder call"
					}
				}
			}
		}
	};

	/// <summary>
	/// Location of the binary answer log under the platform's persistent data folder; Awake reads
	/// it and SetQuestion appends to it.
	/// </summary>
	public static string SAVED_QUESTIONS_PATH
	{
		get
		{
			return Application.persistentDataPath + "/saved.q";
		}
	}
	/// <summary>
	/// Prepares the panel and the static references, then replays the save file into
	/// answeredQuestions; it must run before any static call here, because those calls use the
	/// static fields set below.
	/// </summary>
	void Awake()
	{
		// The list is created only once per run, so a later Awake adds the file's records to the
		// existing list again rather than starting fresh.
		if (answeredQuestions == null)
			answeredQuestions = new List<QA>();

		// Assumes the quiz content is the first child; hiding it here means nothing shows until
		// SetQuestion.
		content = transform.GetChild (0).gameObject;
		content.SetActive (false);
		// The win panel starts invisible; TweenWinner sets it to 1 and fades it back to 0.
		winPanel.alpha = 0;

		_answers = answers;
		_hintPanel = hintPanel;
		_questionLabel = questionLabel;
		_hintPanelLabel = hintLabel;

		// OpenOrCreate makes an empty file on first run, so the loop below reads nothing instead
		// of failing on a missing file.
		FileStream fs = File.Open (SAVED_QUESTIONS_PATH, FileMode.OpenOrCreate);
		BinaryReader reader = new BinaryReader (fs);
		Debug.Log ("1done");
		// Each record is an Int32 character count, that many characters, then an Int32 index,
		// matching what SetQuestion writes; for 'Diplodocus' at index 2 that is 10, the ten
		// characters, then 2.
		while (fs.Position < fs.Length) { 
			string question_category = new string(reader.ReadChars(reader.ReadInt32()));
			int question_index = reader.ReadInt32();

			// Looks the record up in the table, so the list holds the table's own QA objects that
			// later Contains checks compare against; a category or index not in the table throws
			// here.
			QA answeredOne = questions[question_category][question_index];
			answeredQuestions.Add (answeredOne);
		}
		reader.Close ();
		fs.Close ();

		// dump to csv
		List<string> lines_to_write = new List<string> ();
		Debug.Log ("don2e");
		// Writes one line per question, 30 lines in all for ten categories of three questions
		// each.
		foreach (string category in questions.Keys) {
			foreach(QA question in questions[category]) {
				// Fields are joined with '=' rather than commas, in the order category, question,
				// then all four answers. Blank True/False slots give empty trailing fields, and
				// the hint and setOrder are not written.
				lines_to_write.Add(string.Format("{0}={1}={2}={3}={4}={5}", category, question.question, question.answers[0], question.answers[1], question.answers[2], question.answers[3]));
			}
		}
		// Overwrites the file in the streaming assets folder on every Awake.
		File.WriteAllLines (Application.streamingAssetsPath + "/dump.csv", lines_to_write.ToArray ());
		Debug.Log ("done");
	}

	/// <summary>
	/// Polls the static flag so that code without an instance can start the coroutine on this
	/// object.
	/// </summary>
	void Update()
	{
		if (showAWinner) {
			showAWinner = false;
			StartCoroutine(TweenWinner());
		}
	}
	/// <summary>
	/// Fades the win panel over three seconds of real time, so a scaled or zero Time.timeScale does
	/// not stretch the fade.
	/// </summary>
	IEnumerator TweenWinner()
	{
		winPanel.alpha = 1;
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < 3)
		{
			float rat = (Time.realtimeSinceStartup - start) / 3;

			// Cubic ease: alpha stays near 1 early and drops fast at the end. At 1.5 s rat is 0.5
			// and alpha is 0.875; at 2.7 s rat is 0.9 and alpha is about 0.27.
			winPanel.alpha = 1-(rat*rat*rat);
			yield return null;
		}

		// The loop can exit with alpha just above 0, so it is set to exactly 0.
		winPanel.alpha = 0;
	}


	/// <summary>
	/// Shows the active question's hint and leaves the question open for another try;
	/// activeQuestion must be set.
	/// </summary>
	public static void SelectBadAnswer()
	{
		_hintPanelLabel.text = activeQuestion.hint;
		_hintPanel.SetActive (true);
	}
	/// <summary>
	/// Closes the panel and records the question in memory only; the file record was already
	/// written by SetQuestion.
	/// </summary>
	public static void SelectGoodAnswer()
	{
		content.SetActive (false);
		answeredQuestions.Add (activeQuestion);
		activeQuestion = null;
	}

	/// <summary>
	/// An out-of-range index is caught and leaves to_check null, so the result then depends only on
	/// whether the list holds null.
	/// </summary>
	public static bool IsUnlocked(string category, int index)
	{
		QA to_check = null;
		try
		{
			to_check = questions [category][index];
		}
		catch(System.IndexOutOfRangeException)
		{
		}
		return answeredQuestions.Contains (to_check);
	}

	/// <summary>
	/// Opens the question at the given index in the given category, unless the category is unknown,
	/// the index is too large or the question is already answered. Each slot gets a shuffled answer
	/// and is flagged good or bad so that DTAnswer can report back.
	/// </summary>
	public static void SetQuestion (string category, int index)
	{
		if (!questions.ContainsKey (category)) {
			Debug.Log (string.Format("Question Category '{0}' not found.", category));
			return;
		}

		QA[] qs = questions [category];
		if (qs.Length <= index) {
			Debug.Log (string.Format("Question Category '{0}' index of {1} not found (has {2})", category, index, qs.Length));
			return;
		}

		// The record is appended once the question exists, so an already answered question is
		// still written, and the file gains one record per call.
		FileStream fs = File.Open (SAVED_QUESTIONS_PATH, FileMode.Append);
		// Record layout that Awake reads back: character count, the characters, then the index.
		BinaryWriter writer = new BinaryWriter (fs);
		char[] charArr = category.ToCharArray ();
		writer.Write (charArr.Length);
		writer.Write (charArr);
		writer.Write (index);
		writer.Flush ();
		writer.Close ();
		fs.Close ();

		// This check comes after the write, so the already-answered case below returns without
		// showing the panel.
		activeQuestion = qs [index];
		if (answeredQuestions.Contains (activeQuestion)) {
			Debug.Log (string.Format("Already answered question {0}:{1}", category, index));
			activeQuestion = null;
			return;
		}

		content.SetActive (true);

		_questionLabel.text = activeQuestion.question;

		// pick the correct and incorrect object placements for the answers
		List<int> usedAnswerIndices = new List<int>();
		// Places answers into slots by retrying. Each pass draws a source index from 0 to 3; if
		// that index was already used, i-- undoes the loop increment and the slot is drawn again,
		// so each slot ends up with a distinct answer. With draws 2, 2, 0, 3, 1, slot a) gets
		// answer 2, the repeated 2 is redrawn, b) gets answer 0 and is good, c) gets 3, and d)
		// gets 1.
		for(int i = 0; i < 4; i++)
		{
			int rand = Random.Range(0, 4);
			// Fixed order maps slot i to answer i, so no draw repeats and the True/False options
			// stay in their listed order.
			if (activeQuestion.setOrder)
				rand = i;
			if (usedAnswerIndices.Contains(rand))
			{
				i--;
				continue;
			}
			usedAnswerIndices.Add(rand);

			// Only the slot holding answers[0], the table's correct answer, is good.
			_answers[i].isGood = rand == 0;
			_answers[i].done.SetActive(false);
			// An empty answer string leaves the slot blank with its done object shown, which is
			// how True/False questions show only two options.
			if (activeQuestion.answers[rand] == string.Empty)
			{
				_answers[i].label.text = string.Empty;
				_answers[i].done.SetActive(true);
			}
			else
			{
				// Letters follow slot position, not source index, so the correct answer can appear
				// under any letter.
				switch(i)
				{
				case 0:
					_answers[i].label.text = "a) ";
					break;
				case 1:
					_answers[i].label.text = "b) ";
					break;
				case 2:
					_answers[i].label.text = "c) ";
					break;
				case 3:
					_answers[i].label.text = "d) ";
					break;
				}

				_answers[i].label.text += activeQuestion.answers[rand];
			}
		}
	}
}
