using System;
using UnityEngine;

/// <summary>
/// The player's saved data and the rules on it. Everything lives in PlayerPrefs and is saved after
/// every change; levelToLoad and cameFromGame only carry a choice from one scene to the next.
/// </summary>
public class GameState {
    public const int MaxCoins = 9999;
    public const int MaxItems = 9;
    public const int NumLevels = 100;

    static readonly int[] CouponPrices = { 50, 100, 200, 400 };
    static readonly string[] CouponSprites = { "Coupon-FreeSoda", "Coupon-FreePopcorn", "Coupon-FreeRental", "Coupon-FreeGame" };

    /// <summary>
    /// The level GameManager starts next; -1 is the retro room.
    /// </summary>
    public int levelToLoad;
    /// <summary>
    /// Set when leaving a game for the lobby, which then opens on level select.
    /// </summary>
    public bool cameFromGame;

    public int lastPlayedLevel {
        get { return getInt("LastPlayedLevel", 1); }
        set { setInt("LastPlayedLevel", value); }
    }

    #region Coins
    public int numCoins() {
        return getInt("Coins");
    }

    public bool canGiveCoins(int amount) {
        return numCoins() + amount <= MaxCoins;
    }

    /// <summary>
    /// Coins past the cap are lost.
    /// </summary>
    public void giveCoins(int amount) {
        setInt("Coins", Math.Min(numCoins() + amount, MaxCoins));
    }

    public void useCoins(int amount) {
        setInt("Coins", Math.Max(numCoins() - amount, 0));
    }
    #endregion

    #region Items
    /// <summary>
    /// PBBlaster and NukeAds are owned once bought: their count is 0 or 1 and never used up.
    /// </summary>
    static bool owned(int idx) {
        return idx == (int)Item.Type.PBBlaster || idx == (int)Item.Type.NukeAds;
    }

    public int numItems(int idx) {
        return getInt("Item" + idx);
    }

    public bool canGiveItem(int idx) {
        return numItems(idx) < (owned(idx) ? 1 : MaxItems);
    }

    public bool canBuyItem(int idx) {
        return numCoins() >= Item.Descs[idx].price;
    }

    public void buyItem(int idx) {
        useCoins(Item.Descs[idx].price);
        giveItem(idx);
    }

    public void giveItem(int idx) {
        if (canGiveItem(idx)) setInt("Item" + idx, numItems(idx) + 1);
    }

    public void giveItem(Item.Type type) {
        giveItem((int)type);
    }

    public bool canUseItem(int idx) {
        return numItems(idx) > 0;
    }

    public void useItem(int idx) {
        if (!owned(idx) && canUseItem(idx)) setInt("Item" + idx, numItems(idx) - 1);
    }

    public bool haveNukeAds() {
        return canUseItem((int)Item.Type.NukeAds);
    }

    public bool havePBBlaster() {
        return canUseItem((int)Item.Type.PBBlaster);
    }

    /// <summary>
    /// The blaster can be fired once for free before it is bought.
    /// </summary>
    public bool haveTriedPBBlaster() {
        return flag("TriedPBBlaster");
    }

    public void tryPBBlaster() {
        setFlag("TriedPBBlaster");
    }
    #endregion

    #region Clerks
    public bool clerkUnlocked(int idx) {
        return idx == 0 || flag("Clerk" + idx);
    }

    public bool canBuyClerk(int idx) {
        return numCoins() >= Clerk.Descs[idx].price;
    }

    public void buyClerk(int idx) {
        useCoins(Clerk.Descs[idx].price);
        setFlag("Clerk" + idx);
    }

    public void switchClerk(int idx) {
        if (clerkUnlocked(idx)) setInt("CurrentClerk", idx);
    }

    public int currentClerk() {
        return getInt("CurrentClerk");
    }
    #endregion

    #region Coupons
    public int numCoupons() {
        return CouponPrices.Length;
    }

    public int couponPrice(int idx) {
        return CouponPrices[idx];
    }

    public string couponSpriteName(int idx) {
        return CouponSprites[idx];
    }

