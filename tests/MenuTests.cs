/*
 * Checks the main menu's buttons. Multiplayer and Return slide the tagged Background rect by 960
 * units horizontally, Rooms switches the active scene and shifts it vertically, and Quit must
 * raise Application.quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using static Play;

public class MenuTests
{
    [Fact]
    public void Multiplayer_slides_the_background_left()
    {
        Scene(0);
        Do("click Multiplayer");
        Seconds(1);
        Assert.Equal(-960, Background.offsetMin.x);
        Assert.Equal(-960, Background.offsetMax.x);
    }

    [Fact]
    public void Return_slides_back_to_the_menu_and_Multiplayer_waits_for_it()
    {
        Scene(0);
        Do("click Multiplayer");
        Seconds(1);
        Do("click Return");
        // Multiplayer is clicked only 4 frames into Return's slide. The background still ends at 0
        // rather than −960, so that click started no new slide.
        Frames(4);
        Do("click Multiplayer");
        Seconds(1);
        Assert.Equal(0, Background.offsetMin.x);
    }

    [Fact]
    public void Rooms_loads_the_rooms_scene()
    {
        Scene(0);
        Do("click Rooms");
        Frames(1);
        Assert.Equal("Rooms", SceneManager.GetActiveScene().name);
        Assert.Equal(-960, Background.offsetMin.y);
    }

    [Fact]
    public void Quit_quits()
    {
        Scene(0);
        bool quit = false;
        // The handler is kept in a variable so the same delegate can be removed from the static
        // event, and later tests don't set a dead flag.
        Action quitting = () => quit = true;
        Application.quitting += quitting;
        Do("click Quit");
        Application.quitting -= quitting;
        Assert.True(quit);
    }
}
