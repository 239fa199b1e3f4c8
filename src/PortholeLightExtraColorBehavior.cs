using UnityEngine;


public class PortholeLightExtraColorBehavior : MonoBehaviour
{
    PortholeLightBehavior myPorthole;
    SpriteRenderer myRenderer;
    // Use this for initialization
    void Start()
    {
        // Needs a PortholeLightBehavior on the parent object.
        myPorthole = transform.parent.GetComponent<PortholeLightBehavior>();
        myRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Color color = myPorthole.myRenderer.color;
        // Mirrors the parent's tint at half its alpha. For example, an alpha of 0.8 becomes 0.4.
        color.a /= 2;
        myRenderer.color = color;
    }
}
