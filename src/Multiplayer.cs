/*
 * Mirrors Menu by sliding the shared Background 60 units right per step back to the menu, and
 * refuses to start while Menu is sliding it. It also loads the scene at build index 1 for room
 * setup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Multiplayer : MonoBehaviour
{
    private RectTransform Background;
    private Menu menu;
    private bool toMenu = false;
    private float cooldown = 0;

    public void Start()
    {
        Background = GameObject.FindGameObjectWithTag("Background").GetComponent<RectTransform>();
        menu = GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>();
    }

    public void Update()
    {
        if(toMenu)
        {
            if(cooldown <= 0)
            {
                // Uses the same every-other-frame cooldown as Menu, so the return takes about 32
                // frames.
                Background.offsetMin = new Vector2(Background.offsetMin.x + 60, Background.offsetMin.y);
                Background.offsetMax = new Vector2(Background.offsetMax.x + 60, Background.offsetMax.y);
                cooldown = 0.001f; 
                // Stops at the menu's position, 16 steps of 60 px from -960.
                if(Background.offsetMin.x >= 0)
                {
                    toMenu = false;
                }
            }
            else
            {
                cooldown -= Time.deltaTime;
            }
        }
    }

    public void Return()
    {
        if(menu.isMoving() == false)
        {
            toMenu = true;
        }
    }

    public void RoomCreator()
    {
        // Loads by build index, so the scene order in the build settings decides which scene
        // opens.
        SceneManager.LoadScene(1);
    }

    public bool isMoving()
    {
        return toMenu;
    }
}
