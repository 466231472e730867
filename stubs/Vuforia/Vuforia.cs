// Stand-in for the Vuforia camera tracker (QCAR). There is no camera: the host sets each target's
// status, and the trackable tells its handlers. Datasets are read from their XML file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public interface ITrackableEventHandler {
	void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public abstract class TrackableBehaviour : MonoBehaviour {
	public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

	[SerializeField] string mTrackableName = string.Empty;
	readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

	public Status CurrentStatus { get; private set; }

	/// <summary>The target's name in its dataset, as the inspector sets it.</summary>
	public string TrackableName {
		get { return mTrackableName; }
		set { mTrackableName = value; }
	}

	public void RegisterTrackableEventHandler(ITrackableEventHandler handler) {
		handlers.Add(handler);
	}

	/// <summary>Host: the camera sees the target in a new state; every handler is told.</summary>
	public void SetStatus(Status status) {
		Status previous = CurrentStatus;
		CurrentStatus = status;
		foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
	}
}

public class ImageTargetBehaviour : TrackableBehaviour { }

public class CameraDevice {
	public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

	public static readonly CameraDevice Instance = new CameraDevice();

	/// <summary>Host: whether the camera has continuous autofocus.</summary>
	public bool supportsContinuousAutofocus = true;
	/// <summary>Every focus mode the camera took, in order.</summary>
	public readonly List<FocusMode> focusModes = new List<FocusMode>();

	CameraDevice() {
		Host.resetting += () => {
			supportsContinuousAutofocus = true;
			focusModes.Clear();
		};
	}

	public bool SetFocusMode(FocusMode mode) {
		if (mode == FocusMode.FOCUS_MODE_CONTINUOUSAUTO && !supportsContinuousAutofocus) return false;
		focusModes.Add(mode);
		return true;
	}
}

public abstract class Tracker {
	public bool IsActive { get; private set; }

	protected Tracker() {
		IsActive = true;
		Host.resetting += () => IsActive = true;
	}

	public bool Start() { return IsActive = true; }
	public void Stop() { IsActive = false; }
}

public class ImageTracker : Tracker {
	public DataSet CreateDataSet() { return new DataSet(); }

	public bool ActivateDataSet(DataSet dataSet) { return dataSet.loaded; }
}

public class MarkerTracker : Tracker { }

public class StateManager {
	/// <summary>The trackables on active objects in the scene.</summary>
	public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() {
		return Object.FindObjectsOfType(typeof(TrackableBehaviour)).Cast<TrackableBehaviour>();
	}
}

public class TrackerManager {
	public static readonly TrackerManager Instance = new TrackerManager();

	readonly Tracker[] trackers = { new ImageTracker(), new MarkerTracker() };

	public T GetTracker<T>() where T : Tracker { return trackers.OfType<T>().FirstOrDefault(); }

	public StateManager GetStateManager() { return new StateManager(); }
}

public class QCARManager {
	public static readonly QCARManager Instance = new QCARManager();

	public bool Initialized { get { return true; } }
}

public class DataSet {
	public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }

	internal bool loaded;

	/// <summary>Only absolute paths are looked up here.</summary>
	public static bool Exists(string path, StorageType storageType) {
		return File.Exists(path);
	}

	/// <summary>Makes one ImageTargetBehaviour object for each ImageTarget named in the dataset's XML.</summary>
	public bool Load(string path, StorageType storageType) {
		if (!File.Exists(path)) return false;
		foreach (XElement target in XDocument.Load(path).Descendants("ImageTarget")) {
			string name = (string)target.Attribute("name");
			GameObject go = new GameObject(name);
			go.AddComponent<ImageTargetBehaviour>().TrackableName = name;
		}
		return loaded = true;
	}
}
