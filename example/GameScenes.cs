/*
 * Builds one game scene in code, either for the levels or for the retro room: two cameras, the
 * background, a GameManager, both wheels, counters, powerup buttons, tutorial parts, level-end and
 * dialog panels, and inactive prefabs. The GameManager is the hub: the wheels, counters, tutorial,
 * tally and customer manager are assigned to its fields, and most buttons send it messages. The
 * retro flag swaps the background and customer sprites, adds the retro room, trims the tally and
 * drops two end buttons. Build.Fill runs last, so it only adds placeholders for GameManager and
 * TutorialManager fields left empty here.
 */
using System;
using System.Globalization;
using UnityEngine;

// Builders of the game scenes: "GameScreen" (the levels and the game tutorial) and "RetroGameScreen"
// (the retro room). 2D screen: x -4.8..4.8, y -3.2..3.2. Customers' phantoms walk in cam3D's world,
// placed far to the right (x 100) so they stay off the 2D screen.
// Wheels (touch OBJECT DX DY): ColorWheel at (-3.7,-2.1), 4 slices, slice n = line n-1:
// 1 (0.5 0.5), 2 (-0.5 0.5), 3 (-0.5 -0.5), 4 (0.5 -0.5). ItemWheel at (3.7,-2.1), 5 slices:
// 1 Soda (0.5 0.4), 2 Game (0 0.7), 3 Video (-0.7 0), 4 Popcorn (0 -0.7), 5 CDB (0.5 -0.4); PBB at its hub.
public static class GameScenes
{
	/// <summary>
	/// Both scene names share one builder, and only the retro flag differs.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("GameScreen", () => Game(false));
		Engine.RegisterScene("RetroGameScreen", () => Game(true));
	}

	/// <summary>
	/// Row i of ItemAt is the wheel-relative spot of Items[i], and row i of ColorAt is the spot of
	/// "Line i+1". The lengths 5 and 4 must match the loop bounds and array sizes in Game.
	/// </summary>
	static readonly string[] Items = { "Soda", "Game", "Video", "Popcorn", "CDB" };
	static readonly float[,] ItemAt = { { 0.5f, 0.4f }, { 0, 0.7f }, { -0.7f, 0 }, { 0, -0.7f }, { 0.5f, -0.4f } };
	static readonly float[,] ColorAt = { { 0.5f, 0.5f }, { -0.5f, 0.5f }, { -0.5f, -0.5f }, { 0.5f, -0.5f } };

	/// <summary>
	/// Shorthand that forwards to Build.Obj.
	/// </summary>
	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0) { return Build.Obj(name, parent, x, y); }

	static GameObject Btn(string name, Transform parent, Component target, string message, float x = 0, float y = 0, string sprite = null)
	{
		// Build.Button leaves the button at the parent's origin, so the position is applied on the
		// next line.
		tk2dButton b = Build.Button(name, parent, target.gameObject, message);
		b.transform.localPosition = new Vector3(x, y, 0);
		// The optional sprite goes on the button's own object, so show lists the button and its
		// picture under one name.
		if (sprite != null) Build.Add<tk2dSprite>(b.gameObject).spriteName = sprite;
		// The GameObject is returned so callers can pass it to Build.Off or store it in a field.
		return b.gameObject;
	}

	// An inactive panel with a message.
	static GameObject Panel(string name, Transform parent, string text)
	{
		GameObject p = Build.Off(Obj(name, parent));
		// A null text gives an empty panel that the caller fills, as the confirm dialog does with
		// its Question text.
		if (text != null) Build.Text("Message", p.transform, text, 0, 0.8f);
		return p;
	}

	static void Game(bool retro)
	{
		Camera cam2D = Build.Cam();
		// cam3D is centred at x 100, the world the phantoms and throw spawns are placed in.
		Camera cam3D = Build.Cam("Camera 3D", 100);
		Build.Sprite("Background", null, retro ? "Retro-BG" : "Game-BG");
		GameManager gm = Build.Comp<GameManager>("GameManager");
		gm.cam2D = cam2D;
		gm.cam3D = cam3D;
		gm.clerkDisplay = Build.Sprite("Clerk", null, "", -4, 0.3f);
		gm.bossDisplay = Build.Sprite("Rival Clerk", null, "", -4, -0.9f);
		// The rival clerk's sprite exists from the start but stays hidden.
		Build.Off(gm.bossDisplay.gameObject);
		if (retro)
		{
			// The retro room's glow, shadow and girl sprites are children at the top right of the
			// screen, with the shadow 0.5 below the others.
			RetroAnimator ra = Build.Comp<RetroAnimator>("Retro Room", null, 3.9f, 1.6f);
			ra.glowSprite = Build.Sprite("Glow", ra.transform, "Retro-Glow");
			ra.shadowSprite = Build.Sprite("Girl Shadow", ra.transform, "Retro-Girl-Shadow", 0, -0.5f);
			ra.girlSprite = Build.Sprite("Girl", ra.transform, "Retro-Girl");
		}

		// Customers, thrown items, pickups and score numbers (the 2D layers sit at the origin).
		CustomerManager cm = Build.Comp<CustomerManager>("Customers");
		// The manager and the customer manager hold each other.
		cm.gameManager = gm;
		gm.customerManager = cm;
		// These four layers are empty parents at the origin.
		gm.throwablePhantomLayer = Obj("Throwable Phantoms", null);
		gm.throwableSpriteLayer = Obj("Throwables", null);
		gm.pickupSpriteLayer = Obj("Pickups", null);
		gm.scoreSpriteLayer = Obj("Scores", null);
		// Throws start at the counter, in cam3D's world (viewport x 0.15).
		gm.throwableSource = Obj("Throw Spawn", null, 100 - 0.7f * 4.8f, 0.3f).transform;
		// The spawn x is 100 − 0.7 × 4.8 = 96.64: cam3D is centred at 100 with half-width 4.8, so
		// viewport 0.15 is 100 + (0.15 − 0.5) × 9.6. The rival's spawn uses the same x, at the
		// rival clerk's height -0.9.
		gm.bossThrowableSource = Obj("Rival Throw Spawn", null, 100 - 0.7f * 4.8f, -0.9f).transform;

		// The wheels.
		ColorPieSelector cw = Build.Comp<ColorPieSelector>("ColorWheel", null, -3.7f, -2.1f);
		// The wheel's own picture sits on the same object as the ColorPieSelector.
		Build.Add<tk2dSprite>(cw.gameObject).spriteName = "ColorWheel";
		cw.cam = cam2D;
		cw.customerManager = cm;
		gm.colorWheel = cw;
		cw.selectedSprites = new GameObject[4];
		for (int i = 0; i < 4; i++)
			cw.selectedSprites[i] = Build.Sprite("Current Line", cw.transform, "Line " + (i + 1), ColorAt[i, 0], ColorAt[i, 1]).gameObject;
		ItemPieSelector iw = Build.Comp<ItemPieSelector>("ItemWheel", null, 3.7f, -2.1f);
		iw.cam = cam2D;
		// Five slices, one for each entry of Items.
		iw.numSlices = 5;
		iw.innerRadius = 0.35f;
		iw.gameManager = gm;
		gm.itemWheel = iw;
		iw.selectedSprites = new GameObject[5];
		iw.iconSprites = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// Each slice gets two sprites at the same offset: an unnamed highlight "Button n" and
			// an icon "Slice n" showing the item. For example, i = 2 gives "Button 3" and "Slice
			// 3" with Video at (-0.7, 0).
			iw.selectedSprites[i] = Build.Sprite("Button " + (i + 1), iw.transform, "", ItemAt[i, 0], ItemAt[i, 1]).gameObject;
			iw.iconSprites[i] = Build.Sprite("Slice " + (i + 1), iw.transform, Items[i], ItemAt[i, 0], ItemAt[i, 1]).gameObject;
		}
		iw.pbbButton = Build.Sprite("PBB Background", iw.transform, "");
		iw.pbbIcon = Build.Sprite("PBB Icon", iw.transform, "");
		// The PBB parts sit at the wheel's hub, local (0, 0), and the button sends UsePBBlaster to
		// the GameManager.
		iw.pbbCollider = Btn("PBB", iw.transform, gm, "UsePBBlaster");
		iw.pbbCooldownCounter = Build.Text("PBB Cooldown", iw.transform, "");

		// Counters on top, powerups at the bottom, pause at the top left.
		GameCounterManager gc = Build.Comp<GameCounterManager>("Counters", null, 0, 2.8f);
		gm.gameCounters = gc;
		gc.lifeIcons = new GameObject[3];
		// The three life icons sit at x -3.2, -2.7 and -2.2 in the counter bar.
		for (int i = 0; i < 3; i++) gc.lifeIcons[i] = Build.Sprite("Life " + (i + 1), gc.transform, "Life", -3.2f + 0.5f * i).gameObject;
		gc.servedText = Build.Text("Served", gc.transform, "", -0.5f);
		gc.rivalText = Build.Text("Rival", gc.transform, "", 1);
		gc.timeText = Build.Text("Time", gc.transform, "", 2.5f);
		gc.cookieText = Build.Text("Cookies", gc.transform, "", 1);
		// The slowpoke indicator is at the bar's right end, x 4.
		gc.slowpokeIndicator = Build.Sprite("Slowpoke On", gc.transform, "Slowpoke-Active", 4).gameObject;
		Transform pw = Obj("Powerups", null, 0, -2.8f).transform;
		// The four powerup buttons sit 1 apart, x -1.5 to 1.5, in the row at y -2.8, and each
		// calls its own GameManager method.
		Btn("Speedy", pw, gm, "UseSpeedy", -1.5f, 0, "Speedy");
		Btn("Halfoff", pw, gm, "UseHalfOff", -0.5f, 0, "Half-Off");
		Btn("Slowpoke", pw, gm, "UseSlowpoke", 0.5f, 0, "Slow-Poke");
		Btn("Takeabreak", pw, gm, "UseTakeabreak", 1.5f, 0, "Take-Break");
		// Pause sits at the root, at the screen's top left corner.
		Btn("Pause", null, gm, "PauseGame", -4.4f, 2.8f, "Button-Pause");

		// The modal backdrop is a hidden sprite that is shared with the tutorial manager.
		Modalizer modal = gm.modalizer = Build.Add<Modalizer>(Build.Sprite("Modalizer", null, "Modal-BG").gameObject);
		Build.Off(modal.gameObject);

		// Tutorials.
		TutorialManager tm = Build.Comp<TutorialManager>("Tutorial");
		Transform tt = tm.transform;
		// The game manager and the customer manager share one TutorialManager.
		gm.tutorialManager = cm.tutorialManager = tm;
		tm.gameManager = gm;
		tm.modalizer = modal;
		tm.colorWheel = cw;
		tm.itemWheel = iw;
		// The tutorial's customer counter is the served text from the counter bar.
		tm.customerCounter = gc.servedText.gameObject;
		tm.largeClerk = Build.Off(Build.Sprite("Large Clerk", tt, "Clerk-Large", -3, 0).gameObject);
		tm.duplicateClerk = Build.Off(Build.Sprite("Clerk Helper", tt, "Clerk-Small", -3, 0).gameObject);
		tm.speechBubble = Build.Off(Build.Sprite("Speech Bubble", tt, "Speech-Bubble").gameObject);
		tm.speechBubbleText = Build.Text("Speech", tm.speechBubble.transform, "");
		// These empty objects only mark spots that the tutorial reads positions from: the speech
		// bubble's two places and the arrow targets near each part of the screen.
		tm.speechBubbleGamePos = Obj("Speech Game Pos", tt, 0, 1.2f).transform;
		tm.speechBubbleLargeClerkPos = Obj("Speech Clerk Pos", tt, 1, 0.5f).transform;
		tm.colorWheelArrowPos = Obj("Color Arrow Pos", tt, -2.4f, -2.1f).transform;
		tm.thoughtBubbleArrowPos = Obj("Bubble Arrow Pos", tt, 3.4f, 1).transform;
		tm.livesArrowPos = Obj("Lives Arrow Pos", tt, -2.4f, 2.8f).transform;
		tm.powerupsArrowPos = Obj("Powerups Arrow Pos", tt, 0, -2.1f).transform;
		tm.pbbArrowPos = Obj("PBB Arrow Pos", tt, 2.9f, -2.1f).transform;
		tm.pauseArrowPos = Obj("Pause Arrow Pos", tt, -4.4f, 2.1f).transform;
		// Each arrow is a hidden sprite carrying a TutorialArrow.
		tm.arrow1 = Build.Add<TutorialArrow>(Build.Off(Build.Sprite("Arrow 1", tt, "Tutorial-Arrow").gameObject));
		tm.arrow2 = Build.Add<TutorialArrow>(Build.Off(Build.Sprite("Arrow 2", tt, "Tutorial-Arrow").gameObject));
		// The colour-wheel hint is itself a button that advances the tutorial; the item-wheel hint
		// is a plain sprite, and a separate button above it advances.
		tm.colorWheelTut = Build.Off(Btn("ColorTut", tt, tm, "nextTutorialStep", -4.2f, -2.6f, "ColorWheel-Tut"));
		tm.itemWheelTut = Build.Off(Build.Sprite("ItemWheel Hint", tt, "ItemWheel-Tut", 3.7f, -2.1f).gameObject);
		tm.itemWheelButton = Build.Off(Btn("ItemTut", tt, tm, "nextTutorialStep", 3.7f, -1.4f, "ItemWheel-Tut-Game"));
		// Each panel's message is its label plus the Item.Descs description at the index paired
		// with that label here.
		tm.speedyTut = Panel("Speedy Tut", tt, "Speedy: " + Item.Descs[1].description);
		tm.halfoffTut = Panel("Halfoff Tut", tt, "Half-off: " + Item.Descs[2].description);
		tm.slowpokeTut = Panel("Slowpoke Tut", tt, "Slowpoke: " + Item.Descs[3].description);
		tm.takeabreakTut = Panel("Takeabreak Tut", tt, "Take a Break: " + Item.Descs[4].description);
		tm.pbbTut = Panel("PBB Tut", tt, "PB Blaster: " + Item.Descs[0].description);
		// The teaser line is a child of the PBB panel, so it shows and hides with it.
		tm.pbbTeaserText = Build.Text("Teaser", tm.pbbTut.transform, "Your first blast is free! Buy it to keep it.", 0, 0.2f).gameObject;
		tm.coinTut = Panel("Coin Tut", tt, "Tap the coins to collect them, then spend them in the store!");
		// A full-panel Continue button at (0, -1.2) also advances the tutorial.
		tm.screenTapper = Build.Off(Btn("Continue", tt, tm, "nextTutorialStep", 0, -1.2f));

		// Level announcement, Memory Match countdown, doors.
		LevelText lt = gm.levelText = Build.Comp<LevelText>("Level Text");
		// The level label is 0.4 above centre and the mode label 0.4 below.
		lt.levelLabel = Build.Text("Level", lt.transform, "", 0, 0.4f);
		lt.modeLabel = Build.Text("Mode", lt.transform, "", 0, -0.4f);
		MemoryMatchText mm = gm.memoryMatchText = Build.Comp<MemoryMatchText>("Memory Match Text");
		mm.text = Build.Text("Memorize", mm.transform, "");
		// The shadow is a child of the text, so hiding the text also hides the shadow.
		mm.shadow = Build.Text("Shadow", mm.text.transform, "");
		Build.Off(mm.text.gameObject);
		LevelEndDoors doors = gm.levelEndDoors = Build.Comp<LevelEndDoors>("Doors");
		// The doors sit 2.4 either side of centre, with a black sprite over the middle.
		doors.leftDoor = Build.Sprite("Left Door", doors.transform, "Door-Left", -2.4f).transform;
		doors.rightDoor = Build.Sprite("Right Door", doors.transform, "Door-Right", 2.4f).transform;
		doors.blackout = Build.Sprite("Blackout", doors.transform, "Black");

		// Level-end tally.
		LevelEndTallies tally = gm.levelEndTallies = Build.Comp<LevelEndTallies>("Tally");
		Transform lt2 = tally.transform;
		// The retro room's tally has no stars, customers or time: its first star and particle are null.
		tally.stars = new tk2dSprite[retro ? 1 : 3];
		// In retro mode, both arrays have one slot and no entries are filled.
		tally.particles = new ParticleSystem[retro ? 1 : 3];
		// Outside retro mode, three stars sit at x -1, 0 and 1 (i − 1), with sparkles 0.3 above
		// each; the retro loop runs zero times.
		for (int i = 0; i < (retro ? 0 : 3); i++)
		{
			tally.stars[i] = Build.Sprite("Star " + (i + 1), lt2, "Star-Empty", i - 1, 1.2f);
			tally.particles[i] = Build.Add<ParticleSystem>(Obj("Star Sparkles " + (i + 1), lt2, i - 1, 1.5f));
		}
		tally.scoreCounter = Build.Text("Score", lt2, "0", 0, 0.5f);
		// In retro mode, customerCounter and timeCounter stay unset, because Fill never runs on
		// the tally.
		if (!retro)
		{
			tally.customerCounter = Build.Text("Customers Served", lt2, "", -1, 0);
			tally.timeCounter = Build.Text("Time Taken", lt2, "", 1, 0);
		}
		tally.highScoreAlert = Build.Sprite("High Score", lt2, "High-Score", 2, 0.5f).gameObject;
		tally.fbButton = Btn("Share", lt2, tally, "ShareScore", 2, -0.5f, "Button-Share");
		// The share error text sits where the share button is.
		tally.fbError = Build.Text("Share Error", lt2, "Couldn't share your score.", 2, -0.5f).gameObject;
		tally.buttons = Obj("Buttons", lt2, 0, -1.5f);
		Transform tb = tally.buttons.transform;
		// Retro ends only in game over, whose screen has its own Replay and Lobby.
		gm.levelEndNextLevelButton = Build.Off(Btn("Next", tb, gm, "NextLevel", 1.5f, 0, "Button-Next"));
		if (!retro)
		{
			Btn("Replay", tb, gm, "ReplayLevel", 0, 0, "Button-Replay");
			Btn("Lobby", tb, gm, "ToLobbyFromTally", -1.5f, 0, "Button-Lobby");
		}
		// The level-end PBB button is built hidden in both modes.
		gm.levelEndPBBButton = Build.Off(Btn("LevelEndPBB", tb, gm, "LevelEndBuyPBB", 3, 0, "Button-PBB"));
		tally.StarParticlePrefab = Build.Off(Obj("Star Particle", lt2));
		// The whole tally starts hidden.
		Build.Off(tally.gameObject);

		// Game over, pause, confirm and the buy dialogs.
		GameObject over = gm.gameOverScreen = Panel("Game Over", null, "Game Over");
		Btn("Replay", over.transform, gm, "ReplayLevel", 0, -1.5f, "Button-Replay");
		Btn("Lobby", over.transform, gm, "ToLobbyFromTally", -1.5f, -1.5f, "Button-Lobby");
		gm.gameOverPBBButton = Btn("GameOverPBB", over.transform, gm, "GameoverBuyPBB", 1.5f, -0.3f, "Button-PBB");
		// PBBGameOverIcon sits on the game over PBB button itself.
		Build.Add<PBBGameOverIcon>(gm.gameOverPBBButton);
		gm.gameOverStoreTease = Build.Text("Store Tease", over.transform, "Find more powerups in the store!", 1.5f, -0.3f).gameObject;
		GameObject ps = gm.pauseScreen = Panel("Pause Screen", null, "Paused");
		gm.pauseLevelNum = Build.Text("Paused Level", ps.transform, "", 0, 1.5f);
		gm.pauseRandomSeed = Build.Text("Seed", ps.transform, "", 0, -2.5f);
		Btn("Resume", ps.transform, gm, "ResumeGame", 0, 0, "Button-Resume");
		Btn("Restart", ps.transform, gm, "RestartLevelFromPause", 0, -0.8f, "Button-Restart");
		Btn("Quit", ps.transform, gm, "ToLobbyFromPause", 0, -1.6f, "Button-Quit");
		// The confirm dialog has no preset message; its Question text is set at run time.
		GameObject cd = gm.confirmDialog = Panel("Confirm", null, null);
		gm.confirmText = Build.Text("Question", cd.transform, "", 0, 0.8f);
		Btn("Yes", cd.transform, gm, "ConfirmOK", -1, -0.5f, "Button-Yes");
		Btn("No", cd.transform, gm, "ConfirmCancel", 1, -0.5f, "Button-No");
		// The PBB offer reads its entry by enum value rather than by a fixed index.
		Item pbb = Item.Descs[(int)Item.Type.PBBlaster];
		GameObject pd = gm.pbbIAPDialog = Panel("PBB Offer", null, pbb.name + ": " + pbb.description);
		// The "0.00" invariant format always gives two decimals with a point, so a price of 1
		// reads "$1.00" under any culture.
		gm.pbbIAPPrice = Build.Text("Price", pd.transform, "$" + pbb.iapPrice.ToString("0.00", CultureInfo.InvariantCulture), 0, 0);
		Btn("Buy", pd.transform, gm, "BuyPBB", -1, -1, "Button-Buy");
		Btn("Cancel", pd.transform, gm, "CancelPBB", 1, -1, "Button-Cancel");
		gm.pbbIAPFailure = Panel("PBB Failed", null, "Sorry, the purchase failed.");
		Btn("OK", gm.pbbIAPFailure.transform, gm, "ClosePBBFailure", 0, -1, "Button-OK");
		GameObject pu = gm.powerupDialog = Panel("Powerup Offer", null, "You're out of these. Buy one with coins?");
		gm.powerupDialogTitle = Build.Text("Powerup", pu.transform, "", 0, 1.5f);
		gm.powerupDialogPrice = Build.Text("Price", pu.transform, "", 0, 0);
		Btn("Buy", pu.transform, gm, "BuyPowerup", -1, -1, "Button-Buy");
		Btn("Cancel", pu.transform, gm, "CancelPowerup", 1, -1, "Button-Cancel");

		// Prefabs: parked under an inactive holder, so they don't run, while copies made at the root are active.
		Transform prefabs = Build.Off(Obj("Prefabs", null)).transform;
		// Each Customer copy carries a CustomerLabel, so show can tell customers apart.
		Customer cp = Build.Comp<Customer>("Customer", prefabs);
		Build.Add<CustomerLabel>(cp.gameObject);
		cp.sprite = Build.Sprite("Customer", cp.transform, retro ? "Retro-Customer" : "Customer");
		// The thought bubble hangs off the customer sprite, 1.2 above it and 0.3 to the right.
		ThoughtBubble bubble = cp.thoughtBubble = Build.Comp<ThoughtBubble>("Thought Bubble", cp.sprite.transform, 0.3f, 1.2f);
		bubble.gameManager = gm;
		bubble.background = Build.Comp<tk2dSlicedSprite>("Bubble", bubble.transform);
		bubble.stroke = Build.Comp<tk2dSlicedSprite>("Stroke", bubble.transform);
		bubble.icon = Build.Sprite("Wants", bubble.transform, "");
		cm.customerPrefab = cp.gameObject;
		gm.ThrowableSpritePrefab = Build.Sprite("Thrown", prefabs, "").gameObject;
		// A thrown item has two prefabs: a sprite for the 2D layers and a Throwable phantom for
		// cam3D's world.
		gm.ThrowablePhantomPrefab = Build.Comp<Throwable>("Throwable", prefabs).gameObject;
		Pickup pp = Build.Comp<Pickup>("Pickup Drop", prefabs);
		// The pickup's button is a child that sends OnClicked to the Pickup, and the pickup's
		// sprite is on that same child.
		GameObject pickButton = Btn("Pickup", pp.transform, pp, "OnClicked");
		pp.sprite = Build.Add<tk2dSprite>(pickButton);
		pp.sparkles = Build.Add<ParticleSystem>(Obj("Sparkles", pp.transform));
		gm.PickupPrefab = pp.gameObject;
		ScoreNumber sn = Build.Comp<ScoreNumber>("Score Number", prefabs);
		sn.text = Build.Text("Points", sn.transform, "");
		sn.shadow = Build.Text("Points Shadow", sn.transform, "");
		gm.ScorePrefab = sn.gameObject;
		// Fill runs last because it skips fields already holding live objects, so everything wired
		// above is kept.
		Build.Fill(gm);
		Build.Fill(tm);
	}
}

// Host aid for `show`: names each customer's picture after its line and how far it has walked.
public class CustomerLabel : MonoBehaviour
{
	void LateUpdate()
	{
		Customer c = GetComponent<Customer>();
		c.sprite.name = "Customer (line " + (c.line + 1) + ", " + (int)(c.progress * 100) + "%)";
	}
}
