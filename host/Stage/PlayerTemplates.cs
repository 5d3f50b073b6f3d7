// Templates of the pooled objects that the player's moves spawn (Scenes.Place calls the one named after the class with
// an object that already has a SpriteRenderer and an Animator): each adds its script with the fields it reads. The
// pool's clones copy the first one, so these values are those of every spawned instance. ClipEnd (EffectTemplates.cs)
// does what their clips' last frame does: it sets animationFinished, and the script gives the object back to its pool.
using UnityEngine;
using static Build;

static partial class Templates
{
	// Lilac's Dragon Boost with the wings (POWERUP_START): the fireballs that wave around her, then fly on and burst.
	public static void BoostFireball(GameObject g) => Add<BoostFireball>(g, b =>
	{
		b.hbTouch = HitBox(-12, 12, 12, -12);
		b.attackPower = 3;
		b.waveHeight = 50;
		b.sfxExplode = Clip("sfxBoostFireballExplode");
	});

	// The burst that ends a Dragon Boost (special pressed again): its own attack box.
	public static void BoostExplosion(GameObject g) => ClipEnd.Add(Add<BoostExplosion>(g, b =>
	{
		b.hbAttack = HitBox(-48, 48, 48, -48);
		b.attackPower = 4;
	}), "BoostExplosion", "animationFinished");

	// The flame in front of Lilac while she boosts.
	public static void BoostFlame(GameObject g) => Add<BoostFlame>(g, b =>
	{
		b.xOffset = 48;
		b.defaultSprite = Sprite("BoostFlame");
		b.chargedSprite = Sprite("BoostFlame Charged");
	});

	// The flames she leaves behind; they fade over the last 20 frames.
	public static void BoostFlameTrail(GameObject g) => Add<BoostFlameTrail>(g, b =>
	{
		b.duration = 30;
		b.defaultSprite = Sprite("BoostFlameTrail");
		b.chargedSprite = Sprite("BoostFlameTrail Charged");
	});

	// The spin drawn around Carol while she warps to her disc.
	public static void CarolSpin(GameObject g) => Add<CarolSpin>(g, c => c.rotationSpeed = 24);

	// Carol's jump disc. It moves twice its velocity a frame (its own step plus Process360Movement), so at travelSpeed 8
	// for travelTime 16 it flies 256 px, inside the 320 px that makes it return; then it hangs 60 frames to be warped to.
	public static void CarolJumpDisc(GameObject g) => Add<CarolJumpDisc>(g, d =>
	{
		d.travelSpeed = 8;
		d.travelTime = 16;
		d.hangTime = 60;
		d.gravityStrength = 0;
		d.hbTouch = HitBox(-16, 16, 16, -16);
		d.attackPower = 3;
		d.attackHitStun = 4;
		d.attackEnemyInvTime = 10;
		d.halfWidth = 12;
		d.halfHeight = 12;
		d.soundRange = 64;
		d.sfxExplode = Clip("sfxJumpDiscExplode");
	});

	// Milla's phantom shield, held in front of her: it blocks and reflects shots, bursts, and fires cubes.
	// Its clips "Shoot" and "SuperShieldBurst" end it.
	public static void MillaShield(GameObject g)
	{
		var shield = Add<MillaShield>(g, s =>
		{
			s.xOffset = 48;
			s.hbAttack = HitBox(-24, 24, 24, -24);
			s.hbBlock = HitBox(-28, 28, 28, -28);
			s.attackPower = 2;
			s.shotVelocity = 12;
			s.sfxCube = Clip("sfxMillaCube");
			s.sfxBurst = Clip("sfxMillaBurst");
			s.sfxBlock = Clip("sfxMillaBlock");
		});
		ClipEnd.Add(shield, "Shoot", "animationFinished");
		ClipEnd.Add(shield, "SuperShieldBurst", "animationFinished");
	}

	// A cube shot from the shield: it flies straight for 15 frames and bursts ("Explode").
	public static void MillaCube(GameObject g) => ClipEnd.Add(Add<MillaCube>(g, c =>
	{
		c.gravityStrength = 0;
		c.hbTouch = HitBox(-12, 12, 12, -12);
		c.attackPower = 2;
		c.soundRange = 64;
		c.sfxExplode = Clip("sfxMillaCubeExplode");
	}), "Explode", "animationFinished");

	// The cube that floats behind Milla after a guard and feeds her cube shots.
	public static void MillaMasterCube(GameObject g) => Add<MillaMasterCube>(g);

	// Neera's freeze shard: it bounces off terrain, freezes what it touches, and bursts after 15 frames ("Freeze").
	public static void NeeraFreeze(GameObject g) => ClipEnd.Add(Add<NeeraFreeze>(g, n =>
	{
		n.faction = "Player";
		n.gravityStrength = -0.3f;
		n.attackPower = 4;
		n.attackEnemyInvTime = 15;
		n.freezeTime = 120;
		n.hbTouch = HitBox(-16, 16, 16, -16);
		n.halfWidth = 12;
		n.halfHeight = 12;
		n.soundRange = 64;
		n.sfxRebound = Clip("sfxNeeraFreezeRebound");
		n.sfxExplode = Clip("sfxNeeraFreezeExplode");
	}), "Freeze", "animationFinished");

	// A plain shot: Neera's projectiles, Lilac's boost-breaker shock waves, and the enemies' shots (which set faction,
	// animator, velocity and explosion when they fire).
	public static void ProjectileBasic(GameObject g) => Add<ProjectileBasic>(g, p =>
	{
		p.hbTouch = HitBox(-8, 8, 8, -8);
		p.attackPower = 5;
		p.destroyOnHit = true;
		p.explodeTimer = 120;   // frames a shot lives
		p.soundRange = 64;
		p.sfxExplode = Clip("sfxProjectileExplode");
	});

	// The ice Neera leaves on the floor above speed 14; IceFloor and the effects below need no field of their own.
	public static void IceFloor(GameObject g) => Add<IceFloor>(g);

	public static void GuardFlash(GameObject g) => ClipEnd.Add(Add<GuardFlash>(g), "GuardFlash", "animationFinished");

	public static void Dust(GameObject g) => ClipEnd.Add(Add<Dust>(g), "Dust", "animationFinished");

	public static void ShieldHit(GameObject g) => ClipEnd.Add(Add<ShieldHit>(g), "ShieldHit", "animationFinished");
}
