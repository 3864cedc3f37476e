/*
 * Runs the in-level tutorials. startTut records which tutorial is running, raises the modal
 * overlay and tap catcher, and shows the first content. Each later call to nextTutorialStep, made
 * directly or after delayNextStep's wait, advances that tutorial, and on its last step it clears
 * the overlay and reports to gameManager.finishTut. The Game tutorial is a state machine over
 * GameTutState that switches between paused dialogue and short stretches of unpaused play. The
 * other speech tutorials page through a string array, and the power-up and coin tutorials show a
 * single screen that the next call closes.
 */
using UnityEngine;
using System.Collections;

public class TutorialManager : MonoBehaviour {
	/// <summary>
	/// Steps of the Game tutorial in the order nextGameTutStep walks them; each case sets the
	/// following value, and Ending sets none.
	/// </summary>
	public enum GameTutState {
		Intro = 0,
		WaitForCustomer,
		Color,
		Item,
		WaitForItem,
		Warning,
		Lives,
		Lines,
		Pickups,
		Pause,
		Powerups,
		Ending
	}
	
	/// <summary>
	/// MAX has no case in startTut or nextTutorialStep, so passing it throws.
	/// </summary>
	public enum WhichTutorial {
		Game = 0,
		MultiItems,
		CookieBash,
		RushHour,
		MemoryMatch,
		DoubleTrouble,
		Speedy,
		Halfoff,
		Slowpoke,
		Takeabreak,
		PBBlaster,
		Coins,
		MAX
	}
	
	/// <summary>
	/// The leading spaces and line breaks set where each line sits in the bubble, so changing the
	/// wording means re-spacing it by hand.
	/// </summary>
	private const string GameTutIntro =
		"              Hi! I'm new\n         here. We're about\n      to open and I need\n   some help. I think the\n    first customers are\n      about to arrive...\n    (tap anywhere\n             to continue)";
	
	private const string GameTutColor =
		"                The first\n          thing you have to\n       do is switch to the\n   right line by tapping\n    on the color wheel to\n     the left. Just match\n              the color.";
	
	private const string GameTutItem =
		"\n             Then, to give\n      them their item, tap\n  the button on the right\n    that matches the one\n     they're thinking of.";
	
	private const string GameTutWarning =
		"\n             Good work!\n         That's one happy\n  customer. If they make\n it to the end of the line\nwithout getting what they\n          want, though...";
	
	private const string GameTutLives =
		"\n\n          Then you'll lose\n     a life, up here. Lose\n  all three and you'll have\n  to start the level over!";
	
	private const string GameTutLines =
		"\n               Once you've\n         tapped the color\n  wheel, you don't need to\n   tap it again until you\n    want to switch lines.";
	
	private const string GameTutPickups =
		"\n           Don't forget to\n       pick up any coins\n      and powerups the\n    customers may drop!\n     Just tap on them to\n           collect them.";

	private const string GameTutPause =
		"\n\n\n        You can pause the\n        game by tapping\n               up here...";

	private const string GameTutPowerups =
		"\n\n        ...and you can use\n     powerups by tapping\n  on the buttons here and\n   here. Tap them during\n   play to find out more!";

	private const string GameTutEnding =
		"\n\n\n\nGood luck, and have fun!";
	
