/*
 * Periodically slides the shared material's texture offset between 0 and 0.5, switching direction
 * on each slide, so every renderer using that material moves too. Waits count down in unscaled
 * time: 1 s the first time, then timeBetweenScroll. The slide itself uses scaled time, so a zero
 * time scale halts a slide partway while the countdown continues.
 */
using UnityEngine;

public class Bande : MonoBehaviour {


    public bool scroll = false;
    public Material material;
    public float offsetY = 0;
    public bool scrollDown = false;
    public float timeBetweenScroll = 3f;
    private float timeUntilScroll = 1f;
    public float scrollTime = 1f;
    // Use this for initialization
    void Start()
    {
        offsetY = 0;
        material = GetComponent<MeshRenderer>().sharedMaterial;
        scrollDown = true;
    }

    // Update is called once per frame
    public void Update()
    {

        if (scroll)
        {
            if (!scrollDown)
            {
                offsetY -= Time.deltaTime / scrollTime;
                // Clamping to exactly 0 here (and to 0.5 below) is what lets the equality checks
                // end a slide. With scrollTime 1, a slide takes half a second.
                if (offsetY < 0) offsetY = 0;
                material.mainTextureOffset = new Vector2(0, offsetY);
                if (offsetY == 0)
                {
                    scrollDown = true;
                    scroll = false;
                }
            }
            else
            {
                offsetY += Time.deltaTime / scrollTime;
                if (offsetY > 0.5f) offsetY = 0.5f;
                material.mainTextureOffset = new Vector2(0, offsetY);
                if (offsetY == 0.5)
                {
                    scrollDown = false;
                    scroll = false;
                }
            }

        }
        else
        {
            timeUntilScroll -= Time.unscaledDeltaTime;
            if (timeUntilScroll < 0)
            {
                timeUntilScroll = timeBetweenScroll;
                scroll = true;
            }
        }
    }
}
