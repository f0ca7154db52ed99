using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script which support sigletone. This script will be destroyed if
/// same script attached. Use SingletonScript.RegisterSingleton() OnInit if you need.
/// </summary>
public class SingletonScript : Script
{
    /// <summary>
    /// Keyed by runtime type, so each subclass has its own slot. The shown code never removes
    /// entries.
    /// </summary>
    protected static Dictionary<Type, SingletonScript> singletons = new Dictionary<Type, SingletonScript>();

    /// <summary>
    /// Master or no
    /// </summary>
    public bool Master;

    /// <summary>
    /// Returns true only for the first instance of each concrete type. Later instances destroy
    /// their GameObject. An instance already marked Master returns false and changes nothing.
    /// </summary>
    protected bool RegisterSingleton()
    {
        if (Master)
        {
            return false;
        }

        if (singletons.ContainsKey(GetType()))
        {
            Destroy(gameObject);
            return false;
        }
        Master = true;
        singletons[GetType()] = this;
        DontDestroyOnLoad(gameObject);
        transform.parent = null;
        ManualInit();
        return true;
    }

    protected virtual void ManualInit()
    {
    }
}
