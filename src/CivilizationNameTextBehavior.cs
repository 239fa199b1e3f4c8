/*
 * Shows a civilization NPC's synced name in a script font and can fade it over to the plain font.
 * Start reads the message type from the linked CivilizationDialog. Player, bot, NPC and
 * time-traveller types get the normal font and count as translated at once. The other handled
 * types get their own font and stay untranslated until TranslateText is called. Update copies
 * myName into the text every frame, so the name shows once it has synced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CivilizationNameTextBehavior : MonoBehaviour
{
    public Font normalFont;
    public Font atlanteanFont;
    public Font odobenianFont;
    public Font pirateFont;
    public Font lampreyFont;
    public Font barnacleFont;
    public Font tikiFont;
    public Font jellyFont;
    public Font gigerFont;
    public Font egyptianFont;
    public Font scholarFont;

    public CivilizationDialog dialogueComponent;

    private Text myText;
    private PlayerNetworking.ChatMessageType fontType = PlayerNetworking.ChatMessageType.ATLANTEAN;
    /// <summary>
    /// Guards TranslateText against starting a second fade while one is running.
    /// </summary>
    private bool isTranslating = false;

    public bool translated = false;

    public float translateSpeed = 2f;

    // Use this for initialization
    void Start()
    {
       myText = GetComponent<Text>();
       // dialogueComponent has to be assigned before Start, because it is used here without a null
       // check.
       fontType = dialogueComponent.myMessageType;

       switch (fontType)
       {
	       case PlayerNetworking.ChatMessageType.PLAYER:
	           myText.font = normalFont;
	           translated = true;
	           break;
	       case PlayerNetworking.ChatMessageType.BOT:
                myText.font = normalFont;
                translated = true;
                break;
            case PlayerNetworking.ChatMessageType.NPC:
                myText.font = normalFont;
                translated = true;
                break;
            case PlayerNetworking.ChatMessageType.TIMETRAVELER:
                myText.font = normalFont;
                translated = true;
                break;
            case PlayerNetworking.ChatMessageType.ATLANTEAN:
                myText.font = atlanteanFont;
                break;
            case PlayerNetworking.ChatMessageType.ODOBENIAN:
                myText.font = odobenianFont;
                break;
             case PlayerNetworking.ChatMessageType.GHOSTPIRATE:
                myText.font = pirateFont;
                break;
             case PlayerNetworking.ChatMessageType.LAMPREY:
                myText.font = lampreyFont;
                break;
             case PlayerNetworking.ChatMessageType.BARNACLE:
                myText.font = barnacleFont;
                break;
             case PlayerNetworking.ChatMessageType.TIKI:
                myText.font = tikiFont;
                break;
            case PlayerNetworking.ChatMessageType.AURELIAN:
                myText.font = jellyFont;
                break;
            case PlayerNetworking.ChatMessageType.GIGER:
                myText.font = gigerFont;
                break;
            case PlayerNetworking.ChatMessageType.EGYPTIAN:
                myText.font = egyptianFont;
                break;
            case PlayerNetworking.ChatMessageType.SCHOLAR:
                myText.font = scholarFont;
                break;
            // An unlisted type keeps the Text's existing font and leaves translated false.
            default:
                break;
       }
    }

    public void TranslateText()
    {
        if (myText != null && !isTranslating && !translated)
        {
            StartCoroutine(TranslateNameText());
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (myText != null && dialogueComponent != null)
        {
            myText.text = dialogueComponent.myName;
        }
    }

    IEnumerator TranslateNameText()
    {
        isTranslating = true;

        // Lerp by deltaTime × translateSpeed shrinks the alpha by a fixed fraction each frame. At
        // 60 fps with speed 2 it goes from 1 to below 0.05 in about 88 frames, roughly 1.5
        // seconds.
        while (myText.color.a > 0.05f)
        {
            float desiredAlpha = Mathf.Lerp(myText.color.a, 0f, Time.deltaTime * translateSpeed);
            myText.color = new Color(myText.color.r, myText.color.g, myText.color.b, desiredAlpha);
            yield return null;
        }

        // The font is swapped while the text is almost invisible, before it fades back in to above
        // 0.99 alpha.
        myText.font = normalFont;

        while (myText.color.a < 0.99f)
        {
            float desiredAlpha = Mathf.Lerp(myText.color.a, 1f, Time.deltaTime * translateSpeed);
            myText.color = new Color(myText.color.r, myText.color.g, myText.color.b, desiredAlpha);
            yield return null;
        }

        translated = true;
        isTranslating = false;
    }
}
