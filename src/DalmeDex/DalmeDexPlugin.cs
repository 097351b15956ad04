/*
 * Spawns a random scrap item where certain enemies die, on the server only, and sends its value to
 * clients. A prefix on RoundManager.SpawnScrapInLevel stores the current level's scrap table and
 * the RoundManager. Eleven KillEnemy postfixes, one per enemy type, each pick an item from that
 * table and spawn it over the network with a value from 75 to 249. Each postfix records the object
 * and its value in two parallel lists and then calls syncScrap. syncScrap sends both whole lists
 * through the stored RoundManager's ClientRpc, so the level's scrap prefix must run before any
 * kill drop is handled.
 */
using System.Collections.Generic;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;
using BepInEx;
using BepInEx.Logging;
using Object = UnityEngine.Object;

namespace DalmeDex;
/// <summary>
/// MyGUID serves as both the BepInEx plugin ID and the Harmony instance ID below, so the two share
/// one identifier.
/// </summary>
[BepInPlugin(MyGUID, PluginName, VersionString)]
public class MobDropPlugin : BaseUnityPlugin
{

    private static MobDropPlugin Instance;

    /// <summary>
    /// Harmony instance keyed by MyGUID; PatchAll in Awake applies every nested [HarmonyPatch]
    /// class below through it.
    /// </summary>
    private static readonly Harmony Harmony = new Harmony(MyGUID);

    /// <summary>
    /// Starts as a separate source named after the plugin and is replaced with the plugin's own
    /// Logger in Awake, so writes after Awake go to this plugin's BepInEx log.
    /// </summary>
    public static ManualLogSource Log = new ManualLogSource(PluginName);

    /// <summary>
    /// Paired by index with listOfScrapValues: entry i holds the network object of the i-th drop,
    /// and entry i of the other list holds its value. Both lists only grow in this file, so each
    /// sync resends every drop recorded so far; after three kills both arrays hold three entries.
    /// </summary>
    private static List<NetworkObjectReference> listOfSpawnedScrap = new List<NetworkObjectReference>();

    /// <summary>
    /// Holds scrap values in the same order as listOfSpawnedScrap; the two Add calls in each
    /// postfix must stay together so the indices keep matching.
    /// </summary>
    private static List<int> listOfScrapValues = new List<int>();

