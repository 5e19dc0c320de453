/*
 * Holds debug switches in a ScriptableObject asset, reached through a static property that loads
 * it from Resources on first use and caches it for later calls.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Debug Settings")]
public class DebugSettings : ScriptableObject
{
    private static DebugSettings _asset;

    public static DebugSettings Asset
    {
        get
        {
            // Unity's null check is also true for a destroyed asset, so the asset is loaded again
            // then; if no asset exists at that path, each access retries the load.
            if (_asset == null)
            {
                _asset = Resources.Load<DebugSettings>("Scriptable Objects/Debug Settings");
            }

            return _asset;
        }
    }

    public bool EnemyPositionsTest;

    public float EnemyPoseSwitchTimer = 8f;

    public bool UseTestUserAccounts;

    public bool UseDebuggingAccount;

    public bool FakeStoreAllowed = true;

    public bool StandardGameLogicActive => !EnemyPositionsTest;
}
