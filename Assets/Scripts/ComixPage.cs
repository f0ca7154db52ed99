/*
 * Marks a comic page object and holds a reference to its Baloon object.
 */
using UnityEngine;

public class ComixPage : MonoBehaviour
{
    public GameObject Baloon;
}
