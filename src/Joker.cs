/*
 * Holds one joker card's data and drives its on-screen card. setJoker fills it from a local
 * JokerTemplate and setJokerFromNetwork from a NetworkJoker; CreateNetworkJoker packs it back into
 * a NetworkJoker for sending. Both setters copy the same five fields, load the card texture from
 * Resources under "jokers/", fill child texts by tag and reset state to 1. The pointer handlers
 * use state to choose which tagged child panel to show by scaling it to 1, and hide the four
 * panels again by scaling them to 0. NetworkJoker compares and hashes by id alone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using Unity.Collections;
using UnityEngine.EventSystems;

public class Joker : MonoBehaviour
{
    public int id {get; private set;}
    public string name {get; private set;}
    public string description {get; private set;}
    public string imageName {get; private set;}
    public int cost {get; private set;}
    /// <summary>
    /// Selects which panel OnPointerEnter shows: 1 top, 2 left, 3 middle, 4 right; any other value
    /// shows none.
    /// </summary>
    public int state {get; set;} //1 - w ręce, 
    
    public void setJoker(JokerTemplate template)
    {
        id = template.id;
        name = template.name;
        description = template.description;
        imageName = template.imageName;
        cost = template.cost;

        state = 1;
        // Resources.Load returns null when no texture exists at that path, which leaves the
        // RawImage without a texture.
        GetComponent<RawImage>().texture = Resources.Load<Texture>("jokers/" + template.imageName);

        // true includes inactive children, so texts under hidden panels are filled too.
        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);

        foreach(TextMeshProUGUI t in texts)
        {
            if(t.CompareTag("tytul"))
            {
                t.text = name;
            }
            else if(t.CompareTag("opis"))
            {
                t.text = description;
            }
            else if(t.CompareTag("zycie"))
            {
                t.text = "pozostały czas życia: 3 Rundy";
            }
        }
    }

    public void setJokerFromNetwork(NetworkJoker template)
    {
        id = template.id;
        name = template.name.ToString();
        description = template.description.ToString();
        imageName = template.imageName.ToString();
        cost = template.cost;

        // Resets to 1 whatever the previous state was, as setJoker does.
        state = 1;
        GetComponent<RawImage>().texture = Resources.Load<Texture>("jokers/" + template.imageName.ToString());

        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);

        foreach(TextMeshProUGUI t in texts)
        {
            if(t.CompareTag("tytul"))
            {
                t.text = template.name.ToString();
            }
            else if(t.CompareTag("opis"))
            {
                t.text = template.description.ToString();
            }
            else if(t.CompareTag("zycie"))
            {
                t.text = "pozostały czas życia: 3 Rundy";
            }
        }
    }

    public void OnPointerEnter()
    {
        // Without includeInactive this returns the joker itself and its active descendants only,
        // so a panel under an inactive parent is not found.
        Transform[] children = GetComponentsInChildren<Transform>();

        foreach(Transform child in children)
        {
            if(state == 1 && child.CompareTag("top"))
            {
                child.localScale = new Vector3(1f, 1f, 1f);
            }
            else if(state == 2 && child.CompareTag("left"))
            {
                child.localScale = new Vector3(1f, 1f, 1f);
            }
            else if(state == 3 && child.CompareTag("middle"))
            {
                child.localScale = new Vector3(1f, 1f, 1f);
            }
            else if(state == 4 && child.CompareTag("right"))
            {
                child.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public void OnPointerExit()
    {
        Transform[] children = GetComponentsInChildren<Transform>();

        foreach(Transform child in children)
        {
            // Hides all four panels whatever the current state, so a state change while hovered
            // still clears on exit.
            if(child.CompareTag("top") || child.CompareTag("left") || child.CompareTag("middle") || child.CompareTag("right"))
            {
                child.localScale = new Vector3(0f, 0f, 0f);
            }
        }
    }
    
    public NetworkJoker CreateNetworkJoker() //Sposób na dostanie wszystkich informacji o jokerze
    {
        // The result always starts with lifetime 3 from the NetworkJoker constructor.
        return new NetworkJoker(id, name, description, imageName, cost);
    }
}

public struct JokerTemplate
{
    public int id {get; private set;}
    public string name {get; private set;}
    public string description {get; private set;}
    public string imageName {get; private set;}
    public int cost {get; private set;}
    public int rarity {get; private set;}

    public JokerTemplate(int id, string name, string description, string imageName, int cost, int rarity)
    {
        this.id = id;
        this.name = name;
        this.description = description;
        this.imageName = imageName;
        this.cost = cost;
        this.rarity = rarity;
    }
}

public struct NetworkJoker : INetworkSerializable, System.IEquatable<NetworkJoker>
{
    public int id;
    /// <summary>
    /// Fixed-size strings keep the struct free of managed references; text is stored as UTF-8
    /// within the fixed byte capacity.
    /// </summary>
    public FixedString128Bytes name;
    public FixedString512Bytes description;
    public FixedString128Bytes imageName;
    public int cost;
    public int lifetime;

    public NetworkJoker(int id, string name, string description, string imageName, int cost)
    {
        this.id = id;
        this.name = new FixedString128Bytes(name);
        this.description = new FixedString512Bytes(description);
        this.imageName = new FixedString128Bytes(imageName);
        this.cost = cost;
        this.lifetime = 3;
    }

    public void ReduceLifetime()
    {
        // Decrements by one with no lower bound; on a copy, such as a value read from a
        // collection, only that copy changes.
        this.lifetime--;
    }

    /// <summary>
    /// Field order here is the wire format, so reader and writer must agree.
    /// </summary>
    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        serializer.SerializeValue(ref id);
        serializer.SerializeValue(ref name);
        serializer.SerializeValue(ref description);
        serializer.SerializeValue(ref imageName);
        serializer.SerializeValue(ref cost);
        // lifetime is sent too, so a decremented count survives the trip, unlike
        // CreateNetworkJoker, which starts again at 3.
        serializer.SerializeValue(ref lifetime);
    }

    public bool Equals(NetworkJoker other)
    {
        // Only id is compared: two jokers with the same id but different lifetime or text are
        // equal.
        return id == other.id;
    }

    public override bool Equals(object obj)
    {
        return obj is NetworkJoker other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Hashes only what Equals compares, so equal jokers hash alike.
        return id.GetHashCode();
    }
}
