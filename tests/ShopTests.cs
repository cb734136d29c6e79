/*
 * Checks the shop panel in the Game scene, for both the host and the guest. Offers are read back
 * as Joker components under ShopPanel. A purchase takes the cost from that side's network money,
 * which starts at 100, and appends the joker to that side's list. The bought card is moved to the
 * Canvas, into the joker row. Opening and closing are timed slides, so tests step frames before
 * reading positions.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using static Play;

public class ShopTests
{
    private static Transform Panel => Named<Transform>("ShopPanel");

    /// <summary>
    /// Re-read on every access. Tests that buy copy it first, because bought cards are moved to the
    /// Canvas and drop out of this list.
    /// </summary>
    private static Joker[] Offered => Panel.GetComponentsInChildren<Joker>();

    private static GameManager Opened(bool host)
    {
        GameManager game = Game(host);
        Do("click Shop");
        // 30 frames let the panel finish sliding in.
        Seconds(0.5f);
        return game;
    }

    [Fact]
    public void Open_slides_in_three_different_jokers_that_the_player_does_not_own()
    {
        GameManager game = Game(true);
        // With ids 1 to 9 already owned, the offers must be 10, 11 and 12. They are sorted because
        // panel order is not fixed by id.
        for (int id = 1; id <= 9; id++) { game.hostJokers.Add(new NetworkJoker(id, "", "", "", 0)); }
        Do("click Shop");
        Seconds(0.5f);
        Assert.Equal(0, Panel.position.x, 0.01);
        Assert.Equal(new[] { 10, 11, 12 }, Offered.Select(j => j.id).Order());
        // Each price label must match the cost of the joker at that position, in panel order.
        Assert.Equal(Offered.Select(j => j.cost.ToString()), new[] { "LeftPrice", "MiddlePrice", "RightPrice" }.Select(Text));
        Assert.All(new[] { "LeftLabel", "MiddleLabel", "RightLabel" }, label => Assert.Equal("kup", Text(label)));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Buying_pays_keeps_the_joker_and_moves_its_card_to_the_joker_row(bool host)
    {
        GameManager game = Opened(host);
        Joker[] offered = Offered;
        Do("click Middle");
        // A second click on the same slot buys nothing more, since the list ends up holding the
        // middle id only once.
        Do("click Middle");
        Seconds(1);
        Do("click Left");
        Seconds(1);

        Assert.Equal(100 - offered[1].cost - offered[0].cost, (host ? game.hostMoney : game.guestMoney).Value);
        // Jokers are kept in purchase order: middle first, then left.
        Assert.Equal(new[] { offered[1].id, offered[0].id }, (host ? game.hostJokers : game.guestJokers).Select(j => j.id));
        Assert.Equal("kupione", Text("MiddleLabel"));
        Assert.False(Named<Button>("Middle").interactable);
        Transform canvas = Named<Transform>("Canvas");
        List<Transform> row = canvas.Cast<Transform>().ToList();
        for (int i = 0; i < 2; i++)
        {
            Transform card = game.PlayerJokers[i].transform;
            Assert.Same(canvas, card.parent);
            // The row steps by 107.5 units from x −860, so the second card sits at −752.5, with y
            // 270 and scale 1.5.
            Assert.Equal((-860 + 107.5f * i, 270f, 1.5f), (MathF.Round(card.localPosition.x, 2), MathF.Round(card.localPosition.y, 2), card.localScale.x));
            // Placed after handInfo in sibling order, so each card is drawn over it.
            Assert.True(row.IndexOf(card) > row.IndexOf(game.handInfo.transform));
        }
    }

    [Fact]
    public void Buying_needs_the_money_and_fewer_than_three_jokers()
    {
        GameManager game = Opened(true);
        // With 24 money the left joker stays unbought, as its "kup" label below shows.
        game.hostMoney.Value = 24;
        Do("click Left");
        game.hostMoney.Value = 100;
        // With three jokers owned, Right is refused even with money. The count stays 3 and the
        // money 100.
        for (int id = 20; id < 23; id++) { game.hostJokers.Add(new NetworkJoker(id, "", "", "", 0)); }
        Do("click Right");
        Assert.Equal(100, game.hostMoney.Value);
        Assert.Equal(3, game.hostJokers.Count);
        Assert.Equal("kupkup", Text("LeftLabel") + Text("RightLabel"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Close_waits_half_a_second_slides_out_and_the_next_visit_deals_anew(bool host)
    {
        GameManager game = Game(host);
        // Both flags are set true so the check below shows that closing clears the flag for this
        // side.
        game.hostInShop.Value = game.guestInShop.Value = true;
        Do("click Shop");
        Frames(20);
        // This Close comes 20 frames (a third of a second) after opening, and the panel is still
        // at x 0 half a second later.
        Do("click Close");
        Seconds(0.5f);
        Assert.Equal(0, Panel.position.x, 0.01);
        Joker[] before = Offered;
        Do("click Close");
        // The next Close slides the panel out to x 1600.
        Seconds(0.5f);
        Assert.Equal(1600, Panel.position.x, 0.01);
        Assert.False((host ? game.hostInShop : game.guestInShop).Value);

        Do("click Shop");
        Assert.Equal(3, Offered.Length);
        // Intersect compares components by reference, so this shows the old cards were replaced by
        // new objects.
        Assert.Empty(Offered.Intersect(before));
    }

    [Fact]
    public void A_joker_card_shows_its_template_also_from_network_data()
    {
        Opened(true);
        Joker joker = Offered[0];
        Shows(joker, joker.name, joker.description);
        Assert.NotNull(joker.GetComponent<RawImage>().texture);

        // Network data overwrites id, texts, image name and cost.
        joker.setJokerFromNetwork(new NetworkJoker(8, "pryzmat", "opis", "prism", 40));
        Shows(joker, "pryzmat", "opis");
        Assert.Equal((8, "prism", 40), (joker.id, joker.imageName, joker.cost));
    }

    private static void Shows(Joker joker, string title, string description)
    {
        // Inactive texts are included. Texts tagged tytul and opis hold title and description, and
        // every other text holds the lifetime line.
        foreach (TextMeshProUGUI t in joker.GetComponentsInChildren<TextMeshProUGUI>(true))
        {
            string tag = t.gameObject.tag;
            Assert.Equal(tag == "tytul" ? title : tag == "opis" ? description : "pozostały czas życia: 3 Rundy", t.text);
        }
    }

    [Fact]
    public void Pointing_at_a_joker_shows_the_hint_its_place_names()
    {
        Opened(true);
        Joker[] offered = Offered;
        // In the shop, hovering the third offer shows its top hint, and unhovering hides it.
        Assert.Equal("top", Hints(offered[2], "hover"));
        Assert.Equal("", Hints(offered[2], "unhover"));
        Do("click Middle");
        Seconds(1);
        Do("click Left");
        Seconds(1);
        // Once bought, the middle joker (first in the row) shows left and the left joker (second)
        // shows middle, so the hint follows the card's current place.
        Assert.Equal("left", Hints(offered[1], "hover"));
        Assert.Equal("middle", Hints(offered[0], "hover"));
    }

    private static string Hints(Joker joker, string command)
    {
        Do(command + " " + joker.name);
        // Joins the tags of shown, tagged, non-text objects under the joker, so an empty string
        // means no hint is visible. Text objects are left out because they carry tags too.
        return string.Concat(joker.GetComponentsInChildren<Transform>().Where(t => Engine.Shown(t.gameObject) && t.gameObject.tag != "Untagged" && t.GetComponent<TextMeshProUGUI>() == null).Select(t => t.gameObject.tag));
    }
}
