/// <summary>
/// Builds a null-terminated array of native string pointers from
/// wellatra.EftPrint.EnumPrintQueries. The block from Module1.xo holds Length + 1 pointer slots,
/// and the extra slot is set to null as the end marker; for three queries there are four slots.
/// </summary>
internal class PrintService
{
    public static unsafe sbyte** EnumPrintQueries()
    {
        string[] queries = wellatra.EftPrint.EnumPrintQueries();
        sbyte** result = (sbyte**)Module1.xo((uint)((queries.Length + 1) * sizeof(sbyte*)));
        for (int index = 0; index < queries.Length; index++)
        {
            result[index] = Module1.ToHost(queries[index]);
        }

        result[queries.Length] = null;
        return result;
    }

    public PrintService()
    {
    }
}
