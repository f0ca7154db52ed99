/*
 * Abstract set of callbacks through which a component reacts to a building's hits, cooldown and
 * health percentages, upgrades, readiness, state changes and destruction.
 */
using Assets.Scripts.Common.Components;
using UnityEngine;

public abstract class IBuildingStateListener : Script
{
    public abstract void OnHit(BuildingKind kind, float damage);
    public abstract void UpdateCooldownPercent(float percent);
    public abstract void UpdateHealthPercent(float healthPercent);
    public abstract void OnDestroyBuilding(bool sold);
    public abstract void OnUpgradeFinish();
    public abstract void OnUpgradeStart();
    public abstract void OnBuildingReady(bool manually);
    public abstract void OnBuildingStateChanged(Building.State state);
};
