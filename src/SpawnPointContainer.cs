/*
 * Holds a JSONOutput string shown as a multi-line box in the Inspector.
 */
using UnityEngine;

public class SpawnPointContainer : MonoBehaviour
{
	[Multiline]
	public string JSONOutput;
}
