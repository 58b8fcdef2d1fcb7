/*
 * Seeds the database with played and wrong counts for four subjects, builds scene 3 through
 * MatchScene and drives it by clicks and waits. The tests check the deal, the rates on the four
 * labels, the counts and score written back, how misses turn back and how the scene closes. Open
 * wipes the database and Build resets the engine, but the database instance, the mainmanager
 * statics and Random's state are static and carry over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class MatchTests
{
    private static readonly string[] Subjects = { "bio", "chem", "geo", "his" };
    private static readonly int[] Played = { 4, 5, 8, 10 };
    private static readonly int[] Wrong = { 1, 2, 6, 5 };

    private static DatabaseReference Player()
    {
        return FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(FirebaseAuth.DefaultInstance.CurrentUser.UserId);
    }

    private static object Stored(DatabaseReference reference)
    {
        return reference.GetValueAsync().Result.Value;
    }

    private static int Stored(int subject, string count)
    {
        // Open stores the counts as strings, so the value read back is parsed.
        return int.Parse((string)Stored(Player().Child("match_performance").Child(Subjects[subject]).Child(count)));
    }

    // Stores the player's counts, opens scene 3 and returns its cards by grid place.
    private static MainCard[] Open(out MatchController controller)
    {
        // Null at the root replaces the whole tree with an empty object, so no earlier test's data
        // remain.
        FirebaseDatabase.DefaultInstance.RootReference.SetValueAsync(null);
        for (int s = 0; s < Subjects.Length; s++)
        {
            Player().Child("match_performance").Child(Subjects[s]).SetValueAsync(new Dictionary<string, string> { ["played"] = Played[s].ToString(), ["wrong"] = Wrong[s].ToString() });
        }
        controller = MatchScene.Build();
        Engine.Frame();
        // Index i is place (i % 4, i / 4), four columns by two rows: i = 5 is column 1, row 1.
        return Enumerable.Range(0, 8).Select(i => MatchScene.CardAt(i % 4, i / 4)).ToArray();
    }

    private static void Click(MainCard card)
    {
        Engine.Frame(card.gameObject);
    }

    private static void MatchPair(MainCard[] cards, MainCard question, bool answerFirst)
    {
        // The answer to question id q has id q + 32; Single throws unless the deal holds exactly
        // one.
        MainCard answer = cards.Single(card => card.id == question.id + 32);
        Click(answerFirst ? answer : question);
        Click(answerFirst ? question : answer);
    }

    [Fact]
    public void OpeningDealsFourPairsShowsEachSubjectsRateAndCountsWhatWasPlayed()
    {
        // A fixed seed makes the deal repeatable, which the row-0 check relies on.
        UnityEngine.Random.InitState(0);
        MainCard[] cards = Open(out MatchController controller);
        Engine.Wait(1);

        Assert.Equal(8, cards.Where(card => card != null).Distinct().Count());
        int[] questions = cards.Select(card => card.id).Where(id => id < 32).OrderBy(id => id).ToArray();
        Assert.Equal(questions.Select(id => id + 32), cards.Select(card => card.id).Where(id => id >= 32).OrderBy(id => id));
        Assert.All(cards, card => Assert.Equal(card.id.ToString(), card.GetComponent<SpriteRenderer>().sprite.name));
        // The shuffle mixes the two halves: this deal lays an answer on row 0.
        Assert.Contains(cards.Take(4), card => card.id >= 32);
        Assert.DoesNotContain(cards, MatchScene.FaceUp);
        // Each rate is (played − wrong) / played: (4 − 1) / 4 = 75%, (5 − 2) / 5 = 60%, (8 − 6) /
        // 8 = 25%, (10 − 5) / 10 = 50%.
        Assert.Equal(new[] { "75.00%", "60.00%", "25.00%", "50.00%" }, new[] { controller.b.text, controller.c.text, controller.g.text, controller.h.text });
        for (int s = 0; s < Subjects.Length; s++)
        {
            // A question's subject is id / 8, so id 13 is chem; each dealt question adds one to
            // its subject's played count.
            Assert.Equal(Played[s] + questions.Count(id => id / 8 == s), Stored(s, "played"));
        }
    }

    [Fact]
    public void FourPairsSaveTheScoreAndCloseTheSceneThreeSecondsLater()
    {
        MainCard[] cards = Open(out _);
        Engine.Wait(2);
        MainCard[] questions = cards.Where(card => card.id < 32).ToArray();
        for (int q = 0; q < questions.Length; q++)
        {
            // Odd q clicks the answer first, so both orders of a pair get matched.
            MatchPair(cards, questions[q], q % 2 == 1);
        }

        int secondsLeft = Object.FindObjectOfType<Countdown>().GetCurrentTime();
        // Two seconds of waiting plus a frame per click leave under 58 seconds; the score is ten
        // per whole second left, and a whole number is read back as a long.
        Assert.InRange(secondsLeft, 1, 58);
        Assert.All(cards, card => Assert.True(MatchScene.FaceUp(card)));
        Assert.Equal(secondsLeft * 10, mainmanager.mainScore);
        Assert.Equal(secondsLeft * 10L, Stored(Player().Child("score")));
        // Wait(2.9) runs 93 frames and Wait(0.2) 6 more, 99 frames or about 3.09 s, so the cards
        // are still there just before three seconds and gone just after.
        Engine.Wait(2.9f);
        Assert.NotEmpty(Object.FindObjectsOfType<MainCard>());
        Engine.Wait(0.2f);
        Assert.Empty(Object.FindObjectsOfType<MainCard>());
        Assert.Empty(GameObject.FindGameObjectsWithTag("clone"));
        Assert.Null(Object.FindObjectOfType<MatchController>());
        Assert.False(mainmanager.scene3Loaded || mainmanager.newSceneLoaded);
    }

    [Fact]
    public void AMissTurnsBackAfterOneAndAHalfSecondsAndNoOtherCardIsRevealedMeanwhile()
    {
        MainCard[] questions = Open(out _).Where(card => card.id < 32).ToArray();

        // The second click does nothing, since MainCard reveals only while its back shows, so this
        // card stays face up with no partner.
        Click(questions[0]);
        Click(questions[0]);
        Engine.Wait(2);
        Assert.True(MatchScene.FaceUp(questions[0]));

        // questions[1] makes a miss with the open questions[0]; the click on questions[2] comes
        // while the miss shows and must not reveal it.
        Click(questions[1]);
        Click(questions[2]);
        Engine.Wait(1.4f);
        Assert.True(MatchScene.FaceUp(questions[0]) && MatchScene.FaceUp(questions[1]));
        Assert.False(MatchScene.FaceUp(questions[2]));
        Engine.Wait(0.2f);
        Assert.DoesNotContain(questions, MatchScene.FaceUp);
    }

    [Fact]
    public void TimeRunningOutCountsUnmatchedQuestionsWrongDamagesTheCharacterAndClosesTheScene()
    {
        MainCard[] cards;
        MainCard[] questions;
        int seed = 0;
        // Tries seeds 0 to 99 until a deal has two questions of one subject.
        do
        {
            Assert.True(seed < 100, "no deal with two questions of one subject");
            UnityEngine.Random.InitState(seed++);
            cards = Open(out _);
            questions = cards.Where(card => card.id < 32).ToArray();
        }
        while (questions.GroupBy(card => card.id / 8).Max(subject => subject.Count()) < 2);
        // Matches, question first, a question from the subject with the fewest questions in the
        // deal.
        MainCard matched = questions.OrderBy(q => questions.Count(other => other.id / 8 == q.id / 8)).First();
        MatchPair(cards, matched, false);

        Engine.Wait(61);

        for (int s = 0; s < Subjects.Length; s++)
        {
            // Each question left unmatched adds one to its subject's wrong count; the matched one
            // adds none.
            Assert.Equal(Wrong[s] + questions.Count(card => card != matched && card.id / 8 == s), Stored(s, "wrong"));
        }
        Assert.Equal(60f, Object.FindObjectOfType<characterHealth>().health);
        Assert.Empty(Object.FindObjectsOfType<MainCard>());
        Assert.Null(Object.FindObjectOfType<MatchController>());
        // Objects made before loadingScene was set to 3 survive the unload.
        Assert.NotNull(Object.FindObjectOfType<mainmanager>());
        Assert.NotNull(Object.FindObjectOfType<FirebaseManager>());
    }
}
