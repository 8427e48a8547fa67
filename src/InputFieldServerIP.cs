/*
 * When editing ends in the InputField on this GameObject, the entered server IP is written to
 * MNF.Singleton<MNF.LogManager>.Instance. Assigning a new onEndEdit event replaces any listeners
 * added earlier.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldServerIP : MonoBehaviour
{
    private void Start()
    {
        InputField inputField = gameObject.GetComponent<InputField>();
        var entry = new InputField.SubmitEvent();
        entry.AddListener(SubmitIP);
        inputField.onEndEdit = entry;
    }

    private void SubmitIP(string ip)
    {
        MNF.Singleton<MNF.LogManager>.Instance.Write(ip);
    }
}
