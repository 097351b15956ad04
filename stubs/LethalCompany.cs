// Stand-in for Lethal Company's own game classes, which can't be had here: only the members that MobDrops, its example and its tests call.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class RoundManager : NetworkBehaviour
{
    public SelectableLevel currentLevel;

    // What the clients received with the last SyncScrapValuesClientRpc.
    public NetworkObjectReference[] receivedScrap = [];
    public int[] receivedScrapValues = [];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnScrapInLevel() { }

    /// <summary>
    /// Stores the arrays directly instead of sending an RPC to clients.
    /// </summary>
    public void SyncScrapValuesClientRpc(NetworkObjectReference[] spawnedScrap, int[] allScrapValue)
    {
        receivedScrap = spawnedScrap;
        receivedScrapValues = allScrapValue;
    }
}

public class SelectableLevel
{
    public List<SpawnableItemWithRarity> spawnableScrap = new();
}

public class SpawnableItemWithRarity
{
    public Item spawnableItem;
}

public class Item
{
    public string itemName;
    public GameObject spawnPrefab;
    public Vector3 restingRotation;
}

public class GrabbableObject : NetworkBehaviour
{
    public float fallTime;
    public Item itemProperties;
    public int scrapValue;

    public void SetScrapValue(int setValueTo) => scrapValue = setValueTo;
}

// Each enemy declares KillEnemy itself, as in the game, so that each patch class patches its own enemy.
public class EnemyAI : NetworkBehaviour
{
    public virtual void KillEnemy(bool destroy = false) { }
}

public class HoarderBugAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class CentipedeAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class BaboonBirdAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class CrawlerAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class DoublewingAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class FlowermanAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class ForestGiantAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class MouthDogAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class NutcrackerEnemyAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class PufferAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }
public class SandSpiderAI : EnemyAI { public override void KillEnemy(bool destroy = false) { } }

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour { }
}
