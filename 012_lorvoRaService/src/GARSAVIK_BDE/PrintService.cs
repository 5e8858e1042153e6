internal class PrintService
{
    public PrintService()
    {
    }
}
