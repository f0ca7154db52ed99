/*
 * Keeps a numbered journal of save operations in PlayerPrefs, so open entries survive a restart.
 * Create loads the journal from JSON or starts an empty one. StartTransaction and
 * FinishTransaction add and remove entries and save at once. HasHash tells whether a local save
 * hash still has an open entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

class SaveTransaction
{
    public string LocalSaveHash;
    public string LocalDescription;
    public string RemoteSaveHash;
    /// <summary>
    /// Defaults to the local time at which the object is created.
    /// </summary>
    public DateTime Date = DateTime.Now;

    public override string ToString()
    {
        return String.Format("LocalSaveHash: {0}, LocalDescription: {1}, RemoteSaveHash: {2}, Date: {3}", LocalSaveHash, LocalDescription, RemoteSaveHash, Date);
    }
}

class SaveTransactions
{
    #region Private fields
    #endregion

    #region Public fields
    /// <summary>
    /// Only increases, so numbers are not reused after FinishTransaction. It is persisted together
    /// with the table.
    /// </summary>
    public int lastTransactionNumber;
    public Dictionary<int, SaveTransaction> transactions = new Dictionary<int, SaveTransaction>();
    #endregion

  

    #region Constructors

    #endregion

    #region Public methods

    public int StartTransaction(SaveTransaction transaction)
    {
        // Example: with 3 as the last number, the entry is stored as 4 and 4 is returned.
        lastTransactionNumber++;
        transactions.Add(lastTransactionNumber, transaction);
        Save();
        return lastTransactionNumber;
    }

    public void FinishTransaction(int transaction)
    {
        // An unknown number is ignored by Remove, and the journal is still saved.
        transactions.Remove(transaction);
        Save();
    }

    public static SaveTransactions Create()
    {
        try
        {
            // A missing or empty value yields a new journal. Bad JSON is logged and also yields a
            // new one, which restarts numbering at zero.
            string json = PlayerPrefs.GetString("SaveTransactions");
            if (!String.IsNullOrEmpty(json))
            {
                return JsonReader.Deserialize<SaveTransactions>(json);
            }
            else
            {
                return new SaveTransactions();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return new SaveTransactions();
        }
    }

    public void Save()
    {
        try
        {
            string json = JsonWriter.Serialize(this);
            PlayerPrefs.SetString("SaveTransactions", json);
            // Writes to disk at once, so the entry persists even if the app stops right after.
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public bool HasHash(string saveHash)
    {
        using (Dictionary<int, SaveTransaction>.Enumerator iter = transactions.GetEnumerator())
        {
            while (iter.MoveNext())
            {
                SaveTransaction value = iter.Current.Value;
                // Only local hashes are compared. Remote hashes play no part.
                if (value.LocalSaveHash == saveHash)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void LogTransactions()
    {
        using (Dictionary<int, SaveTransaction>.Enumerator iter = transactions.GetEnumerator())
        {
            while (iter.MoveNext())
            {
                var pair = iter.Current;
                UnityEngine.Debug.Log("SAVE: transaction " + pair.Key + ": " + pair.Value);
            }
        }
        UnityEngine.Debug.Log("SAVE: transaction list done. Current index = "+lastTransactionNumber);
    }
    #endregion

}
