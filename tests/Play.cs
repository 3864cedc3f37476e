using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Tut = TutorialManager.WhichTutorial;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One player's session: a host booted on a fresh prefs file (or a given one).</summary>
public sealed class Play : IDisposable
{
    public readonly Host Host;
    public readonly string Prefs, BootLog;

    public Play(string prefs = null)
    {
        Unibiller.testPaid = false;
        FacebookManager.failing = false;
        Debug.isDebugBuild = true;
        UnityEngine.Random.seed = 7;
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Host = new Host(Prefs);
        Host.Boot();
        BootLog = Clean(Host.Take());
    }

    /// <summary>Runs command lines; fails on any exception or refused command. Returns the output.</summary>
    public string Do(params string[] lines)
    {
        string all = "";
        foreach (string l in lines) all += Clean(Host.Do(l));
        return all;
    }

    static string Clean(string s)
    {
        foreach (string l in s.Split('\n'))
            Assert.False(l.StartsWith("exception:") || l.StartsWith("error:") || l.StartsWith("Error:") || l.StartsWith("no ") || l.StartsWith("commands:") || l.StartsWith("buttons can't"), l + "\n" + s);
        return s;
    }

    public static GameState State { get { return PersistentObjects.gameState; } }
    public static int Coins { get { return State.numCoins(); } }
    public static GameObject Find(string name) { return Host.FindActive(name, null); }
    public static bool On(string name) { return Find(name) != null; }
    public static string Text(string name) { return Find(name).GetComponent<tk2dTextMesh>().text; }
    public static string Sprite(string name) { return Find(name).GetComponent<tk2dSprite>().spriteName; }
    public static T One<T>() where T : Component
    {
        return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Main screen to lobby on a first visit: the two tutorial pages (50 coins).</summary>
    public void ToLobby() { Do("tap Enter", "tap Next", "tap Next"); }

    /// <summary>From the main screen into level n, as a player who has seen every tutorial but those named and beaten the level before.</summary>
    public GameManager Level(int n, params Tut[] unseen)
    {
        for (Tut t = 0; t < Tut.MAX; t++) if (!unseen.Contains(t)) State.sawTut(t);
        State.sawLobbyTut();
        State.beatLevel(n - 1);
        Do("tap Enter", "tap Play", "tap Level " + n, "wait 2.2");
        return One<GameManager>();
    }

    static readonly string[] LineAt = { "0.5 0.5", "-0.5 0.5", "-0.5 -0.5", "0.5 -0.5" };
    static readonly string[] ItemAt = { "-0.7 0", "0 0.7", "0.5 -0.4", "0 -0.7", "0.5 0.4" }; // by Desirable.Type

    /// <summary>Picks the line on the colour wheel (unless current) and throws the item from the item wheel.</summary>
    public void Throw(int line, Desirable.Type item, float wait = 0.6f)
    {
        if (One<CustomerManager>().currentLine != line) Do("touch ColorWheel " + LineAt[line]);
        Do("touch ItemWheel " + ItemAt[(int)item], "wait " + wait);
    }

    /// <summary>The customers on screen, the one nearest the counter first.</summary>
    public static List<Customer> Customers()
    {
        return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Customer>()).Where(c => c != null).OrderByDescending(c => c.progress).ToList();
    }

    /// <summary>Until done: collects a pickup if any, else serves the customer nearest the counter, else waits.</summary>
    public void Serve(Func<bool> done, int max = 400)
    {
        for (int i = 0; i < max && !done(); i++)
        {
            Customer c = Customers().FirstOrDefault();
            if (On("Pickup")) Do("tap Pickup");
            else if (c == null) Do("wait 0.3");
            else Throw(c.line, c.desired);
        }
        Assert.True(done());
    }

    /// <summary>Lets the game run until the condition holds (at most the given seconds).</summary>
    public void WaitFor(Func<bool> cond, float seconds = 20)
    {
        for (float t = 0; t < seconds && !cond(); t += 0.2f) Do("wait 0.2");
        Assert.True(cond());
    }

    public void Dispose()
    {
        Unibiller.testPaid = false;
        FacebookManager.failing = false;
        Unibiller.testForget();
        Engine.Reset();
        File.Delete(Prefs);
    }
}
