/*
 * Picks the outfit for a civilization NPC from the current level's water type. On the server,
 * Start looks the outfit up, stores it in the skin component's synced outfit name and applies it.
 * GetOutfitForLayer is static and maps each handled water type to one outfit. Meteor and any
 * unhandled type both get MaleStandard.
 */
using UnityEngine;

public class CivilizationNPCSkinSelecter : MonoBehaviour
{
    public NPC_Skin mySkinComponent;

    // Use this for initialization
    void Start()
    {
        // Only the server chooses the outfit. Clients get it through NetworkNPCOutfitName.
        if (NetworkManagerBehavior.myPlayerNetworking.isServer)
        {
            NPC_Skin.OutfitName outfit = GetOutfitForLayer();
            mySkinComponent.NetworkNPCOutfitName = outfit;
            // Applied straight away here as well as stored, so the server shows the outfit at
            // once.
            mySkinComponent.SetSkinTo(outfit, true);
        }
    }

    public static NPC_Skin.OutfitName GetOutfitForLayer()
    {
        switch((GlobalStats.WaterType)GameControllerBehavior.exteriorLevelGenerator.waterType)
        {
            case GlobalStats.WaterType.Frozen:
                return NPC_Skin.OutfitName.YetiCrab;
            case GlobalStats.WaterType.Atlantic:
                return NPC_Skin.OutfitName.AtlanteanGolem;
            case GlobalStats.WaterType.Infected:
                return NPC_Skin.OutfitName.Barnacle;
            case GlobalStats.WaterType.Dark:
                return NPC_Skin.OutfitName.MeatGolem;
            case GlobalStats.WaterType.Aurelian:
                return NPC_Skin.OutfitName.Essence;
            case GlobalStats.WaterType.Mechanical:
                return NPC_Skin.OutfitName.Runt;
            case GlobalStats.WaterType.Meteor:
                return NPC_Skin.OutfitName.MaleStandard;
            case GlobalStats.WaterType.Prehistoric:
                return NPC_Skin.OutfitName.Egyptian;
            case GlobalStats.WaterType.Cursed:
                return NPC_Skin.OutfitName.Voodoo;
            case GlobalStats.WaterType.Volcanic:
                return NPC_Skin.OutfitName.TikiGolem;
            default:
                return NPC_Skin.OutfitName.MaleStandard;
        }
    }
}
