/*
 * Drives the room screen (scene 1) against the lobby service, with the local player as host or
 * guest. AsOther plays the second player: it signs in under a separate profile for one call, then
 * switches back. Room re-reads the current lobby from the service, so assertions see server state,
 * not the screen's cached copy. After a change made by the other player, tests wait about two
 * seconds of frames before checking the screen. Each test resets the scene first, which also
 * clears both stored lobbies.
 */
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Play;

public class RoomTests
{
    /// <summary>
    /// Depends on the profile currently signed in. Inside AsOther it would give the other player's
    /// id.
    /// </summary>
    private static string Me => AuthenticationService.Instance.PlayerId;

    /// <summary>
    /// Uses hostLobby, or guestLobby when that is null. With both null, reading Id throws.
    /// </summary>
    private static Lobby Room => LobbyService.Instance.GetLobbyAsync((RoomCreator.hostLobby ?? RoomCreator.guestLobby).Id).Result;

    /// <summary>The host's side: signed in, a room created and a guest that joins it.</summary>
    private static Lobby Hosted()
    {
        Scene(1);
        Do("click Create");
        // The other player joins by the code shown on screen. The lobby it gets back lists the
        // host first.
        return AsOther(() => Lobbies.Instance.JoinLobbyByCodeAsync(Text("Code")));
    }

    /// <summary>The guest's side: the other player's room, joined by its code typed in lower case.</summary>
    private static Lobby Joined()
    {
        // Gives the other player's room the StartGame key set to "0", the same value the screen's
        // own Create stores.
        Lobby lobby = AsOther(() => LobbyService.Instance.CreateLobbyAsync("room", 2, new CreateLobbyOptions
        {
            Data = new Dictionary<string, DataObject> { { "StartGame", new DataObject(DataObject.VisibilityOptions.Member, "0") } }
        }));
        Scene(1);
        // Typed in lower case to check that input is upper-cased.
        Do("type " + lobby.LobbyCode.ToLower());
        Do("click Join");
        return lobby;
    }

    [Fact]
    public void Host_creates_a_room_and_sees_its_guest_come_and_go()
    {
        Scene(1);
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Do("click Create");
        Assert.Matches("^[A-Z]{6}$", Text("Code"));
        Assert.Equal("Gracz " + Me + "(ty)", Text("Host"));
        Assert.Equal("Usuń pokój", Text("QuitLabel"));
        // "0" in StartGame marks a room whose game has not started.
        Assert.Equal("0", Room.Data["StartGame"].Value);
        Seconds(1);
        Assert.Equal(0, Background.offsetMin.y);

        // Players[1] is the joiner; index 0 is the host.
        string guest = AsOther(() => Lobbies.Instance.JoinLobbyByCodeAsync(Text("Code"))).Players[1].Id;
        Seconds(2);
        Assert.Equal("Gracz " + guest, Text("Guest"));
        // The Kick button shows at half scale while a guest is present. Start drops to scale 0
        // once the guest is gone.
        Assert.Equal(0.5f, Named<Transform>("Kick").localScale.x);
        // The async lambda returns 0 only because AsOther needs a Task with a result.
        AsOther(async () => { await LobbyService.Instance.RemovePlayerAsync(Room.Id, guest); return 0; });
        Seconds(2);
        Assert.Equal("", Text("Guest"));
        Assert.Equal(0, Named<Transform>("Start").localScale.x);
    }

    [Fact]
    public void Host_kicks_the_guest()
    {
        Hosted();
        Seconds(2);
        Do("click Kick");
        // No frames are stepped after the click, so the kick has reached the service by the time
        // Do returns.
        Assert.Single(Room.Players);
    }

    [Fact]
    public void Host_deletes_the_room()
    {
        string id = Hosted().Id;
        Do("click Quit");
        // Fetching a deleted lobby fails. .Result wraps the failure in an AggregateException,
        // hence ThrowsAny rather than a specific type.
        Assert.ThrowsAny<Exception>(() => LobbyService.Instance.GetLobbyAsync(id).Result);
        Assert.Equal("", Text("Code"));
    }