    private void Awake()
    {
        Logger.LogInfo("Mod MobDrops, version of: " + VersionString + " is loading...");
        // PatchAll with no argument patches the calling assembly, which applies the RoundManager
        // prefix and all eleven enemy postfixes nested in this class.
        Harmony.PatchAll();
        Logger.LogInfo("Mod MobDrops, version of: " + VersionString + " is successfully loaded. YAY");

        // Reassigned only after patching; code that used Log before this point wrote to the source
        // created in the field initializer.
        Log = Logger;

        Instance = this;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    internal static AudioClip[] newSFX;
    private const string MyGUID = "com.DranoTor.MobDrops";
    private const string PluginName = "MobDrops";
    private const string VersionString = "1.3.0";
    /// <summary>
    /// Holds the spawn table of the last level whose SpawnScrapInLevel ran, set by
    /// PatchDrops.getScrap. It is null until then, and each drop picks one entry from it with equal
    /// chance per entry.
    /// </summary>
    private static List<SpawnableItemWithRarity> spawnableScrap;

    /// <summary>
    /// Postfix class for HoarderBugAI; the ten classes after it repeat the same body for other
    /// enemy types, so any change to the drop logic has to be made in all eleven.
    /// </summary>
    [HarmonyPatch(typeof(HoarderBugAI))]
    private class PatchHoarderDrop
    {
        /// <summary>
        /// Runs after KillEnemy returns on every peer that calls it. Only the server continues,
        /// because NetworkObject.Spawn is a server operation, and a spawn on each client as well
        /// would duplicate the drop.
        /// </summary>
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(HoarderBugAI __instance)
        {
            if (!__instance.IsServer) return;
            // Random.Range with ints excludes the upper bound, so a table of 12 entries gives an
            // index from 0 to 11. The item appears at the dead enemy's position with identity
            // rotation, which is replaced two lines down.
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            // Both adjustments happen before Spawn, so they apply to the object as it is first
            // spawned.
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            // The upper bound is exclusive, so values run from 75 to 249. The same number is set
            // locally here and sent to clients through syncScrap.
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            // destroyWithScene set to false keeps the network object alive when the scene it was
            // spawned in unloads.
            networkObj.Spawn(destroyWithScene: false);
            // The NetworkObject converts implicitly to a NetworkObjectReference, which is the
            // element type the ClientRpc array carries.
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            // Relies on PatchDrops.RM, which is set only once a level has spawned its scrap.
            PatchDrops.syncScrap();
        }
    }

    /// <summary>
    /// Same drop as the HoarderBugAI patch, attached to CentipedeAI.KillEnemy.
    /// </summary>
    [HarmonyPatch(typeof(CentipedeAI))]
    private class PatchCentipedeDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(CentipedeAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    /// <summary>
    /// Identical drop logic for BaboonBirdAI; only the patched type differs.
    /// </summary>
    [HarmonyPatch(typeof(BaboonBirdAI))]
    private class PatchBaboonDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(BaboonBirdAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(CrawlerAI))]
    private class PatchCrawlerDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(CrawlerAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(DoublewingAI))]
    private class PatchDoublewingDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(DoublewingAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(FlowermanAI))]
    private class PatchFlowermanDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(FlowermanAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    /// <summary>
    /// Identical drop logic for ForestGiantAI; only the patched type differs.
    /// </summary>
    [HarmonyPatch(typeof(ForestGiantAI))]
    private class PatchGiantDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(ForestGiantAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(MouthDogAI))]
    private class PatchDogDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(MouthDogAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(NutcrackerEnemyAI))]
    private class PatchNutcrackerDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(NutcrackerEnemyAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    [HarmonyPatch(typeof(PufferAI))]
    private class PatchPufferDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(PufferAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    /// <summary>
    /// Identical drop logic for SandSpiderAI, the last of the eleven enemy postfixes.
    /// </summary>
    [HarmonyPatch(typeof(SandSpiderAI))]
    private class PatchSpiderDrop
    {
        [HarmonyPatch("KillEnemy")]
        [HarmonyPostfix]
        private static void instantiateDrop(SandSpiderAI __instance)
        {
            if (!__instance.IsServer) return;
            var newObject = Object.Instantiate(spawnableScrap[Random.Range(0, spawnableScrap.Count)].spawnableItem.spawnPrefab, __instance.GetComponent<Transform>().position, Quaternion.identity);
            GrabbableObject grabobj = newObject.GetComponent<GrabbableObject>();
            grabobj.fallTime = 0f;
            grabobj.transform.rotation = Quaternion.Euler(grabobj.itemProperties.restingRotation);
            int scrapValue = Random.Range(75, 250);
            grabobj.SetScrapValue(scrapValue);
            var networkObj = newObject.GetComponent<NetworkObject>();
            networkObj.Spawn(destroyWithScene: false);
            listOfSpawnedScrap.Add(networkObj);
            listOfScrapValues.Add(scrapValue);
            PatchDrops.syncScrap();
        }
    }

    /// <summary>
    /// Prefix class on RoundManager that captures the state the enemy postfixes depend on: the
    /// level's scrap table and the RoundManager used to send the sync.
    /// </summary>
    [HarmonyPatch(typeof(RoundManager))]
    private class PatchDrops
    {
        /// <summary>
        /// Holds the RoundManager seen at the last SpawnScrapInLevel call; syncScrap calls through
        /// it, and it is null before that first call.
        /// </summary>
        private static RoundManager RM;

        /// <summary>
        /// Runs before each SpawnScrapInLevel call and overwrites both spawnableScrap and RM, so
        /// drops always use the latest level's table. The three-underscore parameter is Harmony's
        /// injection of the instance's currentLevel field.
        /// </summary>
        [HarmonyPatch("SpawnScrapInLevel")]
        [HarmonyPrefix]
        private static void getScrap(ref SelectableLevel ___currentLevel, RoundManager __instance)
        {
            spawnableScrap = ___currentLevel.spawnableScrap;
            RM = __instance;
            Debug.Log("Items loaded!");
        }

        /// <summary>
        /// Copies both lists to arrays and sends them in one ClientRpc. The arrays have equal
        /// length and matching order, which lets each client pair every object with its value.
        /// </summary>
        public static void syncScrap()
        {
            RM.SyncScrapValuesClientRpc(listOfSpawnedScrap.ToArray(), listOfScrapValues.ToArray());
        }
    }
}
