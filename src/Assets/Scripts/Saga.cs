/*
 * Drives an enemy that pops in and out on the stage's shared platform timer: the default state
 * reads FPStage.platformTimer shifted by displayOffset and, over each 180-unit cycle, stays
 * hidden, shows with the move animation, then plays a hide animation. DamageCheck results route to
 * a frozen state that halts the animator or a death state that falls until it touches terrain,
 * then spawns debris, crystals and an explosion and removes the object. ShaderUpdate ends each
 * state to time the white hit flash.
 */
using UnityEngine;

public class Saga : FPBaseEnemy {

    public static int classID;

    float flashTime;
    bool flashing;

    bool hasShot;

    Animator animator;
    SpriteRenderer spriteRenderer;

    Renderer render;

    BoxCollider2D boxCollider;

    [Header("Saga Settings")]
    public float displayOffset;

    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Editor outline of the weakpoint box only, drawn as four lines around the transform position.
    /// </summary>
    void OnDrawGizmosSelected () {
        
        var worldPos1 = new Vector3 ();
        worldPos1.z = 0;
        var worldPos2 = new Vector3 ();
        worldPos2.z = 0;

        //Draw weakpoint hitbox

        if (hbWeakpoint.visible) {

            Gizmos.color = new Color(0.75f, 0.0f, 0.0f,1.0f);

            //Horizontal lines

            worldPos1.x = transform.position.x + hbWeakpoint.left;
            worldPos2.x = transform.position.x + hbWeakpoint.right;

            worldPos1.y = transform.position.y + hbWeakpoint.top;
            worldPos2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(worldPos1, worldPos2);
            
            worldPos1.x = transform.position.x + hbWeakpoint.left;
            worldPos2.x = transform.position.x + hbWeakpoint.right;

            worldPos1.y = transform.position.y + hbWeakpoint.bottom;
            worldPos2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);


            //Vertical lines

            worldPos1.x = transform.position.x + hbWeakpoint.left;
            worldPos2.x = transform.position.x + hbWeakpoint.left;

            worldPos1.y = transform.position.y + hbWeakpoint.top;
            worldPos2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);
            
            worldPos1.x = transform.position.x + hbWeakpoint.right;
            worldPos2.x = transform.position.x + hbWeakpoint.right;

