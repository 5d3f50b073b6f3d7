// The player prefabs, one per FPCharacterID in the order FPStage.playerList is indexed (LILAC, CAROL, MILLA, NEERA), plus
// bike Carol (BIKECAROL), which is not in the list: it is Carol's swapCharacter and Carol is its swapCharacter (the
// swap copies the physics stats, sfxJump/Skid/Idle/Move and swapCharacter from it; see State_Carol_JumpDiscWarp).
// The values are picked to play as the code intends (no prefab is in the repo):
// - motion: the values FPPlayer.Action_SetWaterFlag(false) restores (acceleration 0.110625, airAceleration twice that,
//   topSpeed 7.5, jumpStrength 10.5, jumpRelease 4.5) are the ones every on-foot character uses, and 0.110625 is the
//   deceleration Milla's LateUpdate restores; gravity -0.375 is what FPChildSprite and Lilac's Cyclone (+0.225) assume.
//   So a jump held rises about 150 px (over the 64 px ledge and onto the platform 108 px up), a tap about 40 px.
// - size: 24 x 64 (halfHeight 32: the spawn point and checkpoints sit 32 above the floor, Dust and IceFloor spawn 32
//   below the centre); walls are sensed 8 px below the centre, above the 12 px that the foot sensors step up.
// - collisionSensors keeps the 14 sensors of its initializer: FPSensor is not serializable, so no prefab sets it.
// - hit boxes: hbTouch (what items, enemies and shots touch) and hbHurt (drawn only) on; hbAttack is off, as
//   SetPlayerAnimation leaves it: only the attack clips' curves turn it on (AttackClips, below).
// - the attack states: those FPPlayer plays while it sets attackStats to an attack's AttackStats_*.
// - animation events (ClipEvent): Neera's freeze shard, her shot from the crouch, the bike Carol throws; and Neera's
//   controller's move from "Crouching" on to "Crouching_Loop" (ClipNext), where her crouch attack starts.
using System;
using System.Linq;
using UnityEngine;
using static Build;

static class Players
{
	public static FPPlayer[] Build()
	{
		var carol = Player(FPCharacterID.CAROL, "Carol", p =>
		{
			p.childSprite = ChildSprite("Carol Tail", -4, -8);
			p.energyRecoverRate = 0.5f;
			p.idlePoses = 3;
			p.hbAttack = HitBox(0, 20, 32, -20, false);
			Bike(p);   // the bike sounds and parts are on Carol too: her Start and State_KO read her own fields
		}, CarolAttacks);
		var bike = Player(FPCharacterID.BIKECAROL, "Bike Carol", p =>
		{
			p.childSprite = carol.childSprite;   // hidden on the bike (FPPlayer.Start), shown again when she steps off
			p.topSpeed = 12;
			p.acceleration = 0.1875f;
			p.airAceleration = 0.1875f;
			p.deceleration = 0.046875f;
			p.skidDeceleration = 0.375f;
			p.skidThreshold = 6;
			p.gravityStrength = -0.45f;
			p.jumpStrength = 10;
			p.climbingSpeed = 6;
			p.energyRecoverRate = 0.5f;
			p.hbAttack = HitBox(0, 20, 40, -28, false);
			Bike(p);
		}, CarolAttacks);
		carol.swapCharacter = bike;
		bike.swapCharacter = carol;

		return new[]
		{
			Player(FPCharacterID.LILAC, "Lilac", p =>
			{
				p.childSprite = ChildSprite("Lilac Hair", 0, 8);   // her LateUpdate and moves turn it unchecked
				p.energyRecoverRate = 0.4f;
				p.idlePoses = 4;
				p.hbAttack = HitBox(0, 24, 48, -24, false);
			}, "HairWhip1", "HairWhip2", "HairWhip3", "AirAttack", "AirAttack2", "AirAttack3", "CrouchAttack", "Uppercut", "Cyclone",
				"Divekick", "Divekick2", "Dragonboost", "Wings_Loop"),
			carol,
			Player(FPCharacterID.MILLA, "Milla", p =>
			{
				p.childSprite = ChildSprite("Milla Ears", 0, 16);   // her guard sets childAnimator.speed unchecked
				p.halfWidth = 10;
				p.energyRecoverRate = 0.3f;
				p.idlePoses = 3;
				p.hbTouch = HitBox(-10, 20, 10, -32);
				p.hbHurt = HitBox(-8, 16, 8, -28);
				p.hbAttack = HitBox(0, 20, 32, -20, false);
			}, "Attack1", "Attack2", "Attack3", "AirAttack"),
			Player(FPCharacterID.NEERA, "Neera", p =>   // no child sprite: every use of hers is null-checked
			{
				p.energyRecoverRate = 0.3f;
				p.idlePoses = 3;
				p.hbAttack = HitBox(0, 24, 48, -24, false);
				var freeze = Clip("Neera sfxFreeze");
				ClipEvent.Add(p.gameObject, "Freeze", 0.3f, "Action_NeeraFreeze", asset: freeze);
				ClipEvent.Add(p.gameObject, "AirFreeze", 0.3f, "Action_NeeraFreeze", asset: freeze);
				ClipEvent.Add(p.gameObject, "CrouchAttack_Loop", 0.5f, "Action_NeeraProjectile",
					asset: new RuntimeAnimatorController { name = "Neera Projectile" });
				ClipNext.Add(p.gameObject, "Crouching", "Crouching_Loop");   // her crouch attack starts from "Crouching_Loop"
			}, "CrouchAttack", "CrouchAttack_Loop", "AttackNeutral", "AttackNeutral_Loop", "AirAttackNeutral", "AirAttackNeutral_Loop",
				"AttackForward", "AirAttackForward", "AttackUp", "AirAttackUp", "AttackDown", "AirAttackDown", "SpecialUp", "AirSpecialUp",
				"Freeze", "AirFreeze"),
		};
	}

