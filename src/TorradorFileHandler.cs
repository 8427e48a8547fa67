/*
 * Unpacks a session archive into the .v1Sessions folder under persistentDataPath and checks that
 * it holds a readable session description. After the outer archive is extracted, each .mmmfinal
 * file in that folder starts a second stage. That stage decrypts the named session's payload into
 * a new file, extracts it in turn, and removes that session's temporary files. UnzipTemporaryFile
 * returns true only when both stages succeed and the .mmmcore file named after the archive
 * deserializes.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class TorradorFileHandler
{
	public static bool UnzipTemporaryFile(string sourcefile)
	{
		string extractPath = Application.persistentDataPath + "/.v1Sessions";
		if (!Directory.Exists(extractPath))
		{
			Directory.CreateDirectory(extractPath);
		}

		// lzip writes the extracted size into this one-element array; only status 1 is treated as
		// success here.
		int[] decompressedSize = new int[1];
		int unzipStatus = lzip.decompress_File(sourcefile,
			extractPath,
			decompressedSize,
			null,
			null);
		Debug.Log("Tried to unzip session to " + extractPath);
		Debug.Log("unzipstatus: " + unzipStatus);
		if (unzipStatus != 1)
		{
			return false;
		}

		// Scans the whole folder, not only the files from this archive.
		if (!HandleNewFinalizedSessions())
		{
			return false;
		}

		try
		{
			string filename = Path.GetFileNameWithoutExtension(sourcefile);
			// For an archive path ending in Foo.torrador, the description read is
			// .v1Sessions/Foo.mmmcore.
			string descriptionFile = extractPath + "/" + Path.GetFileNameWithoutExtension(sourcefile) + ".mmmcore";
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new SessionFileBinder() };
			using FileStream file = File.Open(descriptionFile, FileMode.Open);
			Session newSession = (Session)formatter.Deserialize(file);
			file.Close();

			SessionContainer.SessionDescriptor newSessionDescriptor = new SessionContainer.SessionDescriptor();
			newSessionDescriptor.isStandAloneScene = false;
			newSessionDescriptor.Title = newSession.Name;
			newSessionDescriptor.Description = newSession.Description;
			newSessionDescriptor.filename = filename;

			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}

		return false;
	}

	private static bool HandleNewFinalizedSessions()
	{
		string sessionsPath = Application.persistentDataPath + "/.v1Sessions";

		string[] sessionFilenames = FileManagement.ListFiles(sessionsPath, true, false);
		foreach (var sessionFilename in sessionFilenames)
		{
			if (".mmmfinal".Equals(Path.GetExtension(sessionFilename)))
			{
				string filePath = sessionsPath + "/" + sessionFilename;

				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new SessionFileBinder() };
				using FileStream fileStream = File.Open(filePath, FileMode.Open);
				FinalSessionDescription finalSessionDescription =
					(FinalSessionDescription)formatter.Deserialize(fileStream);
				fileStream.Close();

				// The key comes from the session name stored in the .mmmfinal file with a fixed
				// string appended, encoded as UTF-32.
				byte[] key = Encoding.UTF32.GetBytes(finalSessionDescription.Name + "<KEY_SALT>");
				String basePathWithoutExtension = Path.GetFileNameWithoutExtension(sessionFilename);
				// For base name Foo, Foo.mmmmm is decrypted into Foo.mmmmmm, because
				// DecryptSession appends an m; the next step extracts that file into the same
				// folder.
				DecryptSession(sessionsPath + "/" + basePathWithoutExtension + ".mmmmm", key);

				int[] decompressedSize = new int[1];
				int unzipStatus = lzip.decompress_File(sessionsPath + "/" + basePathWithoutExtension + ".mmmmmm",
					sessionsPath,
					decompressedSize,
					null,
					null);

				Debug.Log("Tried to unzip session to " + sessionsPath);
				Debug.Log("unzipstatus: " + unzipStatus);
				// The temporary files, the .mmmfinal marker among them, are deleted on failure
				// too, so later scans will not find this session again.
				if (unzipStatus != 1)
				{
					CleanUpFinalizeTempFiles(sessionsPath + "/" + basePathWithoutExtension);
					return false;
				}

				CleanUpFinalizeTempFiles(sessionsPath + "/" + basePathWithoutExtension);
			}
		}

		return true;
	}

	/// <summary>
	/// Deletes the archive, marker, encrypted and decrypted files that share one base name;
	/// File.Delete does not throw when a file is absent.
	/// </summary>
	private static void CleanUpFinalizeTempFiles(string name)
	{
		File.Delete(name + ".torrador");
		File.Delete(name + ".mmmfinal");
		File.Delete(name + ".mmmmm");
		File.Delete(name + ".mmmmmm");
	}

	/// <summary>
	/// Writes the decrypted bytes next to the input, under its name plus "m", and leaves the
	/// encrypted file in place.
	/// </summary>
	static void DecryptSession(string filepath, byte[] ki)
	{
		byte[] encrypted = File.ReadAllBytes(filepath);
		File.WriteAllBytes(filepath + "m", FileManagement.Decrypt(encrypted, ki));
	}
}
