// Items, containers and bonuses, played on the Stage scene with objects placed next to the player:
// crystals count down to a life, petals heal, item boxes (solid) break and give what is inside (or what the player's
// powerups turn it into), the floating box, chests opened with up, bike fuel, the speed gate's bonus run; and the
// FPCollision.SolidAABB rule that makes boxes solid.
using UnityEngine;
using Xunit;

public class ItemTests : IDisposable
{
	/// <summary>
	/// The scripts Dispose checks, since items spawn objects of types that are not among the
	/// placements.
	/// </summary>
	static readonly string[] scripts = { "ItemBox", "ItemFloatingBox", "ItemChest", "ItemFuel", "ItemLabel", "ShieldOrb",
		"SpeedGate", "SpeedGateTag", "ItemCrystal", "ItemPetal", "Heart", "CrystalBonus", "LinePulse", "InvincibilityStar" };

	Game game;
	FPPlayer player;
	AudioSource sfx, jingle;
	// And none of these scripts threw ("Exception in Type.Method: ..." is what the engine prints).
	public void Dispose() => Game.NoExceptionsFrom(scripts);

	// The stage with the objects placed, once Player 1 stands on the floor with the controls in hand.
	void Stage(params string[] placements) => Stage(FPCharacterID.LILAC, placements);

	void Stage(FPCharacterID character, params string[] placements)
	{
		game = new Game("Stage", placements: placements);
		// This is set after new Game, whose static reset would otherwise clear it, and before the
		// stage registers its objects.
		FPSaveManager.character = character;
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		player = Game.Find<FPPlayer>("Player 1");
		Assert.True(game.Until(() => player.inputMethod != null && player.state == player.State_Ground, 400));
		// The channels are picked by child order: the third is the sfx channel and the fifth the
		// jingle channel.
		var channels = Game.Find<FPAudio>("Audio").GetComponentsInChildren<AudioSource>();
		(sfx, jingle) = (channels[2], channels[4]);
	}

	/// <summary>
	/// Sorted by x, so index 0 is the leftmost placement.
	/// </summary>
	static T[] Active<T>() where T : Component => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
		.Where(c => c.gameObject.activeInHierarchy).OrderBy(c => c.transform.position.x).ToArray();

	/// <summary>
	/// Comparing method names gives a readable failure and lets a null state through.
	/// </summary>
	static string State(FPObjectState state) => state?.Method.Name;

	// Attack pressed: the attack clip turns hbAttack on at the end of the frame, a box is hit on the next and opens on
	// the one after.
	void Attack() => game.Run("1 X", "2");

	[Fact]
	public void CrystalsCountDownToTheNextLifeAndTheLastGivesIt()
	{
		Stage("ItemCrystal@200,-288", "ItemCrystal@300,-288");
		// With 2 left, the first crystal brings the count to 1 and the second reaches the life,
		// which refills the count to extraLifeCost.
		player.crystals = 2;
		Assert.True(game.Until(() => player.crystals == 1, 120, "RightArrow"));
		Assert.Equal(2, player.lives);
		Assert.Equal(1, player.totalCrystals);
		Assert.Equal("sfxCrystalGet", sfx.lastOneShot);

		Assert.True(game.Until(() => player.lives == 3, 60, "RightArrow"));
		Assert.Equal(player.extraLifeCost, player.crystals);
		Assert.Equal(2, player.totalCrystals);
		Assert.Equal("jingle1up", jingle.clip.name);
		Assert.True(jingle.isPlaying);
		var hud = Active<CrystalBonus>().Single(c => c.animator.GetCurrentAnimatorStateInfo(0).IsName("HUD_Add"));
		Assert.Equal(40, hud.duration);
		Assert.Equal(2, Active<InvincibilityStar>().Count(s => s.descend && s.parentObject == player));
	}