	/// <summary>
	/// One page per entry, shown in order by nextTutorialStep. With a single entry, as here, the
	/// first step after startTut ends the tutorial; RushHourTut's three pages need three steps, the
	/// third of which finishes it.
	/// </summary>
	private static string[] MultiItemTut = new string[] {
		"               Customers\n           might ask for\n    multiple items. When\n  you serve them an item,\nthey'll get knocked back.\n    Serve them all their\n  items and they'll leave!"
	};
	private static string[] CookieBashTut = new string[] {
		"               In Cookie\n           Dough Bash, the\n         customers keep\n   coming, but you have to\n    collect the boxes of\n     Cookie Dough Bites\n          that they drop.",
		"\n\n        Collect the needed\n  number of boxes before\n   losing all three lives\n                to win!"
	};
	private static string[] RushHourTut = new string[] {
		"\n\n            It's Rush Hour\n    here at Reel Palace.\n  The customers are in a\n hurry to get their stuff\n         and get home!",
		"\n\n          On these levels,\n     the customers appear\nand move much faster, but\n only want one item each.",
		"\n\n        You'll need quick\n   reflexes (and maybe a\n    Slowpoke or two) to\n       make it through!"
	};
	private static string[] MemoryMatchTut = new string[] {
		"              In Memory\n         Match mode, the\n     customers are a bit\n forgetful. When their\nthought bubbles show up,\nmemorize what they want,\n      but do it quickly!",
		"                Once the\n         timer runs out,\n     you'll have to serve\n  them from memory. Or\nyou can use the Peanut\nButter Blaster or Speedy\n             powerups!"
	};
	private static string[] DoubleTroubleTut = new string[] {
		"\n           Uh oh, the new\n     hire has challenged\n   you to a duel! You'll be\n  competing with them to\n     serve the customers.",
		"\n         Whomever serves\n         the last item to a\n   customer gets a point.\n   Whomever has the most\n     points when the time\n          runs out wins!"
	};

	// begin public functions

	public void startTut( WhichTutorial which )
	{
		// Resetting the page index here lets a speech tutorial be restarted from page 0; the Game
		// tutorial tracks progress in _gameTutState instead.
		_whichTutorial = which;
		_tutStep = 0;
		switch ( which ) {
		case WhichTutorial.Game:
			_gameTutState = GameTutState.Intro;
			modalizer.enable();
			screenTapper.SetActive( true );
			// The wheels stay hidden during the intro so the player cannot act yet; the Intro step
			// of nextGameTutStep turns them back on.
			colorWheel.gameObject.SetActive( false );
			itemWheel.gameObject.SetActive( false );
			colorWheelTut.SetActive( false );
			itemWheelTut.SetActive( false );
			largeClerk.SetActive( true );
			speechBubbleLarge( GameTutIntro );
			break;

		case WhichTutorial.MultiItems:
			// Only the reference to the static array is kept; nextTutorialStep reads later pages
			// through it.
			_tutSpeech = MultiItemTut;
			modalizer.enable();
			screenTapper.SetActive( true );
			largeClerk.SetActive( true );
			speechBubbleLarge( _tutSpeech[0] );
			break;

		case WhichTutorial.CookieBash:
			_tutSpeech = CookieBashTut;
			modalizer.enable();
			screenTapper.SetActive( true );
			largeClerk.SetActive( true );
			speechBubbleLarge( _tutSpeech[0] );
			break;

		case WhichTutorial.RushHour:
			_tutSpeech = RushHourTut;
			modalizer.enable();
			screenTapper.SetActive( true );
			largeClerk.SetActive( true );
			speechBubbleLarge( _tutSpeech[0] );
			break;

		case WhichTutorial.MemoryMatch:
			_tutSpeech = MemoryMatchTut;
			modalizer.enable();
			screenTapper.SetActive( true );
			largeClerk.SetActive( true );
			speechBubbleLarge( _tutSpeech[0] );
			break;

		case WhichTutorial.DoubleTrouble:
			_tutSpeech = DoubleTroubleTut;
			modalizer.enable();
			screenTapper.SetActive( true );
			largeClerk.SetActive( true );
			speechBubbleLarge( _tutSpeech[0] );
			break;

		case WhichTutorial.Speedy:
			// Single-screen tutorials show duplicateClerk rather than largeClerk and open no
			// speech bubble, since their content lives on their own object.
			speedyTut.SetActive( true );
			modalizer.enable();
			screenTapper.SetActive( true );
			duplicateClerk.SetActive( true );
			break;

		case WhichTutorial.Halfoff:
			halfoffTut.SetActive( true );
			modalizer.enable();
			screenTapper.SetActive( true );
			duplicateClerk.SetActive( true );
			break;

		case WhichTutorial.Slowpoke:
			slowpokeTut.SetActive( true );
			modalizer.enable();
			screenTapper.SetActive( true );
			duplicateClerk.SetActive( true );
			break;

		case WhichTutorial.Takeabreak:
			takeabreakTut.SetActive( true );
			// Remembering whether the counter was visible lets the end of this tutorial turn it
			// back on only if it was on before.
			_wasCounterActive = customerCounter.activeSelf;
			if ( _wasCounterActive )
				customerCounter.SetActive( false );
			modalizer.enable();
			screenTapper.SetActive( true );
			duplicateClerk.SetActive( true );
			break;

		case WhichTutorial.PBBlaster:
			pbbTut.SetActive( true );
			// The teaser text appears only when gameState reports that item 0 cannot be used.
			pbbTeaserText.SetActive( !PersistentObjects.gameState.canUseItem( 0 ) );
			modalizer.enable();
			screenTapper.SetActive( true );
			duplicateClerk.SetActive( true );
			break;

		case WhichTutorial.Coins:
			modalizer.enable();
			screenTapper.SetActive( true );
			coinTut.SetActive( true );
			break;

		default:
			throw new UnityException( "add a case" );
		}
	}

