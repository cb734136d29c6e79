using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes as the player builds them, frame by frame, with a services folder of the tests' own.</summary>
public static class Play
{
    static Play()
    {
        Environment.SetEnvironmentVariable("GAME_SERVICES_DIR", Path.Combine(Path.GetTempPath(), "game-services-tests", Guid.NewGuid().ToString()));
        Scenes.Register();
    }

    /// <summary>Destroys everything, kept objects too, and starts the scene at index.</summary>
    public static void Scene(int index)
    {
        foreach (GameObject root in Engine.Roots) { UnityEngine.Object.Destroy(root); }
        RoomCreator.hostLobby = RoomCreator.guestLobby = null;
        Engine.Load(index);
        Frames(1);
    }

    /// <summary>The Game scene, as the host or as a started guest.</summary>
    public static GameManager Game(bool host)
    {
        Scene(2);
        NetworkManager manager = new GameObject("NetworkManager", typeof(NetworkManager), typeof(UnityTransport)).GetComponent<NetworkManager>();
        Frames(1);
        if (host) { manager.StartHost(); }
        return Named<GameManager>("GameManager");
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) { Engine.Frame(1 / 60f); }
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds * 60));

    public static void Do(string command) => Program.Command(command);

    /// <summary>The component on the scene's object with that name.</summary>
    public static T Named<T>(string name) =>
        Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).First(t => t.gameObject.name == name).GetComponent<T>();

    public static string Text(string name) => Named<TextMeshProUGUI>(name).text;

    public static RectTransform Background => GameObject.FindGameObjectWithTag("Background").GetComponent<RectTransform>();

    /// <summary>Runs a call of the other player's, signed in under a profile of its own.</summary>
    public static T AsOther<T>(Func<Task<T>> call)
    {
        Profile("other");
        try { return call().Result; }
        finally { Profile("device"); }
    }

    private static void Profile(string profile)
    {
        UnityServices.InitializeAsync(new InitializationOptions().SetProfile(profile)).Wait();
        if (!AuthenticationService.Instance.IsSignedIn) { AuthenticationService.Instance.SignInAnonymouslyAsync().Wait(); }
    }
}
