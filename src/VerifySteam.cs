/*
 * Deactivates its GameObject on Awake. When later enabled, it runs a coroutine that reports
 * success at once and logs it; a failure result would quit the application.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class VerifySteam : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        StartCoroutine(ValidateSoftware(OnVerified));
    }

    IEnumerator ValidateSoftware(UnityAction<bool> callback)
    {
        callback(true);
        yield break;
    }

    void OnVerified(bool valid)
    {
        if (valid) Debug.Log("Verified");
        else Application.Quit();
    }
}
