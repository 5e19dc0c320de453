/*
 * A pooled message object that records child objects spawned into it, so they go back to the pool
 * together with it.
 */
using System.Collections.Generic;
using Ez.Pooly;
using UnityEngine;

public class IngameMessageEntry : MonoBehaviour
{
    public void DespawnThis()
    {
        Utils.DespawnPoolyObjectsInList(this.ChildrenObjects);
        Pooly.Despawn(base.transform);
    }

    public void AddChild(GameObject child)
    {
        // Recreates the list if it was set to null, since the field is public.
        if (this.ChildrenObjects == null)
        {
            this.ChildrenObjects = new List<GameObject>();
        }
        this.ChildrenObjects.Add(child);
    }

    [HideInInspector]
    public List<GameObject> ChildrenObjects = new List<GameObject>();
}
