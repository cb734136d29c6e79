// Stand-in for Unity's online services (Unity.Services.Core, .Authentication, .Lobbies, .Relay):
// sign-in gives each process its own random player id; lobbies, relay join codes and the scene a
// relay host loads are small files in one folder that the player processes on this machine share
// (GAME_SERVICES_DIR, or "game-services" under the system temp folder).
using System.Text.Json;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal string profile = "default";

        public InitializationOptions SetProfile(string profile)
        {
            this.profile = profile;
            return this;
        }
    }

    public static class UnityServices
    {
        /// <summary>Each profile keeps its own signed-in player.</summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            AuthenticationService.Instance.profile = options.profile;
            return Task.CompletedTask;
        }

        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SERVICES_DIR") ?? Path.Combine(Path.GetTempPath(), "game-services");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string Read(string name)
        {
            try { return File.ReadAllText(Path.Combine(Folder, name)); }
            catch (FileNotFoundException) { return null; }
        }

        /// <summary>Replaces the file at once, so a reader never sees half of it.</summary>
        internal static void Write(string name, string text)
        {
            string temp = Path.Combine(Folder, Guid.NewGuid() + ".tmp");
            File.WriteAllText(temp, text);
            File.Move(temp, Path.Combine(Folder, name), true);
        }

        internal static string RandomCode() =>
            new string(Enumerable.Range(0, 6).Select(_ => (char)('A' + System.Random.Shared.Next(26))).ToArray());
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        private readonly Dictionary<string, string> players = new Dictionary<string, string>();
        internal string profile = "default";

        public string PlayerId => players.GetValueOrDefault(profile);
        public bool IsSignedIn => PlayerId != null;

        public Task SignInAnonymouslyAsync()
        {
            // Each sign-in makes a new random id for the profile, unlike the Authentication
            // service, which reuses a cached session for a profile.
            players[profile] = Guid.NewGuid().ToString("N").Substring(0, 20);
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies
{
    using Unity.Services.Core;

    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message) { }
    }

    public class CreateLobbyOptions
    {
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class UpdateLobbyOptions
    {
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public static class Lobbies
    {
        public static LobbyService Instance => LobbyService.Instance;
    }

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();

        private static string FileOf(string lobbyId) => "lobby-" + lobbyId + ".json";

        private static Lobby Load(string lobbyId)
        {
            string json = UnityServices.Read(FileOf(lobbyId));
            return json == null ? throw new LobbyServiceException("lobby not found") : JsonSerializer.Deserialize<Lobby>(json);
        }

        private static Lobby Save(Lobby lobby)
        {
            UnityServices.Write(FileOf(lobby.Id), JsonSerializer.Serialize(lobby));
            return lobby;
        }

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            return Task.FromResult(Save(new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = lobbyName,
                MaxPlayers = maxPlayers,
                LobbyCode = UnityServices.RandomCode(),
                Players = new List<Player> { new Player(AuthenticationService.Instance.PlayerId) },
                Data = options.Data
            }));
        }

        public Task<Lobby> GetLobbyAsync(string lobbyId) => Task.FromResult(Load(lobbyId));

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode)
        {
            Lobby lobby = Directory.GetFiles(UnityServices.Folder, FileOf("*"))
                .Select(f => Load(Path.GetFileNameWithoutExtension(f).Substring(6)))
                .FirstOrDefault(l => l.LobbyCode == lobbyCode) ?? throw new LobbyServiceException("lobby not found");
            // A full lobby throws a LobbyServiceException that carries only a message, without the
            // reason code the Lobby service's exception has.
            if (lobby.Players.Count >= lobby.MaxPlayers) { throw new LobbyServiceException("lobby is full"); }
            lobby.Players.Add(new Player(AuthenticationService.Instance.PlayerId));
            return Task.FromResult(Save(lobby));
        }

        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options)
        {
            Lobby lobby = Load(lobbyId);
            foreach (KeyValuePair<string, DataObject> entry in options.Data) { lobby.Data[entry.Key] = entry.Value; }
            return Task.FromResult(Save(lobby));
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            Lobby lobby = Load(lobbyId);
            lobby.Players.RemoveAll(p => p.Id == playerId);
            return Task.FromResult(Save(lobby));
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            Load(lobbyId);
            File.Delete(Path.Combine(UnityServices.Folder, FileOf(lobbyId)));
            return Task.CompletedTask;
        }

        /// <summary>Keeps the lobby alive: marks its file as written now.</summary>
        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            Load(lobbyId);
            // Only the file time changes, and nothing here reads it, so lobbies never expire. The
            // Lobby service, by contrast, marks a lobby inactive when its heartbeats stop.
            File.SetLastWriteTimeUtc(Path.Combine(UnityServices.Folder, FileOf(lobbyId)), DateTime.UtcNow);
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string LobbyCode { get; set; }
        public int MaxPlayers { get; set; }
        public List<Player> Players { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class Player
    {
        public string Id { get; set; }
        public Player(string id) { Id = id; }
    }

    public class DataObject
    {
        public enum VisibilityOptions { Public, Member, Private }

        public VisibilityOptions Visibility { get; }
        public string Value { get; }

        public DataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }
    }
}

namespace Unity.Services.Relay
{
    using Unity.Services.Core;

    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();

        /// <summary>
        /// maxConnections is ignored, and no connection limit is kept.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections) =>
            Task.FromResult(new Allocation { AllocationId = Guid.NewGuid() });

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            string code = UnityServices.RandomCode();
            UnityServices.Write("relay-" + code, allocationId.ToString());
            return Task.FromResult(code);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            // An unknown code throws KeyNotFoundException here, where the Relay service throws a
            // RelayServiceException.
            string id = UnityServices.Read("relay-" + joinCode) ?? throw new KeyNotFoundException("relay join code not found");
            return Task.FromResult(new JoinAllocation { AllocationId = Guid.Parse(id) });
        }

        internal static void RecordScene(Guid allocationId, string scene) => UnityServices.Write("scene-" + allocationId, scene);

        internal static string SceneOf(Guid allocationId) => UnityServices.Read("scene-" + allocationId);
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId { get; set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; set; }
    }
}
