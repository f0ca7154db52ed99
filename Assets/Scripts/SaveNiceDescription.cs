// When and on what device a save was written (the first fields of its packed description).
public class SaveNiceDescription
{
    public string DateTime;
    public string Device;
}
