/*
 * Exercises world behaviours on small scenes built with WorldTest helpers, started with
 * Scenes.Activate and advanced with Run before each check. It covers the sub's EMP light, towns
 * and their speakers, spawn angles and parallax, interior enemies, the boss's attack timing, cave
 * placement, currents, and how long objects and effects last. Where an outcome depends on
 * randomness, Random.InitState fixes it first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// The rules and branches the world rests on.
public class WorldRulesTests : WorldTest
{
	// --- sub interior ---
	[Fact]
	public void EMPRechargeLightShowsItsChargeAndPulsesWhileUncharged()
	{
		var power = Scene<MainPowerConsoleSwitchBehavior>("MainPowerConsole");
		var light = Scene<EMPRechargeLightBehavior>("EMPRechargeLight");
		light.gameObject.AddComponent<SpriteRenderer>();
		light.powerSwitch = power;
		light.childLights = Child(light.gameObject, "Lights").AddComponent<SpriteRenderer>();
		light.oneThird = NewSprite("oneThird");
		light.fullAlpha = 1f;
		light.oneThirdAlpha = 0.3f;
		Scenes.Activate();
		Run(0.02f);
		// Before any EMP the child lights are fully transparent.
		Assert.Equal(0f, light.childLights.color.a);

		// An EMP with false followed by SetOneThird puts the light in its one-third state with the
		// oneThird sprite.
		power.CallRpcEMP(false);
		light.SetOneThird();
		Assert.Equal("oneThird", light.GetComponent<SpriteRenderer>().sprite.name);
		var alphas = new List<float>();
		// Sixty 0.02 s frames, 1.2 s in all, sample the pulse: it peaks just under oneThirdAlpha
		// 0.3, falls near 0 after the peak, and is rising again by the end.
		for (int i = 0; i < 60; i++) { Run(0.02f); alphas.Add(light.childLights.color.a); }
		Assert.InRange(alphas.Max(), 0.28f, 0.3f);
		Assert.InRange(alphas.Skip(alphas.IndexOf(alphas.Max())).Min(), 0f, 0.011f);
		Assert.True(alphas.Last() > alphas.Min());

		// Once charged, the child lights go straight to fullAlpha 1 the next frame.
		power.EMPCharged = true;
		Run(0.02f);
		Assert.Equal(1f, light.childLights.color.a);
	}

	// --- towns ---
	static void Town(params float[] xs)
	{
		Scene("ChatPanel");
		Scene<ExteriorLevelGeneratorBehavior>("ExteriorLevelGenerator");
		Scene<SubStats>("SubStats").subEnginePower = 1;
		GameObject chunk = Scene("CaveChunk", 0, 100);
		// Each x places a Rigger under a cave chunk at height 100 with a townsperson prefab; the
		// chunk's root behaviour is added after its riggers.
		foreach (float x in xs) Child(chunk, "Rigger", x, 0).AddComponent<CivilizationRigger>().myPrefab = Townsperson();
		chunk.AddComponent<CivilizationRootBehavior>();
	}

	[Fact]
	public void TownspersonTellsItsSequenceAPieceAPressWhileThePlayerIsNear()
	{
		GameObject player = Host();
		Town(3);
		Scenes.Activate();
		// 3.5 s between presses; the player starts away from the town, so the first press says
		// nothing.
		Run(3.5f);
		Interact();
		Assert.Empty(ChatLines());

		// One unit from the speaker at (3, 100); three presses give its three lines in order,
		// after which it has no more to say and its highlight fades.
		player.transform.position = new Vector3(4, 100, 0);
		for (int i = 0; i < 3; i++) { Run(3.5f); Interact(); }
		Assert.Equal(new[] { "Oru: Welcome, traveller.", "Oru: Mind the eels.", "Oru: Farewell." }, ChatLines());
		var npc = Object.FindObjectOfType<CivilizationDialog>();
		Assert.True(npc.noMoreChat);
		Run(3.5f);
		Assert.True(npc.highlightSpriteTop.color.a < 0.01f);
	}

	[Fact]
	public void DoctorCuresTheLocalPlayerAtEveryTalkAndNeverRunsOut()
	{
		GameObject player = Host();
		var health = player.GetComponent<HealthController>();
		// The player's lungs and mouth: only their cure is used here (drowning is the player tests').
		var lungs = Child(player, "Lungs").AddComponent<DrownBehavior>();
		// Disabled so no drowning runs; only the cure is reached, and the empty face array gives
		// it nothing to hide.
		lungs.enabled = false;
		lungs.mouthScript = lungs.gameObject.AddComponent<MouthBehavior>();
		lungs.mouthScript.myHealthController = health;
		lungs.moveScript = player.AddComponent<MoveCharacter>();
		lungs.afflictionFaces = new GameObject[0];
		Town();
		Scenes.Activate();
		GameObject doctor = Townsperson();
		doctor.GetComponent<CivilizationDialog>().doctor = true;
		Spawn(doctor, 3, 100);
		player.transform.position = new Vector3(4, 100, 0);
		for (int i = 0; i < 3; i++)
		{
			// Health is dropped to 3 before each talk, and every talk must bring it back to 10,
			// three talks giving three lines.
			health.playerHealth = 3;
			Run(3.5f);
			Interact();
			Assert.Equal(10, health.playerHealth);
		}
		Assert.Equal(3, ChatLines().Count);
	}

	[Fact]
	public void TownTurnsHostileAtHalfHealthSaysOneAggroLineEachAndFollowsThePlayersIntoTheSub()
	{
		GameObject player = Host();
		Town(-3, -6);
		var loader = Scene<SubmarineInteriorLoaderBehavior>("SubInterior");
		Scene<SubmarineHatchBehavior>("Hatch", 0, 2);
		CaveSub(10, 100);
		Scenes.Activate();
		player.transform.position = new Vector3(-2, 100, 0);
		Run(0.2f);
		CivilizationDialog[] folk = Object.FindObjectsOfType<CivilizationDialog>();

		// Five damage on one of two townsfolk turns both hostile by the next frame and loses the
		// diplomat achievement.
		folk[0].GetComponent<InteriorEnemyDamageController>().ApplyDamage(5, true, Vector3.zero, player);
		Run(0.02f);
		Assert.All(folk, f => Assert.True(f.mySwimmerBehavior.aggroed));
		Assert.False(loader.canEarnDiplomatCheevo);
		Run(0.02f);
		// The highlight is destroyed one frame after the aggro.
		Assert.True(folk[0].highlightSpriteTop == null);
		Run(7f);
		// After 7 s each townsperson has said exactly one aggro line.
		Assert.Equal(new[] { "Oru: Thieves!", "Oru: Thieves!" }, ChatLines());

		// With the player at the origin, within 5 s the townsfolk sit at y 0 to 1 without an
		// out-of-bounds remover, and they outlast LeaveCave.
		player.transform.position = Vector3.zero;
		Run(5f);
		Assert.All(folk, f => Assert.InRange(f.transform.position.y, 0f, 1f));
		Assert.All(folk, f => Assert.Null(f.GetComponent<DeleteOutOfBoundsInteriorObject>()));
		LeaveCave();
		Assert.All(folk, f => Assert.True(f != null));
	}

	[Theory]
	[InlineData(PlayerNetworking.ChatMessageType.NPC, "normal", true)]
	[InlineData(PlayerNetworking.ChatMessageType.ATLANTEAN, "atlantean", false)]
	public void NameShowsInItsRacesFontUntilTranslated(PlayerNetworking.ChatMessageType race, string font, bool readable)
	{
		Host();
		Scene<ExteriorLevelGeneratorBehavior>("ExteriorLevelGenerator");
		Scenes.Activate();
		var name = Spawn(Townsperson(race)).GetComponentInChildren<CivilizationNameTextBehavior>();
		Run(0.04f);
		var text = name.GetComponent<Text>();
		Assert.Equal(font, text.font.name);
		Assert.Equal(readable, name.translated);
		// Before translating, NPC names are readable in the normal font while Atlantean ones use
		// their own font; 1 s in, only readable names are fully opaque, and by 5 s both show the
		// normal font, translated and near alpha 1.
		name.TranslateText();
		Run(1f);
		Assert.Equal(readable, text.color.a == 1f);
		Run(4f);
		Assert.Equal("normal", text.font.name);
		Assert.True(name.translated && text.color.a >= 0.99f);
	}

	[Theory]
	[InlineData(30f, 1f, 1f, 30f)]
	[InlineData(30f, 1f, -1f, 330f)]
	[InlineData(30f, -1f, -1f, 210f)]
	[InlineData(200f, -1f, -1f, 20f)]
	public void SpawnAnglesMirrorWithTheChunk(float z, float chunkX, float chunkY, float angle)
	{
		// Flipping y mirrors the angle as 360 - z (30 to 330); flipping both adds 180 (30 to 210,
		// and 200 to 380, i.e. 20).
		Host();
		GameObject chunk = Scene("Chunk");
		chunk.transform.localScale = new Vector3(chunkX, chunkY, 1);
		chunk.AddComponent<CaveChunkBehavior>();
		var town = Child(chunk, "TownSpawn").AddComponent<CivilizationSpawnPointBehavior>();
		var cave = Child(chunk, "CaveSpawn").AddComponent<CaveSpawnPointBehavior>();
		town.transform.eulerAngles = cave.transform.eulerAngles = new Vector3(0, 0, z);
		Scenes.Activate();
		Run(0.02f);
		Assert.Equal(angle, town.zRotationValue, 3);
		Assert.Equal(angle, cave.zRotationValue, 3);
	}

	[Fact]
	public void ParallaxFollowsTheCameraOnceTheInteriorViewIsUp()
	{
		GameObject cam = Scene("InteriorCamera", 5, 60);
		var layer = Scene<CivilizationParallax>("Backdrop", 1, 100);
		layer.parallaxLayer = 2;
		Scenes.Activate();
		// The first camera move, to y 80, leaves the layer where it is; from then on it moves half
		// the camera's shift, so (4, 2) gives (2, 1).
		Run(0.02f);
		cam.transform.position = new Vector3(5, 80, 0);
		Run(0.02f);
		Assert.Equal(new Vector3(1, 100, 0), layer.transform.position);
		cam.transform.position = new Vector3(9, 82, 0);
		Run(0.02f);
		Assert.Equal(new Vector3(3, 101, 0), layer.transform.position);
	}

	// --- interior enemies ---
	[Theory]
	[InlineData(1f, false, -1f)]
	[InlineData(-1f, false, 1f)]
	[InlineData(1f, true, 1f)]
	[InlineData(-1f, true, -1f)]
	public void ShooterFiresTowardItsFacingOncePerStallTime(float scaleX, bool mirrored, float way)
	{
		Host();
		GameObject spitter = Networked("Spitter");
		spitter.transform.localScale = new Vector3(scaleX, 1, 1);
		var walker = spitter.AddComponent<InteriorEnemyWalkerBehavior>();
		spitter.AddComponent<InteriorEnemyDamageController>();
		GameObject mouth = Child(spitter, "Mouth", 0.5f, 0);
		var shooter = mouth.AddComponent<InteriorEnemyShootingBehavior>();
		shooter.myWalkerBehavior = walker;
		shooter.myMouth = mouth.AddComponent<CircleCollider2D>();
		shooter.myParent = spitter;
		// The expected direction is opposite to scale x (1 gives -1), unless reverseDirection is
		// set, in which case it matches.
		shooter.reverseDirection = mirrored;
		shooter.projectile = Networked("Spit", typeof(InteriorEnemyProjectileBehavior));
		Spawn(spitter, 0, -100);
		Run(0.02f);
		var spit = Assert.Single(Object.FindObjectsOfType<InteriorEnemyProjectileBehavior>());
		Assert.Equal(way, spit.direction.x);
		// Spit is created on the server, and a second shot comes after more than 0.92 s but by
		// 1.12 s.
		Assert.True(spit.GetComponent<NetworkIdentity>().isServer);
		Run(0.9f);
		Assert.Equal(way > 0, spit.transform.position.x > 0);
		Assert.Single(Object.FindObjectsOfType<InteriorEnemyProjectileBehavior>());
		Run(0.2f);
		Assert.Equal(2, Object.FindObjectsOfType<InteriorEnemyProjectileBehavior>().Length);
	}

	[Fact]
	public void HitsOnAPartReachTheEnemysHealthWhichDiesAtZero()
	{
		Host();
		GameObject crab = Networked("Crab");
		var health = crab.AddComponent<InteriorEnemyDamageController>();
		health.health = 10;
		Child(crab, "Claw").AddComponent<DamageOtherBehavior>().otherDamageController = health;
		crab = Spawn(crab);
		var claw = crab.transform.GetChild(0).GetComponent<IDamageable>();
		// A hit on the claw reaches the crab's own health: 10 to 6.
		claw.ApplyDamage(4, true, Vector3.zero, null, false);
		Assert.Equal(6, crab.GetComponent<InteriorEnemyDamageController>().health);
		claw.ApplyDamage(4, true, Vector3.zero, null, false); // within one swing of the last hit: the can-hit gate is shut
		Assert.Equal(6, crab.GetComponent<InteriorEnemyDamageController>().health);
		// Six more brings it to 0, and the crab is destroyed after a frame.
		claw.ApplyDamage(6, true, Vector3.zero, null, true); // the override passes through the part
		Run(0.02f);
		Assert.True(crab == null);
	}

	[Fact]
	public void SubHunterWithNoCrewInSightInjectsABreakWithItsTentacleAndGoes()
	{
		GameObject player = Host();
		// The player is far below the sub at (6, 0), so no crew is in sight.
		player.transform.position = new Vector3(0, -100, 0);
		CaveSub(6, 0);
		Scenes.Activate();
		GameObject leech = Networked("Leech");
		InteriorEnemySwimBehavior swim = Swimmer(leech, true);
		swim.targetSub = true;
		swim.breakObj = Networked("Break", typeof(BreakBehavior));
		swim.targetSubTentacle = Networked("Tentacle", typeof(InjectedObjectBehavior));
		GameObject enemy = Spawn(leech);
		Run(3.5f);
		// After 3.5 s one break with health 60 exists, owns a tentacle and is on the server; the
		// tentacle links to it, and the leech is gone.
		var breach = Assert.Single(Object.FindObjectsOfType<BreakBehavior>());
		Assert.Equal(60, breach.health);
		Assert.True(breach.hasTentacle && breach.GetComponent<NetworkIdentity>().isServer);
		Assert.Same(breach, Assert.Single(Object.FindObjectsOfType<InjectedObjectBehavior>()).myBreak);
		Assert.True(enemy == null);
	}

	// --- boss ---
	[Fact]
	public void BossAttacksSoonerAsItsHealthFalls()
	{
		Host();
		GameObject prefab = Boss();
		// Every attack is the all-spawn kind, so only the timing varies.
		prefab.GetComponent<EphyraAttackBehavior>().radialAttackChance = 0f;
		prefab.GetComponent<EphyraAttackBehavior>().allSpawnAttackChance = 1f;
		GameObject boss = Spawn(prefab);
		var animator = boss.GetComponentInChildren<Animator>();
		Run(4.1f);
		Assert.True(animator.GetBool("Attack"));
		boss.GetComponentInChildren<EphyraAnimatorBehavior>().ShootEvent();
		Run(0.04f);
		animator.ResetTrigger("Attack");
		// After the first attack fires and the trigger is reset, health 50 brings the next attack
		// after more than 2.14 s but by 2.44 s, earlier than the 4.1 s the first needed.
		boss.GetComponent<ExteriorEnemyHealth>().health = 50;
		Run(2.1f);
		Assert.False(animator.GetBool("Attack"));
		Run(0.3f);
		Assert.True(animator.GetBool("Attack"));
	}

	[Theory]
	[InlineData(1f, 0f, 1f, "DamageBolt", 1, 2)]
	[InlineData(0f, 1f, 0f, "ShortoutBolt", 4, 4)]
	[InlineData(0f, 0f, 1f, "DamageBolt", 4, 12)]
	public void BossAttackKindFollowsItsRollAndFiresAfterTheWindUp(float radial, float allSpawn, float damage, string kind, int first, int later)
	{
		Host();
		var attack = Boss().GetComponent<EphyraAttackBehavior>();
		attack.radialAttackChance = radial;
		attack.allSpawnAttackChance = allSpawn;
		attack.projectileDamageChance = damage;
		attack.waitTimeForAnimation = 0.5f;
		attack.rotationTimeBetweenEnergySpawns = 1f;
		GameObject boss = Spawn(attack.gameObject);
		// Nothing by 4.4 s; bolts appear by 4.7 s once the 0.5 s wind-up has passed.
		Run(4.4f);
		Assert.Empty(Bolts());
		Run(0.3f);
		// Per row: radial gives 1 then 2 DamageBolts, all-spawn 4 then 4 ShortoutBolts, and
		// neither 4 then 12 DamageBolts.
		Assert.Equal(first, Bolts().Count);
		Assert.Equal(radial + allSpawn > 0, boss.GetComponent<LooseFollowBehavior>().oscillate);
		Run(2.1f);
		Assert.Equal(later, Bolts().Count);
		Assert.All(Bolts(), b => Assert.StartsWith(kind, b.name));
		// Radial or all-spawn attacks set oscillation and hold angular velocity at 0.
		Assert.Equal(radial + allSpawn > 0, boss.GetComponent<Rigidbody2D>().angularVelocity == 0);
	}

	// --- caves ---
	[Fact]
	public void SpawnPointPicksATypeUnlikeItsPartnersOrACaveWhenAlone()
	{
		Host();
		var picked = new HashSet<CaveBehavior.CaveType>();
		// Over seeds 0 to 11 the lone point always picks CAVE, while the paired one picks only
		// BOSS and CRABSHACK, and both appear.
		for (int seed = 0; seed < 12; seed++)
		{
			Random.InitState(seed);
			var lone = Scene<CaveSpawnPointBehavior>("A");
			var paired = Scene<CaveSpawnPointBehavior>("B");
			paired.otherCaveSpawnPointOnThisChunk = lone;
			Scenes.Activate();
			Run(0.02f);
			Assert.Equal(CaveBehavior.CaveType.CAVE, lone.myCaveType);
			picked.Add(paired.myCaveType);
		}
		Assert.True(picked.SetEquals(new[] { CaveBehavior.CaveType.BOSS, CaveBehavior.CaveType.CRABSHACK }));
	}

	[Theory]
	[InlineData(29f, 0)]
	[InlineData(31f, 1)]
	public void AnotherCaveEntranceWithin30BlocksTheSpawn(float distance, int caves)
	{
		Host();
		CaveLevel();
		// An existing entrance 29 away stops the new cave, and one 31 away lets it spawn.
		GameObject old = Scene("OldCave", distance, -100);
		old.tag = "CaveEntrance";
		old.AddComponent<BoxCollider2D>();
		GameObject chunk = Scene("Chunk", 0, -100);
		chunk.AddComponent<CaveChunkBehavior>();
		Child(chunk, "CaveSpawnPoint").AddComponent<CaveSpawnPointBehavior>();
		Scenes.Activate();
		Run(0.2f);
		Assert.Equal(caves, All<NetworkIdentity>("Cave").Count);
	}

	[Fact]
	public void SpineDestroyerRemovesTheWallSpineItLandsOnElseItselfAfterItsTime()
	{
		Host();
		GameObject spine = Networked("StraightSpine", typeof(BoxCollider2D), typeof(StraightSpineBehavior));
		spine.tag = "InteractableWall";
		spine = Spawn(spine, 0, -100);
		GameObject prefab = EngineLoop.Prefab("SpineDestroyer");
		var destroyer = prefab.AddComponent<CaveSpineDestroyerBehavior>();
		destroyer.layerMaskForGround = 1;
		destroyer.timeBeforeSelfDestruct = 1f;
		// The one at x 0.5 lands on the spine at 0, and both are gone within 0.04 s; the one at x
		// 20 hits nothing and is gone between 0.94 and 1.04 s, matching timeBeforeSelfDestruct.
		GameObject hit = Object.Instantiate(prefab, new Vector3(0.5f, -100, 0), Quaternion.identity);
		GameObject miss = Object.Instantiate(prefab, new Vector3(20, -100, 0), Quaternion.identity);
		Run(0.04f);
		Assert.True(spine == null && hit == null);
		Run(0.9f);
		Assert.True(miss != null);
		Run(0.1f);
		Assert.True(miss == null);
	}

	[Fact]
	public void CurrentPushesFreeBodiesAlongItsAngle()
	{
		var current = Scene<CurrentLineBehavior>("Current");
		current.parentAngle = 90f;
		var zone = current.gameObject.AddComponent<BoxCollider2D>();
		zone.isTrigger = true;
		zone.size = new Vector2(100, 100);
		var free = Scene<Rigidbody2D>("Crate");
		free.gameObject.AddComponent<BoxCollider2D>();
		var held = Scene<Rigidbody2D>("Anchor", 0, 5);
		held.gameObject.AddComponent<BoxCollider2D>();
		held.isKinematic = true;
		Scenes.Activate();
		// One second at 1/60 s steps.
		Run(1f, 1f / 60);
		// 15·(1 - 0.99^60), about 6.8, is the speed reached from rest when each of 60 steps keeps
		// 99% of the speed and adds 0.15; angle 90 is expected to push only along +x, and the
		// kinematic anchor stays still.
		Assert.Equal(15f * (1 - (float)System.Math.Pow(0.99, 60)), free.velocity.x, 2);
		Assert.Equal(0f, free.velocity.y, 4);
		Assert.Equal(Vector2.zero, held.velocity);
	}

	// --- object lifetimes and effects ---
	[Theory]
	[InlineData(0f, 0f, true)]
	[InlineData(0f, 50f, false)]
	[InlineData(0f, -20f, false)]
	[InlineData(0f, 450f, false)]
	[InlineData(160f, 100f, false)]
	public void InteriorObjectsOutsideTheSubAndCavesAreRemovedByTheServer(float x, float y, bool kept)
	{
		Host();
		GameObject barrel = Spawn(Networked("Barrel", typeof(DeleteOutOfBoundsInteriorObject)), x, y);
		Run(0.04f);
		// Kept only at (0, 0): y 50, -20 and 450 are removed, and so is (160, 100).
		Assert.Equal(kept, barrel != null);
	}

	[Fact]
	public void EffectsPlayPushAndFadeThenGo()
	{
		Host();
		GameObject chain = Scene("ChainParticles");
		chain.AddComponent<ChainParticlesBehavior>();
		var link = Child(chain, "Link").AddComponent<SpriteRenderer>();
		Child(chain, "Link").AddComponent<SpriteRenderer>();
		var sparks = Scene<ParticleSystem>("Sparks");
		sparks.gameObject.AddComponent<PlayParticleBehavior>();
		GameObject loose = Scene("LooseDebris");
		loose.AddComponent<DestroyOnLevelReset>();
		Scenes.Activate();
		GameObject crate = Networked("SmashedCrate", typeof(CrateSmashedBehavior));
		GameObject plank = Child(crate, "Plank", 1, 0.5f);
		plank.AddComponent<Rigidbody2D>();
		plank.AddComponent<SpriteRenderer>();
		crate = Spawn(crate);
		Run(0.02f);
		sparks.GetComponent<PlayParticleBehavior>().PlayParticle();
		Assert.True(sparks.isPlaying);
		// The plank at offset (1, 0.5) is pushed at (2, 1), twice its offset.
		Assert.Equal(new Vector2(2, 1), crate.GetComponentInChildren<Rigidbody2D>().velocity);
		// The level reset removes the loose debris, and the chain's links then stay opaque until
		// about 1.9 s.
		ExteriorLevelGeneratorBehavior.CallResetExteriorLevel();

		Run(1.9f);
		Assert.Equal(1f, link.color.a);
		Assert.True(loose == null);
		Run(1f);
		// By 2.9 s every link is fading together while the crate's plank is still opaque; the
		// chain is gone by 4.1 s and the crate by 7.6 s.
		Assert.InRange(link.color.a, 0.01f, 0.99f);
		Assert.All(chain.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(link.color, r.color));
		Assert.Equal(1f, crate.GetComponentInChildren<SpriteRenderer>().color.a);
		Run(1.2f);
		Assert.True(chain == null && crate != null);
		Run(3.5f);
		Assert.True(crate == null);
	}
}
