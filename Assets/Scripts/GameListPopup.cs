/*
 * Browser for games hosted through Unity's MasterServer. On start it binds name and race
 * preferences, clears and requests the host list, and builds rows. Each update requests the list
 * again, polls it, and rebuilds only when the polled array differs. Rows are keyed by host guid
 * and never removed: hosts that vanish or have an empty comment are disabled, and disabled rows
 * whose host reappears are refreshed and enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameListPopup : IngamePopup
{
	public RaceSelector myRace;
	public NameSelector nameSelector;
	public GameListTableRow tableRowPrefab;
	public UITable table;
	
	HostData[] data;

	/// <summary>
	/// Holds one row for each host guid seen since the popup started.
	/// </summary>
	Dictionary<string, GameListTableRow> rows = new Dictionary<string, GameListTableRow>();

	public void GoToCreateGame()
	{
		Close();
		GuiBase.ShowCreateMultiplayerGamePopup();
	}
	
	protected override void ManualStart()
	{
		nameSelector.SetPrefsKey("PlayerName");
		myRace.SetPrefsKey("SelectedRace", true);
		
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(Multiplayer.GameVersion);
		
		data = MasterServer.PollHostList();
		UpdateList();
	}
	
	void UpdateList()
	{
		bool needReposition = false;
		// A new guid gets a row instantiated from the prefab under the table, and the table
		// repositions only when a row was added.
		foreach (HostData hostData in data)
		{
			if (!rows.ContainsKey(hostData.guid))
			{
				GameListTableRow gameListTableRow = NGUITools.AddChild(this.table.gameObject, this.tableRowPrefab.gameObject).GetComponent<GameListTableRow>();
				rows.Add(hostData.guid, gameListTableRow);
				gameListTableRow.SetHostData(hostData, this);
				gameListTableRow.Enable();
				NGUITools.SetActive(gameListTableRow.gameObject, true);
				needReposition = true;
			}
		}
		if (needReposition)
		{
			table.Reposition();
		}
		foreach (KeyValuePair<string, GameListTableRow> row in rows)
		{
			bool found = false;
			HostData foundHostData = null;
			foreach (HostData hostData in data)
			{
				if (hostData.guid == row.Key)
				{
					foundHostData = hostData;
					found = true;
					break;
				}
			}
			// foundHostData is non-null whenever found is true, so the comment check runs only for
			// a host still in the list.
			if (!found || foundHostData.comment == string.Empty)
			{
				row.Value.Disable();
			}
			else
			{
				if (!row.Value.IsEnabled())
				{
					row.Value.SetHostData(foundHostData, this);
					row.Value.Enable();
				}
			}
		}
	}

	protected override void ManualUpdate()
	{
		MasterServer.RequestHostList(Multiplayer.GameVersion);
		
		HostData[] newData = MasterServer.PollHostList();

		
		// Equals compares element references, so a poll returning the same HostData objects in the
		// same order skips UpdateList.
		if (!Equals(newData, data))
		{
			data = newData;
			UpdateList();
		}

	}
	
	private bool Equals(HostData[] a, HostData[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		
		for (int i = 0; i < a.Length; i++)
		{
			if ((object)a[i] != (object)b[i])
			{
				return false;
			}
		}
		
		return true;
	}
    
    
}
