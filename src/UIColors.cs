/*
 * Holds rarity colors set in the inspector behind one persistent instance. Start keeps the first
 * copy and destroys later ones, and GetColorByRarity maps a rarity to its color.
 */
using UnityEngine;

/// <summary>
/// UI colors
/// </summary>
public class UIColors : MonoBehaviour
{
    //Properties
    public Color rarityCommon;
    public Color rarityUncommon;
    public Color rarityRare;
    public Color rarityLegendary;
    public Color rarityEpic;
    
    public static UIColors Instance;

    /// <summary>
    /// Instance stays null until Start runs.
    /// </summary>
    void Start()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        DontDestroyOnLoad(gameObject);
    }

    public Color GetColorByRarity(Constants.Rarity rarity) {
        switch(rarity) {
            case Constants.Rarity.Common:
                return rarityCommon;
            case Constants.Rarity.Rare:
                return rarityRare;
            case Constants.Rarity.Legendary:
                return rarityLegendary;
            case Constants.Rarity.Epic:
                return rarityEpic;
        }

        // Any rarity without a case above falls through to white.
        return Color.white;
    }}
