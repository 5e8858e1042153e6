namespace lorvoRa.bradelor
{
    public class Zip
    {
    }
}
