/*
 * Drives a charge indicator. The Set methods choose a sprite for the current charge level and the
 * alpha that the child lights reach at the top of their pulse. In LateUpdate, while the power
 * switch is in state 0 and the EMP is not charged, the child lights pulse between minAlpha and
 * that level; once the EMP is charged they hold fullAlpha, and in any other switch state they go
 * dark. Set calls made before Start has cached the renderer are ignored.
 */
using UnityEngine;

public class EMPRechargeLightBehavior : MonoBehaviour {
    public Sprite empty;
    public Sprite oneThird;
    public Sprite twoThirds;
    public Sprite full;

    private SpriteRenderer myRenderer;
    public SpriteRenderer childLights;

    public float fullAlpha;
    public float twoThirdsAlpha;
    public float oneThirdAlpha;
    public float emptyAlpha;

    public MainPowerConsoleSwitchBehavior powerSwitch;

    private bool pulsate;
    private float desiredAlpha;
    private bool fullCharge = true;

    public float lerpSpeed = 3f;
    private bool fade = true;
    /// <summary>
    /// Floor of the pulse; fading stops once alpha drops below 1.1 times this value, which is
    /// 0.011.
    /// </summary>
    private float minAlpha = .01f;

    // Use this for initialization
    void Start () {
        myRenderer = GetComponent<SpriteRenderer>();
        desiredAlpha = fullAlpha;
	}
	
	void LateUpdate () {
        if (powerSwitch.switchState == 0 && !powerSwitch.EMPCharged) {
            pulsate = true;

            float curAlpha = childLights.color.a;

             // MoveTowards changes alpha by lerpSpeed per second, so with the default of 3 a drop
             // from 1 to 0.01 takes about a third of a second.
             if (fade)
            {
                if (curAlpha < minAlpha * 1.1f)
                {
                    fade = false;
                }
                else
                {
                    Color wantedColor = childLights.color;
                    wantedColor.a = Mathf.MoveTowards(wantedColor.a, minAlpha, Time.deltaTime * lerpSpeed);

                    childLights.color = wantedColor;
                }
            }
            else
            {
                // Rising ends once alpha passes 95% of the peak: with a desiredAlpha of 0.6 the
                // lights turn back after 0.57.
                if (curAlpha > desiredAlpha * .95f)
                {
                    fade = true;
                }
                else
                {
                    Color wantedColor = childLights.color;
                    wantedColor.a = Mathf.MoveTowards(wantedColor.a, desiredAlpha, Time.deltaTime * lerpSpeed);

                    childLights.color = wantedColor;
                }
            }
        }
        else
        {
            pulsate = false;

            if (powerSwitch.switchState != 0)
            {
                childLights.color = new Color(childLights.color.r, childLights.color.g, childLights.color.b, 0);
            }
            else
            {
                childLights.color = new Color(childLights.color.r, childLights.color.g, childLights.color.b, fullAlpha);
            }
        }
	}

    public void SetEmpty()
    {
        if (myRenderer != null)
        {
            myRenderer.sprite = empty;
            desiredAlpha = emptyAlpha; 
            
        }
    }

    public void SetOneThird()
    {
        if (myRenderer != null)
        {
            myRenderer.sprite = oneThird;
            desiredAlpha = oneThirdAlpha;
        }
    }

    public void SetTwoThirds()
    {
        if (myRenderer != null)
        {
            myRenderer.sprite = twoThirds;
            desiredAlpha = twoThirdsAlpha;
        }
    }

    public void SetFull()
    {
        if (myRenderer != null)
        {
            myRenderer.sprite = full;
            desiredAlpha = fullAlpha;
        }
    }
}
