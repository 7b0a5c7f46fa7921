/*
 * Draws, in the Scene view, the outline of the ground area a tilted camera sees. Each frame Update
 * works out two view distances from the camera's height, pitch and field of view, and FindCorners
 * joins frustum-slice corners that GetCorners returns at those distances. Start removes the
 * component on iPhone and Android players.
 */
using UnityEngine;

public class CameraViewportEditor : MonoBehaviour {

	public float upperDistance = 8.5f;
	public float lowerDistance = 12.0f;
	Camera theCamera;
	Transform tx;
	
	// Use this for initialization
	void Start () {
		if(Application.platform == RuntimePlatform.IPhonePlayer ||
		   Application.platform == RuntimePlatform.Android) 
		{
			Destroy(this);
			return;
		}
		
		if (!theCamera) {
			theCamera = GetComponent<Camera>();
		}
		tx = theCamera.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Slant distance along the bottom edge of the view to the plane y = 0, where 0.0174532924
		// converts degrees to radians. Example: height 10, pitch 60 and field of view 60 give
		// cos(0) = 1, so 10; the next line uses +30 instead, giving cos(60) = 0.5, so 20.
		lowerDistance = transform.position.y / Mathf.Cos( (90 - transform.localEulerAngles.x - theCamera.fieldOfView/2) * 0.0174532924f );
		upperDistance = transform.position.y / Mathf.Cos( (90 - transform.localEulerAngles.x + theCamera.fieldOfView/2) * 0.0174532924f );
		FindCorners();
	}
	
	/// <summary>
	/// Joins the far slice's top corners to the near slice's bottom corners, closing a trapezoid.
	/// </summary>
	void FindCorners () {
		
		
		Vector3[] upper;
		Vector3[] lower;
		
		upper = GetCorners(upperDistance);
		lower = GetCorners(lowerDistance);
		
		Debug.DrawLine( upper[0], upper[1], Color.yellow );
		Debug.DrawLine( upper[1], lower[3], Color.yellow );
		Debug.DrawLine( lower[3], lower[2], Color.yellow );
		Debug.DrawLine( lower[2], upper[0], Color.yellow );
	}
	Vector3[] GetCorners (float distance) {
		Vector3[] corners = new Vector3[4];
		
		float halfFOV = (theCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad;
		float aspect = theCamera.aspect;
		
		// Half-extents of the slice at this forward distance, e.g. distance 10 with field of view
		// 60 gives height 10 × tan 30° ≈ 5.77 and, at aspect 16:9, width ≈ 10.26.
		float height = distance * Mathf.Tan( halfFOV );
		float width = height * aspect;
		
		// UpperLeft
		corners[0] = tx.position - (tx.right * width);
		corners[0] += tx.up * height;
		corners[0] += tx.forward * distance;
		
		// UpperRight
		corners[1] = tx.position + (tx.right * width);
		corners[1] += tx.up * height;
		corners[1] += tx.forward * distance;
		
		// LowerLeft
		corners[2] = tx.position - (tx.right * width);
		corners[2] -= tx.up * height;
		corners[2] += tx.forward * distance;
		
		// LowerRight
		corners[3] = tx.position + (tx.right * width);
		corners[3] -= tx.up * height;
		corners[3] += tx.forward * distance;
		
		return corners;
	}
}
