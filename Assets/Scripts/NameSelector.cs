/*
 * Binds a text input to a stored player name. SetPrefsKey creates the stored value with an empty
 * default, fills in a name if the stored value is empty, and then shows the stored value in the
 * input. Edits to the input go through SetName, which trims the text, stores it, sends it to the
 * integration service and raises OnChange.
 */
using UnityEngine;

public class NameSelector : MonoBehaviour
{
    public UIInput input;
    public System.Action OnChange;
    private PrefsString prefsData;

    private void Awake()
    {
        EventDelegate.Set(input.onChange, () => { this.SetName(input.value); });
    }

    internal string GetName()
    {
        return input.value;
    }

    private void SetName(string newName)
    {
        // Input events that arrive before SetPrefsKey has created prefsData are dropped.
        if (prefsData == null)
        {
            return;
        }

        // Leading and trailing spaces are removed before storing, so a name made only of spaces is
        // stored as empty, and CheckMyName then fills in a replacement.
        newName = newName.Trim();

        this.prefsData.SetValue(newName);
        this.CheckMyName();
        Session.IntegrationService.SetPlayerInfo(this.prefsData);
        if (this.OnChange != null)
        {
            this.OnChange();
        }
    }

    public void SetPrefsKey(string newPrefKey)
    {
        prefsData = new PrefsString(newPrefKey, string.Empty);
        this.CheckMyName();
        SetNameValue(prefsData.ToString());
    }

    private void SetNameValue(string newName)
    {
        input.value = newName;
    }

    void CheckMyName()
    {
        // An empty name is replaced in this order: the integration service's full name, then
        // SdUtils.GenerateMyName, then "Player" followed by Random.Range(0, 999), which for
        // integers gives a number from 0 to 998.
        if ((string)prefsData == string.Empty)
        {
            var integrationName = string.Empty;
            if (Session.IntegrationServiceExists() && Session.IntegrationService.GetMyInfo() != null) 
            { 
                integrationName = Session.IntegrationService.GetMyInfo().GetFullName();
            }

            if (!string.IsNullOrEmpty(integrationName))
            {
                SetNameValue(integrationName);
            }
            else
            {
                var generatedName = SdUtils.GenerateMyName();
                if (!string.IsNullOrEmpty(generatedName)) { SetNameValue(generatedName); }
                else
                {
                    SetNameValue(string.Format("Player{0}", Random.Range(0, 999)));
                }
            }
        }

    }
}
