/*
 * Gives each game object ID a lasting text color from chatColors. The ID maps are static, so every
 * instance shares the same assignments. The first Awake after startup or ClearAllStatics seeds the
 * color table from its own chatColors. GetColor then returns a cached color, tries the ID's
 * preferred slot, or falls back to the least-used color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChatTextColorPicker : MonoBehaviour {
    public List<Color> chatColors;
    private Text myText;
    private static Dictionary<int, Color> idToColor = new Dictionary<int, Color>();
    private static Dictionary<Color, List<int>> colorToIDs = new Dictionary<Color, List<int>>();

    // Use this for initialization
    void Awake () {
        myText = this.GetComponent<Text>();
        if(colorToIDs.Count == 0)
        {
            foreach(Color color in chatColors)
            {
                // Colors in the list must be distinct, because adding a duplicate key throws.
                colorToIDs.Add(color, new List<int>());
            }
        }
	}

    public static void ClearAllStatics() //For when object gets destroyed
    {
        idToColor = new Dictionary<int, Color>();
        colorToIDs = new Dictionary<Color, List<int>>();
    }

    public void SetColor(int gameObjectId)
    {
        myText.color = GetColor(gameObjectId);
    }

    private Color GetColor(int id)
    {
        if(idToColor.ContainsKey(id))
        {
            return idToColor[id];
        }
        else
        {
            // Abs keeps negative IDs in range: id -7 with three colors gives -7 % 3 = -1, so index
            // 1.
            int preferredIndex = Mathf.Abs(id % chatColors.Count);
            Color baseColor = chatColors[preferredIndex];
            if(colorToIDs[baseColor].Count == 0)
            {
                colorToIDs[baseColor].Add(id);
                idToColor.Add(id, baseColor);
                return baseColor;
            }
            else
            {
                int leastUsedCount = int.MaxValue;
                Color bestColor = chatColors[0];
                // Ties go to the first color met in dictionary order, because only a strictly
                // smaller count replaces the current pick.
                foreach(var entry in colorToIDs)
                {
                    if(entry.Value.Count < leastUsedCount)
                    {
                        bestColor = entry.Key;
                        leastUsedCount = entry.Value.Count;
                    }
                }
                colorToIDs[bestColor].Add(id);
                idToColor.Add(id, bestColor);
                return bestColor;
            }
        }
    }
}
