/*
 * Debug on-screen button that shakes go's local position with DOTween, using the inspector's
 * duration, strength and vibrato.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeTest : MonoBehaviour {

    public GameObject go;

    public float duration = 0.4f;

    public Vector3 strength = new Vector3(0f, 0.4f, 0.15f);

    public int vibrato = 30;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnGUI()
    {
        if (GUILayout.Button("shake"))
        {
            // Killing running tweens and resetting to zero means every press starts from the same
            // place, instead of stacking onto a shake already in progress.
            go.transform.DOKill();
            go.transform.localPosition = Vector3.zero;
            // 90 is the randomness argument and false turns off snapping to whole values.
            go.transform.DOShakePosition(duration, strength, vibrato, 90, false);
        }
    }
}
