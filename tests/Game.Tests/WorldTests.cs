/*
 * Builds small Unity worlds in code and checks, one test per feature, how the game's behaviours
 * act once the network host, scene activation and frame running drive them. WorldTest holds the
 * builders, and WorldTests holds the tests that use them. Each test follows the same order: it
 * starts a host when players are needed, adds scene objects, calls Scenes.Activate(), then spawns
 * networked prefabs and advances time with Run. Some builders touch shared static state: the
 * network manager's player prefab, AIDirectorBehavior.inCave and
 * NetworkManagerBehavior.crewMembers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// Builders for the world's objects, as their scenes and prefabs hold them.
public abstract class WorldTest : GameTest
{
	/// <summary>
	/// Looked up once, when the class is first used. The swimmer's layer mask and the host's player
	/// both use it, so the two always agree.
	/// </summary>
	protected static readonly int PlayerLayer = LayerMask.NameToLayer("Player");

	protected static NetworkManagerBehavior Manager { get { return NetworkManager.singleton.GetComponent<NetworkManagerBehavior>(); } }

	// A host on MainMenu; the local player as its prefab holds it (a body on the Player layer, a crew member).
	protected static GameObject Host()
	{
		// The prefab is edited after MainMenu loads and before Run, so the local player made
		// during the run carries the layer, body and crew member.
		LoadScene("MainMenu");
		GameObject p = NetworkManager.singleton.playerPrefab;
		p.layer = PlayerLayer;
		p.AddComponent<Rigidbody2D>().isKinematic = true;
		p.AddComponent<BoxCollider2D>();
		p.AddComponent<CrewMember>();
		Run(0.2f);
		return NetworkManagerBehavior.myLocalPlayer;
	}

	protected static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		// Passing false to SetParent keeps the given x and y relative to the parent. For example,
		// Child(boss, "N", 0, 2) sits two units above the boss wherever the boss is.
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	// A scene object, woken with the others by Scenes.Activate() as a scene load does.
	protected static GameObject Scene(string name, float x = 0, float y = 0)
	{
		GameObject g = Scenes.Obj(name);
		g.transform.position = new Vector3(x, y, 0);
		return g;
	}

	protected static T Scene<T>(string name, float x = 0, float y = 0) where T : Component
	{
		// The component goes on the scene object itself, so tests can reach the object through
		// .gameObject or .transform.
		return Scene(name, x, y).AddComponent<T>();
	}

	protected static Sprite NewSprite(string name)
	{
		// The empty rect is enough because tests only read the sprite's name to tell which sprite
		// a renderer shows.
		Sprite s = Sprite.Create(new Texture2D(), new Rect(), Vector2.zero);
		s.name = name;
		return s;
	}

	protected static GameObject Spawn(GameObject prefab, float x = 0, float y = 0)
	{
		// Returns the spawned instance, not the prefab. Tests reassign their variable to it so
		// that later null checks watch the live object.
		return Manager.MakeCaveEnemy(prefab, new Vector3(x, y, 0));
	}

	protected static List<T> All<T>(string name) where T : Component
	{
		// StartsWith also matches instantiated copies such as "Cave(Clone)".
		return Object.FindObjectsOfType<T>().Where(c => c.name.StartsWith(name)).ToList();
	}

	protected static void Interact()
	{
		// Holding E across one short run gives the game a frame in which the key is down.
		Input.PressKey(KeyCode.E);
		Run(0.02f);
		Input.ReleaseKey(KeyCode.E);
	}

	// The server's leave-cave check, with the sub under power.
	protected static void LeaveCave()
	{
		// The flag is set before the check starts, and the 1.2 s run then gives the check time to
		// finish.
		AIDirectorBehavior.inCave = true;
		Manager.StartCheckForLeaveCave();
		Run(1.2f);
	}

	protected static List<string> ChatLines()
	{
		// Hierarchy order, so the first entry is the panel's first Text child.
		return GameObject.Find("ChatPanel").GetComponentsInChildren<Text>().Select(t => t.text).ToList();
	}

	// The cave's sub: the swimmers' target of last resort.
	protected static GameObject CaveSub(float x, float y)
	{
		GameObject sub = Scene("InteractableSub", x, y);
		// The Interior layer is one of the two layers in the swimmer's mask, so swimmers can see
		// the sub.
		sub.layer = LayerMask.NameToLayer("Interior");
		sub.AddComponent<Rigidbody2D>().isKinematic = true;
		sub.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		sub.AddComponent<CaveSubmarineBehavior>();
		return sub;
	}

	// A prefab with a NetworkIdentity and the given parts.
	protected static GameObject Networked(string name, params System.Type[] parts)
	{
		// NetworkIdentity is added before the extra parts, so each part finds it already on the
		// object.
		GameObject g = EngineLoop.Prefab(name);
		g.AddComponent<NetworkIdentity>();
		foreach (System.Type t in parts) g.AddComponent(t);
		return g;
	}

	// A swimmer (eel or townsperson): trigger body, animator, health.
	protected static InteriorEnemySwimBehavior Swimmer(GameObject g, bool aggroed)
	{
		// The body is kinematic and its collider is a trigger, so a swimmer moves only through its
		// own code and overlaps rather than pushing.
		g.layer = LayerMask.NameToLayer("Enemy");
		g.AddComponent<Rigidbody2D>().isKinematic = true;
		g.AddComponent<CircleCollider2D>().isTrigger = true;
		var swim = g.AddComponent<InteriorEnemySwimBehavior>();
		swim.myAnimator = Child(g, "Body").AddComponent<Animator>();
		swim.aggroed = aggroed;
		swim.targetTag = "Player";
		swim.swimSpeed = 4f;
		swim.sightDistance = 20f;
		swim.chaseTime = 1f;
		swim.stallTime = 1f;
		swim.targetUpdateTime = 0.5f;
		// Shift binds tighter than |, so this sets one bit per layer. With layers 8 and 9, for
		// instance, it gives 256 | 512 = 768.
		swim.myLayerMask = 1 << PlayerLayer | 1 << LayerMask.NameToLayer("Interior");
		// Contact damage is measured from the swimmer's own centre with a radius of 1.
		swim.contactDamagePoint = g.transform;
		swim.contactDamageRadius = 1f;
		g.AddComponent<InteriorEnemyDamageController>().health = 10;
		return swim;
	}

	// A townsperson as its prefab holds it: swimmer, damage controller, aggro, dialog, name text, outfit.
	protected static GameObject Townsperson(PlayerNetworking.ChatMessageType race = PlayerNetworking.ChatMessageType.ATLANTEAN)
	{
		GameObject npc = Networked("Townsperson");
		InteriorEnemySwimBehavior swim = Swimmer(npc, false);
		var aggro = npc.AddComponent<CivilizationAggro>();
		aggro.damageController = npc.GetComponent<InteriorEnemyDamageController>();
		aggro.swimBehavior = swim;
		npc.AddComponent<DontDeleteOnCaveCleanup>();
		npc.AddComponent<DeleteOutOfBoundsInteriorObject>();
		var dialog = npc.AddComponent<CivilizationDialog>();
		dialog.mySwimmerBehavior = swim;
		dialog.myMessageType = race;
		dialog.centerOfChatCheckPoint = npc.transform;
		dialog.highlightSpriteTop = Child(npc, "HighlightTop").AddComponent<SpriteRenderer>();
		dialog.highlightSpriteBottom = Child(npc, "HighlightBottom").AddComponent<SpriteRenderer>();
		dialog.dialogueSound = npc.AddComponent<AudioSource>();
		// One sequence of two entries. The town test expects only the first, "Welcome,
		// traveller.", to appear after a single interaction.
		dialog.possibleChatSequences = new List<CivilizationDialog.ChatSequence> {
			new CivilizationDialog.ChatSequence { orderedDialog = new List<string> { "Welcome, traveller.", "Mind the eels.|Farewell." } } };
		dialog.possibleNames = new[] { "Oru" };
		dialog.possibleAggroMessages = new[] { "Thieves!" };
		GameObject name = Child(npc, "NameText", 0, 1);
		name.AddComponent<Text>();
		var nameText = name.AddComponent<CivilizationNameTextBehavior>();
		nameText.dialogueComponent = dialog;
		// The fonts are named only so a test can tell which one the name text picked.
		nameText.normalFont = new Font { name = "normal" };
		nameText.atlanteanFont = new Font { name = "atlantean" };
		nameText.tikiFont = new Font { name = "tiki" };
		dialog.nameText = nameText;
		var skin = npc.AddComponent<NPC_Skin>();
		skin.outfitRenderer = Child(npc, "Outfit").AddComponent<SpriteRenderer>();
		// Ten sprites, each named after the NPC_Skin.OutfitName value with the same index (0 to
		// 9). The outfit renderer's sprite name therefore shows which outfit was chosen.
		skin.outfitSprites = Enumerable.Range(0, 10).Select(i => NewSprite(((NPC_Skin.OutfitName)i).ToString())).ToArray();
		npc.AddComponent<CivilizationNPCSkinSelecter>().mySkinComponent = skin;
		return npc;
	}

	// The Ephyra boss: health, body animator with the shoot event, follow, four spawn points around it.
	protected static GameObject Boss()
	{
		GameObject boss = Networked("Ephyra");
		var health = boss.AddComponent<ExteriorEnemyHealth>();
		health.health = 100;
		health.isBoss = true;
		var attack = boss.AddComponent<EphyraAttackBehavior>();
		attack.healthScript = health;
		attack.myRB = boss.AddComponent<Rigidbody2D>();
		attack.myFollowBehavior = boss.AddComponent<LooseFollowBehavior>();
		attack.growlSound = boss.AddComponent<AudioSource>();
		GameObject body = Child(boss, "EphyraBody");
		attack.animator = body.AddComponent<Animator>();
		body.AddComponent<EphyraAnimatorBehavior>().ephyraParentBehavior = attack;
		// Four points two units out along each axis. The boss test expects one bolt from each,
		// moving away from the boss.
		attack.electricitySpawnPoints = new[] { Child(boss, "N", 0, 2).transform, Child(boss, "E", 2, 0).transform, Child(boss, "S", 0, -2).transform, Child(boss, "W", -2, 0).transform };
		attack.projectileDamage = Networked("DamageBolt", typeof(Rigidbody2D));
		attack.projectileShortout = Networked("ShortoutBolt", typeof(Rigidbody2D));
		attack.waitTimeForAnimation = 5f;
		return boss;
	}

	protected static AIDirectorBehavior CaveLevel()
	{
		var director = Scene<AIDirectorBehavior>("AIDirector");
		director.cavePrefab = Networked("Cave", typeof(DeleteOnExitCave));
		// A single cave level. The cave test expects the list to be empty once the cave has
		// spawned.
		director.caveLevels.Add(0);
		Scene<ExteriorLevelGeneratorBehavior>("ExteriorLevelGenerator");
		return director;
	}

	/// <summary>
	/// Matches both DamageBolt and ShortoutBolt copies, and any other body whose name contains
	/// "Bolt".
	/// </summary>
	protected static List<Rigidbody2D> Bolts() { return Object.FindObjectsOfType<Rigidbody2D>().Where(r => r.name.Contains("Bolt")).ToList(); }
}

// The world, one test a part, through the game's code as the program joins it.
public class WorldTests : WorldTest
{
	[Fact]
	public void SubInteriorRigsItsConsolesAndItsLightsFollowTheSub()
	{
		var stats = Scene<SubStats>("SubStats");
		Scene<AIDirectorBehavior>("AIDirector").currentWaterType = AIDirectorBehavior.WaterType.Arctic;
		GameObject power = EngineLoop.Prefab("MainPowerConsole");
		var light = Child(power, "OccupiedLight").AddComponent<ConsoleOccupiedLightBehavior>();
		light.gameObject.AddComponent<SpriteRenderer>();
		light.occupiedSprite = NewSprite("red");
		light.availableSprite = NewSprite("green");
		var engineRig = Scene<EnginePowerConsoleRiggerBehavior>("EngineRigger", 4, 1);
		engineRig.myPrefab = EngineLoop.Prefab("EngineConsole");
		var powerRig = Scene<MainPowerConsoleRiggerBehavior>("PowerRigger", -4, 1);
		powerRig.myPrefab = power;
		var porthole = Scene<PortholeLightBehavior>("Porthole");
		porthole.gameObject.AddComponent<SpriteRenderer>();
		porthole.arcticColor = new Color(0.2f, 0.4f, 1f, 0.8f);
		var extra = Child(porthole.gameObject, "ExtraLight").AddComponent<SpriteRenderer>();
		extra.gameObject.AddComponent<PortholeLightExtraColorBehavior>();
		var propeller = Scene<Animator>("Propeller");
		propeller.gameObject.AddComponent<PropellerBehavior>();
		Scenes.Activate();
		Run(0.1f);

		// Each rigger should have placed exactly one console as its child. The power console lands
		// at its rigger's world position (-4, 1).
		Assert.True(engineRig.rigged && powerRig.rigged);
		Assert.Equal(1, engineRig.transform.childCount);
		Assert.Equal("EngineConsole(Clone)", engineRig.transform.GetChild(0).name);
		Assert.Equal(new Vector3(-4, 1, 0), powerRig.transform.GetChild(0).position);
		light = powerRig.GetComponentInChildren<ConsoleOccupiedLightBehavior>();
		light.TurnRed();
		Assert.Equal("red", light.GetComponent<SpriteRenderer>().sprite.name);
		light.TurnGreen();
		Assert.Equal("green", light.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(porthole.arcticColor, porthole.GetComponent<SpriteRenderer>().color);
		// The extra light is expected to take the arctic colour at half its alpha: 0.8 becomes
		// 0.4.
		Assert.Equal(new Color(0.2f, 0.4f, 1f, 0.4f), extra.color);
		Assert.False(propeller.GetBool("EngineRunning"));
		// The propeller's EngineRunning flag is expected to follow engine power, turning on at 1
		// and off at 0 within one short run.
		stats.subEnginePower = 1;
		Run(0.02f);
		Assert.True(propeller.GetBool("EngineRunning"));
		stats.subEnginePower = 0;
		Run(0.02f);
		Assert.False(propeller.GetBool("EngineRunning"));
	}

	static ExteriorEnemyHealth Fish(string name, float x, bool boss = false, bool ignoreEMP = false)
	{
		var fish = Scene<ExteriorEnemyHealth>(name, x, 0);
		Child(fish.gameObject, "Hitbox").AddComponent<CircleCollider2D>();
		fish.health = 100;
		fish.isBoss = boss;
		fish.ignoreEMP = ignoreEMP;
		return fish;
	}

	[Fact]
	public void EMPPulseFollowsTheSubGrowsHurtsEnemiesShortsTheSubOnceAndFades()
	{
		Host();
		Scene<SubStats>("SubStats").numEMPDamageUpgrades = 2;
		GameObject sub = Scene("Submarine");
		sub.tag = "Submarine";
		sub.AddComponent<MoveSubmarine>();
		sub.AddComponent<BoxCollider2D>();
		var power = Scene<MainPowerConsoleSwitchBehavior>("MainPowerConsole", 0, -50);
		// In order: an ordinary fish, a boss, one that ignores EMP, and one far out at x = 30.
		// Only the first two are expected to take damage.
		ExteriorEnemyHealth[] fish = { Fish("Angler", 1), Fish("Ephyra", -1, true), Fish("Jelly", 0, false, true), Fish("Far", 30) };
		Scenes.Activate();
		GameObject prefab = Networked("EMP");
		var emp = prefab.AddComponent<EMPExteriorBehavior>();
		emp.targetSubmarine = true;
		emp.timeBetweenDamage = 0.25f;
		emp.minScale = new Vector3(0.1f, 0.1f, 1);
		emp.maxScale = new Vector3(10, 10, 1);
		emp.radiusObj = Child(prefab, "Edge", 10, 0);
		Child(prefab, "Ring").AddComponent<SpriteRenderer>();
		GameObject pulse = Object.Instantiate(prefab);
		NetworkServer.Spawn(pulse);

		Run(0.125f, 0.125f);
		// After the first tick the ordinary fish has lost 7 and the boss 4. The ignoring and far
		// fish stay at 100.
		Assert.Equal(new[] { 93f, 96f, 100f, 100f }, fish.Select(f => f.health));
		Assert.Equal(0, power.switchState);
		Assert.False(power.EMPCharged);
		// The switch is put back to 1, and the test expects it to stay there, so the pulse should
		// not short the power a second time.
		power.switchState = 1;
		Run(0.125f, 0.125f);
		// With timeBetweenDamage at 0.25, one more 0.125 run brings no new hit. The next run does:
		// 93 becomes 86 and 96 becomes 92.
		Assert.Equal(93f, fish[0].health);
		Run(0.125f, 0.125f);
		Assert.Equal(new[] { 86f, 92f, 100f, 100f }, fish.Select(f => f.health));
		Assert.Equal(1, power.switchState);
		Assert.True(pulse.transform.localScale.x > 1f);
		// The sub is moved to check that the pulse follows it rather than staying where it
		// spawned.
		sub.transform.position = new Vector3(5, 5, 0);
		Run(0.125f, 0.125f);
		Assert.Equal(sub.transform.position, pulse.transform.position);
		Run(3f, 0.125f);
		// By this point the ring is expected to be partly faded, neither fully opaque nor gone.
		Assert.InRange(pulse.GetComponentInChildren<SpriteRenderer>().color.a, 0.01f, 0.99f);
		Run(6f, 0.125f);
		Assert.True(pulse == null);
	}

	[Fact]
	public void TownSpawnsItsPeopleWhoTalkToTheNearPlayerAndGoWhenTheCaveIsLeft()
	{
		GameObject player = Host();
		Scene("ChatPanel");
		Scene<ExteriorLevelGeneratorBehavior>("ExteriorLevelGenerator").waterType = (int)GlobalStats.WaterType.Volcanic;
		Scene<SubStats>("SubStats").subEnginePower = 1;
		GameObject chunk = Scene("CaveChunk", 0, 100);
		chunk.AddComponent<CivilizationRootBehavior>();
		Child(chunk, "TownsfolkRigger", 3, 0).AddComponent<CivilizationRigger>().myPrefab = Townsperson();
		var shop = Child(chunk, "ShopRigger", -3, 0).AddComponent<CivilizationRigger>();
		shop.myPrefab = Townsperson();
		// A spawn chance of 0 keeps the shop rigger from spawning, so only the townsfolk rigger's
		// NPC exists.
		shop.randomChanceToSpawn = true;
		shop.chanceToSpawnPrefab = 0f;
		Scenes.Activate();
		Run(0.2f);

		var npc = Assert.Single(Object.FindObjectsOfType<CivilizationDialog>());
		// The NPC should appear at its rigger's world position, the chunk's (0, 100) plus the
		// local (3, 0).
		Assert.Equal(new Vector3(3, 100, 0), npc.transform.position);
		Assert.True(npc.isServer);
		Assert.Equal("Oru", npc.nameText.GetComponent<Text>().text);
		// Volcanic water is expected to pick the TikiGolem outfit, which shows through the sprite
		// name set in Townsperson.
		Assert.Equal("TikiGolem", npc.GetComponent<NPC_Skin>().outfitRenderer.sprite.name);
		Assert.True(SubmarineHatchBehavior.caveIsReady);
		Assert.Contains(player, Manager.playersLoadedCave);

		// The player is placed one unit from the NPC, near enough for dialog after the wait.
		player.transform.position = new Vector3(4, 100, 0);
		Run(3.5f);
		Interact();
		Assert.Equal(new[] { "Oru: Welcome, traveller." }, ChatLines());
		Assert.True(npc.dialogueSound.isPlaying);
		LeaveCave();
		Assert.True(npc == null);
	}

	[Fact]
	public void SwimmerChasesTheNearestCrewFacesItAndBitesOnContact()
	{
		GameObject player = Host();
		CaveSub(40, 0);
		Scenes.Activate();
		GameObject eel = Networked("Eel");
		// An aggroed eel with contact damage. The cave sub at x = 40 is far away, so the host's
		// player is expected to be the nearest target.
		Swimmer(eel, true).dealContactDamage = true;
		eel = Spawn(eel, -6, 0);
		Run(0.9f);
		// Still at its spawn x after 0.9 s. It is then expected to face the player (scale x of
		// -1), reach (0, 0.5) and leave the player at 8 health.
		Assert.Equal(-6f, eel.transform.position.x);
		Run(3.5f);
		Assert.Equal(-1f, eel.transform.localScale.x);
		Assert.True(Vector3.Distance(eel.transform.position, new Vector3(0, 0.5f, 0)) < 0.1f);
		Assert.Equal(8, player.GetComponent<HealthController>().playerHealth);
	}

	[Fact]
	public void BossAttacksOnTheServerAndItsShootEventFiresTheProjectilesOutward()
	{
		Host();
		GameObject boss = Boss();
		// With radial attacks at 0 and all-spawn attacks at 1, the attack is always the all-spawn
		// kind.
		boss.GetComponent<EphyraAttackBehavior>().radialAttackChance = 0f;
		boss.GetComponent<EphyraAttackBehavior>().allSpawnAttackChance = 1f;
		boss = Spawn(boss, 10, -50);
		var animator = boss.GetComponentInChildren<Animator>();
		Run(3.9f);
		// The Attack flag should still be off at 3.9 s and on by 4.1 s, with the growl playing.
		Assert.False(animator.GetBool("Attack"));
		Run(0.2f);
		Assert.True(animator.GetBool("Attack") && boss.GetComponent<AudioSource>().isPlaying);
		Run(1f);
		// Starting the attack alone makes no bolts; they appear only when the animator's shoot
		// event runs.
		Assert.Empty(Bolts());

		boss.GetComponentInChildren<EphyraAnimatorBehavior>().ShootEvent();
		Run(0.04f);
		Assert.Equal(4, Bolts().Count);
		foreach (Rigidbody2D bolt in Bolts())
		{
			Assert.True(bolt.GetComponent<NetworkIdentity>().isServer);
			// Each bolt is expected to move at speed 20, within three decimal places, along the
			// line from the boss to its spawn point.
			Assert.Equal(20f, bolt.velocity.magnitude, 3);
			Vector2 outward = ((Vector2)(bolt.transform.position - boss.transform.position)).normalized;
			Assert.True(Vector2.Dot(outward, bolt.velocity.normalized) > 0.999f);
		}
	}

	[Fact]
	public void CaveSpawnPointSpawnsACaveOnTheServerOnceThatGoesWhenTheCaveIsLeft()
	{
		Host();
		AIDirectorBehavior director = CaveLevel();
		Scene<SubStats>("SubStats").subEnginePower = 1;
		GameObject chunk = Scene("MirroredChunk", 0, -100);
		// A y scale of -1 mirrors the chunk. The spawn point's 30° turn is therefore expected to
		// give the cave 330°, which is 360 − 30.
		chunk.transform.localScale = new Vector3(1, -1, 1);
		chunk.AddComponent<CaveChunkBehavior>();
		Child(chunk, "CaveSpawnPoint").AddComponent<CaveSpawnPointBehavior>().transform.eulerAngles = new Vector3(0, 0, 30);
		Scenes.Activate();
		Run(0.2f);
		var cave = Assert.Single(All<NetworkIdentity>("Cave"));
		Assert.True(cave.isServer);
		Assert.Equal(new Vector3(0, -100, 0), cave.transform.position);
		Assert.Equal(330f, cave.transform.eulerAngles.z, 3);
		Assert.Empty(director.caveLevels);
		LeaveCave();
		Assert.True(cave == null);
	}

	[Fact]
	public void ObjectsGoAtTheirMoment()
	{
		Host();
		GameObject local = Scene("Bubbles");
		// Bubbles should last one second: still present at 0.9 s and gone by 1.1 s.
		local.AddComponent<DeleteAfterSeconds>().seconds = 1f;
		Scene("Death").AddComponent<PostMortemSoundBehavior>();
		Scenes.Activate();
		GameObject flare = Networked("Flare");
		var after = flare.AddComponent<DeleteAfterSeconds>();
		// The networked flare lasts two seconds: present at 1.6 s and gone by 2.1 s.
		after.seconds = 2f;
		after.networked = true;
		flare = Spawn(flare);
		GameObject wreck = Spawn(Networked("Wreck", typeof(DestroyOnGameOver)));
		GameObject debris = Spawn(Networked("Debris", typeof(DestroyOnLevelReset)));
		GameObject bot = Spawn(Networked("Bot", typeof(CrewMember)));

		Run(0.9f);
		Assert.True(local != null);
		Assert.Contains(bot, NetworkManagerBehavior.crewMembers);
		Run(0.2f);
		Assert.True(local == null);
		Run(0.5f);
		// The Death object is expected to be gone by 1.6 s, before the flare goes.
		Assert.True(GameObject.Find("Death") == null && flare != null);
		Run(0.5f);
		Assert.True(flare == null);

		// The level reset should remove the debris and game over should remove the wreck. Both are
		// checked after one short run.
		ExteriorLevelGeneratorBehavior.CallResetExteriorLevel();
		NetworkManagerBehavior.myPlayerNetworking.CallCmdSendGameOver();
		Run(0.02f);
		Assert.True(debris == null && wreck == null);
		// Destroying the bot should take it out of the static crew list that held it when it
		// spawned.
		Object.Destroy(bot);
		Run(0.02f);
		Assert.DoesNotContain(bot, NetworkManagerBehavior.crewMembers);
	}
}
