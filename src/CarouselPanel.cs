/*
 * Attaches a public Name string to a GameObject, editable in the Inspector.
 */
using UnityEngine;

public class CarouselPanel : MonoBehaviour
{
    public string Name;
}
