/*
 * Keeps this object facing the camera every frame. Awake takes the main camera, and Update turns
 * the object's forward axis against the camera's view direction, or along it when reverseFace is
 * set, with the camera-rotated chosen axis as up.
 */
using UnityEngine;
 


public class Billboard : MonoBehaviour
{
	private Camera referenceCamera;
	public bool reverseFace = false;
	public enum Axis { up, down, left, right, forward, back };
	public Axis axis = Axis.up;

	public Vector3 GetAxis (Axis refAxis) {
		switch (refAxis) {
		case Axis.down:
			return Vector3.down;
		case Axis.forward:
			return Vector3.forward;
		case Axis.back:
			return Vector3.back;
		case Axis.left:
			return Vector3.left;
		case Axis.right:
			return Vector3.right;
		default:
			return Vector3.up;
		}
	}

    private void Awake () {
		if (!referenceCamera)
			referenceCamera = Camera.main;
	}

	void Update () {
		// The target point is one unit from the object along the camera's back (or forward)
		// direction, so LookAt points the object's forward axis that way.
		Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
		Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis (axis);
		transform.LookAt (targetPos, targetOrientation);
	} 
}
