/*
 * Comix subclass with an empty StartLevelComix, which InitialComixOriginal and InitialComixPaged
 * override.
 */
using UnityEngine;

public class InitialComix : Comix {
    protected override void StartLevelComix()
    {
    }
}
