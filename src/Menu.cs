/*
 * Slides the shared Background panel left in steps of 60 until it reaches -960, revealing the
 * multiplayer view. It refuses to start while Multiplayer is sliding the same RectTransform back.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    private RectTransform Background;
    private Multiplayer multiplayer;
    private bool toMultiplayer = false;
    private float cooldown = 0;
    public void Start()
    {
        // Both tagged objects must exist in the scene, or Start throws.
        Background = GameObject.FindGameObjectWithTag("Background").GetComponent<RectTransform>();
        multiplayer = GameObject.FindGameObjectWithTag("Multiplayer").GetComponent<Multiplayer>();
    }

    public void Update()
    {
        if(toMultiplayer)
        {
            if(cooldown <= 0)
            {
                Background.offsetMin = new Vector2(Background.offsetMin.x - 60, Background.offsetMin.y);
                Background.offsetMax = new Vector2(Background.offsetMax.x - 60, Background.offsetMax.y);
                // After a step, the next frame only spends this cooldown, so the panel moves every
                // other frame: 16 steps of 60 from 0 reach -960 in about 32 frames.
                cooldown = 0.001f; 
                if(Background.offsetMin.x <= -960)
                {
                    toMultiplayer = false;
                }
            }
            else
            {
                cooldown -= Time.deltaTime;
            }
        }
    }

    public void Multiplayer()
    {
        if(multiplayer.isMoving() == false)
        {
            toMultiplayer = true;
        }
    }

    public void QuitGame() 
    {
        Application.Quit();
    }

    public bool isMoving()
    {
        return toMultiplayer;
    }
}