	// Carol's attack states, on foot and on the bike (the same object plays both controllers).
	static readonly string[] CarolAttacks = { "Punch1", "Punch2", "Punch3", "CrouchAttack", "WildClaw", "WildClawAir", "Rolling" };

	// What the five share; set gives each its differences, attacks its attack states.
	static FPPlayer Player(FPCharacterID id, string name, Action<FPPlayer> set, params string[] attacks)
	{
		var g = Prefab("Player " + name);
		g.layer = Scenes.TerrainLayer;   // FPBaseObject casts against its own layer
		Add<SpriteRenderer>(g, r => r.sprite = Sprite(name));
		Add<Animator>(g);
		return Add<FPPlayer>(g, p =>
		{
			p.characterID = id;
			p.faction = "Player";
			p.direction = FPDirection.FACING_RIGHT;
			p.useRotation = true;    // the sprite follows groundAngle
			p.useScaling = true;     // scale.x = -1 faces left
			p.activationMode = FPActivationMode.ALWAYS_ACTIVE;

			p.topSpeed = 7.5f;
			p.acceleration = 0.110625f;
			p.airAceleration = 0.22125f;
			p.deceleration = 0.110625f;
			p.skidDeceleration = 0.5f;
			p.skidThreshold = 4;
			p.gravityStrength = -0.375f;
			p.gravityAngle = 0;
			p.jumpStrength = 10.5f;
			p.jumpRelease = 4.5f;
			p.climbingSpeed = 3;
			p.fightStanceTime = 120;
			p.idlePoses = 3;

			p.halfWidth = 12;
			p.halfHeight = 32;
			p.wallOffset = -8;
			p.hbTouch = HitBox(-12, 24, 12, -32);
			p.hbHurt = HitBox(-10, 20, 10, -28);
			p.hbAttack = HitBox(0, 24, 40, -24, false);

			p.lives = 2;
			p.extraLifeCost = 100;   // crystals count down to the next life
			p.crystals = 100;
			p.health = 7;            // life petals
			p.healthMax = 7;
			p.energy = 100;
			p.energyRecoverRate = 0.4f;
			p.powerups = new FPPowerup[0];

			Sounds(p, name);
			set(p);
			Add<AttackClips>(g, a => a.states = attacks);
		});
	}

	// Every sound of the prefab is a placeholder named after the character and the field ("Lilac sfxJump"), and every
	// voice array holds two ("Lilac vaHit 0", "Lilac vaHit 1"): the code indexes each array at random, so none is empty.
	static void Sounds(FPPlayer p, string name)
	{
		foreach (var f in typeof(FPPlayer).GetFields().Where(f => !f.IsStatic))
			if (f.FieldType == typeof(AudioClip)) f.SetValue(p, Clip(name + " " + f.Name));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(p, Clips(name + " " + f.Name, 2));
		p.bgmResults = Clip("bgmResults " + name, 10);
	}

	// The bike's engine sounds, the parts it bursts into on a KO, and where its exhaust and boost burst come out.
	static void Bike(FPPlayer p)
	{
		p.sfxIdle = Clip("Bike sfxIdle");
		p.sfxMove = Clip("Bike sfxMove");
		p.debrisSprites = Sprites("Bike Debris", 4);
		p.effectSpawnX = -28;
		p.effectSpawnY = -20;
		ClipEvent.Add(p.gameObject, "Throw", 0.3f, "Action_Carol_BikeThrow", controller: "Carol Bike Animator");
	}

	// A prefab of a part drawn over the player (hair, tail, ears) that follows it: FPPlayer.Start instantiates it.
	static FPChildSprite ChildSprite(string name, float x, float y)
	{
		var g = Prefab(name);
		Add<SpriteRenderer>(g, r => r.sprite = Sprite(name));
		Add<Animator>(g);
		return Add<FPChildSprite>(g, c => { c.xOffset = x; c.yOffset = y; c.zOffset = 0.1f; });
	}
}

// What the player's attack clips do that the Animator stand-in does not: a curve of each keys hbAttack.enabled on while
// it plays, and the player's other clips key it off. Unity plays the curves after Update; this sets it in LateUpdate.
class AttackClips : MonoBehaviour
{
	public string[] states;
	FPPlayer player;
	Animator animator;

	void Start()
	{
		player = GetComponent<FPPlayer>();
		animator = GetComponent<Animator>();
	}

	void LateUpdate() => player.hbAttack.enabled = states.Contains(animator.currentState);
}
