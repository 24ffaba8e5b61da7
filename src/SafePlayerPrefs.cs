/*
 * Detects outside edits to a set of PlayerPrefs string values by storing an Md5Sum hash of them
 * under "CHECKSUM" plus the key. The constructor saves a fresh hash at once, so call Save after
 * each change made through the game; HasBeenEdited then recomputes and compares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class SafePlayerPrefs
{
    string key;
    List<string> properties = new List<string>();

    public SafePlayerPrefs(string key, params string[] properties)
    {
        this.key = key;
        foreach (string property in properties)
        {
            this.properties.Add(property);
        }

        Save();
    }

    private string GenerateChecksum()
    {
        string checksum = string.Empty;
        foreach (string property in properties)
        {
            // The name and colon go in even when the value is missing, so deleting a value still
            // changes the hash: a=1 with b unset gives "a:1b:".
            checksum += property + ":";
            if (PlayerPrefs.HasKey(property))
            {
                checksum += PlayerPrefs.GetString(property);
            }
        }

        return Md5Sum(checksum + key);
    }

    public void Save()
    {
        string checkSum = GenerateChecksum();
        PlayerPrefs.SetString("CHECKSUM" + key, checkSum);
        PlayerPrefs.Save();
    }

    public bool HasBeenEdited()
    {
        // A missing checksum counts as edited.
        if (!PlayerPrefs.HasKey("CHECKSUM" + key))
        {
            return true;
        }

        var hash = PlayerPrefs.GetString("CHECKSUM" + key);
        var current = GenerateChecksum();

        return !hash.Equals(current);
    }
}