	[Fact]
	public void APetalHealsHalfAPetalAndAtFullHealthGivesACrystal()
	{
		Stage("ItemPetal@200,-288", "ItemPetal@300,-288");
		// Half a petal short of the full 7.
		player.health = 6.5f;
		Assert.True(game.Until(() => player.health == 7, 120, "RightArrow"));
		// The first petal healed, so crystals stay at 100; at full health the second petal takes
		// the count to 99.
		Assert.Equal(100, player.crystals);
		Assert.Equal(2, Active<Heart>().Length);

		Assert.True(game.Until(() => player.crystals == 99, 120, "RightArrow"));
		Assert.Equal(7, player.health);
		Assert.Equal(1, player.crystalBonus);
		Assert.Contains(Active<CrystalBonus>(), c => c.position == new Vector2(32, -64) && c.duration == 20);
		Assert.Equal("sfxPetalGet2", sfx.lastOneShot);
	}

	[Fact]
	public void AnItemBoxIsSolidAndAnAttackBreaksItIntoCrystals()
	{
		Stage("ItemBox@300,-296");
		game.Run("60 RightArrow");
		// 268-269: the box's half width 20 plus the player's 12, left of the box's x.
		Assert.InRange(player.position.x, 300 - 20 - 12, 300 - 20 - 12 + 1);   // against the box's left side

		Attack();
		Assert.Equal("sfxItemBoxGet", sfx.lastOneShot);
		Assert.Equal(7, Active<ItemCrystal>().Count(c => c.state == c.State_Released));
		// 100 - 7 released crystals = 93.
		Assert.True(game.Until(() => player.crystals == 93, 120));   // they fall, then fly to the player
		game.Run("60 RightArrow");
		Assert.True(player.position.x > 340);                        // the broken box lets the player by
	}

	[Fact]
	public void LilacsBoostBurstBreaksAnItemBox()
	{
		// The box is 60 px above the floor's y of -296, so her boost passes under it.
		Stage("ItemBox@520,-236");   // over her way: her boost's own box, in front of her, passes under it
		game.Run("40 C");         // charge, then fly right under it
		// The test waits until she is within 48 px of the box's x.
		Assert.True(game.Until(() => player.position.x > 520 - 48, 20));
		Assert.Equal(State(player.State_Lilac_DragonBoostPt2), State(player.state));
		Assert.Empty(Active<ItemCrystal>());
		game.Run("1 C");          // the burst, all around her
		Assert.Single(Active<BoostExplosion>());
		Assert.True(game.Until(() => Active<ItemCrystal>().Count(c => c.state == c.State_Released) == 7, 3));
	}

	[Fact]
	public void ItemBoxesReleasePetalsOrACrystalRing()
	{
		Stage("ItemBox@300,-296", "ItemBox@700,-296");
		var boxes = Active<ItemBox>();
		boxes[0].itemType = FPItemBoxTypes.BOX_PETALS;
		boxes[1].itemType = FPItemBoxTypes.BOX_CRYSTALRING;

		// 40 px left of the box, within the attack's reach.
		player.position = new Vector2(260, -288);
		Attack();
		Assert.True(game.Until(() => Active<ItemPetal>().Count(p => p.state == p.State_Released) == 7, 6));

		player.position = new Vector2(660, -288);
		Attack();
		Assert.True(game.Until(() => Active<LinePulse>().Length == 1, 2));
		var ring = Active<LinePulse>()[0];
		Assert.Equal(new Vector2(700, -296), ring.position);
		Assert.True(game.Until(() => !ring.gameObject.activeSelf, 30));   // it grows to 120, then bursts
		// 100 - 8 = 92.
		Assert.True(game.Until(() => player.crystals == 92, 120));        // 8 crystals that fly to the player
	}

