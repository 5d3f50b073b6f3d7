/*
 * Holds paragraph strings and caches the object's TextMesh on Start.
 */
using UnityEngine;

public class MenuText : MonoBehaviour {

	public string[] paragraph;

	[HideInInspector]
	public TextMesh textMesh;

	// Use this for initialization
	private void Start () {
		textMesh = GetComponent<TextMesh>();
	}
}
