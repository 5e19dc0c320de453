/*
 * Lazily loads the single Database asset from Resources and builds dictionaries from its
 * serialized arrays: squad awards keyed by id, maps keyed by InternalName.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SO
{
    [CreateAssetMenu(menuName = "Scriptable Objects/Database")]
    public class Database : ScriptableObject
    {
        private static Database _asset;

        [SerializeField]
        private SquadAward[] squadAwardsArray;

        [SerializeField]
        private Map[] mapsArray;

        public Dictionary<int, SquadAward> SquadAwards = new();

        public Dictionary<string, Map> Maps = new();

        public static Database Asset
        {
            get
            {
                // Initialize runs only on this first load, so the dictionaries are filled once per
                // cached asset.
                if (_asset == null)
                {
                    _asset = Resources.Load<Database>("Scriptable Objects/Database");
                    _asset.Initialize();
                }
                return _asset;
            }
        }

        public void Initialize()
        {
            // Dictionary.Add throws on a duplicate id or InternalName, leaving Initialize part
            // done.
            foreach (var squadAward in squadAwardsArray)
            {
                SquadAwards.Add(squadAward.id, squadAward);
            }
            foreach (var map in mapsArray)
            {
                Maps.Add(map.InternalName, map);
            }
        }
    }
}
