/// <summary>
/// Graphics quality levels, lowest first: QualityDetection compares them by their numbers.
/// </summary>
public enum Quality
{
    Potato,
    Low,
    Regular,
    Medium,
    High,
}
