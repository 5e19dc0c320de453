/*
 * Award asset with an id and sprite whose id picks the cup rule for a squad.
 */
using UnityEngine;

namespace SO
{
    [CreateAssetMenu(menuName = "Scriptable Objects/Squad Award")]
    public class SquadAward : ScriptableObject
    {
        public int id;
        public Sprite Image;

        public bool AvailableForSquad(SquadData squad)
        {
            // Ids 1, 2 and 3 need at least one gold, silver or bronze cup; other ids are never
            // available.
            switch (id)
            {
                case 1:
                    return squad.GoldCups > 0;
                case 2:
                    return squad.SilverCups > 0;
                case 3:
                    return squad.BronzeCups > 0;
                default:
                    return false;
            }
        }
    }
}
