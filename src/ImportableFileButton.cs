/*
 * Shows one importable session as a list entry and imports it when clicked. Assigning
 * ImportableFile redraws the name, the status text and one state icon, chosen from existsInLibrary
 * and isNewer. OnClicked switches to the in-progress icon and starts a coroutine. One frame later
 * that coroutine unpacks the file through TorradorFileHandler.UnzipTemporaryFile and shows the
 * success or failure icon. The isImporting flag, shared by OnClicked and the coroutine, makes
 * further clicks do nothing until the import ends.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

public class ImportableFileButton : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI Name;
	[SerializeField] private TextMeshProUGUI Status;
	[SerializeField] private Image ImportSuccess, ImportOngoing, AlreadyPresent, UpdatePossible, NewFile, ImportFailed;

	private SessionFileBrowseManager.ImportableFile _importableFile;

	/// <summary>
	/// True from a click until the coroutine finishes, so repeated clicks cannot start a second
	/// import of the same file.
	/// </summary>
	private bool isImporting;

	public SessionFileBrowseManager.ImportableFile ImportableFile
	{
		get => _importableFile;
		set
		{
			_importableFile = value;
			Reload();
		}
	}

	private void Reload()
	{
		ClearVisuals();
		Name.text = "";
		Status.text = "";
		// A null file leaves the entry blank, with every state icon hidden by ClearVisuals above.
		if (_importableFile == null)
		{
			return;
		}

		Name.text = _importableFile.name;
		if (_importableFile.existsInLibrary)
		{
			if (_importableFile.isNewer)
			{
				UpdatePossible.gameObject.SetActive(true);
				Status.text = "Session is newer than same session in Library";
			}
			else
			{
				AlreadyPresent.gameObject.SetActive(true);
				Status.text = "Session already in Library";
			}
		}
		else
		{
			NewFile.gameObject.SetActive(true);
			Status.text = "Session is not yet in Library";
		}
	}

	private void ClearVisuals()
	{
		ImportSuccess.gameObject.SetActive(false);
		ImportOngoing.gameObject.SetActive(false);
		ImportFailed.gameObject.SetActive(false);
		AlreadyPresent.gameObject.SetActive(false);
		UpdatePossible.gameObject.SetActive(false);
		NewFile.gameObject.SetActive(false);
	}

	public void OnClicked()
	{
		if (isImporting)
		{
			return;
		}

		isImporting = true;
		ClearVisuals();
		ImportOngoing.gameObject.SetActive(true);
		Status.text = "Importing...";

		StartCoroutine(ImportFile());
	}

	private IEnumerator ImportFile()
	{
		yield return 0; //wait a frame for the ui stuff to show up
		// The unzip runs synchronously on the main thread, so the one-frame delay above is what
		// lets the in-progress icon and text render before it blocks.
		if (TorradorFileHandler.UnzipTemporaryFile(_importableFile.path))
		{
			ClearVisuals();
			ImportSuccess.gameObject.SetActive(true);
			Status.text = "Imported successfully";
		}
		else
		{
			ClearVisuals();
			ImportFailed.gameObject.SetActive(true);
			Status.text = "Import maybe failed?!";
		}

		isImporting = false;
		yield return 0;
	}
}
