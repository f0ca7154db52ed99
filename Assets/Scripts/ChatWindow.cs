using UnityEngine;

// The chat panel of the friends bar: its input (which polls and sends), the message list and the
// chat sounds.
public class ChatWindow : MonoBehaviour
{
    public enum SoundType
    {
        Send,
    }

    public CustomChatInput chatInput;
    public UIWidget background;
    public AudioClip sendSound;

    public void Join()
    {
        chatInput.Join();
    }

    // Stretches the panel over the screen's width.
    public void Resize()
    {
        if (background != null)
        {
            background.width = Screen.width;
        }
    }

    public void PlaySound(SoundType type)
    {
        NGUITools.PlaySound(sendSound, 1f);
    }
}
