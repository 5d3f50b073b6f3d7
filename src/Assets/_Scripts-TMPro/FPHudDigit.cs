/*
 * Stores one HUD digit and shows its matching sprite, first clamping the value into the frame
 * array's index range.
 */
using UnityEngine;

public class FPHudDigit : MonoBehaviour
{
	[Header("Digit Settings")]
	
	public int digitValue;
	
	[Header("Sprite Settings")]
	
	public Sprite [] digitFrames = new Sprite[1]; // 0-9
	
	public void SetDigitValue( int value )
	{
		digitValue = value;
		
		// With ten frames, 12 clamps to 9 and -3 clamps to 0.
		if( digitValue < 0 )
			digitValue = 0;
		if( digitValue >= digitFrames.Length )
			digitValue = digitFrames.Length - 1;
		
		if( GetComponent<SpriteRenderer>() != null )
			GetComponent<SpriteRenderer>().sprite = digitFrames[ digitValue ];
	}
}
