/*
 * Forwards each buffered stat as a MobclickAgent event, named by the stat's evnt field, with its
 * other public fields as string parameters. Init must run before Write; it creates a GameObject
 * for the agent that survives scene loads, and Shutdown destroys it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

class UmengStatisticReporter : AbstractStatisticReporter
{
    private GameObject gameObject;
    private MobclickAgent mobclickAgent;

    public override void Write(GameUpdate gameUpdate)
    {
        foreach (var stat in gameUpdate.stats)
        {
            var dictionary = ConvertObjectToHashTable(stat);
            // evnt already serves as the event name, so it is removed from the parameters.
            dictionary.Remove("evnt");
            MobclickAgent.onEvent(stat.evnt, dictionary);
        }
    }

    public override void Init()
    {
        gameObject = new GameObject("_UmengStats");
        MobclickAgent.gameVersion = GlobalSetup.GameVersion;
        mobclickAgent = gameObject.AddComponent<MobclickAgent>();
        Object.DontDestroyOnLoad(gameObject);
    }

    public override void Shutdown()
    {
        MobclickAgent.onPause();
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Reads the object's public fields by reflection; fields whose value is null are left out.
    /// </summary>
    public static Dictionary<string, string> ConvertObjectToHashTable(object myObject)
    {
        var result = new Dictionary<string, string>();
        var fields = myObject.GetType().GetFields();

        foreach (var fieldInfo in fields)
        {
            var value = fieldInfo.GetValue(myObject);
            if (value != null)
            {
                result.Add(fieldInfo.Name, value.ToString());
            }
        }
        return result;
    }
}
