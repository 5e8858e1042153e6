namespace lorvoRa.bradelor
{
    public partial class Shortcut
    {
    }
}
