/*
 * Drives a swinging pendulum enemy. Each frame Update runs the current state delegate. The default
 * state moves the body on a sine-wave patrol around its spawn point, swings a separate ball sprite
 * beneath it, stretches two line renderers from body to ball, and uses the ball's position as the
 * attack box against players. DamageCheck results switch the delegate to a frozen or a death
 * state. The death state lets the body fall until it touches terrain, then scatters debris and
 * crystals, spawns an explosion and removes itself, while ShaderUpdate times the hit flash at the
 * end of each state.
 */
using UnityEngine;

public class Pendurum : FPBaseEnemy {

    /// <summary>
    /// Set by each instance's Start from FPStage.RegisterObjectType and copied into that instance's
    /// objectID.
    /// </summary>
    public static int classID;

    /// <summary>
    /// Phase of the ball swing in degrees, advanced by ballSpeed per unit of FPStage.deltaTime and
    /// wrapped back below 360 at the end of State_Default.
    /// </summary>
    float genericTimer = 0;

    /// <summary>
    /// Remaining hit-flash time, set to 2 on damage and counted down by ShaderUpdate; flashing
    /// records whether the flash material is applied, so materials are swapped only when the flash
    /// starts or ends.
    /// </summary>
    float flashTime;
    bool flashing;

    /// <summary>
    /// Spawn position captured in Start; Levitate oscillates around it rather than adding movement,
    /// so the patrol never drifts.
    /// </summary>
    Vector2 start;

    [Header("Pendurum Settings")]

    public float patrolWidth;
    public float patrolHeight;
    public float patrolSpeedX;
    public float patrolSpeedY;

    public float patrolOffsetX;
    public float patrolOffsetY;

    public FPChildSprite childEye;
    public FPChildSprite childBall;

    /// <summary>
    /// ballDistance is the rope length from a pivot 30 units below the body, ballAmplitude the
    /// largest swing angle in degrees, and ballSpeed how fast genericTimer advances.
    /// </summary>
    public float ballDistance;
    public float ballAmplitude;
    public float ballSpeed;

    /// <summary>
    /// Attack box relative to the body, rewritten each frame in State_Default as a 24 by 24 square
    /// around the ball.
    /// </summary>
    FPHitBox hbAttack;

    [Header("Pendurum Line Settings")]

    public LineRenderer lineBack;
    public LineRenderer lineFront;

