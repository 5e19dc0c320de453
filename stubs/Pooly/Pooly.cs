// Small replacement for the Pooly plug-in (Ez.Pooly.Pooly): a real pool of clones per item name; the host registers each item's prefab.
using System.Collections.Generic;
using UnityEngine;

namespace Ez.Pooly
{
    public static class Pooly
    {
        private class Item
        {
            public string Name;
            public GameObject Prefab;
            public int CloneCount;
            public readonly List<Transform> Spawned = new List<Transform>();
            public readonly List<Transform> Despawned = new List<Transform>();
        }

        private static readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private static readonly Dictionary<Transform, Item> itemOfClone = new Dictionary<Transform, Item>();

        static Pooly()
        {
            Engine.Resetting += () =>
            {
                items.Clear();
                itemOfClone.Clear();
            };
        }

        /// <summary>For the host and tests: makes an item spawnable by name (what the Pooly component's inspector list holds in the game).</summary>
        public static void RegisterItem(string itemName, GameObject prefab)
        {
            items[itemName] = new Item { Name = itemName, Prefab = prefab };
        }

        /// <summary>At a world position and rotation, at the top of the scene; the clone's scale is left as it is (the game resets it in OnSpawned).</summary>
        public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation)
        {
            Transform clone = TakeClone(itemName);
            if (clone == null)
                return null;
            clone.SetParent(null);
            clone.position = position;
            clone.rotation = rotation;
            return Activate(clone);
        }

        /// <summary>Under a parent: position and rotation are local to it; the clone's scale is left as it is.</summary>
        public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation, Transform parent)
        {
            Transform clone = TakeClone(itemName);
            if (clone == null)
                return null;
            clone.SetParent(parent, false);
            clone.localPosition = position;
            clone.localRotation = rotation;
            return Activate(clone);
        }

        /// <summary>Under a parent: position, rotation and scale are local to it.</summary>
        public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation, Vector3 localScale, Transform parent)
        {
            Transform clone = TakeClone(itemName);
            if (clone == null)
                return null;
            clone.SetParent(parent, false);
            clone.localPosition = position;
            clone.localRotation = rotation;
            clone.localScale = localScale;
            return Activate(clone);
        }

        public static void Despawn(Transform clone)
        {
            Item item;
            if (clone == null)
                return;
            if (!itemOfClone.TryGetValue(clone, out item))
            {
                Debug.LogWarning("[Pooly] " + clone.name + " was not spawned by Pooly; it is only deactivated");
                clone.gameObject.SetActive(false);
                return;
            }
            if (!item.Spawned.Remove(clone))
                return;
            clone.gameObject.SendMessage("OnDespawned");
            clone.gameObject.SetActive(false);
            clone.SetParent(null);   // back to the pool, off its parent, as the real pool keeps its clones
            item.Despawned.Add(clone);
        }

        public static void DespawnAllClones()
        {
            foreach (Item item in items.Values)
                DespawnAll(item);
        }

        public static void DespawnAllClonesOfPrefab(string itemName)
        {
            Item item;
            if (items.TryGetValue(itemName, out item))
                DespawnAll(item);
        }

        private static void DespawnAll(Item item)
        {
            foreach (Transform clone in item.Spawned.ToArray())
            {
                if (clone == null)
                    item.Spawned.Remove(clone);   // destroyed with its scene
                else
                    Despawn(clone);
            }
        }

        /// <summary>A despawned clone of the item if one is left, else a new clone of its prefab; null (with a warning) for an unknown item.</summary>
        private static Transform TakeClone(string itemName)
        {
            Item item;
            if (itemName == null || !items.TryGetValue(itemName, out item))
            {
                Debug.LogWarning("[Pooly] no item named " + itemName);
                return null;
            }
            item.Despawned.RemoveAll(c => c == null);
            Transform clone;
            if (item.Despawned.Count > 0)
            {
                clone = item.Despawned[item.Despawned.Count - 1];
                item.Despawned.RemoveAt(item.Despawned.Count - 1);
            }
            else
            {
                GameObject go = Object.Instantiate(item.Prefab);
                item.CloneCount++;
                go.name = item.Name + " (" + item.CloneCount + ")";
                clone = go.transform;
                itemOfClone[clone] = item;
            }
            item.Spawned.Add(clone);
            return clone;
        }

        private static Transform Activate(Transform clone)
        {
            clone.gameObject.SetActive(true);
            clone.gameObject.SendMessage("OnSpawned");
            return clone;
        }
    }
}
