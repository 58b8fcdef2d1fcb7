/*
 * Runs a card-matching round on an eight-card grid and keeps per-group play counts in Firebase
 * Realtime Database. Start picks four random ids from 0–31, adds their partners id + 32, shuffles
 * the eight, and lays the cards out. It also shows each group's stored results and adds to each
 * group's played count once per pair dealt. Reveals arrive through CardRevealed, which hands each
 * pair of cards to CheckMatch; a match counts toward the four that end the round. Ids 0–7, 8–15,
 * 16–23 and 24–31 map to the bio, chem, geo and his nodes under users/<uid>/match_performance.
 * NotCompleted ends a lost round by adding the unmatched pairs to each group's wrong count; either
 * ending unloads scene 3 and clears the mainmanager flags.
 */
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class MatchController : MonoBehaviour
{
    /// <summary>
    /// Checked in Start when each card's sprite is chosen; each branch there indexes images by the
    /// card id.
    /// </summary>
    public int imageGroup = 2;

    /// <summary>
    /// Rows times columns must equal Finalnumbers.Length (2 × 4 = 8), because Start reads
    /// Finalnumbers[j * GRIDCOLS + i] for every grid cell.
    /// </summary>
    public const int GRIDROWS = 2;
    public const int GRIDCOLS = 4;
    /// <summary>
    /// World-unit spacing between card centres, added per column on x and per row on y from the
    /// original card's position.
    /// </summary>
    public const float OFFSETX = 7f;
    public const float OFFSETY = 10f;

    /// <summary>
    /// Ids dealt this round that are still counted as unmatched. Start adds all eight, and
    /// CheckMatch removes only the lower id (below 32) of each matched pair. The partner ids stay
    /// in the list, but addToWrong1's ranges skip them.
    /// </summary>
    public List<int> check = new List<int>();


    [SerializeField] private MainCard originalCard;
    [SerializeField] private Sprite[] images;
    [SerializeField] private Sprite[] images2;


    // firebase setup

    [Header("Firebase")]
    public DependencyStatus dependencyStatus;
    /// <summary>
    /// Static, so one reference is shared by every instance. It is set from the default database's
    /// root once the dependency check succeeds, and played() and wrong() build their paths from it.
    /// </summary>
    public static DatabaseReference DBreference;
    public static FirebaseUser User;

    /// <summary>
    /// Found in Awake by type from the loaded scene: health takes damage on a lost round, timeScore
    /// supplies the time used for the final score, and fbDatabse runs the score upload.
    /// </summary>
    private FirebaseManager fbDatabse;
    private characterHealth health;
    private Countdown timeScore;
    private mainmanager _mainmanager;
    /// <summary>
    /// Labels for the bio, chem, geo and his percentages written by performance().
    /// </summary>
    public TMP_Text b;
    public TMP_Text c;
    public TMP_Text g;
    public TMP_Text h;
    /// <summary>
    /// Shared by every addToWrong callback; each callback sets the string it read and parses it
    /// within the same callback.
    /// </summary>
    private string wrongcountS;
    private float wrongcountI;
    public AudioClip matchAudioSFX;
    private bool wd;
    private void Awake()
    {
        _mainmanager = FindObjectOfType<mainmanager>();
        timeScore = FindObjectOfType<Countdown>();
        health = FindObjectOfType<characterHealth>();
        fbDatabse = FindObjectOfType<FirebaseManager>();

        // The continuation is attached with ContinueWith rather than ContinueWithOnMainThread, so
        // InitializeFirebase can run off Unity's main thread; it only stores a reference.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {

                InitializeFirebase();
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });

    }
    private void InitializeFirebase()
    {
        Debug.Log("Setting up Firebase Auth");

        DBreference = FirebaseDatabase.DefaultInstance.RootReference;
    }
    /// <summary>
    /// Every card id: 0–31 are the first half of each pair and id + 32 is its partner, so
    /// numbers.Length / 2 is both the pair offset and the first partner id.
    /// </summary>
    public static int[] numbers = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63 };
    /// <summary>
    /// 32 here; CheckMatch treats two ids as a pair exactly when they differ by this value.
    /// </summary>
    public static int pairNo = numbers.Length / 2;
    /// <summary>
    /// The eight ids on the board, filled by merge and replaced by the shuffled copy from
    /// ShuffleArr; static, so one array is shared by all instances.
    /// </summary>
    public static int[] Finalnumbers = new int[8];
    /// <summary>
    /// Order matters. splitDeck fills Finalnumbers before it is shuffled. played() and the check
    /// list read it after the shuffle. The grid loop reads it last, so card positions follow the
    /// shuffled order.
    /// </summary>
    private void Start()
    {
        // PlayClipAtPoint creates a temporary object named "One shot audio", which completed() and
        // NotCompleted() look up by that name and destroy.
        AudioSource.PlayClipAtPoint(matchAudioSFX, transform.position);
        Vector3 origin = originalCard.transform.position;
        mainmanager.newSceneLoaded = true;
        splitDeck(numbers);
        performance();
        Finalnumbers = ShuffleArr(Finalnumbers);
        StartCoroutine(played());
        for (int i = 0; i < Finalnumbers.Length; i++)
        {
            check.Add(Finalnumbers[i]);
            if (Finalnumbers[i] < numbers.Length / 2) { print("walahi " + Finalnumbers[i]); }
        }

        // Columns are outer and rows inner; cell (i, j) takes Finalnumbers[j * 4 + i], so row 0
        // holds indexes 0–3 and row 1 holds 4–7.
        for (int i = 0; i < GRIDCOLS; ++i)
        {
            for (int j = 0; j < GRIDROWS; ++j)

            {
                MainCard card;
                // The first cell reuses the scene's original card, so only seven copies are
                // instantiated.
                if (i == 0 && j == 0)
                {
                    card = originalCard;
                }
                else
                {
                    card = Instantiate(originalCard);
                }
                int index = j * GRIDCOLS + i;
                Debug.Log("index: " + index);
                int id = Finalnumbers[index];


                Debug.Log("==================");
                Debug.Log("id: " + id);
                // Each branch passes the id and images[id], and ids reach 63, so images needs at
                // least 64 sprites.
                if (imageGroup == 1)
                {
                    card.ChangeSprite(id, images[id]);

                }
                if (imageGroup == 2)
                {
                    card.ChangeSprite(id, images[id]);

                }
                else
                {
                    card.ChangeSprite(id, images[id]);
                }


                // Example: column 2, row 1 lands at origin.x + 14 and origin.y + 10.
                float posX = (OFFSETX * i) + origin.x;
                float posY = OFFSETY * j + origin.y;

                card.transform.position = new Vector3(posX, posY, origin.z);

            }


        }
    }

    /// <summary>
    /// Shows, for each of the four groups, the share of played pairs not recorded as wrong. The
    /// loop runs each of its four blocks once; every block starts two reads of one group's node and
    /// writes one label.
    /// </summary>
    void performance()
    {
        for (int a = 0; a < 4; a++)
        {
            string bsd = "";
            string played = "";
            if (a == 0)
            {
                string t = "bio";

                // wrongRead holds this continuation's task, not the raw read, so it completes only
                // after bsd has been set on the main thread.
                var wrongRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("wrong")
 .GetValueAsync().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         bsd = snapshot.Value.ToString();
     }
 });
                var playedRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("played")
 .GetValueAsync();
                // Chaining on wrongRead and unwrapping to playedRead makes this callback run only
                // after both reads finish and bsd already holds the wrong count.
                wrongRead.ContinueWith(_ => playedRead).Unwrap().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         played = snapshot.Value.ToString();
     }
     // bsd is reused to hold played minus wrong. Example: played 20 and wrong 5 give 15, and 15 /
     // 20 × 100 shows "75.00%". The division is float, so a played count of 0 gives NaN or
     // Infinity instead of throwing.
     bsd = ((float.Parse(played) - float.Parse(bsd))).ToString();
     b.text = ((((float.Parse(bsd)) / (float.Parse(played))) * 100).ToString("F2")) + "%";
 });
            }
            // Same steps as the bio block, for the chem node and label c.
            if (a == 1)
            {
                string t = "chem";

                var wrongRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("wrong")
 .GetValueAsync().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         bsd = snapshot.Value.ToString();
     }
 });
                var playedRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("played")
 .GetValueAsync();
                wrongRead.ContinueWith(_ => playedRead).Unwrap().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         played = snapshot.Value.ToString();
     }
     bsd = ((float.Parse(played) - float.Parse(bsd))).ToString();
     c.text = ((((float.Parse(bsd)) / (float.Parse(played))) * 100).ToString("F2")) + "%";
 });
            }
            // Same steps for the geo node and label g.
            if (a == 2)
            {
                string t = "geo";

                var wrongRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("wrong")
 .GetValueAsync().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         bsd = snapshot.Value.ToString();
     }
 });
                var playedRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("played")
 .GetValueAsync();
                wrongRead.ContinueWith(_ => playedRead).Unwrap().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         played = snapshot.Value.ToString();
     }
     bsd = ((float.Parse(played) - float.Parse(bsd))).ToString();
     g.text = ((((float.Parse(bsd)) / (float.Parse(played))) * 100).ToString("F2")) + "%";
 });
            }
            // Same steps for the his node and label h.
            if (a == 3)
            {
                string t = "his";

                var wrongRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("wrong")
 .GetValueAsync().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {
         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));

     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         bsd = snapshot.Value.ToString();
     }
 });
                var playedRead = FirebaseDatabase.DefaultInstance