	public void nextTutorialStep()
	{
		// Uses the tutorial picked by the last startTut. Before any startTut both enums hold their
		// zero values, so a call falls through to nextGameTutStep in the Intro state.
		switch ( _whichTutorial ) {
		case WhichTutorial.Game:
			nextGameTutStep();
			break;

		case WhichTutorial.MultiItems:
		case WhichTutorial.CookieBash:
		case WhichTutorial.RushHour:
		case WhichTutorial.MemoryMatch:
		case WhichTutorial.DoubleTrouble:
			// The index is incremented before the bounds check, so with CookieBashTut (length 2)
			// the first call shows page 1 and the second finds 2 and tears down.
			_tutStep++;
			if ( _tutStep < _tutSpeech.Length )
				speechBubbleLarge( _tutSpeech[_tutStep] );
			else {
				// Teardown mirrors the setup in startTut and also hides the speech bubble that
				// speechBubbleLarge turned on.
				modalizer.disable();
				screenTapper.SetActive( false );
				largeClerk.SetActive( false );
				speechBubble.SetActive( false );
				gameManager.finishTut( _whichTutorial );
			}
			break;

		case WhichTutorial.Speedy:
			speedyTut.SetActive( false );
			modalizer.disable();
			screenTapper.SetActive( false );
			duplicateClerk.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;
			
		case WhichTutorial.Halfoff:
			halfoffTut.SetActive( false );
			modalizer.disable();
			screenTapper.SetActive( false );
			duplicateClerk.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;
			
		case WhichTutorial.Slowpoke:
			slowpokeTut.SetActive( false );
			modalizer.disable();
			screenTapper.SetActive( false );
			duplicateClerk.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;
			
		case WhichTutorial.Takeabreak:
			takeabreakTut.SetActive( false );
			// Restores the counter only if startTut hid it.
			if ( _wasCounterActive )
				customerCounter.SetActive( true );
			modalizer.disable();
			screenTapper.SetActive( false );
			duplicateClerk.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;

		case WhichTutorial.PBBlaster:
			pbbTut.SetActive( false );
			modalizer.disable();
			screenTapper.SetActive( false );
			duplicateClerk.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;

		case WhichTutorial.Coins:
			modalizer.disable();
			screenTapper.SetActive( false );
			coinTut.SetActive( false );
			gameManager.finishTut( _whichTutorial );
			break;
			
		default:
			throw new UnityException( "add a case" );
		}
	}

	// end public functions
	
	// begin private functions

