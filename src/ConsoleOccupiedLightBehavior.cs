using UnityEngine;

public class ConsoleOccupiedLightBehavior : MonoBehaviour
{
    [SerializeField]
    public Sprite occupiedSprite;
    [SerializeField]
    public Sprite availableSprite;
    [SerializeField]
    public SpriteRenderer spriteRenderer;
    // Start is called before the first frame update
    void Start()
    {
        // Replaces any Inspector-assigned renderer with this object's own; calls before Start use
        // the Inspector value.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Red shows the occupied sprite; green shows the available one.
    /// </summary>
    public void TurnRed()
    {
        spriteRenderer.sprite = occupiedSprite;
    }

    public void TurnGreen()
    {
        spriteRenderer.sprite = availableSprite;
    }
}
