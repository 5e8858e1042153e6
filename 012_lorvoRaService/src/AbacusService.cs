/*
 * Exposes Abacus to native callers: constructing an instance sets the translator's UI culture from
 * Abacus.LanguageIdAsString(), and Convert passes both sbyte pointers through ManagedExports.jt
 * before handing them to Abacus.Convert.
 */
using System;
using lorvoRa.wellatra;

internal class AbacusService : IDisposable
{
	public AbacusService()
	{
		// This runs on every construction, so each new instance sets the culture again.
		global::wellatra.Translator.rUICulture = Abacus.LanguageIdAsString();
	}

	public unsafe bool Convert(sbyte* A_0, sbyte* A_1)
	{
		return Abacus.Convert(ManagedExports.jt(A_0), ManagedExports.jt(A_1));
	}

	protected virtual void Dispose(bool A_0)
	{
	}

	public void Dispose()
	{
		Dispose(A_0: true);
		GC.SuppressFinalize(this);
	}
}
