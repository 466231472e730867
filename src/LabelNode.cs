/*
 * Clickable label that looks for a DataNode among its parents at start, logging when none exists,
 * and passes itself to Viewer.SetNodeLabel on click.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LabelNode : MonoBehaviour {
	DataNode mParentData;

	public NodeInfo nInfo;

	public DataNode parentNode{
		get {return mParentData;}
	}

	public string info{
		get {return nInfo.definition;}
	}

	void Start () {
		mParentData = transform.GetComponentInParents<DataNode>();
		if(mParentData == null){
			Debug.Log(name + " LabelNode not attached to a DataNode");
		}
	}

	void OnClick(){
		Viewer.SetNodeLabel(this);
	}
}
