/*
 * Holds one playing card's rank and suit, scores it, and builds its visible model. setCard stores
 * the pair, replaces any earlier graphic child with a prefab loaded from Resources under a name
 * built from the pair, and shrinks it. The chosen flag is a separate selection toggle.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    public enum Value
    {
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Ten = 10,
        Jack = 11,
        Queen = 12,
        King = 13,
        Ace = 14
    }

    public enum Color
    {
        Spades,
        Clubs,
        Hearts,
        Diamonds
    }


    private Value cardValue;
    private Color cardColor;

    public Color getCardColor()
    {
        return cardColor;
    }

    public Value getCardValue()
    {
        return cardValue;
    }

    public int getCardNumericValue()
    {
        // Two to Ten score their enum number, Jack, Queen and King score 10, and Ace scores 11.
        // For example, Queen (12) falls to the Jack–Queen branch and returns 10.
        if (cardValue <= Value.Ten) { return (int)cardValue; }
        else if(cardValue == Value.King) { return 10; }
        else if (cardValue>=Value.Jack && cardValue<=Value.Queen) { return 10; }
        else { return 11; }//for Ace
    }

    // change card looks
    public void setCard(Value value, Color color)
    {
        this.cardValue = value;
        this.cardColor = color;

        // check if graphic already exists
        Transform cardGraphic=transform.Find("cardGraphic");
        // Removing the old child stops repeated setCard calls from stacking models.
        if (cardGraphic != null) { GameObject.Destroy(cardGraphic.gameObject); }

        string cardName;
        // Number ranks use digits and face ranks use lowercase names, e.g. Seven of Hearts gives
        // "7OfHearts" and Queen of Spades gives "queenOfSpades".
        if (value <= Value.Ten) { cardName = ((int)value).ToString() + "Of" + color.ToString(); }
        else { cardName = value.ToString().ToLower() + "Of" + color.ToString(); }

        GameObject backCard = Resources.Load<GameObject>(cardName);
        GameObject cardGraphics = Instantiate(backCard, this.transform);
        foreach (Transform child in cardGraphics.transform)
        {
            // Turns off shadow casting on each direct child's MeshRenderer.
            child.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        cardGraphics.GetComponent<Transform>().localScale = new Vector3(.7f, .7f, .7f);
        // This name matches the Find lookup above, so the next setCard call can locate and replace
        // this graphic.
        cardGraphics.name = "cardGraphic";
    }

    public bool chosen = false;

    public void choose()
    {
        // Each call flips the flag, so a second call clears the selection.
        chosen = !chosen;
    }
    public bool isChosen()
    {
        return chosen;
    }
}
