/*
 * Two seconds after Start, fades every SpriteRenderer on this object and its children together,
 * then destroys the object. Each frame the first renderer's alpha moves 5% toward zero and is
 * copied to all of them; starting from 1, it falls below 0.01 after about 90 frames.
 */
using UnityEngine;
using System.Collections;

public class ChainParticlesBehavior : MonoBehaviour {

    private SpriteRenderer[] childRenderers;

	// Use this for initialization
	void Start () {
        childRenderers = this.GetComponentsInChildren<SpriteRenderer>();
        this.Invoke("StartFadeOut", 2f);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void StartFadeOut()
    {
        StartCoroutine("FadeParticles");
    }

    IEnumerator FadeParticles()
    {
        while (childRenderers[0].color.a > .01f)
        {
            Color thisColor = childRenderers[0].color;
            thisColor.a = Mathf.Lerp(thisColor.a, 0f, .05f);
            foreach(SpriteRenderer sr in childRenderers)
            {
                sr.color = thisColor;
            }
            yield return null;
        }
        Destroy(this.gameObject);
    }
}