    [Header("Sfx Settings")]

    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    Renderer render;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];


    /// <summary>
    /// Editor outline of the weakpoint and attack boxes as four lines each, plus a white rectangle
    /// of the full patrol range (twice patrolWidth by twice patrolHeight) centred on the
    /// transform's current position.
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

        //Draw attack hitbox

        if (hbAttack.visible) {

            Gizmos.color = new Color(0.75f, 0.0f, 0.0f,1.0f);

            //Horizontal lines

            worldPos1.x = transform.position.x + hbAttack.left;
            worldPos2.x = transform.position.x + hbAttack.right;

            worldPos1.y = transform.position.y + hbAttack.top;
            worldPos2.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(worldPos1, worldPos2);
            
            worldPos1.x = transform.position.x + hbAttack.left;
            worldPos2.x = transform.position.x + hbAttack.right;

            worldPos1.y = transform.position.y + hbAttack.bottom;
            worldPos2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);


            //Vertical lines

            worldPos1.x = transform.position.x + hbAttack.left;
            worldPos2.x = transform.position.x + hbAttack.left;

            worldPos1.y = transform.position.y + hbAttack.top;
            worldPos2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);
            
            worldPos1.x = transform.position.x + hbAttack.right;
            worldPos2.x = transform.position.x + hbAttack.right;

            worldPos1.y = transform.position.y + hbAttack.top;
            worldPos2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(worldPos1, worldPos2);
        }
        
        Gizmos.color = new Color(1.0f, 1.0f, 1.0f,1.0f);

        var box = new Vector3();
        box.z = 0;
        var boxSize = new Vector3 ();
        boxSize.z = 1;

        boxSize.y = patrolHeight * 2;
        boxSize.x = patrolWidth * 2;

        box.y = this.transform.position.y;
        box.x = this.transform.position.x;

        Gizmos.DrawWireCube (box, boxSize);
    }

    // Use this for initialization
    void Start () {
        
        // Recorded before anything else runs, so the patrol centre is the placed position.
        start.x = this.transform.position.x;
        start.y = this.transform.position.y;

        state = new FPObjectState(State_Default);

        // Each prefab reference is replaced by a fresh instance, so this enemy owns its lines and
        // child sprites and can destroy them on death; each line gets two vertices, the pivot and
        // the ball.
        lineBack = Instantiate (lineBack) as LineRenderer;
        lineBack.SetVertexCount(2);

        lineFront = Instantiate (lineFront) as LineRenderer;
        lineFront.SetVertexCount(2);

        childEye = Instantiate (childEye) as FPChildSprite;
        childEye.parentObject = this;

        childBall = Instantiate (childBall) as FPChildSprite;
        childBall.parentObject = this;

        render = GetComponentInParent<Renderer> ();

        base.Start();

		// The ID returned by registration is kept in both the static classID and this object's
		// objectID.
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);

        objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {

        // Invincibility counts down in deltaTime units, the same units as the 20 set on knockout.
        if (invincibility > 0) {
            invincibility -= FPStage.deltaTime;
        }

        //Execute generic code
        if (FPStage.objectsRegistered)
        if (state != null)
            state();
        // Facing is mirrored after the state has run, so a state that changes direction shows it
        // in the same frame.
        if (direction == Directions.LEFT) {
            scale.x = -1.0f;
        } else {
            scale.x = 1.0f;
        }
    }

    /// <summary>
    /// Acts on DamageCheck's result code: 1 only starts the flash, 2 starts the knockout and fall,
    /// 4 resets health to 1 and switches to State_Frozen; any other code changes nothing.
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

                //Delete lines

                if (lineBack != null)
                    Destroy (lineBack.gameObject);
                if (lineFront != null)
                    Destroy (lineFront.gameObject);


                //Detach ball from object

                if (childBall != null) {
                    // The ball is let go as a free object carrying half of the body's current
                    // velocity.
                    childBall.detachFromParent = true;
                    childBall.parentObject = null;
                    childBall.velocity.x = velocity.x * 0.5f;
                    childBall.velocity.y = velocity.y * 0.5f;
                }

                state = new FPObjectState(State_Death);
                activationMode = FPActivationMode.ALWAYS_ACTIVE;

                // Invincibility of 20 deltaTime units is counted down by Update during the fall.
                invincibility = 20;
            break;

            case 4:
                health = 1;
                state = new FPObjectState(State_Frozen);
            break;
        }
    }

    /// <summary>
    /// Uses the renderer cached in Start for the material swap; the flash keeps running while
    /// flashTime is above zero.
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
        
        genericTimer += ballSpeed * FPStage.deltaTime;

        // Levitate sets position from the patrol sine waves first; the vertical adjustment further
        // down is added to that fresh value, so it never accumulates across frames.
        Levitate();

        if (childBall != null) {
            // The inner sine of the timer swings between -1 and 1 and is scaled by ballAmplitude
            // into a swing angle in degrees; the outer sine and cosine then place the ball on a
            // circle of radius ballDistance hanging from the pivot 30 below the body. With
            // ballDistance 100, angle 0 gives (0, -130) and 60 degrees gives about (86.6, -80).
            childBall.xOffset = Mathf.Sin (Mathf.Deg2Rad * Mathf.Sin(Mathf.Deg2Rad * genericTimer + 90.0f) * ballAmplitude) * ballDistance;
            childBall.yOffset = Mathf.Cos (Mathf.Deg2Rad * Mathf.Sin(Mathf.Deg2Rad * genericTimer + 90.0f) * ballAmplitude) * -ballDistance - 30.0f;

            // Both lines run from the pivot to the ball; z values 2 and 1 keep the back line
            // behind the front one, and their widths wobble at separate rates (back 9 to 15, front
            // 3 to 7). Because 35 and 85 are whole numbers, wrapping genericTimer by 360 leaves
            // the widths continuous.
            lineBack.SetPosition (0, transform.position + new Vector3 (0,-30,2));
            lineBack.SetPosition (1, transform.position + new Vector3 (childBall.xOffset, childBall.yOffset,2));
            lineBack.SetWidth (Mathf.Sin (Mathf.Deg2Rad * genericTimer * 35.0f) * 3.0f + 12.0f, Mathf.Sin (Mathf.Deg2Rad * genericTimer * 85.0f) * 3.0f + 12.0f);

            lineFront.SetPosition (0, transform.position + new Vector3 (0,-30,1));
            lineFront.SetPosition (1, transform.position + new Vector3 (childBall.xOffset, childBall.yOffset,1));
            lineFront.SetWidth (Mathf.Sin (Mathf.Deg2Rad * genericTimer * 35.0f) * 2.0f + 5.0f, Mathf.Sin (Mathf.Deg2Rad * genericTimer * 85.0f) * 2.0f + 5.0f);

            // Raises the body as the ball swings out: the term equals 0.5 * ballDistance * (1 -
            // cos angle) - 15, so with ballDistance 100 the body sits 15 lower at the bottom of
            // the swing and 10 higher at 60 degrees.
            position.y += ((-childBall.yOffset - ballDistance) * -0.5f);

            hbAttack.left = childBall.xOffset - 12;
            hbAttack.right = childBall.xOffset + 12;
            hbAttack.bottom = childBall.yOffset - 12;
            hbAttack.top = childBall.yOffset + 12;

            hbAttack.enabled = true;
            hbAttack.visible = true;

            //Eye Logic

            FPBaseObject playerObject = null;
            FPPlayer player;

            // Only horizontal distance picks the tracked player, and 10000 is the starting bound,
            // so a player farther away never moves the eye.
            float shortestDistance = 10000;

            while (FPStage.ForEach (FPPlayer.classID, ref playerObject)) {
                float newDistance = Mathf.Abs (playerObject.position.x - position.x);

                if (newDistance < shortestDistance && childEye != null) {
                    shortestDistance = newDistance;
                    // The y difference goes into Atan2 reversed and the sine is negated again, so
                    // the eye ends up 5 units from centre pointing toward the player in world
                    // orientation.
                    float newAngle = Mathf.Atan2 (position.y - playerObject.position.y, playerObject.position.x - position.x);
                    childEye.xOffset = Mathf.Cos (newAngle) * 5;
                    childEye.yOffset = Mathf.Sin (newAngle) * -5;
                }

                // Every object returned for FPPlayer.classID is cast to FPPlayer, and the touch
                // test runs for each player, not only the nearest.
                player = (FPPlayer)playerObject;

                if (FPCollision.CheckOOBB (this, this.hbAttack, playerObject, player.hbTouch) && player.invincibilityTime <= 0) {
		            // Damage builds up by 0.5 per frame of overlap while the player has no
		            // invincibility time left; the spark appears three quarters of the way from
		            // the body to the player, jittered by up to 20 units on each axis.
		            player.healthDamage += 0.5f;
                    FPStage.CreateStageObject(HitSpark.classID,(player.position.x * 3 + position.x) * 0.25f + UnityEngine.Random.Range(-20f,20f),(player.position.y * 3 + position.y) * 0.25f + UnityEngine.Random.Range(-20f,20f));
	            }
            }
        } else {
            hbAttack.enabled = false;
        }

        // Subtracting 360 removes exactly 2π from the inner angle, so the swing has no jump when
        // the timer wraps.
        if (genericTimer >= 360)
            genericTimer -= 360;

        // Damage is checked after movement and the hitbox update, and ShaderUpdate runs last so a
        // flash started this frame shows at once.
        InteractWithObjects ();

        ShaderUpdate();
    }

    /// <summary>
    /// Each axis keeps its own phase wrapped below 360 and places the body at start plus sine times
    /// its extent, so different X and Y speeds trace a Lissajous path within ±patrolWidth and
    /// ±patrolHeight.
    /// </summary>
    void Levitate () {
        patrolOffsetX += FPStage.deltaTime * patrolSpeedX;

        if (patrolOffsetX >= 360)
            patrolOffsetX -= 360;

        position.x = start.x + Mathf.Sin (Mathf.Deg2Rad * patrolOffsetX) * patrolWidth;

        patrolOffsetY += FPStage.deltaTime * patrolSpeedY;

        if (patrolOffsetY >= 360)
            patrolOffsetY -= 360;

        position.y = start.y + Mathf.Sin (Mathf.Deg2Rad * patrolOffsetY) * patrolHeight;
    }

    void State_Frozen () {
        // The frozen flag makes the two ice blocks get built once per freeze while freezeTimer is
        // positive; the back block and front block share the same 6-unit lift.
        if (!frozen && freezeTimer > 0) {
            iceBlockBack = Instantiate (FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;

            iceBlock = Instantiate (FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            

            frozen = true;
        }
        
        InteractWithObjects ();

        ShaderUpdate();
    }

    /// <summary>
    /// Fall after a knockout: gravity of 0.3 per deltaTime unit pulls velocity down, the body spins
    /// by deathSpinSpeed each frame without deltaTime scaling, and further hits can still flash or
    /// freeze it.
    /// </summary>
    void State_Death () {

        velocity.y -= (0.3f * FPStage.deltaTime);

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed;

        int damageResult = DamageCheck();
        
        switch (damageResult) {
            case 2:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);

                // A repeat knockout clears frozen, so a later freeze builds its ice blocks again.
                frozen = false;
            break;

            case 4:
                health = 1;
                state = new FPObjectState(State_Frozen);
            break;
        }
        
        // Touching terrain within radius 24 ends the enemy.
        if (FPCollision.CheckTerrainCircle(this,24)) {
            // Fisher–Yates shuffle: each slot swaps with a random slot at or after it, since
            // Random.Range with ints excludes its upper bound; the serialized array itself stays
            // reordered.
            for (int i = 0; i < debrisSprites.Length; i++)
	        {
	            Sprite tempSpr = debrisSprites[i];
	            int r = Random.Range(i,debrisSprites.Length);
	            debrisSprites[i] = debrisSprites[r];
	            debrisSprites[r] = tempSpr;
	        }

	        // One debris piece per sprite, so the array length sets the piece count.
	        for (int i = 0; i < debrisSprites.Length; i++)
	        {
	            Action_Debris(i);
	        }

            Action_ReleaseCrystals();
            FPStage.CreateStageObject(Explosion.classID,position.x,position.y);

            // The eye is destroyed here; the ball was already detached at knockout.
            Destroy (childEye.gameObject);
            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx (sfxExplode);
        }

        ShaderUpdate ();
    }

	void Action_ReleaseCrystals () {

		// Three crystals at 55, 90 and 125 degrees, each launched at speed 5; 55 degrees gives
		// about (2.87, 4.10).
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

        // Screen shake is raised to at least 10 and never lowered.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,10);

        // Each sprite index gets its own lane: with 4 sprites the centres are -6, -2, 2 and 6,
        // plus up to ±8 random. Upward speed loses 0.75 per unit of sideways speed, so a piece
        // thrown at x = 10 rises at 0.5 to 12.5.
        newDebris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length);
        newDebris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(newDebris.velocity.x) * 0.75f;
        newDebris.gravityStrength = -0.7f;
        newDebris.debrisSprite = debrisSprites[sprite];
        newDebris.playSound = true;
    }
}
