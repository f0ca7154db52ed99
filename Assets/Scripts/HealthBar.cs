// A unit's or building's health bar: follows its health and energy, and feeds the hero's bars on
// the screen (HPListener, EnergyListener) when it belongs to the local hero.
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public bool visible = true;
    internal Attackable attackable;
    private HPListener hpListener;
    private EnergyListener energyListener;
    private float shownHp = -1f;
    private float shownEnergy = -1f;

    private void Awake()
    {
        attackable = GetComponent<Attackable>();
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    public void SetListener(HPListener listener)
    {
        hpListener = listener;
        shownHp = -1f;
    }

    public void SetEnergyListener(EnergyListener listener)
    {
        energyListener = listener;
        shownEnergy = -1f;
    }

    private void LateUpdate()
    {
        if (attackable == null || attackable.config == null || (object)attackable.HP == null)
            return;
        float hp = attackable.HpPercent;
        float energy = attackable.config.MaxEnergy > 0f && (object)attackable.Energy != null ? attackable.EnergyPercent : 0f;
        if (hpListener != null && Mathf.Abs(hp - shownHp) > 0.0001f)
        {
            shownHp = hp;
            hpListener.updateHp(hp);
        }
        if (energyListener != null && Mathf.Abs(energy - shownEnergy) > 0.0001f)
        {
            shownEnergy = energy;
            energyListener.updateEnergy(energy);
        }
    }
}
