/*
 * Loads the plug-in once, as host, and checks what loading prints and which methods it patches. It
 * then drives rounds and kills through example/Host. A shared helper kills an enemy and checks
 * that each drop reaches the clients in order, with its value and place. The static DropsSoFar
 * list carries every checked drop across all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DalmeDex;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// The host's part comes from example/Host. Harmony patches are process-wide: the plug-in is loaded once for the run.
public class MobDropTests
{
    /// <summary>
    /// The eleven enemies whose own KillEnemy must carry the plug-in's postfix; their order also
    /// sets the kill positions in the drop test.
    /// </summary>
    private static readonly Type[] Enemies =
    {
        typeof(HoarderBugAI), typeof(CentipedeAI), typeof(BaboonBirdAI), typeof(CrawlerAI), typeof(DoublewingAI), typeof(FlowermanAI),
        typeof(ForestGiantAI), typeof(MouthDogAI), typeof(NutcrackerEnemyAI), typeof(PufferAI), typeof(SandSpiderAI),
    };

    private static readonly string LoadOutput;
    private static MobDropPlugin Plugin;
    private static readonly List<GrabbableObject> DropsSoFar = new();

    /// <summary>
    /// Runs once before the class is used: it starts the host, then adds the plug-in. AddComponent
    /// runs any Awake at once, so what loading prints lands in LoadOutput.
    /// </summary>
    static MobDropTests()
    {
        NetworkManager.Singleton.StartHost();
        LoadOutput = Printed(() => Plugin = new GameObject().AddComponent<MobDropPlugin>());
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter while action runs and restores it in finally, even if
    /// action throws. The stub logger and Debug.Log both write to Console, so their lines are
    /// caught.
    /// </summary>
    private static string Printed(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    private static List<Item> Items(SelectableLevel level) => level.spawnableScrap.Select(scrap => scrap.spawnableItem).ToList();

    // Kills the enemy at position, and checks that the clients then hold every drop so far, in order, with its value.
    private static GrabbableObject Kill(Type enemy, Vector3 position, RoundManager round)
    {
        Host.Kill(enemy, position);
        // Each kill must add exactly one entry: with 4 drops so far, the clients must hold 5.
        Assert.Equal(DropsSoFar.Count + 1, round.receivedScrap.Length);
        Assert.True(round.receivedScrap[^1].TryGet(out var networkObject));
        var drop = networkObject.GetComponent<GrabbableObject>();
        DropsSoFar.Add(drop);
        // An id that no longer resolves becomes null, so the comparison fails.
        Assert.Equal(DropsSoFar, round.receivedScrap.Select(reference => reference.TryGet(out var spawned) ? spawned.GetComponent<GrabbableObject>() : null));
        Assert.Equal(DropsSoFar.Select(dropped => dropped.scrapValue), round.receivedScrapValues);
        // The drop lands exactly where the enemy died.
        Assert.Equal(position, drop.transform.position);
        return drop;
    }

    [Fact]
    public void LoadPatchesKillEnemyOfTheElevenEnemiesAndSpawnScrapInLevel()
    {
        Assert.Contains("Mod MobDrops, version of: 1.3.0 is loading...", LoadOutput);
        Assert.Contains("Mod MobDrops, version of: 1.3.0 is successfully loaded. YAY", LoadOutput);
        foreach (var enemy in Enemies)
            Assert.Equal("com.DranoTor.MobDrops", Assert.Single(Harmony.GetPatchInfo(enemy.GetMethod("KillEnemy")).Postfixes).owner);
        Assert.Equal("com.DranoTor.MobDrops", Assert.Single(Harmony.GetPatchInfo(typeof(RoundManager).GetMethod("SpawnScrapInLevel")).Prefixes).owner);
        // Logger is protected, so it is read by reflection; the static Log must be that same
        // instance.
        var logger = typeof(BaseUnityPlugin).GetProperty("Logger", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Plugin);
        Assert.Same(logger, MobDropPlugin.Log);
    }

    [Fact]
    public void KillingEachEnemyDropsOneScrapItemOfTheLevelWhereItDied()
    {
        var level = Host.Level(new[] { "Gold bar", "Airhorn", "Brass bell" });
        var items = Items(level);
        foreach (var item in items)
            item.spawnPrefab.GetComponent<GrabbableObject>().fallTime = 1;
        var round = Host.StartRound(level);
        for (int i = 0; i < Enemies.Length; i++)
        {
            // Enemy i dies at (i, 2, -3i): enemy 3 at (3, 2, -9).
            var drop = Kill(Enemies[i], new Vector3(i, 2, -3 * i), round);
            Assert.Contains(drop.itemProperties, items);
            // The drop must be a new object, not the item's prefab.
            Assert.DoesNotContain(drop.gameObject, items.Select(item => item.spawnPrefab));
            Assert.Equal(0, drop.fallTime);
            // Host.Level gives items resting z angles 0, 30 and 60, so the rotation also shows
            // which item dropped.
            Assert.Equal(Quaternion.Euler(drop.itemProperties.restingRotation), drop.transform.rotation);
            // The value must lie between 75 and 249 inclusive.
            Assert.InRange(drop.scrapValue, 75, 249);
        }
        // A client runs the kill too, but only the server drops: the clients get its drop over the network.
        NetworkManager.Singleton.StartClient();
        // The finally restores the host even if a kill throws, so later tests still run as server.
        try
        {
            foreach (var enemy in Enemies)
                Host.Kill(enemy, new Vector3(1, 0, 1));
        }
        finally { NetworkManager.Singleton.StartHost(); }
        // Kills run as a client add nothing to what the clients hold.
        Assert.Equal(DropsSoFar.Count, round.receivedScrap.Length);
    }

    [Fact]
    public void ANewRoundDropsTheNewLevelsScrapOnly()
    {
        // An earlier round on another level, whose items must not drop later.
        Host.StartRound(Host.Level(new[] { "Gold bar", "Airhorn" }));
        var level = Host.Level(new[] { "Cash register" });
        RoundManager round = null;
        // Starting the round must print this one line and nothing else.
        Assert.Equal("Items loaded!" + Environment.NewLine, Printed(() => round = Host.StartRound(level)));
        foreach (var enemy in Enemies.Take(3))
            Assert.Same(Items(level)[0], Kill(enemy, new Vector3(1, 0, 1), round).itemProperties);
    }
}
