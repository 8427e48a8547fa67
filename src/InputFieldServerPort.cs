/*
 * When editing ends in the InputField on this GameObject, the entered server port text is written
 * to MNF.Singleton<MNF.LogManager>.Instance. Assigning a new onEndEdit event replaces any
 * listeners added earlier.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldServerPort : MonoBehaviour
{
    private void Start()
    {
        var inputField = gameObject.GetComponent<InputField>();
        var entry = new InputField.SubmitEvent();
        entry.AddListener(SubmitPort);
        inputField.onEndEdit = entry;
    }

    private void SubmitPort(string port)
    {
        MNF.Singleton<MNF.LogManager>.Instance.Write(port);
    }
}
