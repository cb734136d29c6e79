using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Both players' money, jokers and shop state in the Game scene. The rounds that would pay out
/// are not part of this project, so each player starts with 100.
/// </summary>
public class GameManager : NetworkBehaviour
{
    public NetworkVariable<int> hostMoney = new NetworkVariable<int>(100);
    public NetworkVariable<int> guestMoney = new NetworkVariable<int>(100);
    public NetworkList<NetworkJoker> hostJokers = new NetworkList<NetworkJoker>();
    public NetworkList<NetworkJoker> guestJokers = new NetworkList<NetworkJoker>();
    public NetworkVariable<bool> hostInShop = new NetworkVariable<bool>();
    public NetworkVariable<bool> guestInShop = new NetworkVariable<bool>();
    public List<GameObject> PlayerJokers = new List<GameObject>(); //jokery tego gracza
    public GameObject handInfo;

    public bool isJokerInJokers(int id, bool isHost)
    {
        foreach (NetworkJoker joker in isHost ? hostJokers : guestJokers)
        {
            if (joker.id == id) return true;
        }
        return false;
    }

    [ServerRpc(RequireOwnership = false)]
    public void SpendMoneyServerRpc(int cost, bool isHost)
    {
        if (isHost) hostMoney.Value -= cost;
        else guestMoney.Value -= cost;
    }

    [ServerRpc(RequireOwnership = false)]
    public void SendJokerServerRpc(NetworkJoker joker, bool isHost)
    {
        if (isHost) hostJokers.Add(joker);
        else guestJokers.Add(joker);
    }

    [ServerRpc(RequireOwnership = false)]
    public void GuestLeftShopServerRpc()
    {
        guestInShop.Value = false;
    }
}
