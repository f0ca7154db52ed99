/*
 * Shows the texture and tint that statesList gives for the current WidgetState on the UITexture of
 * the same object. Awake finds the UITexture, builds statesDics and applies the serialized state
 * with checkState false, so it is applied even if it matches. UpdateDics gives duplicate entries a
 * free state so each entry can keep its own slot. SetState only changes the picture for a state
 * that has an entry, but it records the new state either way.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class TextureStates : MonoBehaviour
{
    public List<TextureColorState> statesList;

    public WidgetState state;

    UITexture texture;
    Dictionary<WidgetState, TextureColorState> statesDics = new Dictionary<WidgetState, TextureColorState>();

    void Awake()
    {
        if (this.texture == null)
        {
            this.texture = this.GetComponent<UITexture>();
        }

        UpdateDics();
        SetState(state, false);
    }

    void UpdateDics()
    {
        statesDics.Clear();
        var index = 0;
        if (statesList != null)
        {
            foreach (var state in statesList)
            {
                var key = state.state;
                // A repeated state is rewritten in statesList itself to the lowest enum value that
                // no entry uses. For example, two entries both set to A, with B unused, become A
                // and B.
                if (statesDics.ContainsKey(key))
                {
                    statesList[index].state = this.GetNewState(key);
                    key = statesList[index].state;
                }
                if (!statesDics.ContainsKey(key))
                {
                    statesDics.Add(key, state);
                }
                else
                {
                    // When every enum value is already in use, GetNewState returns the same state,
                    // and that entry is left out of statesDics.
                    Debug.LogWarning("No other states found :(");
                }
                index++;
            }
        }
    }

    private WidgetState GetNewState(WidgetState currentState)
    {
        foreach (WidgetState item in Enum.GetValues(typeof(WidgetState)))
        {
            var alreadyExist = false;
            foreach (var state in this.statesList)
            {
                if (state.state == item)
                {
                    alreadyExist = true;
                }
            }

            if (!alreadyExist)
            {
                return item;
            }
        }
        return currentState;
    }

    internal Texture2D GetStateTexture(WidgetState newState)
    {
        if (statesDics.ContainsKey(newState))
        {
            return statesDics[newState].texture;
        }
        return null;
    }

    internal void SetState(WidgetState newState, bool checkState = true)
    {
        // With checkState true, a call for the state already set does nothing.
        if (!checkState || this.state != newState)
        {
            if (statesDics.ContainsKey(newState))
            {
                this.texture.mainTexture = this.GetStateTexture(newState);
                this.texture.color = statesDics[newState].color;
            }
            else
            {
                Debug.LogWarning("Trtying to set not existing state for " + this.name + ": " + newState);
            }
            state = newState;
        }
    }
}
