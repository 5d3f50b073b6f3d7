using UnityEngine;

[System.Serializable]
public class DialogLine
{
	[Header("Line Settings")]
	public string text;
	public DialogCharacter character;		// character info should be includes character name, portrait image, expression, etc
	public DialogBoxType dialogBox;			// dialog box should include background for dialog box, size and attributes
	public AudioClip audio;					// burst audio that plays when the line is typed
	public Animation animation;				// character animation that will play as the line is typed
}

// cutscenes don't need a separate class, however in the future this probably will be necessary
[System.Serializable]
public class Cutscene
{
	public string sceneTitle;
	public DialogLine [] dialogLines;
}

public class FPDialog : MonoBehaviour
{
	public static FPDialog stageDialog;
	
	[Header("Cutscene Settings")]
	public Cutscene [] cutscenes;
	
	
	/* Inspector drawing for dialog event placeholders */
	void OnDrawGizmos()
	{
		Gizmos.color = new Color( 0.0f, 0.0f, 0.0f );
		Gizmos.DrawCube( transform.position, new Vector3( 48.0f, 48.0f, 1.0f ) );
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
