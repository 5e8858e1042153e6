namespace lorvoRa
{
    // The statistics catalog that ScanServer keeps a bag of; its full form (src/lorvoRa/Catalog.cs) is STL/CLR residue
    // and stays out of the build. Nothing fills the bag, so the type has no members here.
    public sealed class Catalog
    {
    }
}
