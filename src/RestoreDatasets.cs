/*
 * On Android only, copies each listed dataset's .xml and .dat files from streaming assets to the
 * persistent data path, then waits for QCAR to initialize and loads and activates the datasets
 * from there. For every trackable behaviour the state manager reports, it moves any VRTracking,
 * BookCoverCycle or DataNode setup whose image target has the same trackable name onto that
 * behaviour's object, then deactivates the original. Setups on the behaviour's own object are
 * skipped. isDone is reset in Awake and set true at the end; on other platforms it stays false.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class RestoreDatasets : MonoBehaviour {

	/// <summary>
	/// Base names only; each needs both a .xml and a .dat file in the source folder.
	/// </summary>
	private static string[] dataSets = new string[] {
		"PlayAR_DinosaurBook"
	};
	private string source = string.Empty;
	private string dest = string.Empty;

	public static bool isDone = false;

	void Awake() {
		isDone = false;
		// Both paths end in a slash because dataset names and extensions are appended directly.
		source = Application.streamingAssetsPath + "/QCAR/";
		dest = Application.persistentDataPath + "/Tracking/";
	}

	void Start ()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		StartCoroutine (LoadDataSets ());
	}

	IEnumerator CopySets() {

		if(!Directory.Exists(dest))
			Directory.CreateDirectory(dest);

		foreach (string s in dataSets) {
			WWW www = new WWW (source + s + ".xml");
			
			// Polls each frame until the request finishes; the bytes are written only after that.
			while (!www.isDone) {
				yield return null;
			}

			File.WriteAllBytes(dest + s + ".xml", www.bytes);

			www = new WWW(source + s + ".dat");
			while (!www.isDone) {
				yield return null;
			}
			
			File.WriteAllBytes(dest + s + ".dat", www.bytes);
		}
	}

	IEnumerator LoadDataSets() {
		// Copying must finish first, because the datasets are loaded from the copied files in
		// dest.
		yield return StartCoroutine(CopySets());

		while (!QCARManager.Instance.Initialized) {
			yield return null;
		}

		List<DataSet> ds = new List<DataSet>();
		foreach (string s in dataSets) {
			ds.Add(LoadDataSet(dest + s + ".xml", DataSet.StorageType.STORAGE_ABSOLUTE));
		}

		// One frame passes after activation before the trackable behaviours are enumerated.
		yield return null;

		// The arrays are captured once, so originals deactivated during the loop remain in them
		// and can match later behaviours.
		DataNode[] nodes = FindObjectsOfType (typeof (DataNode)) as DataNode[];
		BookCoverCycle[] covers = FindObjectsOfType (typeof (BookCoverCycle)) as BookCoverCycle[];
		VRTracking[] vrTracks = FindObjectsOfType (typeof (VRTracking)) as VRTracking[];
		foreach (TrackableBehaviour beh in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours()) 
		{

			foreach (VRTracking track in vrTracks) {

				if(track.gameObject == beh.gameObject)
					continue;
				
				ImageTargetBehaviour trackITB = track.GetComponent<ImageTargetBehaviour>();
				if(trackITB.TrackableName == beh.TrackableName) {
					Debug.Log("moving: " +track.gameObject.name+" - "+beh.TrackableName);


					// Only the component, the name and the transform are carried to the
					// behaviour's object; the original object is then deactivated.
					VRTracking newTrack = beh.gameObject.AddComponent<VRTracking>();
					newTrack.gameObject.name = track.gameObject.name;
					newTrack.transform.parent = track.transform.parent;
					newTrack.transform.position = track.transform.position;
					newTrack.transform.rotation = track.transform.rotation;
					newTrack.transform.localScale = track.transform.localScale;
					track.gameObject.SetActive(false);
				}
			}

			foreach (BookCoverCycle cover in covers) {
				
				if(cover.gameObject == beh.gameObject)
					continue;
				
				ImageTargetBehaviour coverITB = cover.GetComponent<ImageTargetBehaviour>();
				
				if(coverITB.TrackableName == beh.TrackableName) {
					Debug.Log("moving: " +cover.gameObject.name+" - "+beh.TrackableName);
					
					BookCoverCycle newCover = beh.gameObject.AddComponent<BookCoverCycle>();
					newCover.PrefabCycles = cover.PrefabCycles;
					newCover.gameObject.name = cover.gameObject.name;
					newCover.transform.parent = cover.transform.parent;
					newCover.transform.position = cover.transform.position;
					newCover.transform.rotation = cover.transform.rotation;
					newCover.transform.localScale = cover.transform.localScale;

					// Children move one per frame; local scale is saved and restored because
					// setting parent keeps world scale and would change it.
					while(cover.transform.childCount > 0) {
						Debug.Log("moving child....");
						Transform child = cover.transform.GetChild(0);
						Vector3 scale = child.localScale;
						child.parent = newCover.transform;
						child.localScale = scale;
						yield return null;
					}
					
					cover.gameObject.SetActive(false);
				}
			}

			// DataNode setups are moved only when the scene has no VRTracking component at all.
			if (vrTracks.Length == 0)
				foreach (DataNode node in nodes) 
				{
					if(node.gameObject == beh.gameObject)
						continue;
				
					ImageTargetBehaviour nodeITB = node.GetComponent<ImageTargetBehaviour>();

					if(nodeITB.TrackableName == beh.TrackableName) {
						
						Debug.Log("moving: " +node.gameObject.name+" - "+beh.TrackableName);
						
						// The new collider copies center, size and trigger flag from the
						// original's BoxCollider.
						BoxCollider bc = node.collider as BoxCollider;
						BoxCollider nbc = beh.gameObject.AddComponent<BoxCollider>();
						nbc.center = bc.center;
						nbc.size = bc.size;
						nbc.isTrigger = bc.isTrigger;
						
						DataNode newNode = beh.gameObject.AddComponent<DataNode>();
						
						newNode.gameObject.name = node.gameObject.name;
						newNode.spawnPrefab = node.spawnPrefab;
						newNode.startWith = node.startWith;
						
						// cloneData always points back to the first original: if A is moved to B
						// and B later to C, C gets A, not B.
						if(node.cloneData != null) {
							newNode.cloneData = node.cloneData;
							
						} else {
							newNode.cloneData = node;
						}
						
						newNode.transform.parent = node.transform.parent;
						newNode.transform.position = node.transform.position;
						newNode.transform.rotation = node.transform.rotation;
						newNode.transform.localScale = node.transform.localScale;
						
						while(node.transform.childCount > 0) {
							Debug.Log("moving child....");
							Transform child = node.transform.GetChild(0);
							Vector3 scale = child.localScale;
							child.parent = newNode.transform;
							child.localScale = scale;
							yield return null;
						}
						
						node.gameObject.SetActive(false);
					}
				}
		}
		// isDone is set only after every move and child transfer has finished.
		yield return null;
		
		Debug.Log ("done");
		isDone = true;
	}

	/// <summary>
	/// Creates a dataset on the ImageTracker, loads it from the path and activates it; a missing
	/// path or a failed load is logged and returns null.
	/// </summary>
	public DataSet LoadDataSet(string dataSetPath, DataSet.StorageType storageType)
	{
		if (!DataSet.Exists(dataSetPath, storageType))
		{
			Debug.LogError("Data set " + dataSetPath + " does not exist.");
			return null;
		}

		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		
		DataSet dataSet = tracker.CreateDataSet();
		if (!dataSet.Load(dataSetPath, storageType))
		{
			Debug.LogError("Failed to load data set " + dataSetPath + ".");
			return null;
		}
		
		tracker.ActivateDataSet(dataSet);
		return dataSet;
	}
}
