/*
 * Tints this sprite each frame with the Inspector colour matching the AI director's current water
 * type. PortholeLightExtraColorBehavior copies the same renderer's colour at half alpha.
 */
using UnityEngine;

public class PortholeLightBehavior : MonoBehaviour
{
    public Color atlanticColor;
    public Color arcticColor;
    public Color stormyColor;
    public Color darkColor;
    public Color barnacleColor;
    public Color volcanicColor;
    public Color jellyColor;
    public Color gigerColor;
    public Color prehistoricColor;
    public Color endColor;

    /// <summary>
    /// Public so PortholeLightExtraColorBehavior can read its colour; Start replaces any Inspector
    /// value with this object's own SpriteRenderer.
    /// </summary>
    public SpriteRenderer myRenderer;

    // Use this for initialization
    void Start()
    {

        myRenderer = GetComponent<SpriteRenderer>();

    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is changed until the AI director exists and has a defined water type, so the
        // sprite keeps its existing colour until then.
        if (GameControllerBehavior.AIDM != null && GameControllerBehavior.AIDM.currentWaterType != AIDirectorBehavior.WaterType.Undefined)
        {


            // With no default case, any water type not listed here leaves the last colour in
            // place.
            switch (GameControllerBehavior.AIDM.currentWaterType)
            {
                case AIDirectorBehavior.WaterType.Atlantic:
                    myRenderer.color = atlanticColor;
                    break;
                case AIDirectorBehavior.WaterType.Arctic:
                    myRenderer.color = arcticColor;
                    break;
                case AIDirectorBehavior.WaterType.Storms:
                    myRenderer.color = stormyColor;
                    break;
                case AIDirectorBehavior.WaterType.Dark:
                    myRenderer.color = darkColor;
                    break;
                case AIDirectorBehavior.WaterType.Barnacled:
                    myRenderer.color = barnacleColor;
                    break;
                case AIDirectorBehavior.WaterType.Volcanic:
                    myRenderer.color = volcanicColor;
                    break;
                case AIDirectorBehavior.WaterType.Jellyfish:
                    myRenderer.color = jellyColor;
                    break;
                case AIDirectorBehavior.WaterType.Giger:
                    myRenderer.color = gigerColor;
                    break;
                case AIDirectorBehavior.WaterType.Prehistoric:
                    myRenderer.color = prehistoricColor;
                    break;
                case AIDirectorBehavior.WaterType.End:
                    myRenderer.color = endColor;
                    break;

            }

        }


    }
}
