using UnityEngine;

public class ItemLabel : MonoBehaviour
{
	public GameObject itemText;
	public string itemName;
	public float letterSpawnTime;
	int currentLetter;
	float[] letterDisplayTimer;
	TextMesh textMesh;
	float endTimer;



	void Start ()
	{
		
		itemText = (GameObject)Instantiate(itemText);
		itemText.transform.position = transform.position;
		textMesh = itemText.GetComponent<TextMesh>();
		letterDisplayTimer = new float[itemName.Length];
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(itemName.Length > 0 && currentLetter < itemName.Length)
		currentLetter++;
		
		textMesh.text = string.Empty;
		
		for (int i = 0; i < itemName.Length; i++)
			{
			//If the character is hit, display the character
			if(i < currentLetter)
				{
				//If this character is done getting displayed, Add the correct character
				if(letterDisplayTimer[i] >= letterSpawnTime)
					{
						textMesh.text += itemName[i];
					}
				//Add a random character
				else
					{
						letterDisplayTimer[i] += FPStage.deltaTime;
						//Display a random character
						string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
						char c = chars[Random.Range (0, chars.Length)];
						textMesh.text += c;
					}
				}
			else 
				{
					textMesh.text += " "; 
					continue;
				}
			}
		
		endTimer += FPStage.deltaTime;
		if(endTimer > 120)
			{
			Destroy(itemText.gameObject);
			Destroy(gameObject);
			}
	}
}
