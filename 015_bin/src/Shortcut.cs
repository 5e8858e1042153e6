namespace lorvoRa.bradelor
{
    public class Shortcut
    {
    }
}
