/*
 * Reveals a message one character at a time in a TextMeshPro UGUI label, then calls a callback;
 * pressing T replays the Message field.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TypingText : MonoBehaviour
{
    public string Message;
    public float Duration = 1f;

    TextMeshProUGUI _text;

    void OnEnable()
    {
        _text = GetComponent<TextMeshProUGUI>(); 

        if (_text == null)
        {
            Debug.LogError("COULD NOT FIND TMP_UGUI");
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.T))
        {
            ShowText(Message, null);
        }   
    }

    public void ShowText(string message, UnityAction done)
    {
        Debug.Log("Showing " + message);
        // Spreads Duration evenly over the characters, so Duration 1 with 20 characters waits 0.05
        // s after each; an empty message runs no steps, and done is called at once.
        var d = Duration / message.Length;
        StartCoroutine(Type(message, d, ()=> { done?.Invoke(); }));
    }

    IEnumerator Type(string message, float delay, UnityAction done)
    {
        for (var i = 1; i <= message.Length; i++)
        {
            _text.text = message.Substring(0, i);
            yield return new WaitForSeconds(delay);
        }
        // done runs after the last character's delay, so the full text is visible for one step
        // first.
        done();
    }
}
