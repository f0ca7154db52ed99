/*
 * Holds the player's resource amounts and permanent enchants in memory, with lives capped at
 * RubySetup.MaxLives. Set and AddLocally write amounts, and Fits and Consume check and spend them.
 * An enchant is recorded both in the set and as a resource of 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerSynchronizedWealth : PlayerWealth
{
    #region Private fields
    /// <summary>
    /// A missing key reads as 0 through Get but fails Fits and Consume.
    /// </summary>
    public Dictionary<WealthType, pint> Resources;
    #endregion

    #region Protected fields
    #endregion

    #region Public fields
    public DateTime lastHeartIncrease;
    public HashSet<WealthType> enchants = new HashSet<WealthType>();

    #endregion

    #region Constructors

    public ServerSynchronizedWealth()
        : base()
    {
        Resources = new Dictionary<WealthType, pint>();
        Resources[WealthType.RUBIES] = 0;
        // A new player starts with no rubies and full lives.
        Resources[WealthType.LIVES] = RubySetup.MaxLives;

        lastHeartIncrease = DateTime.UtcNow;
    }
    #endregion

    #region Public methods

    public bool Fits(WealthType resourceType, int value)
    {
        if (!Resources.ContainsKey(resourceType) || Resources[resourceType] < value)
        {
            return false;
        }
        return true;
    }

    public bool Consume(WealthType resourceType, int value, TransactionType type)
    {
        // Uses the same test as Fits and subtracts only when it passes, so a balance never goes
        // below zero here.
        if (!Resources.ContainsKey(resourceType) || Resources[resourceType] < value)
        {
            return false;
        }
        Resources[resourceType] -= value;
        return true;
    }

    public int Get(WealthType resourceType)
    {
        pint amount;
        if (Resources.TryGetValue(resourceType, out amount))
        {
            return amount;
        }
        return 0;
    }

    public void Set(WealthType resourceType, int amount)
    {
        if (resourceType == WealthType.LIVES)
        {
            // Lives are capped: setting 8 with a maximum of 5 stores 5. There is no lower bound.
            amount = Mathf.Min(RubySetup.MaxLives, amount);
        }

        Resources[resourceType] = amount;
    }

    public bool HasEnchant(WealthType itemType)
    {
        return enchants.Contains(itemType);
    }

    public void GiveEnchant(WealthType itemType)
    {
        enchants.Add(itemType);
        // The enchant also appears as a resource of 1, so Get returns 1 until RemoveEnchant
        // deletes both.
        Resources[itemType] = 1;
    }

    public void RemoveEnchant(WealthType itemType)
    {
        Resources.Remove(itemType);
        enchants.Remove(itemType);
    }

    public DateTime LastHeartIncrease
    {
        get { return lastHeartIncrease; }
        set { lastHeartIncrease = value; }
    }


    public void AddLocally(WealthType resourceType, int amount, TransactionType txType, DateTime when)
    {
        if (!Resources.ContainsKey(resourceType))
        {
            Resources.Add(resourceType, 0);
        }
        // Example: 4 lives plus 3 with a cap of 5 stores 5. Negative amounts subtract with no
        // floor.
        int updated = Resources[resourceType] + amount;
        if (resourceType == WealthType.LIVES)
        {
            updated = Mathf.Min(RubySetup.MaxLives, updated);
        }
        Resources[resourceType] = updated;
    }
    #endregion
}
