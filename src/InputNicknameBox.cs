/*
 * When editing ends in this GameObject's InputField, the nickname is written, prefixed with "Set
 * Nickname : ", to MNF.Singleton<MNF.LogManager>.Instance. Replacing onEndEdit drops any earlier
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputNicknameBox : MonoBehaviour
{
    private void Start()
    {
        var inputField = gameObject.GetComponent<InputField>();
        var entry = new InputField.SubmitEvent();
        entry.AddListener(SubmitNickname);
        inputField.onEndEdit = entry;
    }

    private void SubmitNickname(string nickname)
    {
        MNF.Singleton<MNF.LogManager>.Instance.Write("Set Nickname : " + nickname);
    }
}
