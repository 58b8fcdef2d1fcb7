// The engine's part for scene 3: builds the objects that the scene files would hold, sets their serialized fields,
// runs frames and passes the player's commands in: "click COL ROW" clicks the card at that grid place, "wait SECONDS"
// lets game time pass. After each command it prints the board, the four labels, the seconds left, health and score.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public static class MatchScene
{
    public static MatchController Build()
    {
        // Clears every object, behaviour, coroutine and queued continuation and sets the frame
        // count back to zero, so each Build starts from an empty engine.
        Engine.Reset();
        new GameObject("mainmanager").AddComponent<mainmanager>();
        new GameObject("character").AddComponent<characterHealth>();
        new GameObject("FirebaseManager").AddComponent<FirebaseManager>();

        // Each GameObject records Engine.loadingScene when it is made, so the objects made from
        // here on belong to scene 3 and go when scene 3 unloads, while the three above stay.
        Engine.loadingScene = 3;
        mainmanager.scene3Loaded = true;
        new GameObject("Countdown").AddComponent<Countdown>();
        MatchController controller = new GameObject("MatchController").AddComponent<MatchController>();
        // The template card set as originalCard below: Card_Back is its first child, which FaceUp
        // reads, and a copy made by Instantiate gets its cardBack pointed at its own back while
        // controller, outside the card, stays shared.
        var card = new GameObject("Card") { tag = "clone" };
        card.AddComponent<SpriteRenderer>();
        var cardBack = new GameObject("Card_Back");
        cardBack.transform.SetParent(card.transform);
        MainCard mainCard = card.AddComponent<MainCard>();
        Engine.SetField(mainCard, "cardBack", cardBack);
        Engine.SetField(mainCard, "controller", controller);

        // One sprite per entry of MatchController.numbers, named by its index; the tests expect a
        // card's sprite name to equal its id.
        var images = new Sprite[MatchController.numbers.Length];
        for (int i = 0; i < images.Length; i++)
        {
            images[i] = new Sprite { name = i.ToString() };
        }
        Engine.SetField(controller, "originalCard", mainCard);
        Engine.SetField(controller, "images", images);
        controller.b = new GameObject("b").AddComponent<TMP_Text>();
        controller.c = new GameObject("c").AddComponent<TMP_Text>();
        controller.g = new GameObject("g").AddComponent<TMP_Text>();
        controller.h = new GameObject("h").AddComponent<TMP_Text>();
        controller.matchAudioSFX = new AudioClip { name = "match" };
        return controller;
    }

    /// <summary>
    /// Looks for an active card whose position is exactly OFFSETX times col and OFFSETY times row,
    /// as floats; gives null where none lies, such as a place off the grid.
    /// </summary>
    public static MainCard CardAt(int col, int row)
    {
        foreach (MainCard card in UnityEngine.Object.FindObjectsOfType<MainCard>())
        {
            if (card.transform.position.x == MatchController.OFFSETX * col && card.transform.position.y == MatchController.OFFSETY * row)
            {
                return card;
            }
        }
        return null;
    }

    public static bool FaceUp(MainCard card)
    {
        return !card.transform.GetChild(0).gameObject.activeSelf;
    }

    public static void Main()
    {
        MatchController controller = Build();
        // The first frame sends Awake and then Start to the behaviours built above.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "click")
            {
                // One frame in which the clicked card's behaviours get OnMouseDown; where no card
                // lies there, the frame runs with no click.
                Engine.Frame(CardAt(int.Parse(words[1]), int.Parse(words[2]))?.gameObject);
            }
            else if (words.Length == 2 && words[0] == "wait")
            {
                // Runs round(seconds × 32) frames of 1/32 s each, so "wait 1.5" runs 48 frames;
                // the invariant culture reads "1.5" the same in every locale.
                Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            }
            else
            {
                Console.WriteLine("commands: click COL ROW, wait SECONDS");
                continue;
            }
            Print(controller);
        }
    }

    /// <summary>
    /// Prints "-" for an empty place, the sprite name for a face-up card and "face-down" otherwise,
    /// then the labels, and "-" for the seconds once the countdown is gone.
    /// </summary>
    private static void Print(MatchController controller)
    {
        for (int row = 0; row < MatchController.GRIDROWS; row++)
        {
            string cells = "";
            for (int col = 0; col < MatchController.GRIDCOLS; col++)
            {
                MainCard card = CardAt(col, row);
                cells += card == null ? " -" : FaceUp(card) ? " " + card.GetComponent<SpriteRenderer>().sprite.name : " face-down";
            }
            Console.WriteLine("row " + row + ":" + cells);
        }
        Countdown countdown = UnityEngine.Object.FindObjectOfType<Countdown>();
        Console.WriteLine("b " + controller.b.text + "  c " + controller.c.text + "  g " + controller.g.text + "  h " + controller.h.text);
        Console.WriteLine("seconds left " + (countdown == null ? "-" : countdown.GetCurrentTime().ToString())
            + "  health " + UnityEngine.Object.FindObjectOfType<characterHealth>().health + "  main score " + mainmanager.mainScore);
    }
}
