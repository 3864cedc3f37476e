/*
 * Checks the game's rules by calling GameMode and GameState directly, without booting the host or
 * driving any scene. Fresh resets the engine and deletes all prefs before building a GameState, so
 * each state starts from empty saved data.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The rules the game rests on, through its own classes.</summary>
public class RuleTests
{
    static GameState Fresh()
    {
        Engine.Reset();
        PlayerPrefs.path = null;
        PlayerPrefs.DeleteAll();
        return new GameState();
    }

    [Fact]
    public void GameModeTableMapsEveryLevelAndRefusesOthers()
    {
        // -1 and 0 are the special Endless and Tutorial levels; levels 1 to 100 give modes in the
        // range Standard to DoubleTrouble, and 101 or -2 throw.
        Assert.Equal(GameMode.Endless, GameMode.get(-1));
        Assert.Equal(GameMode.Tutorial, GameMode.get(0));
        int[] modes = { GameMode.Standard, GameMode.DoubleTrouble, GameMode.RushHour, GameMode.MemoryMatch, GameMode.CookieBash };
        int[] levels = { 1, 5, 7, 8, 10 };
        for (int i = 0; i < levels.Length; i++) Assert.Equal(modes[i], GameMode.get(levels[i]));
        for (int l = 1; l <= 100; l++) Assert.InRange(GameMode.get(l), GameMode.Standard, GameMode.DoubleTrouble);
        Assert.Throws<UnityException>(() => GameMode.get(101));
        Assert.Throws<UnityException>(() => GameMode.get(-2));
    }

    [Fact]
    public void MemoryMatchCustomersGrowFromThreeToEighteen()
    {
        // Memory Match customers never decrease from level to level, starting at 3 on level 8 and
        // reaching 18 on level 95; levels of any other mode throw.
        Assert.Equal(3, GameMode.mmCustomers(8));
        Assert.Equal(18, GameMode.mmCustomers(95));
        int last = 3;
        for (int l = 1; l <= 100; l++)
        {
            if (GameMode.get(l) != GameMode.MemoryMatch) { Assert.Throws<UnityException>(() => GameMode.mmCustomers(l)); continue; }
            Assert.InRange(GameMode.mmCustomers(l), last, 18);
            last = GameMode.mmCustomers(l);
        }
        Assert.Throws<UnityException>(() => GameMode.mmCustomers(101));
    }

    [Fact]
    public void CoinsAreCappedAndNeverNegative()
    {
        GameState s = Fresh();
        // MaxCoins - 5 leaves room for exactly 5 more; giving 100 clamps at MaxCoins, and using
        // one more than is held clamps at 0.
        s.giveCoins(GameState.MaxCoins - 5);
        Assert.True(s.canGiveCoins(5));
        Assert.False(s.canGiveCoins(6));
        s.giveCoins(100);
        Assert.Equal(GameState.MaxCoins, s.numCoins());
        s.useCoins(GameState.MaxCoins + 1);
        Assert.Equal(0, s.numCoins());
    }

    [Fact]
    public void LevelsUnlockOnePastTheBestAndKeepTheirBest()
    {
        GameState s = Fresh();
        Assert.True(s.levelUnlocked(1));
        Assert.False(s.levelUnlocked(2));
        // Beating 5 and then 2 keeps the best, so 6 is unlocked but 7 is not; level 0 never is.
        s.beatLevel(5);
        s.beatLevel(2);
        Assert.True(s.levelUnlocked(6));
        Assert.False(s.levelUnlocked(7));
        s.beatLevel(100);
        Assert.True(s.levelUnlocked(100));
        Assert.False(s.levelUnlocked(101));
        Assert.False(s.levelUnlocked(0));

        // Stars keep their best, and a high score counts only when it is strictly higher than the
        // stored one.
        s.setLevelStars(3, 2);
        s.setLevelStars(3, 1);
        Assert.Equal(2, s.levelStars(3));
        Assert.True(s.newHighScore(3, 5000));
        Assert.False(s.newHighScore(3, 5000));
        Assert.False(s.newHighScore(3, 4000));
        Assert.True(s.newRetroScore(10));
        Assert.False(s.newRetroScore(10));

        // The first call stores seed 1234 and returns false; the second returns true and leaves
        // the seed at 1234.
        Assert.False(s.playedLevelBefore(4, 1234));
        Assert.True(s.playedLevelBefore(4, 99));
        Assert.Equal(1234, s.levelSeed(4));
    }
}
