// Stand-in for the FingerGestures touch-screen library: the static gesture events the scripts
// subscribe to. There is no touch screen; the host raises the events as a finger would, and a tap
// or a finger going down also puts Input.mousePosition there.
using System;
using UnityEngine;

public static class FingerGestures {
	public static event Action<int, Vector2> OnFingerTap;
	public static event Action<Vector2> OnTap;
	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2> OnFingerMove;
	public static event Action<int, Vector2, float> OnFingerUp;
	public static event Action<Vector2, Vector2> OnDragBegin;
	public static event Action<Vector2, Vector2> OnDragMove;
	public static event Action<Vector2> OnDragEnd;
	public static event Action<Vector2, Vector2> OnPinchBegin;
	public static event Action<Vector2, Vector2, float> OnPinchMove;
	public static event Action<Vector2, Vector2> OnPinchEnd;

	static FingerGestures() {
		Host.resetting += () => {
			OnFingerTap = null;
			OnTap = null;
			OnFingerDown = OnFingerMove = null;
			OnFingerUp = null;
			OnDragBegin = OnDragMove = OnPinchBegin = null;
			OnDragEnd = null;
			OnPinchMove = null;
			OnPinchEnd = null;
		};
	}

	/// <summary>Host: one finger goes down and up at the same place.</summary>
	public static void Tap(Vector2 position) {
		FingerDown(0, position);
		FingerUp(0, position, 0.1f);
		if (OnFingerTap != null) OnFingerTap(0, position);
		if (OnTap != null) OnTap(position);
	}

	/// <summary>Host: a finger goes down.</summary>
	public static void FingerDown(int finger, Vector2 position) {
		Host.Pointer(position, true);
		if (OnFingerDown != null) OnFingerDown(finger, position);
	}

	/// <summary>Host: a finger that is down moves.</summary>
	public static void FingerMove(int finger, Vector2 position) {
		Host.Pointer(position, false);
		if (OnFingerMove != null) OnFingerMove(finger, position);
	}

	/// <summary>Host: a finger is lifted after being held down for the given time.</summary>
	public static void FingerUp(int finger, Vector2 position, float timeHeldDown) {
		if (OnFingerUp != null) OnFingerUp(finger, position, timeHeldDown);
	}

	/// <summary>Host: one finger drags from one point to another in a single move.</summary>
	public static void Drag(Vector2 from, Vector2 to) {
		FingerDown(0, from);
		if (OnDragBegin != null) OnDragBegin(from, from);
		FingerMove(0, to);
		if (OnDragMove != null) OnDragMove(to, to - from);
		if (OnDragEnd != null) OnDragEnd(to);
		FingerUp(0, to, 0.5f);
	}

	/// <summary>Host: two fingers pinch by delta pixels (positive spreads them apart).</summary>
	public static void Pinch(Vector2 finger1, Vector2 finger2, float delta) {
		if (OnPinchBegin != null) OnPinchBegin(finger1, finger2);
		if (OnPinchMove != null) OnPinchMove(finger1, finger2, delta);
		if (OnPinchEnd != null) OnPinchEnd(finger1, finger2);
	}
}
