/*
 * Holds a tutorial's animated object, its arrow, and whether input is blocked.
 */
using UnityEngine;

internal class TutorialAnimateObject
{
    public GameObject animateObject;
    public GameObject Arrow;
    public bool inputBlocked;
}
