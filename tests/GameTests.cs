/*
 * Drives whole game scenes end to end through Play. Each test opens a Play in a using block and
 * reaches the lobby or a level. It then feeds scripted steps to Do, such as "tap X" or "wait N",
 * where N is seconds of game time. Finally it checks the screen through the static helpers (On,
 * Text, Sprite, Customers, One, Coins) and saved progress through State. The static flags
 * Unibiller.testPaid and FacebookManager.failing decide whether a purchase or a share succeeds.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Tut = TutorialManager.WhichTutorial;

/// <summary>The game scenes.</summary>
public class GameTests
{
    [Fact]
    public void FirstPlayIsTheGuidedTutorialThenLevelOne()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            // On a first play, tapping Level 1 starts the guided tutorial mode rather than a
            // normal level.
            p.Do("tap Play", "tap Level 1", "wait 0.5");
            GameManager gm = One<GameManager>();
            Assert.Equal(GameMode.Tutorial, gm.gameMode);
            Assert.Contains("Hi! I'm new", Text("Speech"));
            p.Do("tap Continue", "wait 3");
            Assert.Contains("color wheel", Text("Speech"));
            // Tapping the colour-wheel prompt moves the customer manager's currentLine on to 2.
            p.Do("tap ColorTut");
            Assert.Equal(2, One<CustomerManager>().currentLine);
            Assert.Contains("matches the one", Text("Speech"));
            // Serving the tutorial item empties the shop within a second, which brings up the
            // praise page.
            p.Do("tap ItemTut", "wait 1");
            Assert.Empty(Customers());
            Assert.Contains("That's one happy", Text("Speech"));
            // Seven more Continue taps page through the rest of the tutorial; then the bubble is
            // gone, the game tutorial is no longer pending and play stays on level 1.
            for (int i = 0; i < 7; i++) p.Do("tap Continue");
            Assert.False(On("Speech Bubble"));
            Assert.False(State.shouldShowTut(Tut.Game));
            Assert.Equal(1, gm.level);
            // After 2.2 seconds the real level 1 has begun, with six customers to serve.
            p.Do("wait 2.2");
            Assert.Equal("Left: 6", Text("Served"));
        }
    }

    [Fact]
    public void ServingEveryoneEndsWithTheTallyAndUnlocksTheNextLevel()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.Level(1);
            Assert.Equal("Left: 6", Text("Served"));
            // Serving goes on until the end-of-level tally is on; the eight-second wait lets it
            // finish before its figures are read.
            p.Serve(() => On("Tally"));
            p.Do("wait 8");
            // A clear with no life lost gives 10000 points, the third star and a high score, and
            // it saves three stars for level 1 and unlocks level 2.
            Assert.Equal("10000", Text("Score"));
            Assert.Equal("Star", Sprite("Star 3"));
            Assert.True(On("High Score"));
            Assert.Equal("6", Text("Customers Served"));
            Assert.Equal(3, State.levelStars(1));
            Assert.True(State.levelUnlocked(2));
            // Next loads level 2 within 4.5 seconds, with seven customers, one more than level 1.
            p.Do("tap Next", "wait 4.5");
            Assert.Equal(2, gm.level);
            Assert.Equal("Left: 7", Text("Served"));
        }
    }

    [Fact]
    public void UnservedCustomerCostsALifeAndStandardScoreFalls()
    {
        using (Play p = new Play())
        {
            p.Level(1);
            // By 12.3 seconds an unserved customer has cost one of the three lives (Life 3 off,
            // Life 2 on) and the count has fallen to 5.
            p.Do("wait 12.3");
            Assert.False(On("Life 3"));
            Assert.True(On("Life 2"));
            Assert.Equal("Left: 5", Text("Served"));
            p.Serve(() => On("Tally"));
            p.Do("wait 8");
            // The same clear with one customer lost scores 8200, which is 1800 below the 10000 of
            // a perfect run.
            Assert.Equal("8200", Text("Score"));
        }
    }

    [Fact]
    public void RightItemsKnockBackUntilAllAreMetAndWrongOnesTakeTheWheelAway()
    {
        using (Play p = new Play())
        {
            p.Level(3);
            // Level 3 customers can want two items; serving stops while the first listed customer
            // still wants two.
            p.Serve(() => Customers().Count > 0 && Customers()[0].wantsLeft == 2);
            Customer c = Customers()[0];
            // Picks an item this customer does not want: Game if it wants Video, Video otherwise.
            p.Throw(c.line, c.desired == Desirable.Type.Video ? Desirable.Type.Game : Desirable.Type.Video, 0.7f);
            // A wrong item takes the item wheel away but costs no life; the wheel is back within
            // another 0.8 seconds.
            Assert.False(On("ItemWheel"));
            Assert.True(On("Life 3"));
            p.Do("wait 0.8");
            Assert.True(On("ItemWheel"));
            float at = c.progress;
            // A right item pushes the customer back (progress falls) and drops wantsLeft from 2 to
            // 1, and the thought bubble then shows the icon named after desired.
            p.Throw(c.line, c.desired);
            Assert.True(c.progress < at);
            Assert.Equal(1, c.wantsLeft);
            Assert.Equal(c.desired.ToString(), c.thoughtBubble.icon.spriteName);
        }
    }

    [Fact]
    public void ThreeLostLivesEndInGameOverWithReplayAndLobby()
    {
        using (Play p = new Play())
        {
            p.Level(1);
            // At least three customers must be out, so that their lines can be compared with the
            // replay's.
            p.WaitFor(() => Customers().Count >= 3);
            int[] lines = Customers().Select(c => c.line).ToArray();
            // Twenty unserved seconds use up all three lives: game over with the blaster offer but
            // no store tease, and level 2 stays locked.
            p.Do("wait 20");
            Assert.True(On("Game Over"));
            Assert.True(On("GameOverPBB"));
            Assert.False(On("Store Tease"));
            Assert.False(State.levelUnlocked(2));
            // Replay restarts level 1 with three lives and six customers, and the first three
            // arrive on the same lines as before.
            p.Do("tap Game Over/Replay", "wait 4.5");
            Assert.False(On("Game Over"));
            Assert.True(On("Life 3"));
            Assert.Equal("Left: 6", Text("Served"));
            p.WaitFor(() => Customers().Count >= 3);
            Assert.Equal(lines, Customers().Select(c => c.line));
            // A second loss, then Lobby leads back to the level select of the Lobby scene.
            p.Do("wait 20", "tap Game Over/Lobby", "wait 1");
            Assert.Equal("Lobby", Engine.sceneName);
            Assert.True(On("Level Select"));
        }
    }

    [Fact]
    public void CookieBashEndsWhenTheDroppedBoxesReachTheTarget()
    {
        using (Play p = new Play())
        {
            // Level 10 counts cookie boxes against a target of 9 instead of customers left.
            GameManager gm = p.Level(10);
            Assert.Equal(GameMode.CookieBash, gm.gameMode);
            Assert.Equal("0/9", Text("Cookies"));
            // The first pickup uses the CDB sprite, and the tally comes once all 9 boxes are
            // counted.
            p.Serve(() => On("Pickup"));
            Assert.Equal("CDB", Sprite("Pickup"));
            p.Serve(() => On("Tally"));
            Assert.Equal("9/9", Text("Cookies"));
        }
    }

    [Fact]
    public void RushHourCustomersAreFasterWantOneItemAndAreNotKnockedBack()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.Level(7);
            Assert.True(gm.knockbacksDisabled);
            Customer c = Customers().First();
            float at = c.progress;
            p.Do("wait 1");
            // In one second a customer covers 1.3/12 of the way, about 0.108, checked to three
            // decimal places.
            Assert.Equal(1.3f / 12, c.progress - at, 3);
            p.Do("wait 4");
            Assert.True(Customers().Count >= 2);
            // Every customer out within the first five seconds wants just one item.
            Assert.All(Customers(), x => Assert.Equal(1, x.wantsLeft));
            p.Serve(() => On("Tally"));
        }
    }

    [Fact]
    public void MemoryMatchHidesTheWantsAfterTheCountdownAndWrongThrowsCostLives()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.Level(8);
            // Level 8 opens with three one-item customers whose wants stay hidden while the
            // countdown reads Ready.
            Assert.Equal(3, Customers().Count);
            Assert.All(Customers(), c => Assert.Equal(1, c.wantsLeft));
            Assert.Equal("Ready...", Text("Memorize"));
            Assert.False(On("Thought Bubble"));
            p.Do("wait 1");
            Assert.Equal("Set...", Text("Memorize"));
            p.Do("wait 1");
            // At 2 seconds MEMORIZE! shows the thought bubbles; the count reads 9 a second later
            // and GO! nine seconds after that, when the bubbles hide again.
            Assert.Equal("MEMORIZE!", Text("Memorize"));
            Assert.True(On("Thought Bubble"));
            p.Do("wait 1");
            Assert.Equal("9", Text("Memorize"));
            p.Do("wait 9");
            Assert.Equal("GO!", Text("Memorize"));
            Assert.False(On("Thought Bubble"));
            // Three customers can fill at most three of the four lines, so First always finds an
            // empty one; an item thrown there costs a life.
            int empty = Enumerable.Range(0, 4).First(l => Customers().All(c => c.line != l));
            p.Throw(empty, Desirable.Type.Video);
            Assert.False(On("Life 3"));
            p.Do("wait 1");
            p.Serve(() => On("Tally"));
            // Life 2 is still on after the rest are served, so that throw was the only life lost.
            Assert.True(On("Life 2"));
        }
    }

    [Fact]
    public void DoubleTroubleRivalServesForSixtySecondsAndWinsIfAhead()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.Level(5);
            // Level 5 puts a boss rival behind the counter and a one-minute clock in place of
            // lives.
            Assert.StartsWith("Boss ", Sprite("Rival Clerk"));
            Assert.Equal("1:00", Text("Time"));
            Assert.False(On("Life 1"));
            p.Do("wait 10");
            Assert.Equal("0:50", Text("Time"));
            // At 61 seconds the clock has run out; the rival has served customers and the player
            // none, so the round ends in game over.
            p.Do("wait 51");
            Assert.True(gm.bossCustomersServed > 0);
            Assert.Equal("Rival: " + gm.bossCustomersServed, Text("Rival"));
            Assert.Equal("You: 0", Text("Served"));
            Assert.True(On("Game Over"));
        }
    }

    [Fact]
    public void RetroRoomScoresCombosUntilGameOverAndKeepsTheBest()
    {
        using (Play p = new Play())
        {
            // With testPaid set, the purchase behind Yes goes through (without it, buying fails,
            // as in the blaster test), so the second Retro tap opens the endless mode.
            Unibiller.testPaid = true;
            p.ToLobby();
            p.Do("tap Retro", "tap Yes", "tap Retro", "wait 2.2");
            GameManager gm = One<GameManager>();
            Assert.Equal(GameMode.Endless, gm.gameMode);
            p.WaitFor(() => Customers().Count >= 2);
            Customer a = Customers().First(), b = Customers().First(c => c.line != a.line);
            // Two right throws on two different lines bring the score to 30.
            p.Throw(a.line, a.desired, 0);
            p.Throw(b.line, b.desired);
            Assert.Equal("Score: 30", Text("Served"));
            Assert.False(On("Slice 1"));
            p.Serve(() => On("Slice 1"));
            int score = gm.retroScore;
            // Thirty idle seconds end the run; the tally shows retroScore as a high score, and
            // newRetroScore then gives false for that same score.
            p.Do("wait 30");
            Assert.True(On("Game Over"));
            Assert.Equal(score.ToString(), Text("Score"));
            Assert.True(On("High Score"));
            Assert.False(State.newRetroScore(score));
        }
    }

    [Fact]
    public void ModeIntroductionsComeBeforeTheirFirstLevels()
    {
        using (Play p = new Play())
        {
            // The two arrays pair by index: level 3 shows one introduction page, levels 10, 8 and
            // 5 show two each, and level 7 shows three.
            int[] levels = { 3, 10, 7, 8, 5 }, pages = { 1, 2, 3, 2, 2 };
            p.Level(1, Tut.MultiItems, Tut.CookieBash, Tut.RushHour, Tut.MemoryMatch, Tut.DoubleTrouble);
            // Beating level 10 lets the lobby open every level in the list.
            State.beatLevel(10);
            for (int i = 0; i < levels.Length; i++)
            {
                // Each round quits through pause with confirmation, waits a second in the lobby
                // and opens the next level.
                p.Do("tap Pause", "tap Quit", "tap Yes", "wait 1", "tap Level " + levels[i], "wait 1");
                for (int k = 0; k < pages[i]; k++)
                {
                    Assert.True(On("Speech Bubble"));
                    p.Do("tap Continue");
                }
                Assert.False(On("Speech Bubble"));
                Assert.Equal("Level " + levels[i], Text("Level Text/Level"));
                p.Do("wait 14");
            }
            // Afterwards none of the tutorial values 1 to 5 is still pending.
            Assert.DoesNotContain(Enumerable.Range(1, 5), t => State.shouldShowTut((Tut)t));
        }
    }

    [Fact]
    public void PickupsSpinVanishAndCoinsPayAfterTheirTutorial()
    {
        using (Play p = new Play())
        {
            p.Level(1, Tut.Coins);
            p.Serve(() => On("Coin Tut"));
            // The coin tutorial pauses the game until Continue is tapped.
            Assert.True(One<GameManager>().paused);
            p.Do("tap Continue");
            Assert.Equal("Coin-Points", Sprite("Pickup"));
            Transform spin = Find("Pickup").transform;
            Quaternion r = spin.rotation;
            p.Do("wait 0.5");
            // The pickup's rotation changes within half a second.
            Assert.NotEqual(r, spin.rotation);
            int coins = Coins;
            p.Do("tap Pickup");
            // Tapping the pickup pays exactly Pickup.CoinAmount.
            Assert.Equal(coins + Pickup.CoinAmount, Coins);
            p.Serve(() => On("Pickup"));
            p.Do("wait 5.1");
            // A pickup left untapped is gone after 5.1 seconds.
            Assert.False(On("Pickup"));
        }
    }

    [Fact]
    public void PowerupsShowTheirTutorialSellForDoubleAndWork()
    {
        using (Play p = new Play())
        {
            p.ToLobby();
            p.Do("tap Main UI/Back", "wait 1");
            // Slowpoke, Takeabreak and Halfoff are given beforehand; Speedy is not, so it has to
            // be bought.
            State.giveItem(Item.Type.Slowpoke);
            State.giveItem(Item.Type.Takeabreak);
            State.giveItem(Item.Type.Halfoff);
            GameManager gm = p.Level(3, Tut.Speedy);
            p.WaitFor(() => Customers().Count >= 2);
            p.Do("tap Speedy");
            Assert.True(On("Speedy Tut"));
            p.Do("tap Continue", "tap Speedy");
            // The Speedy offer costs 20 coins, and buying leaves 30, so 50 were held before.
            Assert.Equal("20", Text("Powerup Offer/Price"));
            p.Do("tap Powerup Offer/Buy");
            Assert.Equal(30, Coins);
            Customer[] fronts = Enumerable.Range(0, 4).Select(l => Customers().FirstOrDefault(c => c.line == l)).Where(c => c != null).ToArray();
            int[] wants = fronts.Select(c => c.wantsLeft).ToArray();
            p.Do("tap Speedy");
            // Speedy takes one want from each front customer; one that wanted a single item is
            // served and destroyed, so fronts[i] == null holds through the null semantics of
            // destroyed objects.
            for (int i = 0; i < fronts.Length; i++) Assert.True(wants[i] == 1 ? fronts[i] == null : fronts[i].wantsLeft == wants[i] - 1);
            Assert.Equal(0, State.numItems((int)Item.Type.Speedy));
            p.Do("tap Slowpoke");
            Assert.True(On("Slowpoke On"));
            // Slowpoke sets customer speed to 1/24, about 0.0417, checked to four places.
            Assert.Equal(1f / 24, gm.customerSpeed, 4);
            p.Do("tap Halfoff");
            // Halfoff cuts every customer's wants to one.
            Assert.All(Customers(), c => Assert.Equal(1, c.wantsLeft));
            p.WaitFor(() => Customers().Count > 0);
            p.Do("tap Takeabreak");
            Customer last = Customers().Last();
            float at = last.progress;
            p.Do("wait 2");
            // Takeabreak halts the newest customer: its progress is unchanged after two seconds,
            // and the only Takeabreak held is used up.
            Assert.Equal(at, last.progress);
            Assert.Equal(0, State.numItems((int)Item.Type.Takeabreak));
        }
    }

    [Fact]
    public void PBBlasterFreeTryThenOfferFromPlayAndTallyThenCooldown()
    {
        using (Play p = new Play())
        {
            p.Level(6, Tut.PBBlaster);
            // After four seconds the first blaster tap shows its teaser; the tap after Continue is
            // a free try that clears every customer and is recorded.
            p.Do("wait 4", "tap PBB");
            Assert.True(On("PBB Tut/Teaser"));
            p.Do("tap Continue", "tap PBB");
            Assert.Empty(Customers());
            Assert.True(State.haveTriedPBBlaster());
            p.Do("wait 4", "tap PBB");
            // A later tap only offers the blaster; without testPaid the purchase fails, and OK
            // unpauses play.
            Assert.True(On("PBB Offer"));
            p.Do("tap PBB Offer/Buy");
            Assert.True(On("PBB Failed"));
            p.Do("tap PBB Failed/OK");
            Assert.False(One<GameManager>().paused);
            p.Serve(() => On("LevelEndPBB"));
            Unibiller.testPaid = true;
            // With testPaid set, buying from the level-end button makes the blaster owned and
            // closes both that button and the failure panel.
            p.Do("tap LevelEndPBB", "tap PBB Offer/Buy");
            Assert.True(State.havePBBlaster());
            Assert.False(On("LevelEndPBB"));
            Assert.False(On("PBB Failed"));
            p.Do("tap Next", "wait 5.5", "tap PBB");
            Assert.Empty(Customers());
            // On the next level, using the blaster clears the customers and starts a 30-second
            // cooldown that ticks down once a second.
            Assert.Equal("30", Text("PBB Cooldown"));
            p.Do("wait 1");
            Assert.Equal("29", Text("PBB Cooldown"));
        }
    }

    [Fact]
    public void PauseAfterTheAdResumesRestartsAndQuitsWithConfirmation()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.Level(1);
            // The text Do returns shows that the first pause brings a full-screen ad, then the
            // pause screen naming level 1.
            Assert.Contains("Ad: full-screen ad", p.Do("tap Pause"));
            Assert.Equal("Level 1", Text("Paused Level"));
            Customer c = Customers().First();
            float at = c.progress;
            p.Do("wait 2");
            // Customers stand still while paused and move again a second after Resume.
            Assert.Equal(at, c.progress);
            p.Do("tap Resume", "wait 1");
            Assert.True(c.progress > at);
            p.Do("tap Pause", "tap Restart");
            // Restart asks for confirmation: No returns to the pause screen, and Yes restarts the
            // level with no customers out yet.
            Assert.Equal("Restart level?", Text("Confirm/Question"));
            p.Do("tap Confirm/No");
            Assert.True(On("Pause Screen"));
            p.Do("tap Restart", "tap Confirm/Yes");
            Assert.Empty(Customers());
            p.Do("wait 2.2");
            p.Do("tap Pause", "tap Quit");
            Assert.Equal("Quit game?", Text("Confirm/Question"));
            p.Do("tap Confirm/Yes", "wait 1");
            Assert.Equal("Lobby", Engine.sceneName);
            Assert.True(On("Level Select"));
            // Quitting through the confirmation records level 1 as the last played level.
            Assert.Equal(1, State.lastPlayedLevel);
        }
    }

    [Fact]
    public void SharingTheTallyPaysFiveCoinsOrShowsTheError()
    {
        using (Play p = new Play())
        {
            p.Level(1);
            p.Serve(() => On("Tally"));
            p.Do("wait 8");
            // With failing set, Share shows the error and hides the Share button; the flag is
            // cleared before the replay.
            FacebookManager.failing = true;
            p.Do("tap Share");
            Assert.True(On("Share Error"));
            Assert.False(On("Share"));
            FacebookManager.failing = false;
            p.Do("tap Replay", "wait 4.5");
            p.Serve(() => On("Tally"));
            p.Do("wait 8");
            int coins = Coins;
            // A successful share names the score and level and pays 5 coins.
            Assert.Contains("score of 10000 on level 1", p.Do("tap Share"));
            Assert.Equal(coins + 5, Coins);
        }
    }

    [Fact]
    public void ZombieClerkScaresOffATenthOfTheCustomers()
    {
        using (Play p = new Play())
        {
            // Giving exactly the price of clerk 1, then buying and switching to it, makes the
            // zombie clerk the active one.
            State.giveCoins(Clerk.Descs[1].price);
            State.buyClerk(1);
            State.switchClerk(1);
            p.Level(1);
            Assert.Equal("Clerk-Zombie", Sprite("Clerk"));
            // With this clerk, level 1 shows five customers left instead of six.
            Assert.Equal("Left: 5", Text("Served"));
        }
    }
}
