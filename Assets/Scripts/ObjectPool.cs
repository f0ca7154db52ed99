/*
 * Keeps a reusable supply of instances per prefab so that spawning and destroying objects mostly
 * hides and reshows existing ones instead of creating new ones. Instantiate takes the newest
 * hidden instance for a prefab or creates one and records its starting renderer and particle
 * state. Destroy hides a tracked instance and puts it back in the pool; untracked objects are
 * destroyed normally or over the network. A counter and a cap on prefab entries trigger purges
 * that destroy the least recently handed-out pooled instances. ManualStart drops entries for
 * objects already destroyed and then prewarms pools for monster kinds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries a single color setting, gray unless changed in the inspector.
/// </summary>
internal class NightLight : MonoBehaviour
{
    public Color FadeColor = Color.gray;
}

public static class ObjectPool
{
    public static readonly bool UsePool = true;
    public static readonly bool Prewarming = true;
    public static readonly bool KeepBetweenLevels = false;

    private const int LimitPrefabs = 15;
    private const int Limit = 50;
    private static bool purged = false;
    /// <summary>
    /// Counts every instance the pool tracks, live or pooled; it goes up on creation and down on
    /// each purge, clear or cleanup of a destroyed instance.
    /// </summary>
    private static int instatiateCount = 0;

    /// <summary>
    /// Maps a prefab to its hidden instances, used as a stack whose last element is handed out
    /// first.
    /// </summary>
    private static Dictionary<UnityEngine.Transform, List<UnityEngine.Transform>> Pool =
        new Dictionary<UnityEngine.Transform, List<UnityEngine.Transform>>();
    /// <summary>
    /// Maps each handed-out instance to its prefab; DestroyInternal uses this to decide whether an
    /// object goes back to the pool.
    /// </summary>
    private static Dictionary<UnityEngine.Transform, UnityEngine.Transform> LiveObjects = new Dictionary<UnityEngine.Transform, Transform>();
    /// <summary>
    /// Maps every tracked instance, live or pooled, to its prefab, so Purge can find an instance's
    /// pool.
    /// </summary>
    private static Dictionary<UnityEngine.Transform, UnityEngine.Transform> Prefabs = new Dictionary<UnityEngine.Transform, UnityEngine.Transform>();

    /// <summary>
    /// Snapshots of each instance's renderer, emitter and particle system state taken at creation,
    /// restored on reuse.
    /// </summary>
    private static Dictionary<UnityEngine.Transform, Dictionary<Renderer, bool>> VisibleRenderers =
        new Dictionary<UnityEngine.Transform, Dictionary<Renderer, bool>>();
    private static Dictionary<UnityEngine.Transform, Dictionary<ParticleEmitter, bool>> ParticleEmmiters =
        new Dictionary<UnityEngine.Transform, Dictionary<ParticleEmitter, bool>>();
    private static Dictionary<UnityEngine.Transform, Dictionary<ParticleSystem, bool>> ParticleSystems =
        new Dictionary<UnityEngine.Transform, Dictionary<ParticleSystem, bool>>();
    /// <summary>
    /// Seconds since startup when an instance was last handed out; prewarmed instances get -1000 so
    /// purges remove them first.
    /// </summary>
    private static Dictionary<UnityEngine.Transform, float> LastUsage = new Dictionary<UnityEngine.Transform, float>();

    private static bool AlreadyPrewarmed = false;

    #region prewarming

    public static void ManualStart()
    {
        // garbage collection
        var pool = new Dictionary<UnityEngine.Transform, List<UnityEngine.Transform>>(Pool);

        foreach (var entry in pool)
        {
            List<UnityEngine.Transform> pooled = entry.Value;
            for (int i = 0; i < pooled.Count; i++)
            {
                // Unity objects destroyed by a level load compare equal to null but still exist as
                // keys, so Forget can still remove their map entries.
                if (pooled[i] == null)
                {
                    Forget(pooled[i]);
                    // Swap-remove: the last element fills the gap and i is stepped back so that
                    // moved element is checked too.
                    pooled[i] = pooled[pooled.Count - 1];
                    pooled.RemoveAt(pooled.Count - 1);
                    instatiateCount--;
                    i--;
                }
            }
            if (pooled.Count == 0)
                Pool.Remove(entry.Key);
        }
        // Live instances the level load destroyed leave the pool's count and maps too.
        foreach (var instance in new List<UnityEngine.Transform>(LiveObjects.Keys))
        {
            if (instance == null)
            {
                LiveObjects.Remove(instance);
                Forget(instance);
                instatiateCount--;
            }
        }

        // The && binds tighter than ||, so with KeepBetweenLevels false prewarming runs on every
        // call that passes the other checks.
        if (!UsePool || !Prewarming || KeepBetweenLevels && AlreadyPrewarmed || The.Players == null)
            return;

        AlreadyPrewarmed = true;
        purged = false;

        Prewarm();
    }

    private static void Prewarm()
    {
        foreach (MonsterKind kind in Enum.GetValues(typeof(MonsterKind)))
        {
            if (kind == MonsterKind.None || kind == MonsterKind.MonsterCount)
                continue;
            // A kind is skipped only when the human player exists and has it locked and the enemy
            // also exists and has it locked.
            if (The.Players.Human != null && !The.Players.Human.IsUnlocked(kind) && The.Players.Human.Enemy != null && !The.Players.Human.Enemy.IsUnlocked(kind))
                continue;
            MonsterConfig config = MonstersSetup.GetMonsterConfig(kind, false);
            if (config != null && config.InitialPollSize > 0)
            {
                UnitPrefabConfig prefabConfig = PrefabLibrary.GetMonsterPrefabConfig(kind, false);
                if (prefabConfig != null)
                {
                    // A purge while this kind is prewarmed ends its prewarming, not the next kind's.
                    purged = false;
                    // Each pass creates a fresh instance and returns it to the pool, growing the
                    // pool by one until it holds InitialPollSize.
                    while (!Pool.ContainsKey(prefabConfig.transform) || Pool[prefabConfig.transform].Count < config.InitialPollSize)
                    {
                        // instantPool forces a new instance even if pooled ones exist and stamps
                        // it with usage time -1000.
                        Transform result = InstantiateInternal(prefabConfig.transform, Vector3.zero, Quaternion.identity, false, true);
                        if (result == null) break;
                        result.GetComponent<Animator>().enabled = false;
                        NetworkDestroy(result.gameObject);
                        // A purge during creation may shrink this pool, so stopping here keeps the
                        // loop from running on indefinitely.
                        if (purged) break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns every live instance to its pool; each one is in LiveObjects, so NetworkDestroy takes
    /// the pooling path and never destroys it.
    /// </summary>
    public static void HideAll()
    {

        var liveObjects = new List<Transform>(LiveObjects.Keys);
        foreach (var instance in liveObjects)
        {
            HideObject(instance);
            NetworkDestroy(instance.gameObject);
        }
    }

    #endregion

    #region instantiate

    public static Transform Instantiate(Transform prefab)
    {
        return InstantiateInternal(prefab, Vector3.zero, Quaternion.identity, false);
    }

    public static Transform Instantiate(Transform prefab, Vector3 position, Quaternion rotation)
    {
        return InstantiateInternal(prefab, position, rotation, false);
    }

    public static Transform NetworkInstantiate(Transform prefab, Vector3 position, Quaternion rotation)
    {
        return InstantiateInternal(prefab, position, rotation, NetworkLogic.IsNetworkGame());
    }

    public static Transform NetworkInstantiate(Transform prefab)
    {
        return InstantiateInternal(prefab, Vector3.zero, Quaternion.identity, NetworkLogic.IsNetworkGame());
    }

    private static Transform InstantiateInternal(Transform prefab, Vector3 position, Quaternion rotation, bool network, bool instantPool = false)
    {
        Transform result = null;
        // Network instances never enter the pool, so they are always created and destroyed fresh.
        if (UsePool && !network)
        {
            List<Transform> pooled;
            if (!Pool.TryGetValue(prefab, out pooled))
            {
                pooled = new List<Transform>();
                Pool.Add(prefab, pooled);
            }

            // Taking the last element makes removal constant time.
            if (!instantPool && pooled.Count > 0)
            {
                int index = pooled.Count - 1;
                result = pooled[index];
                pooled.RemoveAt(index);
                result.transform.position = position;
                result.transform.rotation = rotation;

                PrepareForLive(result, prefab, false);
                return result;
            }
        }

        if (network)
        {
            result = NetworkLogic.NetworkInstantiate(
                prefab,
                position, rotation);
        }
        else
        {
            result = (Transform)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }

        if (UsePool && !network)
        {
            // Keeps the instance alive across scene loads so the pool can be reused in the next
            // level.
            if (KeepBetweenLevels)
                UnityEngine.Object.DontDestroyOnLoad(result.gameObject);
            // Each snapshot records whether a part was active at creation, so reuse restores that
            // state rather than forcing everything on.
            Prefabs[result] = prefab;

            var renderers = new Dictionary<Renderer, bool>();
            VisibleRenderers.Add(result, renderers);
            foreach (var renderer in result.GetComponentsInChildren<Renderer>(true))
            {
                renderers.Add(renderer, renderer.enabled);
            }

            var emitters = new Dictionary<ParticleEmitter, bool>();
            ParticleEmmiters.Add(result, emitters);
            foreach (var emitter in result.GetComponentsInChildren<ParticleEmitter>(true))
            {
                emitters.Add(emitter, emitter.enabled);
            }

            var systems = new Dictionary<ParticleSystem, bool>();
            ParticleSystems.Add(result, systems);
            foreach (var system in result.GetComponentsInChildren<ParticleSystem>(true))
            {
                systems.Add(system, system.isPlaying);
            }

            instatiateCount++;
            PrepareForLive(result, prefab, instantPool);

            // Runs after PrepareForLive, so the new instance is live and cannot be picked by the
            // purge, which only looks at pooled instances.
            CheckAndPurge(prefab);
        }
        return result;
    }

    private static void CheckAndPurge(Transform prefab)
    {
        // For example, creating the 51st tracked instance raises the count to 51, above 50, so one
        // oldest pooled instance is destroyed if any pooled instance exists.
        if (instatiateCount > Limit)
            Purge(prefab, false);
        // Pool may hold more than LimitPrefabs keys, including empty lists added at creation; the
        // loop stops once a purge finds nothing to remove.
        while (Pool.Count > LimitPrefabs)
        {
            purged = false;
            Purge(prefab, true);
            if (!purged)
                break;
        }
    }

    private static void PrepareForLive(Transform result, Transform prefab, bool instantPool)
    {
        // Restores the creation-time snapshot; entries whose component was destroyed are skipped.
        foreach (var renderer in VisibleRenderers[result])
        {
            if (renderer.Key != null)
                renderer.Key.enabled = renderer.Value;
        }
        foreach (var emitter in ParticleEmmiters[result])
        {
            if (emitter.Key != null)
                emitter.Key.emit = emitter.Value;
        }
        foreach (var system in ParticleSystems[result])
        {
            if (system.Key != null)
                if (system.Value)
                    system.Key.Play();
                else
                    system.Key.Stop();
        }

        // Add throws on a key already present, so an instance must not be live twice; pooled
        // instances were removed from LiveObjects when returned.
        LiveObjects.Add(result, prefab);
        LastUsage[result] = instantPool ? -1000 : Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Ranks all pooled instances across every prefab by LastUsage, oldest first, and destroys
    /// either that oldest one or every pooled instance of its prefab; with nothing pooled, purged
    /// is left unchanged.
    /// </summary>
    private static void Purge(Transform forTheKing, bool allOfType)
    {
        List<Transform> allTransforms = new List<Transform>();
        foreach (var entry in Pool)
            foreach (var instance in entry.Value)
                allTransforms.Add(instance);
        if (allTransforms.Count > 0)
        {
            // Every pooled instance has a LastUsage entry because PrepareForLive set it before the
            // instance could be returned.
            allTransforms.Sort((a, b) => { return (int)(LastUsage[a] - LastUsage[b]); });
            
            if (allOfType)
            {
                var prefab = Prefabs[allTransforms[0]];
                var instances = new List<Transform>(Pool[prefab]);
                foreach (var instance in instances)
                {
                    RemoveFromPool(prefab, instance);
                    purged = true;
                }
            }
            else
            {
                var forRemove = allTransforms[0];
                RemoveFromPool(Prefabs[forRemove], forRemove);
                purged = true;
            }
        }
    }

    /// <summary>
    /// Called when an instance enters the pool: resets monster and health bar components, then
    /// turns off rendering and particles without deactivating the GameObject.
    /// </summary>
    private static void HideObject(Transform instance)
    {
        var monster = instance.GetComponent<Monster>();
        if (monster != null)
            monster.DestroyForPool();
        var healthBar = instance.GetComponent<HealthBar>();
        if (healthBar != null)
        {
            healthBar.SetVisible(false);
        }
        foreach (var renderer in VisibleRenderers[instance])
        {
            if (renderer.Key != null)
                renderer.Key.enabled = false;
        }
        foreach (var emitter in ParticleEmmiters[instance])
        {
            if (emitter.Key != null)
                emitter.Key.emit = false;
        }
        foreach (var system in ParticleSystems[instance])
        {
            if (system.Key != null)
                system.Key.Stop();
        }
        // The prefix is added on every hide, so an instance hidden twice carries it twice.
        instance.name = "Pool" + instance.name;
    }

    #endregion

    #region destroy

    public static void Destroy(GameObject go)
    {
        DestroyInternal(go, false);
    }

    public static void NetworkDestroy(GameObject go)
    {
        DestroyInternal(go, true);
    }

    /// <summary>
    /// Tracked live instances are pooled instead of destroyed; anything else, including network
    /// instances, is destroyed through the network or locally.
    /// </summary>
    private static void DestroyInternal(GameObject go, bool network)
    {
        if (LiveObjects.ContainsKey(go.transform))
        {
            var prefab = LiveObjects[go.transform];
            List<Transform> pooled;
            if (!Pool.TryGetValue(prefab, out pooled))
            {
                pooled = new List<Transform>();
                Pool.Add(prefab, pooled);
            }
            pooled.Add(go.transform);
            LiveObjects.Remove(go.transform);
            HideObject(go.transform);
        }
        else if (network)
        {
            NetworkLogic.NetworkDestroy(go);
        }
        else
        {
            UnityEngine.Object.Destroy(go);
        }
    }

    /// <summary>
    /// Destroys a pooled instance for good and drops its prefab key once the list is empty, so Pool
    /// only keeps non-empty lists created here.
    /// </summary>
    private static void RemoveFromPool(Transform prefab, Transform instance)
    {
        instatiateCount--;
        List<Transform> pooled = Pool[prefab];
        pooled.Remove(instance);
        if (pooled.Count == 0)
            Pool.Remove(prefab);
        Forget(instance);
        UnityEngine.Object.Destroy(instance.gameObject);
    }

    /// <summary>
    /// Removes an instance from every per-instance map except Pool and LiveObjects, which callers
    /// update themselves.
    /// </summary>
    private static void Forget(Transform instance)
    {
        Prefabs.Remove(instance);
        VisibleRenderers.Remove(instance);
        ParticleEmmiters.Remove(instance);
        ParticleSystems.Remove(instance);
        LastUsage.Remove(instance);
    }

    /// <summary>
    /// Destroys every pooled instance and leaves live ones untouched; copies are iterated because
    /// RemoveFromPool changes both the lists and Pool.
    /// </summary>
    public static void Clear()
    {
        foreach (var entry in new List<KeyValuePair<Transform, List<Transform>>>(Pool))
        {
            var instances = new List<Transform>(entry.Value);
            foreach (var instance in instances)
            {
                RemoveFromPool(entry.Key, instance);
            }
        }
    }

    #endregion
}
