/*
 * Keeps the names of popups that have been shown once and stores them in PlayerPrefs under
 * "SHOW_ONCE". Start registers Load for the awake and cloud key-value sync events and Save for
 * level end, and OnDestroy removes those handlers. Callers check HasShownPopup and call
 * MarkPopupAsShown; a new mark only reaches storage at the next Save.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PersistentShowOncePopupData : MonoBehaviour
{
    private const string ID_POPUPS_SHOWN = "ID_POPUPS_SHOWN";
    private List<string> popupsShown = new List<string>();

    public bool alwaysShow;
    public bool deleteSaveData;
    private char[] separator = new char[] { ',' };

    void Start()
    {
        if (deleteSaveData)
        {
            SaveGameManager.Trigger(DeleteSaveData, false);
        }

        SaveGameManager.RegistrationHelper(ref SaveGameManager.onAwakeEvent, Load);
        SaveGameManager.RegistrationHelper(ref SaveGameManager.onCloudSyncKeyValueEvent, "SHOW_ONCE", Load);
        SaveGameManager.RegistrationHelper(ref SaveGameManager.onLevelEndedEvent, Save);
    }

    void OnDestroy()
    {
        SaveGameManager.onAwakeEvent -= Load;
        SaveGameManager.onCloudSyncKeyValueEvent["SHOW_ONCE"] -= Load;
        SaveGameManager.onLevelEndedEvent -= Save;
    }

    public void ResetData()
    {
        // Empties the list, then asks SaveGameManager to run Save. That overwrites the stored
        // record with "ID_POPUPS_SHOWN,0,".
        popupsShown.Clear();
        SaveGameManager.Trigger(Save, false);
    }

    public void DeleteSaveData(string playerID, string deviceID, bool playerIDAuthenticed)
    {
        PlayerPrefs.DeleteKey("SHOW_ONCE");
    }

    //We need this public to make it easier to hook up in the editor.
    public void Save(string playerID, string deviceID, bool playerIDAuthenticed)
    {
        string dataString = string.Empty;

        // The record is a marker, a count, then the names, each followed by a comma. For example,
        // the list ["a", "b"] is stored as "ID_POPUPS_SHOWN,2,a,b,".
        dataString += ID_POPUPS_SHOWN + separator[0];
        dataString += popupsShown.Count.ToString() + separator[0];
        for(int i = 0; i < popupsShown.Count; i ++)
        {
            dataString += popupsShown[i] + separator[0];
        }

        PlayerPrefs.SetString("SHOW_ONCE", dataString);
    }

    public void Load(string playerID, string deviceID, bool playerIDAuthenticed)
    {
        if (!PlayerPrefs.HasKey("SHOW_ONCE"))
        {
            return;
        }

        try
        {
            string loadString = PlayerPrefs.GetString("SHOW_ONCE");
            // RemoveEmptyEntries drops the empty token after the trailing comma, so
            // "ID_POPUPS_SHOWN,2,a,b," gives four tokens.
            string[] loadedData = loadString.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0, length = loadedData.Length; i < length; i++)
            {
                // Tokens that are not the marker are skipped. Scanning resumes after a marker's
                // counted names.
                switch (loadedData[i])
                {
                    case ID_POPUPS_SHOWN:
                        {
                            i++;

                            // A count that is not a number throws in int.Parse. A count larger
                            // than the number of names that follow reads past the array and throws
                            // too. Both go to the catch, which deletes the key.
                            int popupsShownCount = int.Parse(loadedData[i]);

                            for (int j = 0; j < popupsShownCount; j++)
                            {
                                i++;
                                // Loaded names are merged into the current list, not swapped in
                                // for it. That keeps marks made before this Load and avoids
                                // duplicates.
                                if (!popupsShown.Contains(loadedData[i]))
                                {
                                    popupsShown.Add(loadedData[i]);
                                }
                            }
                            break;
                        }
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("PersistantShowOncePopupData.LoadPopupsData() Failed to load show once popup data. Deleting key");
            PlayerPrefs.DeleteKey("SHOW_ONCE");
        }
    }

    public bool HasShownPopup(string popupName)
    {
        // alwaysShow takes effect only in debug builds, so release builds always consult the list.
        if (alwaysShow && Debug.isDebugBuild)
        {
            return false;
        }
        else
        {
            return popupsShown.Contains(popupName);
        }
    }

    public void MarkPopupAsShown(string popupName)
    {
        if (!popupsShown.Contains(popupName))
        {
            popupsShown.Add(popupName);
        }
    }
}
