using UnityEngine;
using UnityEngine.Networking;

public class NPC_Skin : NetworkBehaviour {

	public enum OutfitName { MaleStandard, AtlanteanGolem, Barnacle, Egyptian, Essence, MeatGolem, Runt, TikiGolem, Voodoo, YetiCrab }

	[SyncVar]
	public OutfitName NPCOutfitName;
	public SpriteRenderer outfitRenderer;
	// One sprite per outfit, in OutfitName order.
	public Sprite[] outfitSprites;

	public OutfitName NetworkNPCOutfitName { get { return NPCOutfitName; } set { SetSyncVar(value, ref NPCOutfitName, 1u); } }

	// Shows the outfit the NPC arrived with (a client's copy gets it through the sync var).
	void Start () {
		SetSkinTo(NPCOutfitName, true);
	}

	// Records the outfit; swapSprite also puts its sprite on the renderer.
	public void SetSkinTo(OutfitName outfit, bool swapSprite) {
		NPCOutfitName = outfit;
		if (swapSprite) {
			outfitRenderer.sprite = outfitSprites[(int)outfit];
		}
	}
}
