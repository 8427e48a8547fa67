/*
 * On end of editing, stores the submitted chat text as "nickname : message" in InputChatMessage.
 * The nickname is read from the linked InputField at submit time. The property starts empty, and
 * replacing onEndEdit drops earlier listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Scripting;

public class inputChatMessageBox : MonoBehaviour
{
    public InputField nicknameInputField;
    public string InputChatMessage { get; set; }

    private void Awake()
    {
        InputChatMessage = "";
    }

    private void Start()
    {
        InputField inputField = gameObject.GetComponent<InputField>();
        var entry = new InputField.SubmitEvent();
        entry.AddListener(SubmitChat);
        inputField.onEndEdit = entry;
    }

    private void SubmitChat(string chat)
    {
        InputChatMessage = nicknameInputField.text + " : " + chat;
    }
}