            worldPos1.y = transform.position.y + hbWeakpoint.top;
            worldPos2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);
        }
    }

    
	// Use this for initialization
	void Start () {

        // The state delegate is set and the components cached before base.Start, since the state
        // code uses the animator, sprite renderer and collider every frame.
        state = new FPObjectState(State_Default);

        animator = GetComponent<Animator> ();
        spriteRenderer = GetComponent<SpriteRenderer> ();
        render = GetComponentInParent<Renderer> ();
        boxCollider = GetComponent<BoxCollider2D> ();

        base.Start();

		// The ID returned by registration is stored in both the static classID and this object's
		// objectID.
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);

        objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {

        if (invincibility > 0) {
            invincibility -= FPStage.deltaTime;
        }

        //Execute generic code
        if (FPStage.objectsRegistered)
        if (state != null)
            state();
    }

    /// <summary>
    /// Result code 1 only flashes, 2 plays the KO sound and hands over to State_Death, and 4 resets
    /// health to 1, freezes, and sets animator.speed to 0 so the sprite holds its current frame
    /// inside the ice.
    /// </summary>
    void InteractWithObjects () {
        int damageResult = DamageCheck();
        
        switch (damageResult) {
            case 1:
                flashTime = 2;
            break;

            case 2:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);

                state = new FPObjectState(State_Death);
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
            break;

            case 4:
                health = 1;
                state = new FPObjectState(State_Frozen);
                animator.speed = 0;
            break;
        }
    }

    /// <summary>
    /// Counts flashTime down, swapping material[1] in once when the flash starts and material[0]
    /// back once it ends, with flashing preventing a reassignment every frame.
    /// </summary>
    void ShaderUpdate () {

        if (this != null) {

		//The code below creates a flashing whiteout effect for when the object gets hit

		if (flashTime > 0 && GetComponentInParent<Renderer> () != null) {

			flashTime -= FPStage.deltaTime;

			if (!flashing) {
				render.material = FPResources.material [1];
				flashing = true;
			}

		} else if (flashing && GetComponentInParent<Renderer> () != null) {
			render.material = FPResources.material [0];
			flashing = false;
		}
        }
    }
    
    void State_Default () {
        
        // This local shadows the delegate field and holds a phase in 0 to 180 for positive inputs,
        // so offsets let instances alternate on one timer. With displayOffset 90, platformTimer
        // 100 gives 10 (hidden) and 170 gives 80 (visible).
        float state = ((FPStage.platformTimer + displayOffset) % 180);

        // Above 150 the Hide clip plays, and the sprite and collider go off once the clip reports
        // normalized time 1.
        if (state > 150) {
            animator.Play("Hide");

            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                spriteRenderer.enabled = false;
                boxCollider.enabled = false;
            }

        } else if (state > 75) {
            // Above 75 up to 150 the enemy is visible and solid; Move is requested unless the
            // animator is already in Default with the sprite showing, so reappearing starts from
            // Move.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Default") || !spriteRenderer.enabled)
                animator.Play("Move");
            spriteRenderer.enabled = true;
            boxCollider.enabled = true;
        } else {
            // From 0 to 75 it stays hidden with its collider off.
            spriteRenderer.enabled = false;
            boxCollider.enabled = false;
        }

        // Damage is checked after visibility is set, and ShaderUpdate runs last so a new flash
        // shows the same frame.
        InteractWithObjects ();

        ShaderUpdate();
    }

    void State_Frozen () {
        // Builds a single ice block at 0.8 scale, guarded by frozen so it is created once per
        // freeze.
        if (!frozen && freezeTimer > 0) {
            iceBlock = Instantiate (FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            iceBlock.yOffset = 0;

            frozen = true;
        }
        
        InteractWithObjects ();

        ShaderUpdate();
    }

    /// <summary>
    /// Falls under 0.3 gravity per deltaTime unit, with no spin and no damage checks, until terrain
    /// within radius 24 is touched.
    /// </summary>
    void State_Death () {

        velocity.y -= (0.3f * FPStage.deltaTime);

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        if (FPCollision.CheckTerrainCircle(this,24)) {
            // Fisher–Yates shuffle of the debris sprites, reordering the serialized array in
            // place.
            for (int i = 0; i < debrisSprites.Length; i++)
	        {
	            Sprite tempSpr = debrisSprites[i];
	            int r = Random.Range(i,debrisSprites.Length);
	            debrisSprites[i] = debrisSprites[r];
	            debrisSprites[r] = tempSpr;
	        }

	        for (int i = 0; i < debrisSprites.Length; i++)
	        {
	            Action_Debris(i);
	        }

            Action_ReleaseCrystals();
            FPStage.CreateStageObject(Explosion.classID,position.x,position.y);

            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx (sfxExplode);
        }

        ShaderUpdate();
    }

	void Action_ReleaseCrystals () {

		// Three crystals at 55, 90 and 125 degrees, each at speed 5.
		for (float i = 55; i <= 125; i += 35) {
            var newCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x,position.y);
            newCrystal.state = new FPObjectState (newCrystal.State_Released);

            newCrystal.velocity.x = Mathf.Cos (i * Mathf.Deg2Rad) * 5;
            newCrystal.velocity.y = Mathf.Sin (i * Mathf.Deg2Rad) * 5;
        }
		
	}

    void Action_Debris(int sprite)
    {
        Debris newDebris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x,position.y);

        // Same lanes as the sprite indices: with 4 sprites the centres are -6, -2, 2 and 6 plus ±8
        // random, and upward speed drops by 0.75 per unit of sideways speed.
        newDebris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length);
        newDebris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(newDebris.velocity.x) * 0.75f;
        newDebris.gravityStrength = -0.7f;
        newDebris.debrisSprite = debrisSprites[sprite];
    }

    /// <summary>
    /// Takes a clip and plays it through FPAudio.PlaySfx.
    /// </summary>
    void Action_PlaySound (AudioClip sfx) {
        FPAudio.PlaySfx(sfx);
    }
}
