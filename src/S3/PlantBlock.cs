using UnityEngine;

// This is monstrous to try to use in multiple scripts due to requiring a bunch of scripts to work alone. Much of FP2 suffers from this.
public class PlantBlock : FPBaseEnemy
{
	public static int classID; // Used to identify this object type.
	
	[Header("Sfx Settings")]
	public AudioClip sfxHit;
	public Sprite leafSprite;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4]; // Pieces that fall from the destructible 3D printed barrier.
	public bool respawnEnabled;


	private bool readyToReset;

	// Stuff used when the block is meant to fall in general.
	public PlantBlockFallTrigger fallTrigger;
	public float fallDistance;
	private bool isFalling;
	private float startY;
	private float accel; // Falling speed. The leaf platforms sort of revolve around this being largely hand-set for now.

	void OnDrawGizmosSelected()
	{
		Vector3 a, b;
		a.z = 0;
		b.z = 0;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.bottom;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.left;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.right;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
		}
	}

	void OnDrawGizmos()
    {
        if (fallDistance != 0)
        {
            BoxCollider2D collider = GetComponent<BoxCollider2D>();
            Gizmos.color = new Color(0.75f, 0.5f, 0, 1);
            Gizmos.DrawWireCube(transform.position + new Vector3(0, fallDistance, 0), new Vector3(collider.size.x, collider.size.y, 0));
        }
    }

    void Start()
	{
		startY = transform.position.y;

        state = State_Default;
		
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		base.objectID = classID;
	}
	

	void Update()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}

        if (FPStage.objectsRegistered && state != null)
		{
			state();
		}

		if (direction == FPDirection.FACING_LEFT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }

        FallCheck();
    }
	
	void InteractWithObjects()
    {
        switch (DamageCheck())
        {
			case 1: // Hurt.
				break;
			case 2:
				FPAudio.PlayStaticSfx (sfxHit);	
				transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z + 0.1f);
				state = State_Death;
				break;
        }
	}

	// Default for this: Just wait for the line cutter explosion to hit it. See LineCutter.cs in the scene to see the explosion sprite.
		// Keep in mind that this has to be carefully interfaced into the trap door animation, seeing as the line exists there.
	void State_Default()
	{
        if (FPStage.FindObjectType("LineCutter") > -1)
        {
            FPBaseObject otherObj = null;

            while (FPStage.ForEach(LineCutter.classID, ref otherObj))
            {
                LineCutter lc = (LineCutter)otherObj;
                if (FPCollision.CheckOOBB(this, hbWeakpoint, otherObj, lc.hbAttack))
                {
                    FPAudio.PlayStaticSfx(sfxHit);
                    state = State_Death;
                }
            }
        }

        InteractWithObjects();
    }

	// Break that block and make it unusable, as well as activate any code to make it respawn.
	void State_Death()
	{
		for (int i = 0; i < debrisSprites.Length; i++)
		{
			Sprite spr = debrisSprites[i];
			int rnd = UnityEngine.Random.Range (i, debrisSprites.Length);
			debrisSprites [i] = debrisSprites [rnd];
			debrisSprites [rnd] = spr;
		}
		for (int i = 0; i < debrisSprites.Length; i++)
		{
			Action_Debris(i);
		}

		for (int i = 0; i < 16; i++)
		{
			FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject (FallingLeaf.classID, position.x + Mathf.Cos (Mathf.Deg2Rad * ((i * 45) + 22.5f)) * 12, position.y + Mathf.Sin (Mathf.Deg2Rad * ((i * 45) + 22.5f)) * 12);
			leaf.leafSprite = leafSprite;
			leaf.floatingSpeed = new Vector2 (Mathf.Cos (Mathf.Deg2Rad * ((i * 45) + 22.5f)) * (2 + (i * 0.25f)), Mathf.Sin (Mathf.Deg2Rad * ((i * 45) + 22.5f)) * (2 + (i * 0.25f)));
			leaf.duration = UnityEngine.Random.Range (50f, 100f);
		}
		FPStage.CreateStageObject (SmokeBlast.classID, position.x, position.y);

        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.35f, 0.35f, 1);

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
        state = State_Inactive;
	}

	// Make the block respawn if the respawn switch is true.
	void State_Inactive()
	{
		if (respawnEnabled)
		{
            float edgeLeft = FPCamera.stageCamera.left;
            float edgeRight = FPCamera.stageCamera.right;
            float edgeTop = FPCamera.stageCamera.top;
            float edgeBottom = FPCamera.stageCamera.bottom;
            if (position.x < edgeLeft - activationRange.x - 100 || position.x > edgeRight + activationRange.x + 100 || position.y > edgeTop + activationRange.y + 100 || position.y < edgeBottom - activationRange.y - 100)
            {
                readyToReset = true;
            }
            else if (readyToReset)
            {
                readyToReset = false;
                activationMode = FPActivationMode.XY_RANGE;
                GetComponent<BoxCollider2D>().enabled = true;
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                health = 1;
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
                state = State_Default;
            }
        }
	}
	
	void Action_Debris(int sprite)
	{
		Glass glassFragment = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y);
		glassFragment.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (((float)sprite + 0.5f) * (16f / debrisSprites.Length));
		glassFragment.velocity.y = UnityEngine.Random.Range(8f, 20f) - (Mathf.Abs(glassFragment.velocity.x) * 0.75f);
		glassFragment.gravityStrength = -0.7f;
		glassFragment.debrisSprite = debrisSprites[sprite];
	}

	// I know the explanation is tiny but I just kinda stitched together a bunch of vanilla functions to make this? (See Volume 1 platform Z1A1)
	void FallCheck()
    {
        if (!isFalling)
        {
            if (position.y == startY && fallTrigger != null && fallTrigger.active == true)
            {
                isFalling = true;
                GetComponent<BoxCollider2D>().enabled = false;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
            }
        }
        else if (fallDistance < 0 && position.y > startY + fallDistance)
        {
			accel -= 0.3f * FPStage.deltaTime;
			if (accel < -15)
			{
				accel = -15;
			}
            position.y = Mathf.Max(position.y + accel, startY + fallDistance);
            if (position.y <= startY + fallDistance)
            {
				accel = 0;
				// You should be on ground now and if not, crash waiting.
				FPBaseObject otherObj;
				FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x, position.y - 12);
				float rnd = UnityEngine.Random.Range(0f, 16f);
				leaf.leafSprite = leafSprite;
				leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * ((rnd * 45) + 22.5f)) * (2 + (rnd * 0.25f)), Mathf.Sin(Mathf.Deg2Rad * ((rnd * 45) + 22.5f)) * (2 + (rnd * 0.25f)));
				leaf.duration = UnityEngine.Random.Range(50f, 100f);
				isFalling = false;
				if (state != State_Death && state != State_Inactive)
                {
                    GetComponent<BoxCollider2D>().enabled = true;
                }
                activationMode = FPActivationMode.XY_RANGE;

                // Run State_Death if stuff happened after all of the above finished.
                otherObj = null;
                while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
                {
                    FPPlayer player = (FPPlayer)otherObj;
                    if (FPCollision.CheckOOBB(this, hbWeakpoint, otherObj, player.hbTouch))
                    {
                        FPAudio.PlaySfx(sfxHit);
                        state = State_Death;
                        GetComponent<BoxCollider2D>().enabled = false;
					}
				}
            }
        }
    }
}