.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(t).Child("played")
 .GetValueAsync();
                wrongRead.ContinueWith(_ => playedRead).Unwrap().ContinueWithOnMainThread(task =>
 {
     if (task.IsFaulted)
     {

         Debug.LogWarning(String.Format(
                         "Failed to get task with {0}", task.Exception));
     }
     else if (task.IsCompleted)
     {
         DataSnapshot snapshot = task.Result;
         played = snapshot.Value.ToString();
     }
     bsd = ((float.Parse(played) - float.Parse(bsd))).ToString();
     h.text = ((((float.Parse(bsd)) / (float.Parse(played))) * 100).ToString("F2")) + "%";
 });
            }

        }

    }
    /// <summary>
    /// Builds deck1 from ids 0–31 and deck2 from 32–63 so that deck2[k] is deck1[k] + 32, then
    /// passes both to merge.
    /// </summary>
    void splitDeck(int[] numbers)

    {
        int[] deck1 = new int[pairNo];
        int[] deck2 = new int[pairNo];
        for (int i = 0; i < pairNo; i++)
        {
            deck1[i] = numbers[i];
            deck2[i] = numbers[(i + pairNo)];

        }
        // Each of the first four positions swaps with one random index, and both decks use the
        // same index, so deck2[k] = deck1[k] + 32 still holds afterwards. Only positions 0–3
        // matter, since merge takes just those.
        for (int i = 0; i < 4; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, pairNo);
            int temp = deck1[randomIndex];
            deck1[randomIndex] = deck1[i];
            deck1[i] = temp;
            int temp1 = deck2[randomIndex];
            deck2[randomIndex] = deck2[i];
            deck2[i] = temp1;
        }
        for (int i = 0; i < pairNo; i++)
        {
            Debug.Log("deck1: " + deck1[i]);
            Debug.Log("deck2: " + deck2[i]);
        }

        merge(deck1, deck2);

    }
    /// <summary>
    /// Writes deck1[0..3] to Finalnumbers[0..3] and deck2[0..3] to Finalnumbers[4..7], so the board
    /// holds four ids and their four partners. CopyTo at offset 4 needs Finalnumbers to be at least
    /// 8 long.
    /// </summary>
    void merge(int[] deck1, int[] deck2)
    {
        int[] numbers2 = new int[4];
        for (int i = 0; i < 4; i++)
        {
            Finalnumbers[i] = deck1[i];
        }

        for (int i = 0; i < 4; i++)
        {
            numbers2[i] = deck2[i];
        }
        numbers2.CopyTo(Finalnumbers, 4);
        for (int f = 0; f < Finalnumbers.Length; f++)
        {
            Debug.Log("mergeds Numbers: " + Finalnumbers[f]);
        }
    }
    /// <summary>
    /// Shuffles arr in place from the end, then copies it into Finalnumbers; the loops are bounded
    /// by Finalnumbers.Length, so arr must hold at least that many entries.
    /// </summary>
    void ShuffleArray(int[] arr)
    {
        for (int i = Finalnumbers.Length - 1; i > 0; i--)
        {
            // Random.Range with ints excludes the upper bound, so r is below i and each element
            // from the end swaps with an earlier position.
            int r = UnityEngine.Random.Range(0, i);
            int tmp = arr[i];
            arr[i] = arr[r];
            arr[r] = tmp;
        }
        for (int i = 0; i < Finalnumbers.Length; i++)
        {
            Finalnumbers[i] = arr[i];
        }
        for (int i = 0; i < Finalnumbers.Length; i++)
        { Debug.Log("final FINAL Numbers: " + Finalnumbers[i]); }
    }
    /// <summary>
    /// Returns a shuffled copy and leaves the argument unchanged; Start assigns the result back to
    /// Finalnumbers.
    /// </summary>
    private int[] ShuffleArr(int[] numbers)
    {
        int[] newArray = numbers.Clone() as int[];
        for (int i = 0; i < newArray.Length; i++)
        {
            int tmp = newArray[i];
            // r runs from i to the last index inclusive, because the int upper bound is exclusive,
            // so an element may stay in place. Example with 8 entries: at i = 6, r is 6 or 7.
            int r = UnityEngine.Random.Range(i, newArray.Length);
            newArray[i] = newArray[r];
            newArray[r] = tmp;
        }

        return newArray;
    }
    /// <summary>
    /// Cards held between the first and second reveal of a turn; both are cleared at the end of
    /// CheckMatch.
    /// </summary>
    private MainCard _firstRevealed;

    private MainCard _secondRevealed;

    /// <summary>
    /// Matched pairs this round; completed() ends the round when it reaches 4, one per pair dealt.
    /// </summary>
    private int _score;

    [SerializeField] private TextMesh scoreLabel;

    /// <summary>
    /// False from the second reveal until CheckMatch clears both slots, which includes the 1.5
    /// second wait after a miss.
    /// </summary>
    public bool canReveal {
        get { return _secondRevealed == null;  }
    }
    /// <summary>
    /// The first call stores the card. Each call made while _firstRevealed is set fills the second
    /// slot and starts a new CheckMatch; canReveal reports whether that slot is free.
    /// </summary>
    public void CardRevealed (MainCard card)
    {

        if (_firstRevealed == null) 
            {
                _firstRevealed = card;
            }
        else
            {
                _secondRevealed= card;
                StartCoroutine(CheckMatch());
                
        }
    }
   
    private IEnumerator CheckMatch()
    {
        // True exactly when the two ids differ by pairNo in either direction. Example: 5 and 37
        // match; 5 and 6 do not.
        if ((_firstRevealed.id - _secondRevealed.id == pairNo && _secondRevealed.id - _firstRevealed.id == -pairNo) ||
            (_firstRevealed.id - _secondRevealed.id == -pairNo && _secondRevealed.id - _firstRevealed.id == pairNo))
        {
            // Only the lower id of the pair is removed from check, since that is the id
            // addToWrong1 counts. Example: matching 37 with 5 removes 5.
            if (_firstRevealed.id < numbers.Length / 2 )
            {
                if (check.Contains(_firstRevealed.id))
                {
                    check.Remove(_firstRevealed.id);
                }
            }
            else {if (_secondRevealed.id < numbers.Length / 2)
                {
                    if (check.Contains(_secondRevealed.id))
                    {
                        check.Remove(_secondRevealed.id);
                    }
                } }
             _score++;
            
            // Started on every match, but completed() acts only when _score has reached 4.
            StartCoroutine(completed());
        }
        else
        {
            // On a miss both cards stay face up for 1.5 seconds before turning back; the slots
            // stay filled meanwhile, so canReveal stays false.
            yield return new WaitForSeconds(1.5f);
            
                _firstRevealed.Unreveal();
                _secondRevealed.Unreveal();
            
        }

        // Clearing both slots makes canReveal true again; on a match this happens in the same
        // frame as the check.
        _firstRevealed = null;
        _secondRevealed = null;
    }

    /// <summary>
    /// On the fourth match it pauses the countdown, stores the countdown's current time × 10 as the
    /// main score (42 becomes 420), and starts the upload. After 3 seconds it removes the cards and
    /// unloads build index 3.
    /// </summary>
    private IEnumerator completed() 
    {
       
        
        if (_score == 4) 
        {
            Destroy(GameObject.Find("One shot audio"));
            FindObjectOfType<mainmanager>();
            Countdown.pause = true;
            mainmanager.setMainScore((timeScore.GetCurrentTime() * 10));
            StartCoroutine(fbDatabse.UpdateScore(mainmanager.mainScore));
            yield return new WaitForSeconds(3);
            

            GameObject[] clones;

            clones = GameObject.FindGameObjectsWithTag("clone");

            foreach (GameObject clone in clones)
            {
                Destroy(clone);
            }
            Destroy(originalCard);
            // UnloadSceneAsync returns at once, so the mainmanager flags are cleared in the same
            // frame, before the unload finishes.
            SceneManager.UnloadSceneAsync(3);
            mainmanager.scene3Loaded = false;
            mainmanager.newSceneLoaded = false;


        }
    }
    /// <summary>
    /// Ends the round as lost: adds the unmatched pairs to the wrong counts, applies 40 damage, and
    /// tears down the board and scene at once, with no score update and no delay.
    /// </summary>
    public void NotCompleted()
    {
        // Runs first, while check still lists this round's unmatched ids.
        addToWrong1();
        health.addDamage(40f);

        Destroy(GameObject.Find("One shot audio"));
        GameObject[] clones;

        clones = GameObject.FindGameObjectsWithTag("clone");

        foreach (GameObject clone in clones)
        {
            Destroy(clone);
        }
        Destroy(originalCard);
        SceneManager.UnloadSceneAsync(3);
        mainmanager.scene3Loaded = false;
        mainmanager.newSceneLoaded = false;
    }
    /// <summary>
    /// For each range (0–7 bio, 8–15 chem, 16–23 geo, 24–31 his) it counts the ids left in check.
    /// It then starts addToWrong with that count once, and only if the count is above zero.
    /// Example: dealt 3, 5, 12 and 27 with only 3 matched, check keeps 5, 12, 27, 35, 37, 44 and
    /// 59. Bio, chem and his each get 1; geo gets no write.
    /// </summary>
    public void addToWrong1()
    {
        int j = 0;
        string f = "";
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] < 8)
            {
                j++;
                print("// add = " + j);
            }

        }
        print("// addFF = " + j);
        // The break makes the call happen once per group even when several ids fall in the range.
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] < 8)
            {
                f = "bio";
                 StartCoroutine(addToWrong(j, f));
                 break;
                 
            }

        }


        j = 0;
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] >= 8 && check[i] < 16)
            {
                j++;
                print("// add = " + j);
            }

        }
        print("// addFF = " + j);
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] >= 8 && check[i] < 16)
            {
                f = "chem";
                StartCoroutine(addToWrong(j, f));
                break;
                
            }

        }

        j = 0;
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] >= 16 && check[i] < 24)
            {
                j++;
                print("// add = " + j);
            }

        }
        print("// addFF = " + j);
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] >= 16 && check[i] < 24)
            {
                f = "geo";
                StartCoroutine(addToWrong(j, f));
                break;
               
            }

        }

        j = 0;
        for (int i = 0; i < check.Count; i++)
        {
            // pairNo is 32, so this range is 24–31 like the fixed bounds of the others; partner
            // ids 32 and up fall in no range.
            if (check[i] >= 24 && check[i] < pairNo)
            {
                j++;
                print("// add = " + j);
            }

        }
        print("// addFF = " + j);
        for (int i = 0; i < check.Count; i++)
        {
            if (check[i] >= 24 && check[i] < pairNo)
            {
                f = "his";
                StartCoroutine(addToWrong(j, f));
                break;
                
            }

        }
    }
    /// <summary>
    /// Adds j to one group's stored wrong count. The read's callback does the write, and the
    /// coroutine yields once without waiting for either request.
    /// </summary>
    private IEnumerator addToWrong(int j, string f) 
    {
        print("/ opend");
        print("// for (int i = 0; i <= " + check.Count + "; i++)");
        FirebaseDatabase.DefaultInstance
                .GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(f).Child("wrong")
                 .GetValueAsync().ContinueWithOnMainThread(task =>
                 {
                     if (task.IsFaulted)
                     {
                         Debug.LogWarning(String.Format(
                                         "Failed to get task with {0}", task.Exception));
                     }
                     else if (task.IsCompleted)
                     {
                         DataSnapshot snapshot = task.Result;
                         wrongcountS = snapshot.Value.ToString();
                     }

                     print("// wrongcounts " + wrongcountS);
                     // Counts are stored as strings and parsed as float, and the new total is
                     // written back as a string. Example: stored "3" with j = 2 writes "5".
                     wrongcountI = float.Parse(wrongcountS);
                     wrongcountI += j;

                     print("// wrongcounti " + wrongcountI);

                     print("/ / / /");
                     FirebaseDatabase.DefaultInstance.GetReference("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child(f).Child("wrong").SetValueAsync(wrongcountI.ToString()).ContinueWithOnMainThread(setTask =>
                         {
                             if (setTask.IsFaulted)
                             {
                                 Debug.LogWarning(String.Format(
                                                 "Failed to get task with {0}", setTask.Exception));
                             }
                             return;
                         });
                     return;
                 });
         yield return new WaitForSeconds(0);

    }
    /// <summary>
    /// Adds one to a group's played count for each dealt id below 32. Each pair is counted once, by
    /// its lower id, and ids 32–63 match no branch. Bounds come from numbers.Length: 64 / 8 = 8, 64
    /// / 4 = 16, 3 × 64 / 8 = 24, 64 / 2 = 32.
    /// </summary>
    private IEnumerator played()
    {
        for (int i = 0; i < Finalnumbers.Length; i++)
        {


            if (Finalnumbers[i] < numbers.Length / 8)
            {

                float playcountI=0;        
                string playcountS = "0";
                var DBTask = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("bio").Child("played").GetValueAsync();

                // Each read is awaited before its write and ids are handled one at a time, so two
                // ids in the same group add 2 rather than one write replacing the other.
                yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

                if (DBTask.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask.Exception}");
                }
            
                else
                {
                    var snapshot = DBTask.Result;
                    playcountS = snapshot.Value.ToString();
                    playcountI = float.Parse(playcountS);
                    
                    playcountI = playcountI + (1);

                }

                var DBTask2 = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("bio").Child("played").SetValueAsync(playcountI.ToString());

                // The write is awaited too, so the next id's read sees this value.
                yield return new WaitUntil(predicate: () => DBTask2.IsCompleted);

                if (DBTask2.Exception!= null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask2.Exception}");
                }
            }
            // Same read, add and write for chem, ids 8–15.
            if (Finalnumbers[i] >= numbers.Length/8 && Finalnumbers[i] < numbers.Length / 4)
            {

                float playcountI = 0;
                string playcountS = "0";
                var DBTask = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("chem").Child("played").GetValueAsync();

                yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

                if (DBTask.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask.Exception}");
                }

                else
                {
                    var snapshot = DBTask.Result;
                    playcountS = snapshot.Value.ToString();
                    playcountI = float.Parse(playcountS);

                    playcountI = playcountI + (1);

                }

                var DBTask2 = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("chem").Child("played").SetValueAsync(playcountI.ToString());

                yield return new WaitUntil(predicate: () => DBTask2.IsCompleted);

                if (DBTask2.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask2.Exception}");
                }



            } 
            // Same steps for geo, ids 16–23.
            if (Finalnumbers[i] >= numbers.Length / 4 && Finalnumbers[i] < (3 * numbers.Length) / 8)
            {

                float playcountI = 0;
                string playcountS = "0";
                var DBTask = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("geo").Child("played").GetValueAsync();

                yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

                if (DBTask.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask.Exception}");
                }

                else
                {
                    var snapshot = DBTask.Result;
                    playcountS = snapshot.Value.ToString();
                    playcountI = float.Parse(playcountS);

                    playcountI = playcountI + (1);

                }

                var DBTask2 = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("geo").Child("played").SetValueAsync(playcountI.ToString());

                yield return new WaitUntil(predicate: () => DBTask2.IsCompleted);

                if (DBTask2.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask2.Exception}");
                }



            }
            // Same steps for his, ids 24–31.
            if (Finalnumbers[i] >= (3 * numbers.Length) / 8 && Finalnumbers[i] < numbers.Length / 2)
            {

                float playcountI = 0;
                string playcountS = "0";
                var DBTask = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("his").Child("played").GetValueAsync();

                yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

                if (DBTask.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask.Exception}");
                }

                else
                {
                    var snapshot = DBTask.Result;
                    playcountS = snapshot.Value.ToString();
                    playcountI = float.Parse(playcountS);

                    playcountI = playcountI + (1);

                }

                var DBTask2 = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("his").Child("played").SetValueAsync(playcountI.ToString());

                yield return new WaitUntil(predicate: () => DBTask2.IsCompleted);

                if (DBTask2.Exception != null)
                {
                    Debug.LogWarning(message: $"Failed to get task with {DBTask2.Exception}");
                }



            }
        }
    }
    /// <summary>
    /// Adds one to the bio wrong count by reading it, parsing it as an int and writing the result
    /// back as a string.
    /// </summary>
    private IEnumerator wrong()
    {
        print("/////");
        int wrongCount = 0;

        var DBTask = DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("bio").Child("wrong").GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception == null)
        {
            var snapshot = DBTask.Result;
            wrongCount = int.Parse(snapshot.Value.ToString());
        }


        wrongCount = wrongCount + 1;
        print("w");
        DBreference.Child("users").Child(FirebaseManager.User.UserId).Child("match_performance").Child("bio").Child("wrong").SetValueAsync(wrongCount.ToString()).ContinueWithOnMainThread(task =>
        {
            if (DBTask.IsFaulted)
            {
                print("no more questions");
            }
            return;
        });

    }
    // Update is called once per frame
    void Update()
    {
       
    }
}
