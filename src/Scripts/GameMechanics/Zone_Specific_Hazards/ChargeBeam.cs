/*
 * A hazard beam that charges and then fires. While charging, it shrinks from scale 1 to 0. It then
 * plays its animation, spawns a Warning on one side and sets its velocity along angle, turned 180
 * degrees when facing left. It grows horizontally, along with its hitbox, until full length, then
 * travels until explodeTimer runs out. Independently of state, Update damages every overlapping
 * player whose invincibility has run out.
 */
using UnityEngine;

public class ChargeBeam : FPBaseObject {
	public static int classID = -1;
    public FPObjectState state;
	public float speed;
	public FPHitBox hbTouch;
	[HeaderAttribute("Sfx Settings")]
	public AudioClip sfxBeam;

	[HeaderAttribute("Projectile Settings")]
	public float explodeTimer = 200;
	[HideInInspector]
	public Animator animator;
	private float chargeTime = 1;

	private Renderer render;

	void Start () {
		state = State_Default;
		animator = GetComponent<Animator>();
		// Looks for a Renderer on this object or its parents; it is used to swap materials.
		render = GetComponentInParent<Renderer>();


		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 32);
		objectID = classID;
	}

	/// <summary>
	/// Resets the pooled instance so each spawn charges from full scale with a fresh 200-unit
	/// lifetime.
	/// </summary>
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		chargeTime = 1;
		state = State_Default;
        explodeTimer = 200f;

        render.material = Resources.Load<Material>("MatAdd");
	}

	void Update () {
		if (state != null) {
			state ();
		}

		FPBaseObject FindPlayer = null;
        while (FPStage.ForEach(FPPlayer.classID, ref FindPlayer))
        {
            FPPlayer player = (FPPlayer)FindPlayer;

            if (FPCollision.CheckOOBB(this, hbTouch, FindPlayer, player.hbTouch))
            {
                if (player.invincibilityTime <= 0)
                {
                    // Adds 1 damage on every overlapping frame while invincibilityTime is 0 or
                    // less. Knockback is 60% of the beam's horizontal speed, and the spark lands
                    // near the midpoint, jittered by ±20.
                    player.healthDamage += 1;
                    player.hurtKnockbackX = velocity.x * 0.6f;
                    FPStage.CreateStageObject(HitSpark.classID, (player.position.x + position.x) * 0.5f + Random.Range(-20f, 20f), (player.position.y + position.y) * 0.5f + Random.Range(-20f, 20f));
                }
            }
        }
	}

    void State_Default() {
		if (chargeTime > 0) {
            // Charging runs at 0.05 per time unit, so it takes 20 units to go from 1 to 0.
            chargeTime -= 0.05f * FPStage.deltaTime;
			scale.x = chargeTime;
			scale.y = chargeTime;
		} else {
            animator.Play("Charge Beam");
            state = State_Fire;
			// scale.x stays at the shrunken value so the beam grows out from nothing in
			// State_Fire.
			scale.y = 1;
			chargeTime = 0;
            render.material = FPResources.material[(int)FPResources.FPMATERIAL.ADDITIVE];

            Warning beamWarning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            beamWarning.parentObject = this;
            beamWarning.warningBoxSize.x = 64;
            beamWarning.warningBoxSize.y = 64;
            beamWarning.top = false;
            beamWarning.left = false;
            beamWarning.right = false;
            beamWarning.bottom = false;
            beamWarning.duration = 200;
            beamWarning.snapToParent = true;
            beamWarning.parentOffset.x = 0f;
            beamWarning.parentOffset.y = 0f;

            // Facing right sets the warning's left flag; otherwise the right flag is set.
            if (direction == FPDirection.FACING_RIGHT)
            {
                velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * speed;
                velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * speed;

                beamWarning.left = true;
            }
            else {
                velocity.x = Mathf.Cos(Mathf.Deg2Rad * (angle + 180)) * speed;
                velocity.y = Mathf.Sin(Mathf.Deg2Rad * (angle + 180)) * speed;

                beamWarning.right = true;
            }

            FPAudio.PlaySfx(sfxBeam);
		}
	}

	void State_Fire() {
		if (chargeTime >= 1) {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		} else {
			// Grows by 1% of the speed per frame, regardless of deltaTime. With speed 10 the beam
			// reaches full length in 10 frames, and the hitbox's right edge grows to 100.
			chargeTime = Mathf.Min(chargeTime + Mathf.Sqrt(Mathf.Pow(velocity.x, 2f) + Mathf.Pow(velocity.y, 2f)) * 0.01f, 1f);
			scale.x = chargeTime;
			hbTouch.right = chargeTime * 100f;

			if (direction == FPDirection.FACING_LEFT) {
				// The sprite is mirrored when facing left.
				scale.x *= -1f;
			}
		}

		// After 200 time units the beam is destroyed. The return stops any further work on it that
		// frame.
		if (explodeTimer > -1) {
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0) {
				FPStage.DestroyStageObject(this);
				return;
			}
		}
	}
}
