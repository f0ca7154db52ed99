// Where an on-screen message is drawn.
public enum MessageKind
{
    Centred,
    SubCentred,
    Tool,
}