    public bool couponUnlocked(int idx) {
        return flag("Coupon" + idx);
    }

    public bool canUnlockCoupon(int idx) {
        return numCoins() >= couponPrice(idx);
    }

    public void unlockCoupon(int idx) {
        useCoins(couponPrice(idx));
        setFlag("Coupon" + idx);
    }

    /// <summary>
    /// A coupon is used up when redeemed and must be unlocked again.
    /// </summary>
    public void redeemCoupon(int idx) {
        setInt("Coupon" + idx, 0);
    }
    #endregion

    #region Levels
    /// <summary>
    /// Levels are unlocked up to one past the highest beaten.
    /// </summary>
    public bool levelUnlocked(int level) {
        return level >= 1 && level <= Math.Min(getInt("HighestBeaten") + 1, NumLevels);
    }

    public void beatLevel(int level) {
        if (level > getInt("HighestBeaten")) setInt("HighestBeaten", level);
    }

    public int levelStars(int level) {
        return getInt("Stars" + level);
    }

    /// <summary>
    /// Keeps the best number of stars.
    /// </summary>
    public void setLevelStars(int level, int stars) {
        if (stars > levelStars(level)) setInt("Stars" + level, stars);
    }

    /// <summary>
    /// Records the score when it beats the level's high score.
    /// </summary>
    public bool newHighScore(int level, int score) {
        return newScore("HighScore" + level, score);
    }

    /// <summary>
    /// The first play of a level keeps its random seed, so a replay meets the same customers.
    /// </summary>
    public bool playedLevelBefore(int level, int seed) {
        if (PlayerPrefs.HasKey("Seed" + level)) return true;
        setInt("Seed" + level, seed);
        return false;
    }

    public int levelSeed(int level) {
        return getInt("Seed" + level);
    }

    public void addHappyCustomers(int count) {
        setInt("HappyCustomers", getInt("HappyCustomers") + count);
    }
    #endregion

    #region Retro room
    public bool isRetroUnlocked() {
        return flag("Retro");
    }

    public void unlockRetro() {
        setFlag("Retro");
    }

    public bool newRetroScore(int score) {
        return newScore("RetroHighScore", score);
    }
    #endregion

    #region Tutorials, likes, Facebook, ads
    public bool shouldShowTut(TutorialManager.WhichTutorial tut) {
        return !flag("Tut" + tut);
    }

    public void sawTut(TutorialManager.WhichTutorial tut) {
        setFlag("Tut" + tut);
    }

    public bool shouldShowLobbyTut() {
        return !flag("LobbyTut");
    }

    public void sawLobbyTut() {
        setFlag("LobbyTut");
    }

    public bool didLikeFV() { return flag("LikeFV"); }
    public bool didLikeCDB() { return flag("LikeCDB"); }
    public bool didLikeFryza() { return flag("LikeFryza"); }
    public void likeFV() { setFlag("LikeFV"); }
    public void likeCDB() { setFlag("LikeCDB"); }
    public void likeFryza() { setFlag("LikeFryza"); }

    public bool didFBLogin() {
        return flag("FBLogin");
    }

    public void loginFB() {
        setFlag("FBLogin");
    }

    /// <summary>
    /// Counts the starts; MainScreenManager calls it each time the main screen opens.
    /// </summary>
    public void adStartup() {
        setInt("AdStartups", getInt("AdStartups") + 1);
    }

    /// <summary>
    /// The main screen ad shows on every start but the first, and never once ads are nuked.
    /// </summary>
    public bool shouldShowMainScreenAd() {
        return getInt("AdStartups") > 1 && !haveNukeAds();
    }
    #endregion

    /// <summary>
    /// Forgets everything saved, as on a fresh install.
    /// </summary>
    public void resetData() {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    bool newScore(string key, int score) {
        if (score <= getInt(key)) return false;
        setInt(key, score);
        return true;
    }

    static int getInt(string key, int def = 0) {
        return PlayerPrefs.GetInt(key, def);
    }

    static void setInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    static bool flag(string key) {
        return getInt(key) != 0;
    }

    static void setFlag(string key) {
        setInt(key, 1);
    }
}
