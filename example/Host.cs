// The host's part, played here as BepInEx inside Lethal Company plays it: hosts the game, loads MobDrops, starts a round
// on a level of the scrap named in the first argument, and kills the enemies named in the others.
using System;
using System.Collections.Generic;
using DalmeDex;
using Unity.Netcode;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        // Hosting first makes IsServer true for the round and every kill after it.
        NetworkManager.Singleton.StartHost();
        new GameObject().AddComponent<MobDropPlugin>();
        // args[0] holds item names split at commas: "Gold bar,Airhorn" gives a level of two scrap
        // items.
        var round = StartRound(Level(args[0].Split(',')));
        for (int i = 1; i < args.Length; i++)
            Kill(typeof(EnemyAI).Assembly.GetType(args[i]), new Vector3(10 * i, 0, -5 * i));
        for (int i = 0; i < round.receivedScrap.Length; i++)
        {
            round.receivedScrap[i].TryGet(out var networkObject);
            var drop = networkObject.GetComponent<GrabbableObject>();
            Console.WriteLine($"{drop.itemProperties.itemName} dropped at {drop.transform.position}, worth {round.receivedScrapValues[i]}");
        }
    }

    // Each name becomes a scrap item of the level, with a prefab that carries a GrabbableObject and a NetworkObject.
    public static SelectableLevel Level(IEnumerable<string> itemNames)
    {
        var level = new SelectableLevel();
        foreach (var itemName in itemNames)
        {
            var prefab = new GameObject();
            // Count is read before the Add below, so each item rests at a different z: 0 for the
            // first, 30 for the second.
            var item = new Item { itemName = itemName, spawnPrefab = prefab, restingRotation = new Vector3(0, 90, 30 * level.spawnableScrap.Count) };
            prefab.AddComponent<GrabbableObject>().itemProperties = item;
            prefab.AddComponent<NetworkObject>();
            level.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = item });
        }
        return level;
    }

    public static RoundManager StartRound(SelectableLevel level)
    {
        var round = new GameObject().AddComponent<RoundManager>();
        round.currentLevel = level;
        round.SpawnScrapInLevel();
        return round;
    }

    public static void Kill(Type enemy, Vector3 position)
    {
        var body = new GameObject();
        body.transform.position = position;
        ((EnemyAI)body.AddComponent(enemy)).KillEnemy();
    }
}
