/*
 * Drives the game from boot through the main screen into the lobby, level select, store, settings
 * and the back button. The tests check scene names, active objects, sprite names, texts, coin
 * counts and the saved GameState. Each test opens a Play session on a fresh prefs file. A second
 * Play built on p.Prefs reboots on the same saved data, which is how the tests check what survives
 * a restart. The Play constructor resets Unibiller.testPaid, FacebookManager.failing and
 * Debug.isDebugBuild, so a test that sets one affects only the rest of that session.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The start, the main screen and the lobby.</summary>
public class LobbyTests
{
    [Fact]
    public void LaunchKeepsTheSharedObjectsIntoTheMainScreen()
    {
        // Play's constructor fails the test on any exception, error or refused-command line in the
        // boot output, so reaching the first assertion already means start-up printed none.
        using (Play p = new Play())
        {
            Assert.Equal("MainScreen", Engine.sceneName);
            // Single throws on zero or several matches, so this also checks that exactly one
            // PersistentObjects holder exists after boot.
            GameObject po = Engine.objects.Single(o => o.GetComponent<PersistentObjects>() != null);
            Assert.Same(po, PersistentObjects.soundManager.gameObject);
            Assert.Same(po, PersistentObjects.iapManager.gameObject);
            Assert.Same(po, PersistentObjects.adManager.gameObject);
            // No object named Splash is still active once the constructor has returned.
            Assert.False(On("Splash"));
            p.Do("tap Enter");
            Assert.Equal("Lobby", Engine.sceneName);
            // The same object is found after the scene change, so the holder is carried into the
            // lobby rather than built again.
            Assert.Same(po, Engine.objects.Single(o => o.GetComponent<PersistentObjects>() != null));
        }
    }

    [Fact]
    public void MainScreenDropsTheLogoThenSlidesInEnter()
    {
        using (Play p = new Play())
        {
            // A first start on an empty prefs file logs no ad line; the reboot at the end of this
            // test shows the ad appears on a later start.
            Assert.DoesNotContain("Ad:", p.BootLog);
            // The logo starts above y 5 and after 1.6 s of game time sits at y 1 to two decimals,
            // with the dust effect active.
            Assert.True(Find("Logo").transform.position.y > 5);
            p.Do("wait 1.6");
            Assert.Equal(1f, Find("Logo").transform.position.y, 2);
            Assert.True(On("Dust"));
            // Do returns only the output of its own commands, so the music line is looked for in
            // what these 2 seconds printed.
            string log = p.Do("wait 2");
            Assert.False(On("Dust"));
            Assert.Contains("Music: mainScreenMusic", log);
            Assert.Equal(0f, Find("Enter").transform.position.x, 2);
            p.Do("wait 1");
            // After one more second Enter no longer has unit scale, so it is still being animated.
            Assert.NotEqual(Vector3.one, Find("Enter").transform.localScale);
            p.Do("tap Enter", "wait 1");
            Assert.Equal("Lobby", Engine.sceneName);
            // Reusing p.Prefs makes this a second start on the same saved data, and that start
            // logs the main screen ad.
            using (Play again = new Play(p.Prefs))
                Assert.Contains("Ad: main screen ad", again.BootLog);
        }
    }

    [Fact]
    public void PurchasesAreRestoredOnceOnTheFirstStart()
    {
        using (Play p = new Play())
        {
            // Boot on an empty prefs file logs a restoration result.
            Assert.Contains("restoration successful?: True", p.BootLog);
            Assert.False(State.haveNukeAds());
            // With testPaid set the purchase succeeds; Buy Item 5 is the purchase that haveNukeAds
            // reports afterwards.
            Unibiller.testPaid = true;
            p.ToLobby();
            p.Do("tap Store", "tap Buy Item 5", "tap Yes");
            // The reinstall has a new, empty prefs file, so the ad removal can only come from
            // restoring the earlier purchase; the two items never bought stay false.
            using (Play reinstall = new Play())
            {
                Assert.True(State.haveNukeAds());
                Assert.False(State.havePBBlaster());
                Assert.False(State.isRetroUnlocked());
            }
            // A second start on p's prefs logs no restoration at all.
            using (Play again = new Play(p.Prefs))
                Assert.DoesNotContain("restoration", again.BootLog);
        }
    }

    [Fact]
    public void FirstLobbyVisitShowsTwoPagesThenFiftyCoinsOnce()
    {
        using (Play p = new Play())
        {
            p.Do("tap Enter");
            Assert.True(On("Tutorial 1"));
            p.Do("tap Next");
            Assert.False(On("Tutorial 1"));
            Assert.True(On("Tutorial 2"));
            // Coins stay 0 on the first page; the 50 arrive on the Next that closes the second
            // page.
            Assert.Equal(0, Coins);
            p.Do("tap Next");
            Assert.False(On("Tutorial 2"));
            Assert.Equal(50, Coins);
            // Restarting on the same prefs skips the tutorial and adds no second 50.
            using (Play again = new Play(p.Prefs))
            {
                again.Do("tap Enter");
                Assert.False(On("Tutorial 1"));
                Assert.Equal(50, Coins);
            }
        }
    }

    [Fact]
    public void LevelSelectShowsLocksStarsDigitsAndPages()
    {
        using (Play p = new Play())
        {
            // Marks both tutorials as seen and levels up to 40 as beaten, which unlocks 41 but not
            // 42.
            State.sawLobbyTut();
            State.sawTut(TutorialManager.WhichTutorial.Game);
            State.beatLevel(40);
            State.setLevelStars(5, 2);
            // With 37 as the last played level, the selector opens on the page marked by Dot 3.
            State.lastPlayedLevel = 37;
            p.Do("tap Enter", "tap Play");
            Assert.True(On("Level 5/Unlocked/Star 2"));
            Assert.False(On("Level 5/Unlocked/Star 3"));
            // Each level number is drawn one digit sprite at a time, tens first: 37 gives Digit 0
            // = 3 and Digit 1 = 7.
            Assert.Equal("3", Sprite("Level 37/Unlocked/Digit 0"));
            Assert.Equal("7", Sprite("Level 37/Unlocked/Digit 1"));
            Assert.True(On("Level 41/Unlocked"));
            Assert.True(On("Level 42/Locked"));
            Assert.False(On("Level 42/Unlocked"));
            Assert.Equal("Page-Dot", Sprite("Dot 3"));
            // A left swipe moves to the next page: Dot 4 becomes the current dot and Dot 3
            // switches to Page-Dot-2.
            p.Do("swipe left");
            Assert.Equal("Page-Dot", Sprite("Dot 4"));
            Assert.Equal("Page-Dot-2", Sprite("Dot 3"));
            // Two right swipes from page 4 land on page 2.
            p.Do("swipe right", "swipe right");
            Assert.Equal("Page-Dot", Sprite("Dot 2"));
            // p.Host.Do skips Clean, because the tap on locked level 42 is expected to be refused
            // with a line starting "no active button", which Clean would fail on.
            Assert.StartsWith("no active button", p.Host.Do("tap Level 42"));
            // The wait shows the refused tap started no scene load.
            p.Do("wait 1");
            Assert.Equal("Lobby", Engine.sceneName);
            p.Do("tap Level 37", "wait 1");
            Assert.Equal("GameScreen", Engine.sceneName);
            // GameManager.level carries the tapped level number into the game scene.
            Assert.Equal(37, One<GameManager>().level);
        }
    }

    [Fact]
    public void RetroRoomIsOfferedUntilBoughtThenPlayed()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Retro");
            // The confirm popup shows the real-money price of the retro room.
            Assert.Equal("$0.99", Text("Confirm Popup/Retro/Price"));
            // testPaid is false from the Play constructor, so the purchase fails and the room
            // stays locked.
            p.Do("tap Yes");
            Assert.True(On("IAP Failed Popup"));
            Assert.False(State.isRetroUnlocked());
            p.Do("tap OK");
            Unibiller.testPaid = true;
            p.Do("tap Retro", "tap Yes");
            Assert.True(State.isRetroUnlocked());
            // Once the room is bought, tapping Retro loads RetroGameScreen with level -1, which
            // RuleTests shows GameMode.get maps to Endless.
            p.Do("tap Retro", "wait 1");
            Assert.Equal("RetroGameScreen", Engine.sceneName);
            Assert.Equal(-1, One<GameManager>().level);
        }
    }

    [Fact]
    public void FacebookLoginPaysFiveCoinsOnceOrShowsTheError()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            FacebookManager.failing = true;
            p.Do("tap Facebook");
            Assert.True(On("Facebook Error Popup"));
            // A failed login leaves the 50 coins from ToLobby.
            Assert.Equal(50, Coins);
            p.Do("tap OK");
            FacebookManager.failing = false;
            p.Do("tap Facebook");
            // A successful login adds 5 coins (50 to 55) and swaps the Facebook button for
            // Facebook Done.
            Assert.Equal(55, Coins);
            Assert.False(On("Facebook"));
            Assert.True(On("Facebook Done"));
            // After a restart the Facebook button stays hidden, so the reward is not offered
            // again.
            using (Play again = new Play(p.Prefs))
            {
                again.Do("tap Enter");
                Assert.False(On("Facebook"));
            }
        }
    }

    [Fact]
    public void StoreWindowHasFourTabsAndTheCountersWhileOpen()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Store");
            // Opening the store hides the top bar buttons and shows its own coin counter, here the
            // 50 from ToLobby.
            Assert.False(On("Top Bar/Buttons"));
            Assert.Equal("50", Text("Counters/Coins"));
            Assert.True(On("Items Page"));
            Assert.Equal("Tab-Items-On", Sprite("Tab Items"));
            // Each tab tap turns its page on and switches that tab's sprite to its -On version.
            foreach (string tab in new[] { "Clerks", "ATM", "Coupons" })
            {
                p.Do("tap Tab " + tab);
                Assert.True(On(tab + " Page"));
                Assert.Equal("Tab-" + tab + "-On", Sprite("Tab " + tab));
            }
            // Coupons was tapped last, so the Items page is off and its tab shows -Off.
            Assert.False(On("Items Page"));
            Assert.Equal("Tab-Items-Off", Sprite("Tab Items"));
            // Closing the store hides its content and counters and brings the top bar buttons
            // back.
            p.Do("tap Close");
            Assert.False(On("Store Window/Content"));
            Assert.False(On("Counters"));
            Assert.True(On("Top Bar/Buttons"));
        }
    }

    [Fact]
    public void ItemsAreBoughtWithCoinsUpToTheCap()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Store", "tap Buy Item 1");
            Assert.Equal("Speedy", Text("Confirm Popup/Item/Name"));
            Assert.Equal("10", Text("Confirm Popup/Item/Price"));
            p.Do("tap Yes");
            // Speedy costs 10, so 50 becomes 40.
            Assert.Equal(40, Coins);
            Assert.Equal("1", Text("Speedy Count"));
            // Item 4 costs 25 by these numbers: one purchase takes 40 to 15, and the second tap at
            // 15 coins shows No Coins instead of buying.
            p.Do("tap Buy Item 4", "tap Yes", "tap Buy Item 4");
            Assert.True(On("No Coins Popup"));
            Assert.Equal(15, Coins);
            Assert.Equal(1, State.numItems(4));
            p.Do("tap OK");
            // Starting from the one Speedy already bought, this adds MaxItems - 1 more, so the
            // count reaches GameState.MaxItems.
            for (int i = 1; i < GameState.MaxItems; i++) State.giveItem(Item.Type.Speedy);
            // At the cap a buy tap opens neither the confirm popup nor the No Coins popup.
            p.Do("tap Buy Item 1");
            Assert.False(On("Confirm Popup"));
            Assert.False(On("No Coins Popup"));
        }
    }

    [Fact]
    public void RealMoneyItemsFailUnpaidAndShowOwnedOnceBought()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Store", "tap Buy Item 0");
            Assert.Equal("$0.99", Text("Confirm Popup/IAP Item/Price"));
            p.Do("tap Yes");
            Assert.True(On("IAP Failed Popup"));
            // The failed popup replaces the store content until OK is tapped.
            Assert.False(On("Store Window/Content"));
            p.Do("tap OK");
            Assert.True(On("Store Window/Content"));
            Assert.Equal("$0.99", Text("Item 0/Buy Item 0/Price"));
            Unibiller.testPaid = true;
            p.Do("tap Buy Item 0", "tap Yes");
            Assert.True(State.havePBBlaster());
            // Once the item is bought, its price label reads OWNED, its lock is gone and a further
            // tap opens no confirm popup.
            Assert.Equal("OWNED", Text("Item 0/Buy Item 0/Price"));
            Assert.False(On("Item 0/Lock"));
            p.Do("tap Buy Item 0");
            Assert.False(On("Confirm Popup"));
        }
    }

    [Fact]
    public void ClerksAreBoughtThenSwitchedWithTheIndicator()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // 80 on top of the 50 from ToLobby gives 130, which is still short of Clerk 2's price.
            State.giveCoins(80);
            p.Do("tap Store", "tap Tab Clerks", "tap Clerk 2");
            Assert.True(On("No Coins Popup"));
            p.Do("tap OK", "tap Clerk 1");
            Assert.Equal("100", Text("Confirm Popup/Clerk/Price"));
            p.Do("tap Yes");
            // Clerk 1 costs 100, so 130 becomes 30, and buying it also makes it the current clerk.
            Assert.Equal(30, Coins);
            Assert.Equal(1, State.currentClerk());
            Assert.False(On("Clerk 1/Lock"));
            // The indicator is placed at the selected clerk's local x.
            Assert.Equal(Find("Clerk 1").transform.localPosition.x, Find("Clerk Indicator").transform.localPosition.x);
            // Tapping an owned clerk selects it and moves the indicator to it.
            p.Do("tap Clerk 0");
            Assert.Equal(0, State.currentClerk());
            Assert.Equal(Find("Clerk 0").transform.localPosition.x, Find("Clerk Indicator").transform.localPosition.x);
        }
    }

    [Fact]
    public void AtmPacksFailUnpaidOrOverflowAndLikesPayOnce()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Store", "tap Tab ATM", "tap Buy IAP 0");
            Assert.Equal("100 coins", Text("Confirm Popup/ATM/Amount"));
            p.Do("tap Yes");
            // The unpaid ATM purchase fails and coins stay at 50.
            Assert.True(On("IAP Failed Popup"));
            Assert.Equal(50, Coins);
            // Liking pack 5 opens its Facebook link and pays 10 coins (50 to 60); after that its
            // label reads LIKED and a Buy tap adds nothing.
            p.Do("tap OK", "tap Like IAP 5");
            Assert.Contains(CoinIAP.Descs[5].facebookLink, Engine.openedUrls);
            Assert.Equal(60, Coins);
            Assert.Equal("LIKED", Text("IAP 5/Buy IAP 5/Price"));
            Assert.False(On("Like IAP 5"));
            p.Do("tap Buy IAP 5");
            Assert.Equal(60, Coins);
            // This brings coins to 60 + (MaxCoins - 110) = MaxCoins - 50, so pack 0's 100 coins
            // would pass the cap and the Too Many Coins popup shows.
            State.giveCoins(GameState.MaxCoins - 60 - 50);
            p.Do("tap Buy IAP 0");
            Assert.True(On("Too Many Coins Popup"));
        }
    }

    [Fact]
    public void CouponsUnlockWithCoinsThenRedeem()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // Coupon 1 costs more than the 50 held.
            p.Do("tap Store", "tap Tab Coupons", "tap Coupon 1");
            Assert.True(On("No Coins Popup"));
            p.Do("tap OK", "tap Coupon 0");
            // Coupon 0 costs 50, which takes the balance to 0.
            Assert.Equal("50", Text("Confirm Popup/Coupon/Price"));
            p.Do("tap Yes");
            Assert.Equal(0, Coins);
            Assert.True(On("Coupon 0/Unlocked"));
            // Tapping an unlocked coupon offers REDEEM, and redeeming locks it again.
            p.Do("tap Coupon 0");
            Assert.Equal("REDEEM", Text("Confirm Popup/Confirm"));
            p.Do("tap Yes");
            Assert.True(On("Coupon 0/Locked"));
            Assert.False(On("Coupon 0/Unlocked"));
        }
    }

    [Fact]
    public void SettingsShowTheBannerAndItsBackdropUnlessAdsRemoved()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // Opening Settings logs the banner's position and size along with its backdrop;
            // closing logs it hidden.
            Assert.Contains("Ad: banner at (160, 560) size 640x80", p.Do("tap Settings"));
            Assert.True(On("Ad BG"));
            Assert.Contains("Ad: banner hidden", p.Do("tap Close"));
            Assert.False(On("Settings Window/Content"));
            Unibiller.testPaid = true;
            // Buying item 5 with testPaid set removes ads, so Settings opens without the backdrop
            // and a restart logs no ad line at all.
            p.Do("tap Store", "tap Buy Item 5", "tap Yes", "tap Close", "tap Settings");
            Assert.True(On("Settings Window/Content"));
            Assert.False(On("Ad BG"));
            using (Play again = new Play(p.Prefs))
                Assert.DoesNotContain("Ad:", again.BootLog);
        }
    }

    [Fact]
    public void BackClosesTutorialLevelSelectPopupWindowThenLeaves()
    {
        using (Play p = new Play())
        {
            // Back on the first tutorial page moves to page 2 rather than leaving the tutorial.
            p.Do("tap Enter", "tap Main UI/Back");
            Assert.True(On("Tutorial 2"));
            // Back on page 2 finishes the tutorial and pays the 50 coins just as Next does.
            p.Do("tap Main UI/Back", "tap Play", "tap Level Select/Back");
            Assert.Equal(50, Coins);
            Assert.False(On("Level Select"));
            // Back closes only the topmost layer: first the confirm popup, then the store window.
            p.Do("tap Store", "tap Buy Item 1", "tap Main UI/Back");
            Assert.False(On("Confirm Popup"));
            Assert.True(On("Store Window/Content"));
            p.Do("tap Main UI/Back");
            Assert.False(On("Store Window/Content"));
            Assert.Equal("Lobby", Engine.sceneName);
            // Debug build is set true by the Play constructor, so level select shows the Unlock
            // All and Reset buttons.
            p.Do("tap Play", "tap Unlock All");
            Assert.True(On("Level 100/Unlocked/100"));
            p.Do("tap Reset");
            // Reset relocks level 2 and sets coins to 0.
            Assert.True(On("Level 2/Locked"));
            Assert.Equal(0, Coins);
            p.Do("tap Level Select/Back", "tap Main UI/Back", "wait 1");
            Assert.Equal("MainScreen", Engine.sceneName);
            // With debug off, the Debug object does not appear in level select.
            Debug.isDebugBuild = false;
            p.Do("tap Enter", "tap Next", "tap Next", "tap Play");
            Assert.False(On("Debug"));
        }
    }
}
