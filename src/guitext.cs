/*
 * Shows the static total string in a GUIText at the bottom centre, refreshing it every frame.
 */
using UnityEngine;

public class guitext : MonoBehaviour {
	// Use this for initialization

	public static string total = string.Empty;

	void Start () {
		guiText.transform.localScale=new Vector3(0.56f,0.304f,0);
		float dist = 0.037f;
		transform.position = new Vector3(0.5f, dist, 0);
	}

	void Update()
	{
		guiText.text = total;
	}
		
	void FixedUpdate () {
	}
}
