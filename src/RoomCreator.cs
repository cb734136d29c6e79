/*
 * Runs a two-player room flow on Unity Lobby and Relay. A host creates a lobby whose "StartGame"
 * value starts as "0", and a guest joins with its six-character code. Update polls the lobby: the
 * host sends heartbeats and refreshes the guest label and buttons, while the guest watches for
 * being removed, for the room vanishing, and for StartGame to change. StartGame creates a Relay
 * allocation, starts the host and writes the join code into StartGame, which the guest uses to
 * start its client. The quit button is wired to DestroyRoom for a host or LeaveRoom for a guest,
 * and each change triggers a vertical panel slide.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RoomCreator : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI code;
    [SerializeField] private TextMeshProUGUI codeInput;
    [SerializeField] private TMP_InputField codeInputField;
    [SerializeField] private TextMeshProUGUI errorText;
    [SerializeField] private TextMeshProUGUI hostText;
    [SerializeField] private TextMeshProUGUI guestText;
    [SerializeField] private Button quitButton;
    [SerializeField] private RectTransform startButton;
    [SerializeField] private RectTransform kickButton;
    [SerializeField] private TextMeshProUGUI quit;
    /// <summary>
    /// Static, so these references outlive this component and scene loads; hostLobby is non-null
    /// while hosting and guestLobby while a guest.
    /// </summary>
    public static Lobby hostLobby;
    public static Lobby guestLobby;
    /// <summary>
    /// Starts at 0, so the first host poll sends a heartbeat at once, then one every 15 s.
    /// </summary>
    private float LobbyTimer;
    private RectTransform Background;
    private bool creatingRoom = false;
    private bool destroyingRoom = false;
    /// <summary>
    /// Shared by both slide directions; hostCooldown and guestCooldown each throttle their part to
    /// once per 2 s.
    /// </summary>
    private float cooldown = 0;
    private float hostCooldown = 0;
    private float guestCooldown = 0;

    private async void Start()
    {
        Background = GameObject.FindGameObjectWithTag("Background").GetComponent<RectTransform>();

        // Separate profiles give the editor and a built player different anonymous sign-ins on one
        // machine, so both can take part in the same room.
        await UnityServices.InitializeAsync(new InitializationOptions().SetProfile(Application.isEditor ? "editor" : "device"));
        if(!AuthenticationService.Instance.IsSignedIn)
        {
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
        }
    }

    /// <summary>
    /// async void: each frame starts a new call, and code after an await resumes later, so calls
    /// from several frames can be in flight at once and see fields changed meanwhile.
    /// </summary>
    private async void Update()
    {
        if(creatingRoom)
        {
            if(cooldown <= 0)
            {
                Background.offsetMin = new Vector2(Background.offsetMin.x, Background.offsetMin.y + 60);
                Background.offsetMax = new Vector2(Background.offsetMax.x, Background.offsetMax.y + 60);
                cooldown = 0.001f; 
                if(Background.offsetMin.y >= 0)
                {
                    creatingRoom = false;
                }
            }
            else
            {
                cooldown -= Time.deltaTime;
            }
        }
        // Clamps only offsetMin, catching an overshoot when the start is not a multiple of 60
        // away.
        if(Background.offsetMin.y >= 0)
        {
            Background.offsetMin = new Vector2(Background.offsetMin.x, 0);
        }

        if(destroyingRoom)
        {
            if(cooldown <= 0)
            {
                Background.offsetMin = new Vector2(Background.offsetMin.x, Background.offsetMin.y - 60);
                Background.offsetMax = new Vector2(Background.offsetMax.x, Background.offsetMax.y - 60);
                cooldown = 0.001f; 
                if(Background.offsetMin.y <= -960f)
                {
                    destroyingRoom = false;
                }
            }
            else
            {
                cooldown -= Time.deltaTime;
            }
        }
        if(Background.offsetMin.y <= -960f)
        {
            Background.offsetMin = new Vector2(Background.offsetMin.x, -960f);
        }

        if(hostLobby != null) //Host lobby
        {
            try
            {
                Lobby lobby = await LobbyService.Instance.GetLobbyAsync(hostLobby.Id);
                // A fetch that ends after the room was deleted or replaced is dropped.
                if(hostLobby == null || hostLobby.Id != lobby.Id)
                {
                    return;
                }
                hostLobby = lobby;
                // Any value other than "0" means StartGame has published a Relay code.
                if(hostLobby.Data["StartGame"].Value != "0")
                {
                    // ConnectedClients includes the host itself, so a count of 1 means no client
                    // has connected yet.
                    if(NetworkManager.Singleton.ConnectedClients.Count == 1)
                    {
                        NetworkManager.Singleton.SceneManager.LoadScene("Game", LoadSceneMode.Single);
                    }
                }
            }
            catch
            {
            }

            // Reached after the fetch whether it succeeded or failed, since the catch above
            // ignores every error.
            LobbyTimer -= Time.deltaTime;
            if(LobbyTimer < 0) //Lobby pozostaje na lobby Api dłużej niż 30 sekund
            {
                LobbyTimer = 15f;
                // Not guarded by a try, so a failing heartbeat ends this Update call before the UI
                // refresh.
                await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
            }

            if(hostCooldown <= 0) //Nie musi być wykonywane X razy na sekundę, ma to na celu zmniejsznie zapotrzebowania na gui
            {
                hostCooldown = 2f;
                // With MaxPlayers 2, this means the guest is present; the loop picks the one
                // player whose id is not ours.
                if(hostLobby.Players.Count == 2) //Host informuje zawsze od razu o dołączającym graczu
                {
                    foreach(Player player in hostLobby.Players)
                    {
                        if(player.Id != AuthenticationService.Instance.PlayerId)
                        {
                            // KickPlayer strips the six-character prefix written here to recover
                            // the id.
                            guestText.text = "Gracz " + player.Id;
                        }
                    }
                    // A zero scale hides a button, and (0.5, 1, 1) shows it at half width.
                    startButton.localScale = new Vector3(0.5f, 1f, 1f);
                    kickButton.localScale = new Vector3(0.5f, 1f, 1f);
                }
                else
                {
                    guestText.text = "";
                    startButton.localScale = new Vector3(0f, 0f, 0f);
                    kickButton.localScale = new Vector3(0f, 0f, 0f);
                }
            }
            else
            {
                hostCooldown -= Time.deltaTime;
            }
        }

        if(guestLobby != null) //Guest lobby
        {
            if(guestCooldown <= 0) //Nie musi być wykonywane X razy na sekundę, ma to na celu zmniejsznie zapotrzebowania na gui
            {
                guestCooldown = 2f;
                
                try
                {
                    // Replacing guestLobby with the fresh copy keeps Data and Players current for
                    // the checks below.
                    guestLobby = await LobbyService.Instance.GetLobbyAsync(guestLobby.Id);

                    // A value other than "0" is the Relay join code the host published; it is
                    // joined once, until the client has started.
                    if(guestLobby.Data["StartGame"].Value != "0" && !NetworkManager.Singleton.IsClient)
                    {
                        try
                        {
                            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(guestLobby.Data["StartGame"].Value);
                            // dtls matches the connection type the host uses in CreateRelay.
                            RelayServerData relayServerData = new RelayServerData(joinAllocation, "dtls");
                            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(relayServerData);
                            NetworkManager.Singleton.StartClient();
                        }
                        catch(System.Exception e)
                        {
                            Debug.Log(e);
                        }
                    }

                    // If this player's id is missing from Players, it has been removed from the
                    // room, as KickPlayer does.
                    if(!guestLobby.Players.Exists(player => player.Id == AuthenticationService.Instance.PlayerId))
                    {
                        // Zero lets a later JoinRoom poll at once; clearing guestLobby stops the
                        // polling, and the guest handler is taken off the quit button.
                        guestCooldown = 0f;
                        errorText.text = "Zostałeś wyrzucony z pokoju";
                        guestLobby = null;
                        quit.text = "";
                        code.text = "";
                        hostText.text = "";
                        guestText.text = "";
                        destroyingRoom = true;
                        quitButton.onClick.RemoveListener(LeaveRoom);
                    }
                }
                catch(System.Exception e)
                {
                    // Only a room that is not found any more was deleted; other failures are
                    // tried again on the next poll.
                    if(!e.Message.Contains("not found"))
                    {
                        return;
                    }
                    guestCooldown = 0f;
                    errorText.text = "Pokój w którym byłeś został usunięty";
                    guestLobby = null;
                    quit.text = "";
                    code.text = "";
                    hostText.text = "";
                    guestText.text = "";
                    destroyingRoom = true;
                    quitButton.onClick.RemoveListener(LeaveRoom);
                }

            }
            else
            {
                guestCooldown -= Time.deltaTime;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////
    //UŻYTE W HOSCIE
    //funkcja tworzy relayCode i hostuje grę
    public async Task<string> CreateRelay()
    {
        try
        {
            // 1 is the number of connections the allocation allows besides the host, which is room
            // for one guest.
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(1);

            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

            RelayServerData relayServerData = new RelayServerData(allocation, "dtls");
            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(relayServerData);
            // StartHost runs after the transport has the Relay data, so the host listens through
            // Relay.
            NetworkManager.Singleton.StartHost();

            return joinCode;
        }
        catch
        {
            Debug.Log("błąd");
            // Returns null on failure; StartGame then publishes nothing.
            return null;
        }
    }

    //HOST hostuje lobby i określa mu maksymalna ilość osób (2)
    public async void CreateRoom()
    {
        try
        {
            // Member visibility lets only players in the lobby read this value, which later
            // carries the Relay join code.
            CreateLobbyOptions options = new CreateLobbyOptions
            {
                Data = new Dictionary<string, DataObject> //ustawienie wartości startGame na 0
                {
                    {"StartGame", new DataObject(visibility: DataObject.VisibilityOptions.Member, "0")}
                }
            };
            // MaxPlayers 2 counts the host, leaving room for one guest; further joins fail, which
            // JoinRoom reports as a full room.
            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync(AuthenticationService.Instance.PlayerId + " Room", 2, options);
            hostLobby = lobby;
            

            Debug.Log(lobby.Name + " - " + lobby.MaxPlayers);
            quit.text = "Usuń pokój";
            code.text = hostLobby.LobbyCode;
            codeInputField.text = "";
            errorText.text = "";
            hostText.text = "Gracz " + AuthenticationService.Instance.PlayerId + "(ty)";
            // Paired with the RemoveListener in DestroyRoom, so the quit button carries the host
            // handler only while hosting.
            quitButton.onClick.AddListener(DestroyRoom);
            creatingRoom = true;
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    //HOST usuwa lobby - Lobby.Id jest tym co z usuwane z Lobby Api
    public async void DestroyRoom()
    {
        try
        {
            // State and UI are reset only after the delete succeeds; on a LobbyServiceException,
            // hostLobby and the room view stay.
            await LobbyService.Instance.DeleteLobbyAsync(hostLobby.Id);
            hostLobby = null;
            destroyingRoom = true;
            quit.text = "";
            code.text = "";
            startButton.localScale = new Vector3(0f, 0f, 0f);
            kickButton.localScale = new Vector3(0f, 0f, 0f);
            hostText.text = "";
            guestText.text = "";
            quitButton.onClick.RemoveListener(DestroyRoom);
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }
    ///////////////////////////////////////////////////////////////////////////////////////
    //UŻYTE W GUEST
    //GUEST dołącza do lobbiego używając Lobby Api i zmienia zmienną GuestLobby na tą grę -  funkcja wykonywana podczas wysłania poprawnej wiadomości
    public async void JoinRoom()
    {
        errorText.text = "";
        try
        {
            // Reads the input's display text, trimming spaces and removing the zero-width space
            // U+200B that TextMeshPro text can carry; any length other than 6 is dropped without a
            // message.
            string joinRoomCode = codeInput.text.Trim().Replace("\u200B", "");
            if(joinRoomCode.Length == 6)
            {
                // A LobbyServiceException here leaves guestLobby unchanged and is turned into an
                // error text below.
                guestLobby = await Lobbies.Instance.JoinLobbyByCodeAsync(joinRoomCode);
                quit.text = "Opuść pokój";
                code.text = guestLobby.LobbyCode;
                creatingRoom = true;
                quitButton.onClick.AddListener(LeaveRoom);
                codeInputField.text = "";
                errorText.text = "";
                // Any player other than this one is taken as the host, since a room holds at most
                // two.
                foreach(Player player in guestLobby.Players)
                {
                    if(player.Id != AuthenticationService.Instance.PlayerId)
                    {
                        hostText.text = "Gracz " + player.Id;
                    }
                    else
                    {
                        guestText.text = "Gracz " + player.Id + "(ty)";
                    }
                }
            }
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
            // Classifies the failure by a substring of its message; any other failure gets the
            // general error text.
            if(e.Message.Contains("not found"))
            {
                errorText.text = "Pokój do którego prubujesz dołączyć nie istnieje";
            }
            else if (e.Message.Contains("full"))
            {
                errorText.text = "Pokój do którego próbujesz dołączyć jest pełny";
            } 
            else
            {
                 errorText.text = "Doszło do nieznandego błędu podaczas dołączania do pokoju";
            }
        }
    }

    //GUEST opuszcza lobby -> RemovePlayerAsync(id lobby, id gracza) + zmiana zmiennej guestLobby
    public async void LeaveRoom()
    {
        try
        {
            // The view resets only after the service removes this player; the host sees the empty
            // slot on its next 2 s refresh.
            await LobbyService.Instance.RemovePlayerAsync(guestLobby.Id, AuthenticationService.Instance.PlayerId);
            guestLobby = null;
            quit.text = "";
            code.text = "";
            hostText.text = "";
            guestText.text = "";
            destroyingRoom = true;
            quitButton.onClick.RemoveListener(LeaveRoom);
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }
    //Wyrzucanie użytkownika za pomocą RemovePlayerAsync()

    public async void KickPlayer()
    {
        {
            try
            {
                // guestText holds "Gracz " plus an id, so Substring(6) drops that prefix: "Gracz
                // abc" gives "abc".
                string kickedPlayerId = guestText.text.Trim().Replace("\u200B", "").Substring(6);
                Debug.Log(kickedPlayerId);
                // The guest notices on its next poll, when its id is missing from Players.
                await LobbyService.Instance.RemovePlayerAsync(hostLobby.Id, kickedPlayerId);
            }
            catch(LobbyServiceException e)
            {
                Debug.Log(e);
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////
    //HOST
    //startGame określa Data Lobby api o nazwie StartGame (Default - "0") na wartość joinCode, używane w update żeby powiedzieć że grę można rozpocząć, w GUEST obserwowana jest zmienna, a gdy switchuje na inną niż 0 to lobby można wyłączyć
    //relayCode = CreateRelay()
    public async void StartGame()
    {
        try
        {
            // Relay is created and the host started before the lobby is updated, so the code
            // published below can already be joined.
            string relayCode = await CreateRelay();
            if(relayCode == null)
            {
                return;
            }

            // Writing the join code into StartGame is the signal both polls in Update wait for:
            // the host loads Game and the guest joins Relay.
            hostLobby = await Lobbies.Instance.UpdateLobbyAsync(hostLobby.Id, new UpdateLobbyOptions //StartGame ustawiana na relayCode - wszyscy połączeni gracze mogą rozpocząć grę
            {
                Data = new Dictionary<string, DataObject>
                {
                    {"StartGame", new DataObject(visibility: DataObject.VisibilityOptions.Member, relayCode)}
                }
            });
        }
        catch
        {
            Debug.Log("błąd");
        }
    }

    public void OnInputValueChange(string input)
    {
        // Writes the upper-cased text into the display text that JoinRoom reads.
        codeInput.text = input.ToUpper();
    }
}
