/*
 * Takes the current user in Awake, so Awake must run before UpdateScore; the coroutine writes the
 * score under users/UserId/score, waits until the task completes and only logs a warning if it
 * failed.
 */
using System.Collections;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;

public class FirebaseManager : MonoBehaviour
{
    public static FirebaseUser User;

    private void Awake()
    {
        User = FirebaseAuth.DefaultInstance.CurrentUser;
    }

    public IEnumerator UpdateScore(int score)
    {
        var DBTask = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(User.UserId).Child("score").SetValueAsync(score);

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }
}