    [Fact]
    public void Typing_upper_cases_the_code()
    {
        Scene(1);
        Do("type ab1c");
        Assert.Equal("AB1C", Text("CodeInput"));
    }

    [Fact]
    public void Guest_joins_by_code_and_leaves()
    {
        Lobby lobby = Joined();
        Assert.Equal(lobby.LobbyCode, Text("Code"));
        Assert.Equal("Gracz " + lobby.Players[0].Id, Text("Host"));
        Assert.Equal("Gracz " + Me + "(ty)", Text("Guest"));
        Assert.Equal("Opuść pokój", Text("QuitLabel"));
        Seconds(1);
        Assert.Equal(0, Background.offsetMin.y);

        Do("click Quit");
        Seconds(1);
        Assert.Single(LobbyService.Instance.GetLobbyAsync(lobby.Id).Result.Players);
        Assert.Equal("", Text("Host") + Text("Guest") + Text("Code"));
        Assert.Equal(-960, Background.offsetMin.y);
    }

    [Fact]
    public void Join_tells_an_unknown_or_full_room_and_ignores_other_lengths()
    {
        Scene(1);
        // Three characters are not a code length Join acts on: no error is shown and no room is
        // joined.
        Do("type abc");
        Do("click Join");
        Assert.Equal("", Text("Error") + Text("Code"));
        // Six letters have the right length but name no room, so the missing-room error appears.
        Do("type qqqqqq");
        Do("click Join");
        Assert.Equal("Pokój do którego prubujesz dołączyć nie istnieje", Text("Error"));

        // A one-seat room is already full with its creator in it.
        Lobby full = AsOther(() => LobbyService.Instance.CreateLobbyAsync("full", 1, new CreateLobbyOptions()));
        Do("type " + full.LobbyCode);
        Do("click Join");
        Assert.Equal("Pokój do którego próbujesz dołączyć jest pełny", Text("Error"));
    }

    [Fact]
    public void Guest_is_told_when_kicked_or_when_the_room_is_deleted()
    {
        Lobby lobby = Joined();
        // Copied before AsOther, since Me inside the lambda would give the other player's id.
        string me = Me;
        AsOther(async () => { await LobbyService.Instance.RemovePlayerAsync(lobby.Id, me); return 0; });
        // 2.1 s gives 126 frames for the screen to notice the removal.
        Seconds(2.1f);
        Assert.Equal("Zostałeś wyrzucony z pokoju", Text("Error"));

        lobby = Joined();
        AsOther(async () => { await LobbyService.Instance.DeleteLobbyAsync(lobby.Id); return 0; });
        Seconds(2.1f);
        Assert.Equal("Pokój w którym byłeś został usunięty", Text("Error"));
        // Deletion also clears the stored guest lobby.
        Assert.Null(RoomCreator.guestLobby);
    }

    [Fact]
    public void Start_takes_the_host_and_then_its_guest_to_the_game()
    {
        Hosted();
        Seconds(2);
        Do("click Start");
        Frames(2);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // After Start, StartGame no longer holds "0" but a value the host wrote. That value is
        // reused below.
        string relayCode = LobbyService.Instance.GetLobbyAsync(RoomCreator.hostLobby.Id).Result.Data["StartGame"].Value;

        // The guest of another room whose host publishes that relay code.
        Lobby lobby = Joined();
        AsOther(() => Lobbies.Instance.UpdateLobbyAsync(lobby.Id, new UpdateLobbyOptions
        {
            Data = new Dictionary<string, DataObject> { { "StartGame", new DataObject(DataObject.VisibilityOptions.Member, relayCode) } }
        }));
        // 2.2 s of frames lets the guest see the changed value and load the Game scene.
        Seconds(2.2f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }
}
