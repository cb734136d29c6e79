/*
 * Checks the card-side types: network structs must survive a serialize-then-deserialize round trip
 * and compare by the right fields, fixed-size strings must reject text too long in bytes, a Card
 * must keep one graphic and score its rank, and a Mover must reach its targets in time. Time
 * advances only through Play's frame stepping at 60 frames a second, so Seconds(0.15f) runs 9
 * frames. Tests that need a scene reset it first with Scene or Game, so no state carries over
 * between them.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using static Play;

public class CardTests
{
    /// <summary>
    /// Writes value into a byte buffer, then reads those bytes into a blank instance made by new().
    /// The same NetworkSerialize must therefore read and write its fields in matching order.
    /// </summary>
    private static T SentAndReceived<T>(T value) where T : INetworkSerializable, new()
    {
        BufferWriter writer = new BufferWriter();
        value.NetworkSerialize(new BufferSerializer<BufferWriter>(writer));
        T received = new T();
        received.NetworkSerialize(new BufferSerializer<BufferReader>(new BufferReader(writer.ToArray())));
        return received;
    }

    [Fact]
    public void A_network_joker_comes_back_from_the_wire_and_equal_jokers_hash_alike()
    {
        // The shop is opened as host only to get a live Joker component to convert.
        Game(true);
        Do("click Shop");
        Joker joker = Named<Transform>("ShopPanel").GetComponentInChildren<Joker>();
        NetworkJoker sent = joker.CreateNetworkJoker();
        NetworkJoker received = SentAndReceived(sent);
        // Lifetime is not taken from the joker: a fresh network joker starts at 3, the tuple's
        // last item.
        Assert.Equal((joker.id, joker.name, joker.description, joker.imageName, joker.cost, 3),
            (received.id, received.name.ToString(), received.description.ToString(), received.imageName.ToString(), received.cost, received.lifetime));

        received.ReduceLifetime();
        Assert.Equal(2, received.lifetime);
        // Equality ignores lifetime, because received still equals sent after ReduceLifetime
        // lowers it from 3 to 2.
        Assert.Equal(sent, received);
        // Equality and hash go by id alone: other texts and cost still compare equal, while the
        // next id with the same name does not.
        NetworkJoker sameId = new NetworkJoker(sent.id, "inny", "", "", 0);
        Assert.Equal(sent, sameId);
        Assert.Equal(sent.GetHashCode(), sameId.GetHashCode());
        Assert.NotEqual(sent, new NetworkJoker(sent.id + 1, joker.name, "", "", 0));
    }

    [Fact]
    public void Fixed_strings_refuse_more_bytes_than_they_hold()
    {
        // 'ż' takes two bytes in UTF-8, so 62 of them make 124 bytes and fit. 126 one-byte letters
        // overflow the 128-byte string, as 510 overflow the 512-byte one.
        Assert.Equal(new string('ż', 62), new FixedString128Bytes(new string('ż', 62)).ToString());
        Assert.Throws<ArgumentException>(() => new FixedString128Bytes(new string('a', 126)));
        Assert.Throws<ArgumentException>(() => new FixedString512Bytes(new string('a', 510)));
    }

    [Fact]
    public void A_network_card_comes_back_equal()
    {
        NetworkCard card = new NetworkCard { color = Card.Color.Diamonds, value = Card.Value.Queen };
        Assert.Equal(card, SentAndReceived(card));
        Assert.NotEqual(card, new NetworkCard { color = Card.Color.Hearts, value = Card.Value.Queen });
    }

    [Fact]
    public void A_card_shows_one_graphic_of_its_rank_and_suit_and_scores_it()
    {
        Card card = new GameObject("Card").AddComponent<Card>();
        card.setCard(Card.Value.Seven, Card.Color.Hearts);
        Assert.Equal(7, card.getCardNumericValue());
        card.setCard(Card.Value.Jack, Card.Color.Spades);
        // After two setCard calls there is still exactly one child, so each call replaces the
        // graphic rather than adding another.
        Transform graphic = Assert.Single(card.transform.Cast<Transform>());
        Assert.Equal("cardGraphic", graphic.gameObject.name);
        // Jack and king both score 10, and ace scores 11.
        Assert.Equal(10, card.getCardNumericValue());
        card.setCard(Card.Value.King, Card.Color.Clubs);
        Assert.Equal(10, card.getCardNumericValue());
        card.setCard(Card.Value.Ace, Card.Color.Diamonds);
        Assert.Equal((11, Card.Value.Ace, Card.Color.Diamonds), (card.getCardNumericValue(), card.getCardValue(), card.getCardColor()));
        Assert.Null(Resources.Load<GameObject>("1OfSpades"));

        // Each choose call toggles the chosen state.
        card.choose();
        Assert.True(card.isChosen());
        card.choose();
        Assert.False(card.isChosen());
    }

    [Fact]
    public void A_mover_moves_by_and_to_after_its_delay()
    {
        Scene(0);
        Mover mover = new GameObject("Moved").AddComponent<Mover>();
        mover.moveObject(30, -60, 0, 0.5f, 0.2f);
        // After 9 frames (0.15 s) nothing has moved yet.
        Seconds(0.15f);
        Assert.Equal(0, mover.transform.position.x);
        // 36 more frames bring the time to 0.75 s, past the 0.7 s of both time arguments together.
        // The position is rounded to three places to absorb float drift.
        Seconds(0.6f);
        Assert.Equal((30f, -60f), (MathF.Round(mover.transform.position.x, 3), MathF.Round(mover.transform.position.y, 3)));
        // Moves to absolute coordinates. 0.4 s outlasts the 0.3 s given, so the end point is exact
        // once printed to two decimals.
        mover.moveObjectToCordinates(-5, 7, 2, 0.3f);
        Seconds(0.4f);
        Assert.Equal("(-5, 7, 2)", mover.transform.position.ToString());
    }

    [Fact]
    public void A_mover_flips_by_and_to_angles_in_degrees()
    {
        Scene(0);
        Mover mover = new GameObject("Flipped").AddComponent<Mover>();
        mover.flipObject(0, 90, 0, 0.3f);
        Seconds(0.4f);
        Assert.Equal(90, mover.transform.eulerAngles.y, 0.01);
        mover.flipObjectToValue(0, 0, 0, 0.3f);
        Seconds(0.4f);
        // Flipping back to 0 may read as 0 or as 360. |y − 180| − 180 gives 0 for both: 180 − 180.
        Assert.Equal(0, Math.Abs(mover.transform.eulerAngles.y - 180) - 180, 0.01);
        mover.flipObjectToValue(0, 180, 0, 0.3f);
        Seconds(0.4f);
        Assert.Equal("(0, 180, 0)", mover.transform.eulerAngles.ToString());
    }
}
