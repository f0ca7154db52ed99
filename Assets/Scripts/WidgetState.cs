// Visual states of a widget.
public enum WidgetState
{
    Normal,
    Active,
}
