/*
 * Runs a three-slot joker shop for a networked two-player game. Start turns each template's rarity
 * into a running total used for weighted draws. AwakeShop destroys unbought cards from the last
 * visit, slides the panel in, and draws three different jokers the local side (host or guest) does
 * not already own. A buy button checks money and the three-joker limit for that side, then
 * buyJocker charges through a server RPC and moves the card into the player's row. closeShop
 * slides the panel back and reports the exit, but only after the short delay started on opening.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Shop : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private GameObject jokerPrefab;
    [SerializeField] private Button leftBuyButton, middleBuyButton, rightBuyButton;
    [SerializeField] private TextMeshProUGUI leftPrice, middlePrice, rightPrice;

    private bool isShopAwaken = false;
    /// <summary>
    /// Pool the shop draws from; each entry's rarity is its weight in randomJoker, so a larger
    /// rarity shows up more often, and an entry's id equals its index plus one.
    /// </summary>
    private readonly List<JokerTemplate> allJokers = new List<JokerTemplate>()
    {
        new JokerTemplate(1, "Serce", "każda karta kier należąca do układu daje +2 żetony oraz każda karta nie licząc pierwszej zadaje +1 obrażeń", "heart",25,16),
        new JokerTemplate(2, "Rubin", "każda karta karo należąca do układu daje +2 żetony oraz każda karta nie licząc pierwszej zadaje +1 obrażeń", "ruby",25,16),
        new JokerTemplate(3, "Koniczyna", "każda karta trefl należąca do układu daje +2 żetony oraz każda karta nie licząc pierwszej zadaje +1 obrażeń", "clover",25,16),
        new JokerTemplate(4, "liść", "każda karta pik należąca do układu daje +2 żetony oraz każda karta nie licząc pierwszej zadaje +1 obrażeń", "leaf",25,16),
        new JokerTemplate(5, "miecz obusieczny", "dostajesz dodatkowe odrzucenie ale odrzucasz max 3 karty", "sword",35,14),
        new JokerTemplate(6, "tarcza", "jeżeli przeciwnik w jednym ataku zada 25% pozostałego życia przywraca 2hp, jeśli zada 50% przwraca 4hp, a jeśli zada 100% leczy całe obrażenia i niszczy jokera", "shield",40,10),
        new JokerTemplate(7, "ruletka", "+2 obrażen, 16,5% szans na otrzymanie 5 obrażeń", "roulette",35,14),
        new JokerTemplate(8, "pryzmat", "jeśli ręka tworząca układ zawiera wszystkie kolory zadaje +3 obrażen i daje + 10 żetonów", "prism",40,8),
        new JokerTemplate(9, "cylinder", "zwiększa liczbę dobieranych kart do 8", "cylinder",35,14),
        new JokerTemplate(10, "zamek", "figury karciane należące do układu zadają +1 obrażeń, a każda karta należąca do układu która nią nie jest daje + 2 żetony", "castle",35,14),
        new JokerTemplate(11, "gilotyna", "pozwala na strity i kolory z 4 kart", "guillotine",45,8),
        new JokerTemplate(12, "skoczek", "pozwa na strity z przerwami", "knight",45,8),
    };

    /// <summary>
    /// Running totals of rarity, one per template; for rarities 16, 16, 14 this would hold 16, 32,
    /// 46.
    /// </summary>
    private List<int> jokerChances = new List<int>();

    private List<GameObject> jokersInShop = new List<GameObject>();
    /// <summary>
    /// One flag per slot; a bought card now sits in the player's row and must survive the cleanup
    /// in the next AwakeShop.
    /// </summary>
    private List<bool> jokerBought = new List<bool>() { false, false, false };
    /// <summary>
    /// Stays false for 0.5 seconds after opening so a click during the slide-in cannot close the
    /// shop.
    /// </summary>
    private bool canCloseShop = true;



    public void Start()
    {
        // The first entry is the first rarity, and each later one adds its rarity to the previous
        // total; indexing i-1 works because one value is added per pass.
        for (int i = 0; i < allJokers.Count; i++)
        {
            if (jokerChances.Count > 0)
                jokerChances.Add(jokerChances[i-1]+allJokers[i].rarity);
            else
                jokerChances.Add(allJokers[0].rarity);
        }

    }

    public void AwakeShop()
    {
        canCloseShop = false;
        // Only unbought cards are destroyed; bought ones were reparented out of the shop by
        // buyJocker.
        for (int i = 0; i < jokersInShop.Count; i++)
        {
            if (!jokerBought[i])
                Destroy(jokersInShop[i]);
        }
        jokersInShop.Clear();
        jokerBought = new List<bool>() { false, false, false };
            
        leftBuyButton.interactable = true;
        leftBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kup";
        middleBuyButton.interactable = true;
        middleBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kup";
        rightBuyButton.interactable = true;
        rightBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kup";

        isShopAwaken = true;
        // Moves the panel by -1600 on x; closeShop moves it +1600, so opening and closing must
        // alternate to land in place.
        GetComponent<Mover>().moveObject(-1600, 0, 0, 0.4f);
        StartCoroutine(changeCanClose(0.5f));

        int a = randomJoker();
        int b = randomJoker();
        int c = randomJoker();

        while (gameManager.isJokerInJokers(a+1, NetworkManager.Singleton.IsHost)) a = randomJoker();
        while (a==b || gameManager.isJokerInJokers(b+1, NetworkManager.Singleton.IsHost)) b = randomJoker();
        while (!(a!=c && b!=c) || gameManager.isJokerInJokers(c+1, NetworkManager.Singleton.IsHost)) c = randomJoker();

        jokersInShop.Add(Instantiate(jokerPrefab, new Vector3(-96.7f, -9, 0f), Quaternion.identity, this.transform));
        jokersInShop.Add(Instantiate(jokerPrefab, new Vector3(0, -9, 0f), Quaternion.identity, this.transform));
        jokersInShop.Add(Instantiate(jokerPrefab, new Vector3(96.7f, -9, 0f), Quaternion.identity, this.transform));
        // Size and local position are set after instantiation, placing the slots at -96.7, 0 and
        // 96.7 within the shop.
        for (int i = 0; i < 3; i++)
        {
            jokersInShop[i].GetComponent<RectTransform>().sizeDelta = new Vector2(67, 101);
            jokersInShop[i].transform.localPosition = new Vector3(-96.7f + 96.7f * i, -9, 0f);
        }
        jokersInShop[0].GetComponent<Joker>().setJoker(allJokers[a]);
        // The buy handlers parse this text back into the price, so it must stay a plain integer.
        leftPrice.text = allJokers[a].cost.ToString();

        jokersInShop[1].GetComponent<Joker>().setJoker(allJokers[b]);
        middlePrice.text = allJokers[b].cost.ToString();

        jokersInShop[2].GetComponent<Joker>().setJoker(allJokers[c]);
        rightPrice.text = allJokers[c].cost.ToString();
    }

    private IEnumerator changeCanClose(float t)
    {
        yield return new WaitForSeconds(t);
        canCloseShop = true;
    }
    

    public bool isAwaken()
    {
        return isShopAwaken;
    }

    /// <summary>
    /// Ignored while already closed or during the opening delay; the host writes its networked flag
    /// directly, while a guest must ask the server through an RPC.
    /// </summary>
    public void closeShop()
    {
        if (isShopAwaken && canCloseShop)
        {
            isShopAwaken = false;

            if (NetworkManager.Singleton.IsHost)
                gameManager.hostInShop.Value = false;
            else
                gameManager.GuestLeftShopServerRpc();

            GetComponent<Mover>().moveObject(1600, 0, 0, 0.4f);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so the draw is in 0 to total minus one; the
    /// first total above it wins. With totals 16, 32, 46, a draw of 20 gives index 1 and 45 gives
    /// index 2.
    /// </summary>
    private int randomJoker()
    {
        int random = Random.Range(0, jokerChances[jokerChances.Count - 1]);
        for (int i = 0; i < jokerChances.Count; i++)
        {
            if (jokerChances[i] > random)
            {
                return i;
            }
        }
        return 0;
    }


    /// <summary>
    /// Checks the money and joker count of the local side only, against the price shown for this
    /// slot; the middle and right handlers repeat this for their slots.
    /// </summary>
    public void leftBuyButtonClick()
    {
        if ((NetworkManager.Singleton.IsHost && gameManager.hostMoney.Value >= int.Parse(leftPrice.text) && gameManager.hostJokers.Count<3) || (!NetworkManager.Singleton.IsHost && gameManager.guestMoney.Value >= int.Parse(leftPrice.text) && gameManager.guestJokers.Count < 3))
        {
            leftBuyButton.interactable = false;
            leftBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kupione";
            buyJocker(jokersInShop[0]);
            jokerBought[0] = true;
        }
    }
    public void middleBuyButtonClick()
    {
        if ((NetworkManager.Singleton.IsHost && gameManager.hostMoney.Value >= int.Parse(middlePrice.text) && gameManager.hostJokers.Count < 3) || (!NetworkManager.Singleton.IsHost && gameManager.guestMoney.Value >= int.Parse(middlePrice.text) && gameManager.guestJokers.Count < 3))
        {
            middleBuyButton.interactable = false;
            middleBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kupione";
            buyJocker(jokersInShop[1]);
            jokerBought[1] = true;
        }
    }
    public void rightBuyButtonClick()
    {
        if ((NetworkManager.Singleton.IsHost && gameManager.hostMoney.Value >= int.Parse(rightPrice.text) && gameManager.hostJokers.Count < 3) || (!NetworkManager.Singleton.IsHost && gameManager.guestMoney.Value >= int.Parse(rightPrice.text) && gameManager.guestJokers.Count < 3))
        {
            rightBuyButton.interactable = false;
            rightBuyButton.GetComponentInChildren<TextMeshProUGUI>().text = "kupione";
            buyJocker(jokersInShop[2]);
            jokerBought[2] = true;
        }
    }

    /// <summary>
    /// The card is added to PlayerJokers before setJoker runs, so the count there already includes
    /// it.
    /// </summary>
    private void buyJocker(GameObject joker)
    {
        gameManager.SpendMoneyServerRpc(joker.GetComponent<Joker>().cost, NetworkManager.Singleton.IsHost);
        // Leaving the shop's transform keeps the card out of the shop's own slide-out movement.
        joker.transform.SetParent(transform.parent);
        joker.GetComponent<Mover>().moveObject(0, 750, 0, 0.3f);
        gameManager.PlayerJokers.Add(joker);

        gameManager.SendJokerServerRpc(joker.GetComponent<Joker>().CreateNetworkJoker(), NetworkManager.Singleton.IsHost);

        StartCoroutine(setJoker(joker));
    }

    /// <summary>
    /// Waits past the 0.3 second lift, then places the card in the player's row. The second joker
    /// gives x = -860 + 107.5 × 1 = -752.5 and state 3. handInfo is moved to first sibling after
    /// the card, so it ends up drawn beneath it.
    /// </summary>
    IEnumerator setJoker(GameObject joker)
    {
        yield return new WaitForSeconds(0.35f);
        joker.GetComponent<RectTransform>().localScale = new Vector3(1.5f, 1.5f, 1.5f);
        joker.GetComponent<RectTransform>().localPosition = new Vector3(-860 + 107.5f * (gameManager.PlayerJokers.Count-1), 650, 0f);
        joker.GetComponent<Joker>().state = 1+gameManager.PlayerJokers.Count;
        joker.transform.SetAsFirstSibling();
        gameManager.handInfo.transform.SetAsFirstSibling();
        joker.GetComponent<Mover>().moveObject(0, -380, 0, 0.3f);
    }






}
