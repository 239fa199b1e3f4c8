using UnityEngine;
using UnityEngine.UI;

public class CountdownTextBehavior : MonoBehaviour {
    Text myText;
    float countDownValue;
    bool canShow;

    // Start is called before the first frame update
    void Start() {
        myText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update() {
        // Shown as the nearest whole second, so 2.6 reads 3.
        countDownValue = Mathf.Round(GameControllerBehavior.subStats.explodeCountdownTimer);
        canShow = GameControllerBehavior.subStats.canCountToExplode;
        if (canShow) {
            myText.text = "Explosion in " + countDownValue.ToString() + "...";
        } else {
            // Blank the text so no stale count stays visible.
            myText.text = string.Empty;
        }
    }
}
