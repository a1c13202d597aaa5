using UnityEngine;

public static class P31CloudFileHelper
{
	/// <summary>
	/// A cloud file can be read once it is on this device: a file iCloud knows of may still be downloading.
	/// debug logs why a file is not ready.
	/// </summary>
	public static bool FileReadyToRead(string filename, bool debug)
	{
		bool ready = P31CloudFile.exists(filename);

		if (debug == true && ready == false)
		{
			if (iCloudBinding.isiCloudAvailable() && iCloudBinding.documentStoreAvailable() && iCloudBinding.isFileInCloud(filename))
				Debug.Log("P31CloudFileHelper.FileReadyToRead(): " + filename + " is in iCloud and not downloaded yet.");
			else
				Debug.Log("P31CloudFileHelper.FileReadyToRead(): " + filename + " does not exist.");
		}

		return ready;
	}
}
