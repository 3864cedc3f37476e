/*
 * Maps level numbers to game modes through a fixed table built once in the static constructor. The
 * same constructor also precomputes a customer count for every Memory Match level. get() and
 * mmCustomers() check the level against GameState.NumLevels and throw a UnityException when it is
 * out of range, so callers must pass a valid level.
 */
using UnityEngine;

// Game mode and level constants
public static class GameMode {
    /// <summary>
    /// The tutorial's mode, which level 0 reads from the table. As a level, -1 is the retro room;
    /// get() maps it to the Endless mode rather than reading the table.
    /// </summary>
    public const int Tutorial = -1;
    public const int Standard = 0;
    public const int CookieBash = 1;
    public const int RushHour = 2;
    public const int MemoryMatch = 3;
    public const int DoubleTrouble = 4;
    public const int Endless = 5;

    public const int MinMMCustomers = 3;
    public const int MaxMMCustomers = 18;

    private const int ST = 0;
    private const int CB = 1;
    private const int RH = 2;
    private const int MM = 3;
    private const int DT = 4;
    
    private static int[] _mmCustomers;
    /// <summary>
    /// Indexed directly by level number. Index 0 holds Tutorial, and the rows after it hold levels
    /// 1 onward.
    /// </summary>
    private static readonly int[] Modes;

    static GameMode() {
        Modes = new []{ 
            Tutorial, ST,ST,ST,ST,DT,ST,RH,MM,ST,CB,     // 1 - 11
            CB,ST,MM,ST,ST,DT,MM,CB,ST,ST,MM,RH,RH,RH,DT, // 12 - 26
            ST,MM,CB,CB,ST,ST,MM,DT,MM,CB,DT,RH,ST,ST,ST, // 27 - 41
            ST,ST,MM,ST,MM,CB,DT,CB,RH,RH,RH,ST,MM,RH,DT, // 42 - 56
            ST,MM,RH,CB,CB,ST,ST,ST,ST,ST,RH,DT,ST,ST,CB, // 57 - 71
            CB,MM,RH,MM,ST,ST,ST,ST,DT,RH,CB,MM,ST,MM,RH, // 72 - 86
            CB,CB,DT,ST,RH,RH,MM,ST,MM,MM,DT,CB,ST,RH,DT  // 87 - 101
        };
        // Entries for non-Memory Match levels stay 0.
        _mmCustomers = new int[Modes.Length];
        const int firstMM = 8;
        const int lastMM = 95;
        // This is a float so that the division below is not integer division.
        float c = lastMM - firstMM;
        for (int i = 0; i < Modes.Length; i++) {
            if (Modes[i] == MemoryMatch) {
                // Scales the count linearly from 3 at level 8 up to 18 at level 95, and the cast
                // truncates the result. For level 13, t = 5/87 ≈ 0.057, so Lerp gives about 3.86,
                // which becomes 3. Mathf.Lerp clamps t, so levels outside 8..95 could not go past
                // the two ends.
                _mmCustomers[i] = (int)Mathf.Lerp(MinMMCustomers, MaxMMCustomers, (i - firstMM) / c);
            }
        }
    }
    
    public static int get(int level) {
        if (level == Tutorial) return Endless;
        else if (level >= 0 && level <= GameState.NumLevels) return Modes[level];
        throw new UnityException("Consistency failure");
    }

    public static int mmCustomers(int level) {
        // Level 0 and every level that is not Memory Match are rejected, because only Memory Match
        // levels have a count.
        if (level < 1 || level > GameState.NumLevels || Modes[level] != MemoryMatch) {
            throw new UnityException("Consistency failure");
        }
        return _mmCustomers[level];
    }
}
