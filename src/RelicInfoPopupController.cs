/*
 * Fills a relic popup's image and two texts, and hides the popup by deactivating its game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelicInfoPopupController : MonoBehaviour
{
    public Image relicImage;
    public Text relicName;
    public Text description;

    public void SetInfo(Sprite im, string name, string description)
    {
        relicImage.sprite=im;
        relicName.text = name;
        // The this prefix is needed because the description parameter hides the field of the same
        // name.
        this.description.text = description;
    }

    public void CloseWindow()
    {
        gameObject.SetActive(false);
    }
}
