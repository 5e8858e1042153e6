namespace inoah4dbInterface
{
	/// <summary>
	/// The Noah manufacturer IDs under which GARSAVIKDatenmanager files the modules of each maker; an older ID of a
	/// maker is mapped to the one here (NormalizeManufacturerID).
	/// </summary>
	public enum GARSAVIKModules : short
	{
		/// <summary>
		/// Backed by short, the type of the manufacturerID parameters in IProductDatabase.
		/// </summary>
		GARSAVIK	= 54,
		NEURACO		= 84,
		CEFAR		= 85,
		MEDER		= 86,
		RIEHLE		= 87,
		TECHMED		= 88,
		MEDISANA	= 89,
		ZMETRIX		= 90,
		MICROLIFE	= 91,
		WIRUS		= 82
	}
}
