/*
 * A MonoBehaviour whose Awake, Start, Update and LateUpdate are all empty, so attaching it to a
 * GameObject changes no behavior.
 */
using System;
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using DalmeDex.Patches;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

namespace DalmeDex.MonoBehaviours;
internal class DalmeDexComponent : MonoBehaviour
{
    public void Awake()
    {
        
    }

    public void Start()
    {
        
    }

    public void Update()
    {
        
    }

    public void LateUpdate()
    {
        
    }
}
