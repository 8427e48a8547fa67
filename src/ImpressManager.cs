using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the legal text that GeneralManager.DownloadLegalText stores; nothing while there is no file.
/// </summary>
public class ImpressManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI legalText;

    private void OnEnable()
    {
        ReloadImpress();
    }

    public void ReloadImpress()
    {
        string path = Application.persistentDataPath + "/legal.txt";
        if (File.Exists(path))
        {
            legalText.text = File.ReadAllText(path);
        }
    }
}
