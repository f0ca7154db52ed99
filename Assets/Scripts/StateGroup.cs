/*
 * Applies one WidgetState to every non-null TextureStates and LabelStates in its lists. Each child
 * is passed checkState true, so a child already in that state is left alone. ToggleState goes to
 * secondState only from normalState; from any other state, including a third one, it returns to
 * normalState and reports the resulting state.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StateGroup : MonoBehaviour
{
    public WidgetState state;
    public List<TextureStates> textures = new List<TextureStates>();
    public List<LabelStates> labels = new List<LabelStates>();

    internal void SetState(WidgetState widgetState)
    {
        state = widgetState;
        foreach (var tex in textures)
        {
            if (tex != null)
            {
                tex.SetState(state, true);
            }
        }
        foreach (var lab in labels)
        {
            if (lab != null)
            {
                lab.SetState(state, true);
            }
        }
    }

    public WidgetState ToggleState(WidgetState normalState, WidgetState secondState)
    {
        if (this.state == normalState)
        {
            this.SetState(secondState);
        }
        else
        {
            this.SetState(normalState);
        }
        return this.state;
    }
}
