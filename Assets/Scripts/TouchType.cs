// Where an InputManager touch comes from.
public enum TouchType
{
    Touch,
    MouseLeft,
}