	private void nextGameTutStep()
	{
		switch ( _gameTutState ) {

		// Only the dimming sprite and the tap catcher go away, so the wheels are visible. The game
		// runs again so customers move, but both wheels are paused to block input, and the item
		// wheel overlay shows without its button. With the tap catcher off, leaving
		// WaitForCustomer depends on some other caller of nextTutorialStep or delayNextStep.
		case GameTutState.Intro:
			modalizer.disableSpriteOnly();
			screenTapper.SetActive( false );
			colorWheel.gameObject.SetActive( true );
			itemWheel.gameObject.SetActive( true );
			itemWheel.updatePBB( false );
			itemWheelTut.SetActive( true );
			itemWheelButton.SetActive( false );
			largeClerk.SetActive( false );
			speechBubble.SetActive( false );
			gameManager.pause( false );
			itemWheel.paused = true;
			colorWheel.paused = true;
			_gameTutState = GameTutState.WaitForCustomer;
			break;
			
		case GameTutState.WaitForCustomer:
			// Play is paused again while the color wheel is explained. The two arrows point at it
			// and at the thought bubble, at 180 and 270 degrees of Z rotation.
			gameManager.pause( true );
			speechBubbleGame( GameTutColor );
			colorWheelTut.SetActive( true );
			arrow1.show( colorWheelArrowPos, 180 );
			arrow2.show( thoughtBubbleArrowPos, 270 );
			_gameTutState = GameTutState.Color;
			break;
			
		case GameTutState.Color:
			arrow1.hide();
			arrow2.hide();
			// The wheel is set to slice 3 by code before the item explanation begins.
			colorWheel.switchSlice( 3 );
			colorWheelTut.SetActive( false );
			itemWheelButton.SetActive( true );
			speechBubbleGame( GameTutItem );
			_gameTutState = GameTutState.Item;
			break;
			
		case GameTutState.Item:
			// Play resumes with both wheels still paused, and the Game item is thrown from code
			// rather than from player input.
			gameManager.pause( false );
			itemWheel.paused = true;
			colorWheel.paused = true;
			gameManager.throwItem( Desirable.Type.Game, true );
			itemWheelButton.SetActive( false );
			speechBubble.SetActive( false );
			_gameTutState = GameTutState.WaitForItem;
			break;
			 
		case GameTutState.WaitForItem:
			// The full overlay, clerk and tap catcher come back here, so every remaining step
			// through Ending advances on a tap.
			modalizer.enable();
			largeClerk.SetActive( true );
			screenTapper.SetActive( true );
			speechBubbleLarge( GameTutWarning );
			_gameTutState = GameTutState.Warning;
			break;
			
		case GameTutState.Warning:
			arrow1.show( livesArrowPos, 180 );
			speechBubbleLarge( GameTutLives );
			_gameTutState = GameTutState.Lives;
			break;
			
		case GameTutState.Lives:
			arrow1.hide();
			speechBubbleLarge( GameTutLines );
			_gameTutState = GameTutState.Lines;
			break;

		case GameTutState.Lines:
			speechBubbleLarge( GameTutPickups );
			_gameTutState = GameTutState.Pickups;
			break;
			
		case GameTutState.Pickups:
			// arrow1 was hidden at the Lives step and is shown again here; at the Pause step it is
			// moved straight to the powerups position without being hidden in between.
			arrow1.show( pauseArrowPos, 90 );
			speechBubbleLarge( GameTutPause );
			_gameTutState = GameTutState.Pause;
			break;

		case GameTutState.Pause:
			arrow1.show( powerupsArrowPos, 270 );
			arrow2.show( pbbArrowPos, 0 );
			speechBubbleLarge( GameTutPowerups );
			_gameTutState = GameTutState.Powerups;
			break;

		case GameTutState.Powerups:
			arrow1.hide();
			arrow2.hide();
			speechBubbleLarge( GameTutEnding );
			_gameTutState = GameTutState.Ending;
			break;
			
		case GameTutState.Ending:
			// Deactivating the modalizer hides the dimming sprite that WaitForItem brought back as
			// well; the level that starts next sets the modalizer up again.
			modalizer.disableColliderOnly();
			// Ending hides every tutorial object that may still be on before handing control back
			// through finishTut.
			screenTapper.SetActive( false );
			colorWheelTut.SetActive( false );
			itemWheelTut.SetActive( false );
			largeClerk.SetActive( false );
			speechBubble.SetActive( false );
			gameManager.finishTut( WhichTutorial.Game );
			break;
		}
	}
	
