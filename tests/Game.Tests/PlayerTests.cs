/*
 * Exercises the host's own player from start to finish. The builders put together a player prefab
 * with its head, mouth, faces and HUD links, start a host on it, and place water, enemies, pickups
 * and weapons around it. Each test then advances frames with Run and checks health, HUD, chat and
 * physics state. Randomness is pinned in two steps: SeedFor finds a seed whose first roll meets a
 * condition, and RunSeeded re-seeds before every frame so that whichever frame rolls sees that
 * value. Remote, Enemy and Pickup spawn through NetworkServer, so a test calls Host before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

// The player: the host's own player built as its prefab holds it.
public class PlayerTests : GameTest
{
	/// <summary>
	/// Layer index given to the Water object; the drown behaviour's mask is built from it as 1
	/// &lt;&lt; 4 = 16, so the two always agree.
	/// </summary>
	const int WaterLayer = 4;
	// By affliction face index: 0 sea, 1 hypothermia, 2 curse, 3 barnacle, 4 blood, 5 oil, 6 jelly, 7 ancient, 8 heat, 9 madness, 10 time.
	static readonly string[] overlays = { "SeaSickOverlay", "HypothermiaOverlay", "CursedOverlay", "BarnacleInfectionOverlay", "BloodSickOverlay",
		"OilSickOverlay", "JellySickOverlay", "AncientSickOverlay", "HeatSickOverlay", "MadnessOverlay", "TimeSickOverlay" };

	// --- builders ---

	// The player prefab: body, name, and five levels down the head that breathes, with its mouth, faces and the player's own afflicted text and heart.
	static GameObject PlayerPrefab(Action<GameObject> hand = null)
	{
		// HealthController is not added below, so the mouth's link to it and every health check
		// rely on the object Scenes.PlayerPrefab returns.
		GameObject p = Scenes.PlayerPrefab();
		p.AddComponent<Rigidbody2D>();
		p.AddComponent<BoxCollider2D>();
		p.AddComponent<PlayerStats>();
		MoveCharacter move = p.AddComponent<MoveCharacter>();
		Scenes.Label("NameText", p);
		GameObject head = p;
		// Each pass nests a new child under the previous one, so head ends as
		// Skeleton/Hips/Chest/Neck/Head; the drown behaviour, the mouth and all eleven faces hang
		// from that deepest object.
		foreach (string n in new[] { "Skeleton", "Hips", "Chest", "Neck", "Head" }) head = Scenes.Obj(n, head);
		DrownBehavior drown = head.AddComponent<DrownBehavior>();
		MouthBehavior mouth = Scenes.Obj("Mouth", head).AddComponent<MouthBehavior>();
		GameObject hud = Scenes.Obj("PlayerCanvas", p);
		// The afflicted text gets an Animator because the drowning test reads its "Enable" bool,
		// and the heart image starts disabled so the test can see it switch on.
		mouth.afflictedUI = Scenes.Label("AfflictedText", hud).gameObject;
		mouth.afflictedUI.AddComponent<Animator>();
		mouth.afflictedHeart = Scenes.Obj("AfflictedHeart", hud);
		mouth.afflictedHeart.AddComponent<Image>().enabled = false;
		mouth.myHealthController = p.GetComponent<HealthController>();
		mouth.myMoveCharacter = move;
		drown.mouthScript = mouth;
		drown.moveScript = move;
		// A mask with only WaterLayer set, so only the Water object counts as water.
		drown.waterLayer = 1 << WaterLayer;
		// Short timings keep the counts small: 1 s of held breath, then 0.5 s per drowning hit of
		// 1, so 1.6 s in water gives 10 to 9.
		drown.breathHoldingTime = 1f;
		drown.drownTime = 0.5f;
		drown.damage = 1;
		drown.pointCheckerPrefab = EngineLoop.Prefab("PointChecker");
		// Corners of a 0.4-wide square around the head; the 20x20 water box at the origin covers
		// both while the player stands at spawn.
		drown.ulPointOffset = new Vector3(-0.2f, 0.2f);
		drown.brPointOffset = new Vector3(0.2f, -0.2f);
		drown.drownSound = head.AddComponent<AudioSource>();
		drown.afflictionSound = hud.AddComponent<AudioSource>();
		// Eleven faces, indexed by the same affliction numbers as overlays, so face i and
		// Overlay(i) are checked together.
		drown.afflictionFaces = new GameObject[11];
		for (int i = 0; i < 11; i++) drown.afflictionFaces[i] = Scenes.Obj("Face" + i, head);
		Scenes.Obj("ChatIcon", p).AddComponent<ChatIconBehavior>().playerTransform = p.transform;
		// The Hand child exists only when a test passes a callback, which hangs one or more
		// weapons on it.
		if (hand != null) hand(Scenes.Obj("Hand", p));
		return p;
	}

	// Starts the host on MainMenu with this player prefab, with the game scene's HUD and singletons; returns the host's own player.
	static GameObject Host(GameObject prefab)
	{
		LoadScene("MainMenu");
		// The prefab is assigned before Scenes.Activate and Run start the host, which instantiates
		// its own player from it.
		NetworkManager.singleton.playerPrefab = prefab;
		GameObject hud = Scenes.Obj("HUD");
		// One Image per overlay name; Overlay later finds it by that same name and reads its
		// enabled flag.
		foreach (string n in overlays) Scenes.Obj(n, hud).AddComponent<Image>();
		GameObject heart = Scenes.Obj("HealthImage", hud);
		HealthImageBehavior image = heart.AddComponent<HealthImageBehavior>();
		image.myRenderer = heart.AddComponent<SpriteRenderer>();
		// Five sprites, each 1x1 on an empty texture, so the drowning test can compare sprites 0,
		// 2 and 4 by reference.
		image.mySprites = new Sprite[5];
		for (int i = 0; i < 5; i++) image.mySprites[i] = Sprite.Create(new Texture2D(), new Rect(0, 0, 1, 1), Vector2.zero);
		Scenes.Obj("ChatPanel", hud);
		Scenes.Label("BoostText", hud).gameObject.AddComponent<Animator>();
		Scenes.Label("UpgradeText", hud).gameObject.AddComponent<Animator>();
		Scenes.Obj("AIDirector").AddComponent<AIDirectorBehavior>();
		Scenes.Obj("XPHandler").AddComponent<XPHandler>();
		Scenes.Obj("SubStats").AddComponent<SubStats>();
		Scenes.Obj("NPCController").AddComponent<NPC_ControllerBehavior>();
		Scenes.Activate();
		// A tenth of a second lets the host start and spawn its player before myLocalPlayer is
		// read.
		Run(0.1f);
		return NetworkManagerBehavior.myLocalPlayer;
	}

	// Another client's player, as the host holds it.
	static GameObject Remote(Vector3 at)
	{
		// A copy of the host's own prefab, spawned by the server but not owned by the local
		// connection; the drowning test expects its health to stay at 10.
		GameObject r = Object.Instantiate(NetworkManager.singleton.playerPrefab, at, Quaternion.identity);
		NetworkServer.Spawn(r);
		return r;
	}

	static GameObject Water(int waterType)
	{
		// The water type is set on the AI director before the puddle exists: a 20x20 box tagged
		// Puddle on WaterLayer, centred on the origin where the player's head starts.
		GameControllerBehavior.AIDM.currentWaterType = waterType;
		GameObject w = new GameObject("Water") { tag = "Puddle", layer = WaterLayer };
		w.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
		return w;
	}

	static InteriorEnemyDamageController Enemy(Vector3 at)
	{
		// Tagged InteriorEnemy with a 0.2-radius circle, and spawned on the server so networked
		// hits reach it; the tests count its health down from 10.
		GameObject e = new GameObject("Enemy") { tag = "InteriorEnemy" };
		e.transform.position = at;
		e.AddComponent<CircleCollider2D>().radius = 0.2f;
		InteriorEnemyDamageController c = e.AddComponent<InteriorEnemyDamageController>();
		NetworkServer.Spawn(e);
		return c;
	}

	static T Pickup<T>(Vector3 at) where T : PickupParent
	{
		// A trigger box and a sprite renderer, which lets the upgrade test check that taking the
		// pickup turns both off.
		GameObject g = new GameObject("Pickup");
		g.transform.position = at;
		g.AddComponent<SpriteRenderer>();
		g.AddComponent<BoxCollider2D>().isTrigger = true;
		T p = g.AddComponent<T>();
		NetworkServer.Spawn(g);
		return p;
	}

	// The weapon's reach: corners 0.5 to 1.5 ahead of the hand.
	static T Weapon<T>(GameObject hand) where T : WeaponParent
	{
		// The corner children also span y from -0.5 to 0.5, so targets at x 1 to 1.2 and y -0.2 to
		// 0.3 beside a player at the origin fall inside.
		T w = Scenes.Obj(typeof(T).Name, hand).AddComponent<T>();
		w.upperLeft = Scenes.Obj("UpperLeft", w.gameObject);
		w.upperLeft.transform.localPosition = new Vector3(0.5f, 0.5f);
		w.lowerRight = Scenes.Obj("LowerRight", w.gameObject);
		w.lowerRight.transform.localPosition = new Vector3(1.5f, -0.5f);
		return w;
	}

	static void Pliers(GameObject hand, float healChance)
	{
		PliersBehavior p = Weapon<PliersBehavior>(hand);
		// The tests pass 100 for a heal that always lands and 0 for a roll that fails.
		p.healChance = healChance;
		p.healSound1 = p.gameObject.AddComponent<AudioSource>();
		p.damageSound = p.gameObject.AddComponent<AudioSource>();
	}

	// The attack button (Mouse0) held for a while, then let go, and the 0.3 s swing.
	static void Swing(float hold = 0.02f)
	{
		// A hold of 0.02 is one frame at the step RunSeeded assumes, while 1.5 gives the charged
		// swing; the closing 0.32 s covers the swing plus a frame.
		Input.PressKey(KeyCode.Mouse0);
		Run(hold);
		Input.ReleaseKey(KeyCode.Mouse0);
		Run(0.32f);
	}

	// Runs frames each from the same seed, so whichever frame rolls gets the seed's first roll.
	static void RunSeeded(float seconds, int seed)
	{
		// One frame per 0.02 s, rounded up; because the seed is reset before each frame, any
		// frame's first Random call returns the same value.
		for (int i = 0; i < Mathf.CeilToInt(seconds / 0.02f); i++) { Random.InitState(seed); EngineLoop.RunFrames(1); }
	}

	static int SeedFor(Func<float, bool> roll)
	{
		// Tries seeds 0, 1, 2 and so on, and returns the first whose first Random.Range(0, 1)
		// passes roll; it never returns if no seed does, so each condition is given a band such as
		// 0.05 wide.
		for (int s = 0; ; s++) { Random.InitState(s); if (roll(Random.Range(0f, 1f))) return s; }
	}

	static bool Overlay(int face) { return GameObject.Find(overlays[face]).GetComponent<Image>().enabled; }

	/// <summary>
	/// Every Text under ChatPanel in hierarchy order, which the tests read as the order the
	/// messages arrived.
	/// </summary>
	static Text[] ChatLines() { return GameObject.Find("ChatPanel").GetComponentsInChildren<Text>(); }

	// --- drowning and afflictions ---

	[Fact]
	public void DrowningHurtsAndTheWaterAfflictsUntilCured()
	{
		GameObject player = Host(PlayerPrefab());
		GameObject other = Remote(Vector3.zero);
		DrownBehavior drown = player.GetComponentInChildren<DrownBehavior>();
		MouthBehavior mouth = player.GetComponentInChildren<MouthBehavior>();
		HealthController health = player.GetComponent<HealthController>();
		HealthImageBehavior heart = Object.FindObjectOfType<HealthImageBehavior>();
		// The Arctic water is expected to give hypothermia, face 1.
		GameObject water = Water(AIDirectorBehavior.WaterType.Arctic);
		// A seed whose first roll is at most 0.1, so the affliction roll during drowning succeeds.
		int seed = SeedFor(r => r <= 0.1f);

		// Half a second in, breath is still held: health stays 10 while the heart already shows
		// sprite 2.
		RunSeeded(0.5f, seed);
		Assert.Same(heart.mySprites[2], heart.myRenderer.sprite);
		Assert.Equal(10, health.playerHealth);
		RunSeeded(1.1f, seed); // breath 1 s, then drowning 0.5 s: one hit
		Assert.Equal(9, health.playerHealth);
		Assert.Equal(10, other.GetComponent<HealthController>().playerHealth); // another's player drowns on its own machine
		Assert.Same(heart.mySprites[4], heart.myRenderer.sprite);
		Assert.True(drown.drownSound.isPlaying);
		Assert.True(drown.hypothermia);
		Assert.Equal("Afflicted: Hypothermia", mouth.afflictedUI.GetComponent<Text>().text);
		Assert.True(mouth.afflictedUI.GetComponent<Animator>().GetBool("Enable"));
		Assert.True(mouth.afflictedHeart.GetComponent<Image>().enabled);
		Assert.True(Overlay(1));
		Assert.True(drown.afflictionFaces[1].activeSelf);
		Assert.True(drown.afflictionSound.isPlaying);
		Assert.True(player.GetComponent<MoveCharacter>().speedMultiplier < 1f);

		// Moving the water 100 units away frees the head; 1.2 s later the heart is back to sprite
		// 0 and health stays at 9.
		water.transform.position = new Vector3(100f, 0f);
		Run(1.2f);
		Assert.Same(heart.mySprites[0], heart.myRenderer.sprite);
		Assert.Equal(9, health.playerHealth);

		// Re-seeding makes Curse draw from the same sequence every run.
		Random.InitState(seed);
		drown.Curse();
		drown.CureAllAfflictions(true); // what a town's doctor does: heals to the max the curse's cure gives back
		Assert.False(drown.hypothermia);
		Assert.False(Overlay(1));
		Assert.False(drown.afflictionFaces[1].activeSelf);
		Assert.Equal(10, health.playerHealth);
		Assert.Equal(1f, player.GetComponent<MoveCharacter>().speedMultiplier);
	}

	// Each water's affliction at the edge of its chance: a roll just above it fails, one just under it afflicts. Jellyfish water does not drown.
	[Theory]
	[InlineData(1, 0.1f, 0, "Afflicted: Sea Sickness")]
	[InlineData(3, 0.1f, 2, "Afflicted: Curse")]
	[InlineData(5, 0.4f, 3, "Afflicted: Barnacle Infection")]
	[InlineData(6, 0.2f, 8, "Afflicted: Heat Stroke")]
	[InlineData(7, 0.1f, 6, "Afflicted: Golden Gift")]
	[InlineData(8, 0.5f, 5, "Afflicted: Oil Drenched")]
	[InlineData(9, 0.3f, 7, "Afflicted: Ancient Flu")]
	[InlineData(10, 0.5f, 9, "Afflicted: Madness")]
	public void EachWaterRollsItsAfflictionWithinItsChance(int waterType, float chance, int face, string text)
	{
		GameObject player = Host(PlayerPrefab());
		DrownBehavior drown = player.GetComponentInChildren<DrownBehavior>();
		Water(waterType);
		// First 1.6 s with a roll just above the chance, e.g. 0.41 to 0.45 for water 5 at 0.4:
		// drowning lands but the roll fails.
		RunSeeded(1.6f, SeedFor(r => r > chance && r < chance + 0.05f));
		// One drowning hit takes health to 9, except in Jellyfish water where it stays 10.
		Assert.Equal(waterType == AIDirectorBehavior.WaterType.Jellyfish ? 10 : 9, player.GetComponent<HealthController>().playerHealth);
		Assert.False(drown.afflictionFaces[face].activeSelf);
		Assert.False(Overlay(face));
		// Then 0.5 s more, long enough for another tick, with a roll in (chance - 0.05, chance],
		// which must afflict.
		RunSeeded(0.5f, SeedFor(r => r <= chance && r > chance - 0.05f));
		Assert.True(drown.afflictionFaces[face].activeSelf);
		Assert.True(Overlay(face));
		Assert.Equal(text, drown.mouthScript.afflictedUI.GetComponent<Text>().text);
	}

	// A cure gives back the max health afflictions took, stops their repeating harm, and heals only when asked.
	[Fact]
	public void CuringGivesBackWhatAfflictionsTookAndStopsTheirHarm()
	{
		GameObject player = Host(PlayerPrefab());
		DrownBehavior drown = player.GetComponentInChildren<DrownBehavior>();
		HealthController health = player.GetComponent<HealthController>();
		// Set beforehand so the check at the end shows the cure clearing it.
		GameControllerBehavior.canEarnDiseaseCheevo = true;
		drown.BloodSickness();
		drown.SeaSick(false);
		drown.AncientSick(false);
		// Together the three afflictions take 3 from max health: 10 becomes 7.
		Assert.Equal(7, health.maxHealth);
		Assert.True(Overlay(0) && Overlay(4) && Overlay(7));
		// Lets their repeating harm start before the cure.
		Run(0.1f);
		// With false, max health comes back but current health is not refilled, so the value read
		// next must hold from then on.
		drown.CureAllAfflictions(false);
		int left = health.playerHealth;
		Assert.True(left < 10);
		// 21 s with health unchanged shows the repeating harm has stopped.
		Run(21f);
		Assert.Equal(left, health.playerHealth);
		Assert.Equal(10, health.maxHealth);
		Assert.False(Overlay(0) || Overlay(4) || Overlay(7));
		Assert.All(drown.afflictionFaces, f => Assert.False(f.activeSelf));
		Assert.False(GameControllerBehavior.canEarnDiseaseCheevo);
	}

	// --- command wheel ---

	static CommandWheelBehavior Wheel(CommandWheelBehavior.CommandWheelMessages lines)
	{
		// Each button's onClick is wired to a wheel method, so Click runs exactly what a press
		// would; Engine and Back sit under the power-up sub-wheel and are reached as
		// PowerUpWheel/<name>.
		GameObject w = Scenes.Obj("CommandWheel");
		CommandWheelBehavior wheel = w.AddComponent<CommandWheelBehavior>();
		wheel.commandWheelMessages = lines;
		wheel.myPowerUpWheel = Scenes.Obj("PowerUpWheel", w);
		wheel.myPowerDownWheel = Scenes.Obj("PowerDownWheel", w);
		Scenes.Obj("HealButton", w).AddComponent<Button>().onClick.AddListener(wheel.HealButton);
		Scenes.Obj("FloodButton", w).AddComponent<Button>().onClick.AddListener(wheel.FloodButton);
		Scenes.Obj("PowerUpButton", w).AddComponent<Button>().onClick.AddListener(wheel.PowerUpButton);
		Scenes.Obj("EngineButton", wheel.myPowerUpWheel).AddComponent<Button>().onClick.AddListener(wheel.EnginePowerUpButton);
		Scenes.Obj("BackButton", wheel.myPowerUpWheel).AddComponent<Button>().onClick.AddListener(wheel.ExitSubMenu);
		Scenes.Activate();
		// Two frames let the wheel start; the command test expects the sub-wheel to be inactive
		// right after.
		Run(0.04f);
		return wheel;
	}

	/// <summary>
	/// Finds the button by its path below the wheel and invokes onClick directly, without input.
	/// </summary>
	static void Click(CommandWheelBehavior wheel, string path) { wheel.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

	[Fact]
	public void CommandWheelSaysALineInChatAndOrdersTheBots()
	{
		GameObject player = Host(PlayerPrefab());
		// A bot whose currentTask shows the order each button sends.
		NPC_Module_AI bot = new GameObject("Bot").AddComponent<NPC_Module_AI>();
		List<string> engineLines = new List<string> { "More engines!", "Engines up!", "Go faster!" };
		CommandWheelBehavior wheel = Wheel(new CommandWheelBehavior.CommandWheelMessages { needHeal = new List<string> { "Heal me!" }, powerUpEngine = engineLines });
		Assert.False(wheel.myPowerUpWheel.activeSelf);

		Click(wheel, "HealButton");
		// With no name set, the sender's name is expected to equal Environment.UserName.
		Assert.Equal(Environment.UserName, player.GetComponent<PlayerStats>().player_name); // a blank name comes from Steam
		Assert.Equal(Environment.UserName + ": Heal me!", ChatLines()[0].text);
		Assert.Equal(CommandWheelBehavior.Commands.Heal, bot.currentTask);
		// After a command the whole wheel closes; the test reactivates it before the next click.
		Assert.False(wheel.gameObject.activeSelf);

		wheel.gameObject.SetActive(true);
		Click(wheel, "PowerUpButton");
		Assert.True(wheel.myPowerUpWheel.activeSelf);
		Click(wheel, "PowerUpWheel/BackButton");
		Assert.False(wheel.myPowerUpWheel.activeSelf);
		Click(wheel, "PowerUpButton");
		// Seed 3 twice: first to learn which engine line Random.Range would pick, then again so
		// the click draws that same index.
		Random.InitState(3);
		string expected = engineLines[Random.Range(0, engineLines.Count)];
		Random.InitState(3);
		Click(wheel, "PowerUpWheel/EngineButton");
		Assert.Equal(Environment.UserName + ": " + expected, ChatLines()[1].text);
		Assert.Equal(CommandWheelBehavior.Commands.MoreEngines, bot.currentTask);
		Assert.False(wheel.gameObject.activeSelf);
		wheel.gameObject.SetActive(true);
		// Reopening after a choice shows the sub-wheel closed again.
		Assert.False(wheel.myPowerUpWheel.activeSelf);
	}

	// An empty list says nothing but still orders the bots; a named player speaks under its name.
	[Fact]
	public void CommandWheelWithNoLineStillOrdersAndANameIsKept()
	{
		GameObject player = Host(PlayerPrefab());
		NPC_Module_AI bot = new GameObject("Bot").AddComponent<NPC_Module_AI>();
		// fixBreaks is empty while FloodButton orders Repair: no chat line appears, yet the bot's
		// task still changes.
		CommandWheelBehavior wheel = Wheel(new CommandWheelBehavior.CommandWheelMessages { needHeal = new List<string> { "Heal me!" }, fixBreaks = new List<string>() });
		player.GetComponent<PlayerStats>().player_name = "Ann";
		Click(wheel, "FloodButton");
		Assert.Empty(ChatLines());
		Assert.Equal(CommandWheelBehavior.Commands.Repair, bot.currentTask);
		wheel.gameObject.SetActive(true);
		Click(wheel, "HealButton");
		Assert.Equal("Ann: Heal me!", Assert.Single(ChatLines()).text);
	}

	// --- chat ---

	[Fact]
	public void ChatLinesReachTheChatInTheirSendersColours()
	{
		GameObject player = Host(PlayerPrefab());
		GameObject other = Remote(new Vector3(3f, 0f));
		Run(0.04f);
		// The host's line goes through the CallCmd wrapper, while the remote player's calls
		// CmdCreateMessage on its own component; the lines keep sending order.
		NetworkManagerBehavior.myPlayerNetworking.CallCmdCreateMessage("Ann: hi", (int)PlayerNetworking.ChatMessageType.PLAYER, player.GetInstanceID());
		other.GetComponent<PlayerNetworking>().CmdCreateMessage("Bob: hey", (int)PlayerNetworking.ChatMessageType.PLAYER, other.GetInstanceID());
		NetworkManagerBehavior.myPlayerNetworking.CallCmdCreateMessage("Ann: again", (int)PlayerNetworking.ChatMessageType.PLAYER, player.GetInstanceID());
		Text[] lines = ChatLines();
		Assert.Equal(new[] { "Ann: hi", "Bob: hey", "Ann: again" }, Array.ConvertAll(lines, l => l.text));
		// Colour follows the sender: both of the host's lines share one colour, and the remote
		// line has another.
		Assert.Equal(lines[0].color, lines[2].color);
		Assert.NotEqual(lines[0].color, lines[1].color);

		ChatIconBehavior icon = player.GetComponentInChildren<ChatIconBehavior>();
		// Flipping the player with scale x -1 is expected to flip the chat icon by the next frame,
		// and resetting the scale flips it back.
		player.transform.localScale = new Vector3(-1f, 1f, 1f);
		Run(0.02f);
		Assert.Equal(-1f, icon.transform.localScale.x);
		player.transform.localScale = Vector3.one;
		Run(0.02f);
		Assert.Equal(1f, icon.transform.localScale.x);
	}

	// A sender's own colour is its id's place in the list (negative ids too); when taken, the least-used, earliest first.
	[Fact]
	public void ChatColoursGoToTheLeastUsedWhenTaken()
	{
		Host(PlayerPrefab());
		// Six NPC lines from ids 1, 5, 9, 2, -7 and 5 are expected as green, red, blue, white,
		// red, red; the repeated id 5 gets red both times.
		foreach (int id in new[] { 1, 5, 9, 2, -7, 5 })
			NetworkManagerBehavior.myPlayerNetworking.CallRpcSetMessageParameters("line", (int)PlayerNetworking.ChatMessageType.NPC, id);
		Assert.Equal(new[] { Color.green, Color.red, Color.blue, Color.white, Color.red, Color.red }, Array.ConvertAll(ChatLines(), l => l.color));
	}

	// --- weapons ---

	[Fact]
	public void PliersRepairBreaksHurtEnemiesAndHealPlayersWithACooldown()
	{
		// The other player at (1, 0), the break at (1, 0.3) and the enemy at (1.2, -0.2) all lie
		// inside the pliers' reach from a player at the origin.
		GameObject player = Host(PlayerPrefab(hand => Pliers(hand, 100f)));
		GameObject other = Remote(new Vector3(1f, 0f));
		HealthController otherHealth = other.GetComponent<HealthController>();
		otherHealth.playerHealth = 5;
		GameObject breach = new GameObject("Break") { tag = "Break" };
		breach.transform.position = new Vector3(1f, 0.3f);
		breach.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
		breach.AddComponent<BreakBehavior>().health = 3;
		NetworkServer.Spawn(breach);
		GameObject tentacle = new GameObject("Tentacle");
		// The tentacle points at the break; the test expects both to be destroyed once the break's
		// health runs out.
		tentacle.AddComponent<InjectedObjectBehavior>().myBreak = breach.GetComponent<BreakBehavior>();
		NetworkServer.Spawn(tentacle);
		InteriorEnemyDamageController enemy = Enemy(new Vector3(1.2f, -0.2f));
		Run(0.04f);

		// First swing: break 3 to 2, enemy 10 to 9, the healed player 5 to 6.
		Swing();
		Assert.Equal(2, breach.GetComponent<BreakBehavior>().health); // a swing lands once: the repair
		Assert.Equal(9, enemy.health);
		Assert.Equal(6, otherHealth.playerHealth);
		Assert.True(player.GetComponentInChildren<PliersBehavior>().damageSound.isPlaying);
		Swing();
		Assert.Equal(1, breach.GetComponent<BreakBehavior>().health);
		Assert.Equal(8, enemy.health);
		Assert.Equal(6, otherHealth.playerHealth); // healing cools down
		// Charged: the enemy loses 2, the healed player gains 2, and the break's last point goes,
		// taking the tentacle with it.
		Swing(1.5f); // charged: 2.5 times
		Run(0.04f);
		Assert.True(breach == null);
		Assert.True(tentacle == null);
		Assert.Equal(6, enemy.health);
		Assert.Equal(8, otherHealth.playerHealth);
	}

	// A failed heal roll hurts the player twice over; the pot never touches players.
	[Fact]
	public void PliersHurtOnAFailedRollAndThePotSparesPlayers()
	{
		// The pliers and the pot share one hand, and healChance 0 makes every heal roll fail.
		GameObject player = Host(PlayerPrefab(hand => { Pliers(hand, 0f); Weapon<PotBehavior>(hand).sliceSound = hand.AddComponent<AudioSource>(); }));
		GameObject other = Remote(new Vector3(1f, 0f));
		InteriorEnemyDamageController enemy = Enemy(new Vector3(1.2f, 0f));
		Run(0.04f);
		Swing();
		// A failed roll takes the other player from 10 to 8.
		Assert.Equal(8, other.GetComponent<HealthController>().playerHealth);
		Assert.Equal(9, enemy.health); // one hit a swing, however many weapons reach it
		Assert.True(player.GetComponentInChildren<PotBehavior>().sliceSound.isPlaying);
	}

	static GameObject DynamitePrefab()
	{
		GameObject d = EngineLoop.Prefab("Dynamite");
		d.AddComponent<Rigidbody2D>();
		thrownDynamiteBehavior t = d.AddComponent<thrownDynamiteBehavior>();
		// Throw velocity is the aim direction scaled by throwSpeed: aiming at (10, 0) from the
		// origin gives (2, 0).
		t.throwSpeed = 2f;
		return d;
	}

	[Fact]
	public void DynamiteIsThrownAtTheAimAndReplayedForOtherPlayers()
	{
		GameObject dynamite = DynamitePrefab();
		Host(PlayerPrefab(hand => Weapon<DynamiteBehavior>(hand).dynamiteThrown = dynamite));
		GameObject other = Remote(new Vector3(4f, 3f));
		InteriorEnemyDamageController enemy = Enemy(new Vector3(4f, 0f));
		Run(0.04f);
		Input.mousePosition = new Vector3(10f, 0f);
		Swing();
		Swing(); // not ready again yet
		thrownDynamiteBehavior mine = Assert.Single(Object.FindObjectsOfType<thrownDynamiteBehavior>());
		Assert.Equal(new Vector2(2f, 0f), mine.GetComponent<Rigidbody2D>().velocity);

		// From (4, 3) toward (4, 0) the direction is (0, -1), so the velocity is (0, -2) and the
		// throw starts at x 4.
		other.GetComponent<PlayerNetworking>().CmdThrowDynamite(other, new Vector2(4f, 0f)); // that player's client throws
		thrownDynamiteBehavior theirs = Array.Find(Object.FindObjectsOfType<thrownDynamiteBehavior>(), t => t != mine);
		Assert.Equal(new Vector2(0f, -2f), theirs.GetComponent<Rigidbody2D>().velocity);
		Assert.Equal(4f, theirs.transform.position.x);

		// By 2.1 s both have landed by the enemy at (4, 0), and its health goes 10 to 5: one
		// blast's worth.
		Run(2.1f);
		Assert.Equal(5, enemy.health); // both land by it: only the thrower's copy hurts
		Assert.Empty(Object.FindObjectsOfType<thrownDynamiteBehavior>());
	}

	[Theory, InlineData(false, 5), InlineData(true, 10)]
	public void DynamiteSparesPlayersOnlyWhenSafe(bool safe, int healthLeft)
	{
		GameObject dynamite = DynamitePrefab();
		GameObject player = Host(PlayerPrefab(hand => Weapon<DynamiteBehavior>(hand).dynamiteThrown = dynamite));
		// Options are created after Host: with safeDynamite false the thrower goes from 10 to 5,
		// and with it true stays at 10.
		new GameObject("GameSessionOptions").AddComponent<GameSessionOptions>().safeDynamite = safe;
		Input.mousePosition = Vector3.zero; // at one's feet
		Swing();
		Run(2.1f);
		Assert.Equal(healthLeft, player.GetComponent<HealthController>().playerHealth);
	}

	static eldritchStaffProjectileBehavior Projectile(string id)
	{
		GameObject g = new GameObject("StaffProjectile") { tag = "EldritchStaffProjectile" };
		eldritchStaffProjectileBehavior p = g.AddComponent<eldritchStaffProjectileBehavior>();
		p.velocity = 0.05f;
		p.targetRadius = 3f;
		// Moves up at 0.05, carries damage 2, and looks for targets within 3; it is registered
		// under the string id that GetStaffProjectileWithId uses.
		p.Initialize(Vector3.up, 2, NetworkManagerBehavior.myPlayerID, id);
		return p;
	}

	// It homes on the nearest networked enemy (the target shared by id), hits once and is gone; alone, it dies after its lifetime.
	[Fact]
	public void StaffProjectileHomesOnTheNearestNetworkedEnemy()
	{
		Host(PlayerPrefab());
		// At -0.6 it is nearer than either spawned enemy, but it is never networked, and the
		// projectile ignores it.
		GameObject plain = new GameObject("UnspawnedEnemy") { tag = "InteriorEnemy" };
		plain.AddComponent<CircleCollider2D>().radius = 0.01f;
		plain.transform.position = new Vector3(-0.6f, 0f);
		InteriorEnemyDamageController far = Enemy(new Vector3(2.5f, 0f));
		InteriorEnemyDamageController near = Enemy(new Vector3(1.5f, 0f));
		eldritchStaffProjectileBehavior p = Projectile("one");
		Run(0.04f);
		Assert.Same(p, eldritchStaffProjectileBehavior.GetStaffProjectileWithId("one"));
		Run(2f);
		Assert.True(p == null);
		// The enemy at 1.5 takes 2, and the one at 2.5 is untouched.
		Assert.Equal(8, near.health);
		Assert.Equal(10, far.health);

		eldritchStaffProjectileBehavior lone = Projectile("two");
		// Fifty units left, nothing is within reach, so it is still there at 2.9 s and gone by 3.1
		// s.
		lone.transform.position = new Vector3(-50f, 0f);
		Run(2.9f);
		Assert.False(lone == null);
		Run(0.2f);
		Assert.True(lone == null);
	}

	// --- pickups ---

	[Fact]
	public void DamageElixirRaisesThePickersDamageAndVanishes()
	{
		GameObject player = Host(PlayerPrefab());
		DamageElixirBehavior elixir = Pickup<DamageElixirBehavior>(new Vector3(3f, 0f));
		elixir.damageBoostAmount = 2;
		Run(0.04f);
		// The player is moved onto the pickup only after it has spawned, so the pickup happens on
		// the next frames.
		player.transform.position = new Vector3(3f, 0f);
		Run(0.04f);
		Assert.True(elixir == null);
		// The boost amount of 2 is added globally and counted as one potion, and the boost text
		// animates.
		Assert.Equal(2, GlobalStats.damageBooster);
		Assert.Equal(1, GameControllerBehavior.xpHandler.numPotions);
		GameObject text = GameObject.Find("BoostText");
		Assert.Equal("Damage Up!", text.GetComponent<Text>().text);
		Assert.True(text.GetComponent<Animator>().GetBool("Enable"));
	}

	[Theory, InlineData(true), InlineData(false)]
	public void UpgradePickupsShowTheirTextAndSetTheSubsFlag(bool emp)
	{
		GameObject player = Host(PlayerPrefab());
		Vector3 at = new Vector3(3f, 0f);
		UpgradePickupBehavior upgrade;
		// Each case sets its own text, so the assertion tells which pickup ran.
		if (emp) { EMPRechargeUpgradeBehavior e = Pickup<EMPRechargeUpgradeBehavior>(at); e.upgradeTextString = "EMP Recharge!"; upgrade = e; }
		else { DuplicatorModPickupBehavior d = Pickup<DuplicatorModPickupBehavior>(at); d.upgradeTextString = "Duplicator!"; upgrade = d; }
		Run(0.04f);
		// Neither flag is set before the player touches the pickup.
		Assert.False(GameControllerBehavior.subStats.EMPRechargeUpgrade || GameControllerBehavior.subStats.duplicatorMod);
		player.transform.position = at;
		Run(0.04f);
		GameObject text = GameObject.Find("UpgradeText");
		Assert.Equal(emp ? "EMP Recharge!" : "Duplicator!", text.GetComponent<Text>().text);
		Assert.True(text.GetComponent<Animator>().GetBool("Enable"));
		Assert.False(upgrade.GetComponent<SpriteRenderer>().enabled);
		Assert.False(upgrade.GetComponent<BoxCollider2D>().enabled);
		Assert.True(emp ? GameControllerBehavior.subStats.EMPRechargeUpgrade : GameControllerBehavior.subStats.duplicatorMod);
	}

	// --- crouch check ---

	[Fact]
	public void CrouchCheckSeesOnlyCollidersOfItsLayersWithinItsRadius()
	{
		// The ceiling's default 1x1 box spans y 0.5 to 1.5 on layer 10; the floor sits at y -1 on
		// the default layer.
		GameObject ceiling = new GameObject("Ceiling") { layer = 10 };
		ceiling.transform.position = new Vector3(0f, 1f);
		ceiling.AddComponent<BoxCollider2D>();
		GameObject floor = new GameObject("Floor");
		floor.transform.position = new Vector3(0f, -1f);
		floor.AddComponent<BoxCollider2D>();
		CrouchCheckBehavior check = new GameObject("CrouchCheck").AddComponent<CrouchCheckBehavior>();
		check.collisionLayer = 1 << 10;
		// At 0.45 the check is blocked by the ceiling edge 0.05 away, at 0.3 it is not, so its
		// radius lies between 0.05 and 0.2; at -0.45 the floor is just as near but outside the
		// mask.
		foreach (var (y, blocked) in new[] { (0.45f, true), (0.3f, false), (-0.45f, false) })
		{
			check.transform.position = new Vector3(0f, y);
			Run(0.02f);
			Assert.Equal(blocked, check.inCollision);
		}
	}
}
