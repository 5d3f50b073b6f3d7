using UnityEngine;

public class FallingColumnTrigger : FPBaseObject {
	//Identify this object
	public static int classID;

	//Stage parameters
	public float triggerXPosition;

	//Sfx properties
	public AudioClip sfxTrigger;

	private bool active;

	[HideInInspector]
	public float genericTimer;

	[HideInInspector]
	public float hitStun;

	private SpriteRenderer spriteRenderer;

	//Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.enabled = false;

		//Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {
		if(active == false) {
	        FPBaseObject playerObject = null;
	        playerObject = null;
	        while(FPStage.ForEach(FPPlayer.classID, ref playerObject)) {
	        	FPPlayer player = (FPPlayer)playerObject;

				//Once a player is ready to pass our trigger, start the process
				if(player.position.x > triggerXPosition && player.position.x < triggerXPosition + 200) {
					this.active = true;
					spriteRenderer.enabled = true;
					player.screenShake = Mathf.Max(player.screenShake, 20f);

					//Alert sfx
					FPAudio.PlaySfx(sfxTrigger);
				}
			}
		}
		else {
			//If we've started the delay already, start to delay our objects
			if(genericTimer < 200) {
				position.y += FPStage.deltaTime * 20;
				genericTimer += FPStage.deltaTime;
			}
		}

		if(hitStun > 0f) {
			hitStun -= FPStage.deltaTime;
		}
	}
}
