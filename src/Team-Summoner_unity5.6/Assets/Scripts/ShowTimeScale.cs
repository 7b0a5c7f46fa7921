using UnityEngine;

public class ShowTimeScale : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI()
	{
		GUIStyle textStyle = new GUIStyle ();
		textStyle.normal.textColor = Color.red;
		// Draws the current Time.timeScale in red, 150 px from the top of the screen.
		GUI.Label (new Rect(0f, 150f, 200f, 200f), "Time Scale:" + Time.timeScale, textStyle);
	}
}
