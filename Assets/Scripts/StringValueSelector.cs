/*
 * Binds a text input to a stored string value with a default supplied by the caller. SetPrefsKey
 * must run before edits are kept; until then SetName ignores them. Each edit is trimmed, stored
 * and sent to the integration service, and then OnChange is raised. CheckStringValue has no body,
 * so an empty value stays empty.
 */
using UnityEngine;

public class StringValueSelector : MonoBehaviour
{
    public UIInput input;
    public System.Action OnChange;
    private PrefsString prefsData;

    private void Awake()
    {
        EventDelegate.Set(this.input.onChange, () => { this.SetName(input.value); });
    }

    internal string GetValue()
    {
        return this.input.value;
    }

    private void SetName(string newName)
    {
        if (this.prefsData == null)
        {
            return;
        }

        newName = newName.Trim();
        this.prefsData.SetValue(newName);

        this.CheckStringValue();
        
        Session.IntegrationService.SetPlayerInfo(this.prefsData);
        if (this.OnChange != null)
        {
            this.OnChange();
        }
    }

    public void SetPrefsKey(string newPrefKey, string defaultValue)
    {
        this.prefsData = new PrefsString(newPrefKey, defaultValue);

        this.CheckStringValue();

        this.SetNameValue(this.prefsData.ToString());
    }

    private void SetNameValue(string newName)
    {
        this.input.value = newName;
    }

    void CheckStringValue()
    {
    }
}