	/// <summary>
	/// Each call starts its own coroutine, so two calls before the first fires advance two steps.
	/// WaitForSeconds counts scaled time, and the coroutine stops if this object is deactivated or
	/// destroyed before the wait ends.
	/// </summary>
	public void delayNextStep( float delay )
	{
		StartCoroutine( delayNextStepCoro( delay ) );
	}
	
	private IEnumerator delayNextStepCoro( float delay )
	{
		yield return new WaitForSeconds( delay );
		nextTutorialStep();
	}
	
	/// <summary>
	/// Anchors the bubble beside the large clerk. Setting text alone does not update the tk2d mesh;
	/// Commit rebuilds it with the new contents.
	/// </summary>
	private void speechBubbleLarge( string contents )
	{
		speechBubble.SetActive( true );
		speechBubble.transform.position = speechBubbleLargeClerkPos.position;
		speechBubbleText.text = contents;
		speechBubbleText.Commit();
	}
	
	/// <summary>
	/// Same as speechBubbleLarge except for the anchor, which sits near the play area for steps
	/// shown during the game.
	/// </summary>
	private void speechBubbleGame( string contents )
	{
		speechBubble.SetActive( true );
		speechBubble.transform.position = speechBubbleGamePos.position;
		speechBubbleText.text = contents;
		speechBubbleText.Commit();
	}
	
	// end private functions
	
	// begin public vars
	public GameManager gameManager;
	/// <summary>
	/// Scene references. None is null-checked, so each one a tutorial touches must be set or that
	/// step throws.
	/// </summary>
	public Modalizer modalizer;
	public GameObject screenTapper;
	public TutorialArrow arrow1;
	public TutorialArrow arrow2;
	public ColorPieSelector colorWheel;
	public ItemPieSelector itemWheel;
	public GameObject colorWheelTut;
	public GameObject itemWheelTut;
	public GameObject itemWheelButton;
	public GameObject largeClerk;
	public GameObject speechBubble;
	public tk2dTextMesh speechBubbleText;
	public Transform speechBubbleGamePos;
	public Transform speechBubbleLargeClerkPos;
	public Transform colorWheelArrowPos;
	public Transform thoughtBubbleArrowPos;
	public Transform livesArrowPos;
	public Transform powerupsArrowPos;
	public Transform pbbArrowPos;
	public Transform pauseArrowPos;
	public GameObject duplicateClerk;
	public GameObject speedyTut;
	public GameObject halfoffTut;
	public GameObject slowpokeTut;
	public GameObject takeabreakTut;
	public GameObject pbbTut;
	public GameObject pbbTeaserText;
	public GameObject coinTut;
	public GameObject customerCounter;
	// end public vars
	
	private WhichTutorial _whichTutorial;
	/// <summary>
	/// Game tutorial progress; only nextGameTutStep and startTut's Game case write it.
	/// </summary>
	private GameTutState _gameTutState;
	/// <summary>
	/// Page index into _tutSpeech; it ends equal to the array's length when a speech tutorial
	/// finishes.
	/// </summary>
	private int _tutStep;
	/// <summary>
	/// Points at one of the shared static arrays, so writing through it would change the text for
	/// every later run.
	/// </summary>
	private string[] _tutSpeech;
	/// <summary>
	/// Meaningful only between the start and end of the Takeabreak tutorial.
	/// </summary>
	private bool _wasCounterActive;
}