	[Fact]
	public void AShieldBoxSendsAnOrbToThePlayerAndGivesTheShield()
	{
		// The ":field=VALUE" part of a placement sets that field on the object.
		Stage("ItemBox@300,-296:itemType=BOX_WATERSHIELD");   // the box's type set as a scene sets it
		player.position = new Vector2(260, -288);
		Attack();
		game.Run("1");
		var orb = Active<ShieldOrb>().Single();
		Assert.Same(player, orb.parentObject);
		Assert.True(orb.animator.GetCurrentAnimatorStateInfo(0).IsName("Water"));

		Assert.True(game.Until(() => player.shieldHealth == 2, 40));
		Assert.Equal(FPPlayer.SHIELD_WATER, player.shieldID);
		Assert.Equal("sfxShield 2", sfx.lastOneShot);
		game.Run("20 LeftArrow", "60");
		Assert.Equal(player.position.x - 40, orb.position.x, 1f);   // it floats in front of the player's head

		player.healthDamage = 1;   // a hit, as hazards deal it: the shield takes it, not the petals
		game.Run("1");
		// The shield drops from 2 to 1, and health stays at the full 7.
		Assert.Equal((1, 7f), (player.shieldHealth, player.health));
		Assert.NotEmpty(Active<ShieldHit>());
	}

	[Fact]
	public void AnInvincibilityBoxGivesStarsAndItsJingle()
	{
		Stage("ItemBox@300,-296", "ItemBox@700,-296");
		foreach (var box in Active<ItemBox>()) box.itemType = FPItemBoxTypes.BOX_INVINCIBILITY;
		player.position = new Vector2(260, -288);
		Attack();
		game.Run("1");
		// The invincibility time is read after a frame or more has counted down from its start.
		Assert.InRange(player.invincibilityTime, 1190, 1200);
		Assert.Equal(2, Active<InvincibilityStar>().Count(s => s.parentObject == player && !s.descend));
		Assert.Equal("bgmPowerup", jingle.clip.name);
		Assert.Equal(FPAudio.JINGLE_INVINCIBILITY, FPAudio.currentJingle);

		player.invincibilityTime = 0;
		// The explosion at the second box breaks it; the player's invincibility rising again shows
		// its content went to the player.
		FPStage.CreateStageObject(Explosion.classID, 700, -296);   // a blast breaks the other: it is the player's too
		Assert.True(game.Until(() => player.invincibilityTime > 1000, 60));
	}

