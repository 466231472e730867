/*
 * Looks up definition text by category and subcategory in a table loaded once from StreamingAssets
 * data.csv into the static nodes dictionary. Each serialized instance stores the two names plus
 * integer fallbacks. definition loads the table on first use and caches the last lookup. When a
 * lookup fails, RepairCategories replaces stale names using the integer indexes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class NodeInfo{
	public string category = "none";
	public int intCat = 0;
	public string subCategory = "none";
	public int intSub = 0;
	public static Dictionary<string, Dictionary<string, string>> nodes;

	public static bool ready = false;
	public static void PopulateDictionary (){

		//Read data from file
		string path = Path.Combine(Application.streamingAssetsPath, "data.csv");
		StringReader reader;
		// A path with a URL scheme cannot be read through File, so it is fetched with WWW and
		// polled until done. An error returns before ready is set, so the next definition access
		// tries again.
		if(!path.Contains("://")){
			reader = new StringReader(File.ReadAllText(path));
		}else{
			WWW www = new WWW(path);
			float t = Time.realtimeSinceStartup;
			while(!www.isDone){
				if(www.error != null){
					Debug.LogError("wwwerror\n\n" + www.error + "\n\n" + path);
					return;
				}
				if(Time.realtimeSinceStartup - t > 5){
					Debug.Log("timed out");
				}
			}
			reader = new StringReader(www.text);
		}


		//Convert from lines of text into list of definition nodes
		string line = string.Empty;
		string category = string.Empty;
		nodes = new Dictionary<string, Dictionary<string, string>>();
		// Each line is Category=Subcategory=Definition, and an empty first field continues the
		// previous category. Example: 'Animals=Lion=Big cat' followed by '=Tiger=Striped' gives
		// nodes[Animals] with Lion and Tiger. Lines with an empty first field before any category
		// are skipped, the first definition of a duplicate subcategory is kept, and fields after
		// the third are ignored.
		while((line = reader.ReadLine()) != null){
			string[] nodeArr = line.Split("="[0]);

			//empty lines
			if(category == string.Empty && nodeArr[0] == string.Empty){
				continue;
			}

			//category entries
			if(nodeArr[0] != string.Empty){
				category = nodeArr[0];
				if(!nodes.ContainsKey(category)){
					nodes.Add(category, new Dictionary<string, string>());
				}
			}

			//subcateogry nodes
			if(nodeArr.Length > 2 && nodeArr[1] != string.Empty && !nodes[category].ContainsKey(nodeArr[1])){
				nodes[category].Add(nodeArr[1], nodeArr[2]);
			}
		}
		ready = true;
	}

	string mCat = string.Empty;
	string mSub = string.Empty;
	string mDefi = string.Empty;
	public string definition{
		get{
			if(!ready) PopulateDictionary();
			// The cached text is reused while both names still match the pair it was looked up
			// with.
			if(category == mCat && subCategory == mSub){
				return mDefi;
			}else{
				SetDefinition();
				return mDefi;
			}
		}
	}

	/// <summary>
	/// When a name is absent, its integer indexes the keys in the order nodes yields them, with
	/// 'none' prepended at 0 and clamped to range. Example: keys Animals and Plants give [none,
	/// Animals, Plants], so intCat 2 picks Plants and 9 clamps to Plants too. Index 0 for the
	/// category resets both names to none with an empty definition.
	/// </summary>
	void RepairCategories(){
		bool isCatGood = false;
		bool isSubGood = false;
		if(!nodes.ContainsKey(category)){
			if(intCat == 0){
				Debug.LogWarning("cat set to int0");
				mCat = category = mSub = subCategory = "none";
				mDefi = string.Empty;
				return;
			}
			List<string> myKeys = new List<string>();
			foreach(string str in nodes.Keys){
				myKeys.Add(str);
			}
			myKeys.Insert(0, "none");
			intCat = Mathf.Clamp(intCat, 0, myKeys.Count - 1);
			category = myKeys[intCat];
			if(!nodes.ContainsKey(category)){
				Debug.LogError("missing category: " + category);
				mDefi = string.Empty;
				return;
			}
			isCatGood = true;
			Debug.LogWarning("category changed: '" + mCat + "' to '" + category + "'");
		}else{
			isCatGood = true;
		}
		if(!isCatGood) return;

		if(!nodes[category].ContainsKey(subCategory)){
			if(intSub == 0){
				Debug.LogWarning("subCat set to int0");
				mSub = subCategory = "none";
				mDefi = string.Empty;
			}
			List<string> myKeys = new List<string>();
			foreach(string str in nodes[category].Keys){
				myKeys.Add(str);
			}
			myKeys.Insert(0, "none");
			intSub = Mathf.Clamp(intSub, 0, myKeys.Count - 1);
			subCategory = myKeys[intSub];
			if(!nodes[category].ContainsKey(subCategory)){
				Debug.LogError("Misisng subcategory: " + category + " > " + subCategory);
				mDefi = string.Empty;
				return;
			}
			isSubGood = true;
			Debug.LogWarning("subcategory changed: '" + mCat + " > " + mSub + "' to '" + category + " > " + subCategory + "'");
		}else{
			isSubGood = true;
		}
		if(isCatGood && isSubGood){
			mCat = category;
			mSub = subCategory;
			Debug.LogWarning("Definiton repaired successfully for " + category + " > " + subCategory);
			mDefi = nodes[mCat][mSub];
		}
	}

	void SetDefinition(){
		mCat = category;
		mSub = subCategory;
		// Either name being none means no definition. A lookup on a missing key throws and falls
		// through to RepairCategories.
		if(mCat != "none" && mSub != "none"){
			try{
				mDefi = nodes[mCat][mSub];
			}catch(System.Exception e){
				Debug.LogWarning("couldn't find old defintion.\n" + e.Message);
				RepairCategories();
			}
		}else{
			mDefi = string.Empty;
		}
	}
}
