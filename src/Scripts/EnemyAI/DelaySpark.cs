/*
 * Grows from nothing over launchDelay while aiming at and moving toward the horizontally nearest
 * player. After that it fires nine shells, 40 degrees apart, one each time its timer crosses a
 * multiple of 6, then bursts. ObjectCreated resets the timer, count and scale that Update depends
 * on, so a reused instance starts over. Any player overlapping hbTouch takes contact damage the
 * whole time.
 */
using UnityEngine;

/// <summary>
/// An attack that has a small delay before shooting seashell projectiles at the player.
/// </summary>
public class DelaySpark : FPBaseObject {
	public static int classID = -1;

	[HeaderAttribute("Projectile Settings")]
	public string faction;
	public float launchDelay; //The delay before this projectile sends out seashells after it's created.
	public float launchSpeed; //The speed at which the seashells will fly out.
	public FPHitBox hbTouch;
	public RuntimeAnimatorController childAnimator;

	/// <summary>
	/// Set only during the delay; it stays fixed afterwards, so every shell fans out from the same
	/// base direction.
	/// </summary>
	private float launchAngle;
	private int launchCount = 0;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public bool collision;
	[HideInInspector]
	public Animator animator;
	private float launchTimer;
	
	[HeaderAttribute("Sfx Settings")]
	public float soundRange;
	private bool playSounds;
	public AudioClip sfxShoot;
	public AudioClip sfxExplode;

	void Start () {
		animator = GetComponent<Animator>();

		//Register the object with the game.
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE; //Always active
		collision = false;
		launchTimer = 0;

		velocity.x = 0;
		velocity.y = 0;

		scale = new Vector3(0, 0, 1);

		launchCount = 0;
	}

	void Update () {
		if (launchTimer < launchDelay) {
			launchTimer += FPStage.deltaTime;

			// Scale is the fraction of the delay that has passed, capped at 1; with launchDelay 2
			// and launchTimer 0.5, both axes are 0.25.
			scale = new Vector3(Mathf.Min(launchTimer * (1f / launchDelay), 1), Mathf.Min(launchTimer * (1f / launchDelay), 1), 1);
		} else {
			launchTimer += FPStage.deltaTime;

			// Mathf.Repeat wraps the timer into 0..6, so the current value is below the previous
			// one only on the frame the timer crosses a multiple of 6, which gives one shell per
			// crossing.
			if (Mathf.Repeat(launchTimer, 6) < Mathf.Repeat(launchTimer - FPStage.deltaTime, 6)) {
				ProjectileBasic tempAttack = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
				tempAttack.animatorController = childAnimator;
				tempAttack.animator = tempAttack.GetComponent<Animator>();
    			tempAttack.animator.runtimeAnimatorController = tempAttack.animatorController;

				// Shell n flies at 80 - 40n degrees from the aim, so shells 0 through 8 span +80
				// to -240.
				tempAttack.velocity.x = Mathf.Cos(launchAngle + (Mathf.Deg2Rad * 80f) + (Mathf.Deg2Rad * (launchCount * -40))) * launchSpeed;
				tempAttack.velocity.y = Mathf.Sin(launchAngle + (Mathf.Deg2Rad * 80f) + (Mathf.Deg2Rad * (launchCount * -40))) * launchSpeed;
				tempAttack.explodeType = FPExplodeType.WHITEBURST;

				tempAttack.parentObject = this;
				tempAttack.faction = faction;

				launchCount += 1;

				FPAudio.PlaySfx(sfxShoot);
			} else {
				// This is reached only on frames that fire nothing, so the ninth shell leaves
				// before the burst.
				if (launchCount >= 9) {
					CreateExplosion ();
					FPStage.DestroyStageObject(this);

					// playSounds still holds last frame's value, since it is updated below.
					if (playSounds) {
						FPAudio.PlaySfx(sfxExplode);
					}
				}
			}
		}

		//Sound code
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange
		    && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange) {
		    playSounds = true;
		} else {
			playSounds = false;
		}

		FPBaseObject FindPlayer = null;
		FPPlayer tempPlayer;
		float playerDistance = 10000;
		// Nearness is measured on x only; the contact check below runs for every player.
		while (FPStage.ForEach (FPPlayer.classID, ref FindPlayer)) {
			tempPlayer = (FPPlayer) FindPlayer;
			float tempDistance = Mathf.Abs(FindPlayer.position.x - position.x);
			if (tempDistance < playerDistance) {
				playerDistance = tempDistance;

				if (launchTimer < launchDelay) {
					launchAngle = Mathf.Atan2(tempPlayer.position.y - position.y, tempPlayer.position.x - position.x);
				
    				velocity.x = Mathf.Cos(launchAngle) * launchSpeed;
    				velocity.y = Mathf.Sin(launchAngle) * launchSpeed;
				}
			}

			if (FPCollision.CheckOOBB(this, hbTouch, FindPlayer, tempPlayer.hbTouch)) {
				// Damage and knockback apply only while the player is not invincible; knockback is
				// 0.6 of this object's x velocity.
				if (tempPlayer.invincibilityTime <= 0) {
					tempPlayer.healthDamage += 0.5f;
					tempPlayer.hurtKnockbackX = velocity.x * 0.6f;
				}
			}
		}
	}

	void CreateExplosion () {
		FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
	}
}