	[Fact]
	public void ABombBoxCountsDownWhenTouchedThenExplodesAndHurts()
	{
		Stage("ItemBox@300,-296");
		var box = Active<ItemBox>()[0];
		box.itemType = FPItemBoxTypes.BOX_BOMB;
		var animator = box.GetComponent<Animator>();
		Assert.True(game.Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("BoxBomb_Active"), 60, "RightArrow"));
		Assert.Equal("sfxBombActivate", sfx.lastOneShot);
		Assert.True(game.Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("BoxBomb_Open"), 80));
		Assert.Equal("sfxExplode", sfx.lastOneShot);
		Assert.True(game.Until(() => player.health < 7, 10));
		// The blast takes 2 from 7.
		Assert.Equal(5, player.health);
		Assert.Contains(Active<Explosion>(), e => e.position == box.position);
	}

	[Fact]
	public void AnItemBoxContentFollowsThePlayersPowerups()
	{
		Stage("ItemBox@200,-296", "ItemBox@330,-296", "ItemBox@460,-296", "ItemBox@590,-296");
		var boxes = Active<ItemBox>();
		boxes[0].itemType = FPItemBoxTypes.BOX_PETALS;
		boxes[1].itemType = FPItemBoxTypes.BOX_CRYSTALS;
		boxes[2].itemType = FPItemBoxTypes.BOX_CRYSTALRING;
		boxes[3].itemType = FPItemBoxTypes.BOX_INVINCIBILITY;
		boxes[3].isShield = true;   // a shield box of the charm the player wears
		// A lambda, so each call reads the boxes' current types.
		var types = () => boxes.Select(b => b.itemType).ToArray();

		player.powerups = new[] { FPPowerup.NO_PETALS, FPPowerup.WOOD_CHARM };
		game.Run("1");
		// NO_PETALS turns petals into crystals, and the shield box becomes the wood charm's shield
		// and stops being a shield box.
		Assert.Equal(new[] { FPItemBoxTypes.BOX_CRYSTALS, FPItemBoxTypes.BOX_CRYSTALS, FPItemBoxTypes.BOX_CRYSTALRING,
			FPItemBoxTypes.BOX_WOODSHIELD }, types());
		Assert.False(boxes[3].isShield);

		player.powerups = new[] { FPPowerup.MORE_PETALS, FPPowerup.METAL_CHARM };
		game.Run("1");
		// The fourth box keeps BOX_WOODSHIELD because isShield was cleared above, so METAL_CHARM
		// no longer changes it.
		Assert.Equal(new[] { FPItemBoxTypes.BOX_PETALS, FPItemBoxTypes.BOX_PETALS, FPItemBoxTypes.BOX_CRYSTALRING,
			FPItemBoxTypes.BOX_WOODSHIELD }, types());

		player.powerups = new[] { FPPowerup.ITEMS_TO_BOMBS };
		game.Run("1");
		// The crystal ring is the one content ITEMS_TO_BOMBS leaves alone.
		Assert.Equal(new[] { FPItemBoxTypes.BOX_BOMB, FPItemBoxTypes.BOX_BOMB, FPItemBoxTypes.BOX_CRYSTALRING,
			FPItemBoxTypes.BOX_BOMB }, types());
	}

	[Fact]
	public void AFloatingBoxHoldsThePlayerUpAndBreaksIntoCrystals()
	{
		Stage("ItemFloatingBox@300,-200");
		player.position = new Vector2(300, -120);
		game.Run("40");
		Assert.Equal(State(player.State_Ground), State(player.state));
		// -200 + 16 + 32 = -152.
		Assert.Equal(-200 + 16 + 32, player.position.y, 0);   // on the box's top

		// 38 px left of the box's centre, at its height.
		player.position = new Vector2(262, -200);             // beside it, in the air
		game.Run("1");                                        // falling
		Attack();
		Assert.Equal(7, Active<ItemCrystal>().Count(c => c.state == c.State_Released));
		Assert.Equal("sfxItemBoxGet", sfx.lastOneShot);
		Assert.True(game.Until(() => player.crystals == 93, 120));
		Assert.Equal(-288, player.position.y, 0);             // it fell through to the floor
	}

	[Fact]
	public void AChestOpensWithUpAndGivesItsContentWithALabel()
	{
		Stage("ItemChest@300,-304", "ItemChest@400,-304", "ItemChest@700,-304");
		var chests = Active<ItemChest>();
		chests[1].contents = FPItemChestContent.GOLD_GEM;
		chests[1].labelMessage = "GOLD GEM";
		chests[2].contents = FPItemChestContent.POWERUP;
		chests[2].powerupType = FPPowerup.EXTRA_STOCK;
		chests[2].labelMessage = "EXTRA STOCK";
		// Chests are sorted by x, so this is the one at x=300.
		chests[0].item = null;                        // a chest may hold no item sprite

		// x=350 is 50 px from each of the first two, and both open: 50 crystals from one and the
		// gold gem from the other.
		player.position = new Vector2(350, -288);   // between the first two
		Assert.True(game.Until(() => player.state == player.State_ItemGet, 3, "UpArrow"));
		Assert.Equal("sfxChestOpen", sfx.lastOneShot);
		Assert.True(game.Until(() => Active<TextMesh>().Any(t => t.text == "50 CRYSTALS"), 80));
		Assert.Contains(Active<TextMesh>(), t => t.text == "GOLD GEM");
		// The count goes from 100 to 50.
		Assert.True(game.Until(() => player.crystals == 50, 80));
		Assert.Equal(1, player.goldGems);
		Assert.True(game.Until(() => player.state == player.State_Ground, 60));
		Assert.True(game.Until(() => Active<ItemLabel>().Length == 0, 120));

		player.position = new Vector2(760, -288);
		game.Run("2 UpArrow");
		// The count is indexed by the powerup's enum value.
		Assert.True(game.Until(() => player.collectedPowerups[(int)FPPowerup.EXTRA_STOCK] == 1, 100));
	}

	[Fact]
	public void FuelPutsCarolOnHerBike()
	{
		Stage(FPCharacterID.CAROL, "ItemFuel@300,-300");
		Assert.Equal(FPCharacterID.CAROL, player.characterID);
		Assert.True(game.Until(() => player.characterID == FPCharacterID.BIKECAROL, 120, "RightArrow"));
		game.Run("1");
		Assert.Empty(Active<ItemFuel>());   // collected: a white burst in its place
		Assert.Equal(12, player.topSpeed);
	}

	[Fact]
	public void ASpeedGateStartsABonusRunWhoseTagsComeBackAsCrystals()
	{
		Stage("SpeedGate@300,-288");
		Assert.True(game.Until(() => player.bonusBarTimer > 0, 60, "RightArrow"));
		Assert.Equal("bgmSpeedGate", jingle.clip.name);
		Assert.Equal((int)FPAudio.AUD_JINGLE.SPEEDGATE, FPAudio.currentJingle);

		game.Run("60 RightArrow");                   // up to the ledge: a tag every 100 px
		int tags = player.bonusTags;
		// 60 frames at a tag every 100 px gives 4-6 tags.
		Assert.InRange(tags, 4, 6);
		Assert.Equal(tags, Active<SpeedGateTag>().Length);
		Assert.Empty(Active<global::SpeedGate>());   // the gate shrank away
		Assert.Equal(100, player.crystals);

		Assert.True(game.Until(() => player.bonusTags == 0, 600));
		// Each tag comes back as one crystal, so the count drops by the number of tags.
		Assert.Equal(100 - tags, player.crystals);
	}

	// FPCollision.SolidAABB pushes the second box out of the first by the shorter way and says which side it is on.
	[Fact]
	public void SolidAABBPushesOutOnTheNearestSide()
	{
		Stage("ItemBox@600,-296");
		var box = Active<ItemBox>()[0];
		// Box extents relative to its position: x -20..20 and y -24..16.
		var solid = new FPHitBox { left = -20, top = 16, right = 20, bottom = -24, enabled = true };   // ItemBox's
		int Push(float x, float y)
		{
			player.position = new Vector2(x, y);
			// The velocity points toward the box's centre, so the push on that axis is seen to
			// stop it.
			player.velocity = new Vector2(x < 600 ? 3 : -3, y < -296 ? 3 : -3);
			return FPCollision.SolidAABB(box, solid, player, player.hbTouch);
		}
		Assert.Equal(FPCollision.SIDE_TOP, Push(600, -250));
		// -296 + 16 + 32 = -248 puts the player on the box's top.
		Assert.Equal(new Vector2(600, -296 + 16 + 32), player.position);
		Assert.Equal(0, player.velocity.y);                                   // landed: no more falling
		Assert.Equal(FPCollision.SIDE_LEFT, Push(570, -290));
		Assert.Equal(new Vector2(600 - 20 - 12, -290), player.position);
		Assert.Equal(0, player.velocity.x);
		Assert.Equal(FPCollision.SIDE_RIGHT, Push(630, -290));
		Assert.Equal(new Vector2(600 + 20 + 12, -290), player.position);
		Assert.Equal(0, player.velocity.x);
		Assert.Equal(FPCollision.SIDE_BOTTOM, Push(600, -340));
		// -296 - 24 - 24 = -344 puts the player under the box's bottom.
		Assert.Equal(new Vector2(600, -296 - 24 - 24), player.position);
		Assert.Equal(0, player.velocity.y);                                   // bumped: no more rising
		// At x=700 the two do not overlap: 0 comes back and the position is left alone.
		Assert.Equal(0, Push(700, -290));
		Assert.Equal(new Vector2(700, -290), player.position);
	}
}
