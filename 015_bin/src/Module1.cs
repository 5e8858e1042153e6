/*
 * Each small static method here writes one fixed value into one Module1 field: true or false,
 * positive infinity, or a fixed number. The resulting state therefore depends on which of these
 * setters run. Alongside them sit collation for byte and UTF-16 ranges, a bounded UTF-16 compare,
 * and a routine that sets bits in the printf and scanf option words. _Strcoll and _Wcscoll share
 * one shape. They take the locale name from the given collation block or from the current locale,
 * use a plain ordinal compare when that name is null, and otherwise pass the ranges to the locale
 * compare and shift its result. Several methods have empty bodies and change nothing.
 */
using System.Security;

internal partial class Module1
{
	internal static void aebk()
	{
		Module1.mdl = true;
	}

	internal static void aebl()
	{
		Module1.mec = true;
	}

	internal static void aebm()
	{
		Module1.mdp = true;
	}

	internal static void aebn()
	{
		Module1.mea = true;
	}

	/// <summary>
	/// Positive infinity compares greater than every finite double and equal only to itself, so
	/// this field sits above any real value until something else assigns it.
	/// </summary>
	internal static void aecs()
	{
		Module1.men = double.PositiveInfinity;
	}

	internal static void aect()
	{
		Module1.mev = double.PositiveInfinity;
	}

	internal static void aecu()
	{
		Module1.mer = false;
	}

	internal static void aecv()
	{
		Module1.mez = false;
	}

	internal static void aecw()
	{
		Module1.mep = true;
	}

	/// <summary>
	/// The value 2166136261 is written here and 16777619 by the next setter. The same two values
	/// are written into eight more field pairs further down, each by its own one-line setter.
	/// </summary>
	internal static void aecx()
	{
		Module1.mej = 2166136261U;
	}

	internal static void aecy()
	{
		Module1.met = 16777619U;
	}

	/// <summary>
	/// The body is empty, so calling it leaves every field and both stdio option words as they
	/// were.
	/// </summary>
	internal static void __scrt_initialize_stdio_msvcrt_compatibility_mode()
	{
	}

	internal static void aecz()
	{
		Module1.meh = true;
	}

	internal static void aeda()
	{
		Module1.mey = true;
	}

	internal static void aedb()
	{
		Module1.mel = true;
	}

	internal static void aedc()
	{
		Module1.mew = true;
	}

	internal static void aeeh()
	{
		Module1.mfj = double.PositiveInfinity;
	}

	internal static void aeei()
	{
		Module1.mfs = double.PositiveInfinity;
	}

	internal static void aeej()
	{
		Module1.mfn = false;
	}

	internal static void aeek()
	{
		Module1.mfw = false;
	}

	internal static void aeel()
	{
		Module1.mfl = true;
	}

	internal static void aeem()
	{
		Module1.mff = 2166136261U;
	}

	internal static void aeen()
	{
		Module1.mfq = 16777619U;
	}

	[SecurityCritical]
	internal static unsafe void __scrt_initialize_default_local_stdio_options()
	{
		// The pointer returned by __local_stdio_printf_options is dereferenced and the value 4 is
		// ORed in. OR keeps any bits already set, so running this twice gives the same word as
		// running it once.
		ulong* ptr = Module1.__local_stdio_printf_options();
		*ptr |= 4L;
		// The scanf option word gets the value 2 in the same way. The two words are independent,
		// so the order of these two steps does not affect the outcome.
		ulong* ptr2 = Module1.__local_stdio_scanf_options();
		*ptr2 |= 2L;
	}

	internal static void aeeo()
	{
		Module1.mfd = true;
	}

	internal static void aeep()
	{
		Module1.mfv = true;
	}

	internal static void aeeq()
	{
		Module1.mfh = true;
	}

	internal static void aeer()
	{
		Module1.mft = true;
	}

	internal static void aefw()
	{
		Module1.mgg = double.PositiveInfinity;
	}

	internal static void aefx()
	{
		Module1.mgo = double.PositiveInfinity;
	}

	internal static void aefy()
	{
		Module1.mgk = false;
	}

	internal static void aefz()
	{
		Module1.mgs = false;
	}

	internal static void aega()
	{
		Module1.mgi = true;
	}

	internal static void aegb()
	{
		Module1.mgc = 2166136261U;
	}

	internal static void aegc()
	{
		Module1.mgm = 16777619U;
	}

	internal static void __scrt_initialize_iso_stdio_wide_specifier_mode()
	{
	}

	internal static void aegd()
	{
		Module1.mga = true;
	}

	internal static void aege()
	{
		Module1.mgr = true;
	}

	internal static void aegf()
	{
		Module1.mge = true;
	}

	internal static void aegg()
	{
		Module1.mgp = true;
	}

	internal static void aehl()
	{
		Module1.mhc = double.PositiveInfinity;
	}

	internal static void aehm()
	{
		Module1.mhk = double.PositiveInfinity;
	}

	internal static void aehn()
	{
		Module1.mhg = false;
	}

	internal static void aeho()
	{
		Module1.mho = false;
	}

	internal static void aehp()
	{
		Module1.mhe = true;
	}

	internal static void aehq()
	{
		Module1.mgy = 2166136261U;
	}

	internal static void aehr()
	{
		Module1.mhi = 16777619U;
	}

	internal static void __scrt_initialize_legacy_stdio_wide_specifier_mode()
	{
	}

	internal static void aehs()
	{
		Module1.mgw = true;
	}

	internal static void aeht()
	{
		Module1.mhn = true;
	}

	internal static void aehu()
	{
		Module1.mha = true;
	}

	internal static void aehv()
	{
		Module1.mhl = true;
	}

	internal static void aeja()
	{
		Module1.mhy = double.PositiveInfinity;
	}

	internal static void aejb()
	{
		Module1.mig = double.PositiveInfinity;
	}

	internal static void aejc()
	{
		Module1.mic = false;
	}

	internal static void aejd()
	{
		Module1.mik = false;
	}

	internal static void aeje()
	{
		Module1.mia = true;
	}

	internal static void aejf()
	{
		Module1.mhu = 2166136261U;
	}

	internal static void aejg()
	{
		Module1.mie = 16777619U;
	}

	/// <summary>
	/// Compares two byte ranges, returning a negative value, zero or a positive value. It uses the
	/// locale's collation when a locale name is available and an unsigned byte-by-byte order
	/// otherwise. The return is int.MaxValue, with errno set, when the locale compare fails.
	/// </summary>
	internal unsafe static int _Strcoll(sbyte* _string1, sbyte* _end1, sbyte* _string2, sbyte* _end2, _Collvec* ploc)
	{
		// Lengths come from end minus start, so each range excludes its end pointer and needs no
		// terminator. When start equals end, the range is empty.
		int length1 = (int)(_end1 - _string1);
		int length2 = (int)(_end2 - _string2);
		char* localeName;
		uint codePage;
		// With no collation block, the current locale supplies both values. The locale name is the
		// pointer stored 4 bytes into the block from ___lc_locale_name_func, and the code page
		// comes from ___lc_collate_cp_func.
		if (ploc == null)
		{
			localeName = *(char**)((byte*)Module1.___lc_locale_name_func() + 4);
			codePage = Module1.___lc_collate_cp_func();
		}
		else
		{
			// A caller's block is read with the same layout: its first int is the code page and
			// the pointer 4 bytes in is the locale name.
			localeName = *(char**)((byte*)ploc + 4);
			codePage = (uint)(*(int*)ploc);
		}
		int result;
		// A null locale name selects the ordinal branch, which needs neither the code page nor any
		// call out of this method.
		if (localeName == null)
		{
			// Only the common prefix is scanned first. Example: "ab" against "abc" gives count 2
			// and no differing byte, so the length test below makes the shorter range less and the
			// result is -1.
			int count = length1 < length2 ? length1 : length2;
			result = 0;
			for (int i = 0; i < count; i++)
			{
				// The cast to byte makes the comparison unsigned, so a byte of 0x80 sorts above
				// 0x7F rather than below it.
				byte c1 = (byte)_string1[i];
				byte c2 = (byte)_string2[i];
				if (c1 != c2)
				{
					result = c1 < c2 ? -1 : 1;
					break;
				}
			}
			if (result == 0 && length1 != length2)
			{
				result = length1 < length2 ? -1 : 1;
			}
		}
		else
		{
			// The locale name, the flag value 4096, both explicit lengths and the code page are
			// all passed through to __crtCompareStringA.
			result = Module1.__crtCompareStringA(localeName, 4096U, _string1, length1, _string2, length2, (int)codePage);
			// A zero from the locale compare is treated as failure. errno is set to 22 and
			// int.MaxValue is returned, so a caller must test for that value before reading the
			// result as an order.
			if (result == 0)
			{
				*Module1._errno() = 22;
				result = int.MaxValue;
			}
			else
			{
				// Subtracting 2 turns a result of 1, 2 or 3 into -1, 0 or 1, matching the sign
				// convention of the ordinal branch.
				result -= 2;
			}
		}
		return result;
	}

	internal static void aejh()
	{
		Module1.mhs = true;
	}

	internal static void aeji()
	{
		Module1.mij = true;
	}

	internal static void aejj()
	{
		Module1.mhw = true;
	}

	internal static void aejk()
	{
		Module1.mih = true;
	}

	internal static void aekp()
	{
		Module1.mni = double.PositiveInfinity;
	}

	internal static void aekq()
	{
		Module1.mqe = double.PositiveInfinity;
	}

	internal static void aekr()
	{
		Module1.moe = false;
	}

	internal static void aeks()
	{
		Module1.mrk = false;
	}

	internal static void aekt()
	{
		Module1.moa = true;
	}

	internal static void aeku()
	{
		Module1.mjg = 2166136261U;
	}

	internal static void aekv()
	{
		Module1.mou = 16777619U;
	}

	internal static void aekw()
	{
	}

	internal static void aekx()
	{
	}

	internal static void aeky()
	{
		Module1.mnu = 4096U;
	}

	internal static void aekz()
	{
		Module1.mrg = 32U;
	}

	internal static void aela()
	{
		Module1.miq = 35U;
	}

	internal static void aelb()
	{
		Module1.mpi = 4210752250U;
	}

	internal static void aelc()
	{
		Module1.moq = false;
	}

	internal static void aeld()
	{
		Module1.mrl = true;
	}

	internal static void aele()
	{
		Module1.mrm = true;
	}

	internal static void aelf()
	{
		Module1.mnw = true;
	}

	internal static void aelg()
	{
		Module1.mkk = true;
	}

	internal static void aelh()
	{
		Module1.mqv = true;
	}

	internal static void aeli()
	{
		Module1.mnk = true;
	}

	internal static void aelj()
	{
		Module1.mne = false;
	}

	internal static void aelk()
	{
		Module1.mrn = true;
	}

	internal static void aell()
	{
		Module1.mje = true;
	}

	internal static void aelm()
	{
		Module1.mka = true;
	}

	internal static void aeln()
	{
		Module1.miy = true;
	}

	internal static void aelo()
	{
		Module1.miw = 0U;
	}

	internal static void aelp()
	{
		Module1.mjs = true;
	}

	internal static void aelq()
	{
		Module1.mqs = 10;
	}

	internal static void aelx()
	{
		Module1.mju = false;
	}

	internal static void aely()
	{
		Module1.mjk = false;
	}

	internal static void aelz()
	{
		Module1.moy = false;
	}

	internal static void aema()
	{
		Module1.mjo = false;
	}

	internal static void aemb()
	{
		Module1.mqu = false;
	}

	internal static void aemc()
	{
		Module1.mkq = false;
	}

	internal static void aemd()
	{
		Module1.mio = false;
	}

	internal static void aeme()
	{
		Module1.mrh = false;
	}

	internal static void aemf()
	{
		Module1.mqy = true;
	}

	internal static void aemg()
	{
		Module1.mmc = false;
	}

	internal static void aemh()
	{
		Module1.mly = false;
	}

	internal static void aemq()
	{
		Module1.msc = false;
	}

	internal static void aemr()
	{
		Module1.mlg = true;
	}

	internal static void aems()
	{
		Module1.mqn = true;
	}

	internal static void aemt()
	{
		Module1.msa = true;
	}

	internal static void aemu()
	{
		Module1.mmo = true;
	}

	internal static void aemv()
	{
		Module1.mja = true;
	}

	internal static void aemw()
	{
		Module1.mms = true;
	}

	internal static void aemx()
	{
		Module1.mko = true;
	}

	internal static void aemy()
	{
		Module1.mns = true;
	}

	internal static void aemz()
	{
		Module1.mjy = true;
	}

	internal static void aena()
	{
		Module1.mqo = true;
	}

	internal static void aenb()
	{
		Module1.mqz = false;
	}

	internal static void aenc()
	{
		Module1.mny = true;
	}

	internal static void aend()
	{
		Module1.msb = true;
	}

	internal static void aene()
	{
		Module1.mpw = false;
	}

	internal static void aenf()
	{
		Module1.mng = false;
	}

	internal static void aeng()
	{
		Module1.mls = false;
	}

	internal static void aenh()
	{
		Module1.mnm = true;
	}

	internal static void aeni()
	{
		Module1.mro = true;
	}

	internal static void aenj()
	{
		Module1.mpk = true;
	}

	internal static void aenk()
	{
		Module1.mlw = true;
	}

	internal static void aenl()
	{
		Module1.mql = false;
	}

	internal static void aenm()
	{
		Module1.mok = true;
	}

	internal static void aenn()
	{
		Module1.mma = true;
	}

	internal static void aeno()
	{
		Module1.mjm = true;
	}

	internal static void aenp()
	{
		Module1.mmq = true;
	}

	internal static void aenq()
	{
		Module1.mmg = false;
	}

	internal static void aenr()
	{
		Module1.mqj = true;
	}

	internal static void aens()
	{
		Module1.mmy = true;
	}

	internal static void aent()
	{
		Module1.mji = true;
	}

	internal static void aenu()
	{
		Module1.mle = true;
	}

	internal static void aenv()
	{
		Module1.mmk = false;
	}

	internal static void aenw()
	{
		Module1.mrp = true;
	}

	internal static void aenx()
	{
		Module1.mrc = true;
	}

	internal static void aeny()
	{
		Module1.mna = true;
	}

	internal static void aenz()
	{
		Module1.mpu = true;
	}

	internal static void aeoa()
	{
		Module1.moi = false;
	}

	internal static void aeob()
	{
		Module1.mpo = true;
	}

	internal static void aeoc()
	{
		Module1.mrq = true;
	}

	internal static void aeod()
	{
		Module1.mqw = true;
	}

	internal static void aeoe()
	{
		Module1.mmu = true;
	}

	internal static void aeof()
	{
		Module1.mla = false;
	}

	internal static void aeog()
	{
		Module1.mrr = true;
	}

	internal static void aeoh()
	{
		Module1.mrd = true;
	}

	internal static void aeoi()
	{
		Module1.mow = true;
	}

	internal static void aeoj()
	{
		Module1.mqf = true;
	}

	internal static void aeok()
	{
		Module1.mke = false;
	}

	internal static void aeol()
	{
		Module1.mqt = false;
	}

	internal static void aeom()
	{
		Module1.mrs = false;
	}

	/// <summary>
	/// This setter and the next three each give a different field the same value, 8.
	/// </summary>
	internal static void aeon()
	{
		Module1.msd = 8U;
	}

	internal static void aeoo()
	{
		Module1.mli = 8U;
	}

	internal static void aeop()
	{
		Module1.mse = 8U;
	}

	internal static void aeoq()
	{
		Module1.mjw = 8U;
	}

	internal static void aeor()
	{
		Module1.msg = false;
	}

	internal static void aeos()
	{
		Module1.mqc = false;
	}

	internal static void aeot()
	{
		Module1.msh = false;
	}

	internal static void aeou()
	{
		Module1.msf = false;
	}

	internal static void aeov()
	{
		Module1.mpq = false;
	}

	internal static void aeow()
	{
		Module1.mlm = false;
	}

	internal static void aeox()
	{
		Module1.mpy = true;
	}

	internal static void aeoy()
	{
		Module1.mpa = false;
	}

	internal static void aeoz()
	{
		Module1.mrf = false;
	}

	internal static void aepa()
	{
		Module1.mmw = true;
	}

	internal static void aepf()
	{
		Module1.mrt = false;
	}

	internal static void aepg()
	{
		Module1.mra = false;
	}

	internal static void aeph()
	{
		Module1.mis = false;
	}

	internal static void aepi()
	{
		Module1.mps = false;
	}

	internal static void aepj()
	{
		Module1.mku = false;
	}

	internal static void aepk()
	{
		Module1.mkm = false;
	}

	internal static void aepl()
	{
		Module1.mkw = true;
	}

	internal static void aepm()
	{
		Module1.mlc = true;
	}

	internal static void aepn()
	{
		Module1.mqx = true;
	}

	internal static void aepo()
	{
		Module1.mpc = false;
	}

	internal static void aepp()
	{
		Module1.mno = false;
	}

	internal static void aepq()
	{
		Module1.mky = false;
	}

	internal static void aepr()
	{
		Module1.moc = false;
	}

	internal static void aeps()
	{
		Module1.miu = true;
	}

	internal static void aept()
	{
		Module1.mom = false;
	}

	internal static void aepu()
	{
		Module1.mpm = false;
	}

	internal static void aepv()
	{
		Module1.mmi = true;
	}

	internal static void aepw()
	{
		Module1.mrw = true;
	}

	internal static void aepx()
	{
		Module1.mpg = true;
	}

	internal static void aepy()
	{
		Module1.mog = false;
	}

	internal static void aepz()
	{
		Module1.mme = false;
	}

	internal static void aeqa()
	{
		Module1.mnq = true;
	}

	internal static void aeqb()
	{
		Module1.mrx = true;
	}

	internal static void aeqc()
	{
		Module1.mnc = true;
	}

	internal static void aeqd()
	{
		Module1.mru = false;
	}

	internal static void aeqe()
	{
		Module1.mrj = false;
	}

	internal static void aeqf()
	{
		Module1.mrb = false;
	}

	internal static void aeqg()
	{
		Module1.mry = false;
	}

	internal static void aeqh()
	{
		Module1.mpe = true;
	}

	internal static void aeqi()
	{
		Module1.mrv = false;
	}

	internal static void aeqj()
	{
		Module1.mri = false;
	}

	internal static void aeqk()
	{
		Module1.mlq = false;
	}

	internal static void aeql()
	{
		Module1.moo = false;
	}

	internal static void aeqm()
	{
		Module1.mlu = true;
	}

	internal static void aeqn()
	{
		Module1.msj = true;
	}

	internal static void aeqo()
	{
		Module1.msi = false;
	}

	internal static void aeqp()
	{
		Module1.mkc = false;
	}

	internal static void aeqq()
	{
		Module1.mrz = false;
	}

	internal static void aeqr()
	{
		Module1.mlo = true;
	}

	internal static void aeqs()
	{
		Module1.mos = true;
	}

	internal static void aeqt()
	{
		Module1.mjq = false;
	}

	internal static void aequ()
	{
		Module1.mjc = true;
	}

	internal static void aeqv()
	{
		Module1.mre = true;
	}

	internal static void aeqw()
	{
		Module1.mks = true;
	}

	internal static void aeqx()
	{
		Module1.mqh = true;
	}

	internal static unsafe void aeqy()
	{
		Module1.amx = 0;
	}

	internal static void aeqz()
	{
		Module1.mqq = true;
	}

	internal static void aera()
	{
		Module1.mkg = false;
	}

	internal static void aerb()
	{
		Module1.mqp = true;
	}

	internal static void aerc()
	{
		Module1.mqr = true;
	}

	internal static void aerd()
	{
		Module1.mlk = false;
	}

	internal static void aere()
	{
		Module1.mmm = true;
	}

	internal static void afbn()
	{
		Module1.muo = double.PositiveInfinity;
	}

	internal static void afbo()
	{
		Module1.muw = double.PositiveInfinity;
	}

	internal static void afbp()
	{
		Module1.mus = false;
	}

	internal static void afbq()
	{
		Module1.mva = false;
	}

	internal static void afbr()
	{
		Module1.muq = true;
	}

	internal static void afbs()
	{
		Module1.muk = 2166136261U;
	}

	internal static void afbt()
	{
		Module1.muu = 16777619U;
	}

	internal static void afbu()
	{
		Module1.mui = true;
	}

	internal static void afbv()
	{
		Module1.muz = true;
	}

	internal static void afbw()
	{
		Module1.mum = true;
	}

	internal static void afbx()
	{
		Module1.mux = true;
	}

	internal static void afdc()
	{
		Module1.mvk = double.PositiveInfinity;
	}

	internal static void afdd()
	{
		Module1.mvs = double.PositiveInfinity;
	}

	internal static void afde()
	{
		Module1.mvo = false;
	}

	internal static void afdf()
	{
		Module1.mvw = false;
	}

	internal static void afdg()
	{
		Module1.mvm = true;
	}

	internal static void afdh()
	{
		Module1.mvg = 2166136261U;
	}

	internal static void afdi()
	{
		Module1.mvq = 16777619U;
	}

	/// <summary>
	/// Compares _N UTF-16 code units from each pointer and stops at the first unit that differs.
	/// char compares unsigned, so 0xFFFF sorts above 'A'. The result is 0 when _N is 0 or all units
	/// match. Example: "ab" against "ac" with _N 2 has equal first units, then 'b' is below 'c', so
	/// the result is -1.
	/// </summary>
	internal unsafe static int wmemcmp(char* _S1, char* _S2, uint _N)
	{
		for (; 0U < _N; _N--)
		{
			if (*_S1 != *_S2)
			{
				// The result starts at -1 and flips to 1 when the first pointer's unit is larger.
				// Equality was ruled out just above, so >= behaves as >.
				int result = -1;
				if (*_S1 >= *_S2)
				{
					result = -result;
				}
				return result;
			}
			_S1++;
			_S2++;
		}
		return 0;
	}

	/// <summary>
	/// The UTF-16 counterpart of _Strcoll, with the same range lengths, null-name ordinal fallback,
	/// failure value and result shift. Lengths are counted in chars, not bytes, and no code page is
	/// read or passed to __crtCompareStringW.
	/// </summary>
	internal unsafe static int _Wcscoll(char* _string1, char* _end1, char* _string2, char* _end2, _Collvec* ploc)
	{
		int length1 = (int)(_end1 - _string1);
		int length2 = (int)(_end2 - _string2);
		char* localeName;
		// Only the locale name is read, from 4 bytes into whichever block applies: ploc when
		// given, otherwise the current locale's block.
		if (ploc == null)
		{
			localeName = *(char**)((byte*)Module1.___lc_locale_name_func() + 4);
		}
		else
		{
			localeName = *(char**)((byte*)ploc + 4);
		}
		int result;
		if (localeName == null)
		{
			// The ordinal branch compares char values over the common prefix. Example: "b" against
			// "ba" finds no difference in one unit, so the shorter range gives -1.
			int count = length1 < length2 ? length1 : length2;
			result = 0;
			for (int i = 0; i < count; i++)
			{
				char c1 = _string1[i];
				char c2 = _string2[i];
				if (c1 != c2)
				{
					result = c1 < c2 ? -1 : 1;
					break;
				}
			}
			if (result == 0 && length1 != length2)
			{
				result = length1 < length2 ? -1 : 1;
			}
		}
		else
		{
			result = Module1.__crtCompareStringW(localeName, 4096U, _string1, length1, _string2, length2);
			// A failed locale compare is reported the same way as in _Strcoll: errno 22 and
			// int.MaxValue.
			if (result == 0)
			{
				*Module1._errno() = 22;
				result = int.MaxValue;
			}
			else
			{
				result -= 2;
			}
		}
		return result;
	}

	/// <summary>
	/// ushort and char are both 16 bits wide, so the casts reinterpret the same buffers without
	/// copying or converting any unit. The char overload then does all the work.
	/// </summary>
	internal unsafe static int _Wcscoll(ushort* _string1, ushort* _end1, ushort* _string2, ushort* _end2, _Collvec* ploc)
	{
		return Module1._Wcscoll((char*)_string1, (char*)_end1, (char*)_string2, (char*)_end2, ploc);
	}

	internal static void afdj()
	{
		Module1.mve = true;
	}

	internal static void afdk()
	{
		Module1.mvv = true;
	}

	internal static void afdl()
	{
		Module1.mvi = true;
	}

	internal static void afdm()
	{
		Module1.mvt = true;
	}

	internal static void afer()
	{
		Module1.mwg = double.PositiveInfinity;
	}

	internal static void afes()
	{
		Module1.mwo = double.PositiveInfinity;
	}

	internal static void afet()
	{
		Module1.mwk = false;
	}

	internal static void afeu()
	{
		Module1.mws = false;
	}

	internal static void afev()
	{
		Module1.mwi = true;
	}

	internal static void afew()
	{
		Module1.mwc = 2166136261U;
	}

	internal static void afex()
	{
		Module1.mwm = 16777619U;
	}

	/// <summary>
	/// Forwards to the char* overload of _Wcsxfrm with the pointers reinterpreted, and returns its
	/// result unchanged.
	/// </summary>
	internal unsafe static uint _Wcsxfrm(ushort* _string1, ushort* _end1, ushort* _string2, ushort* _end2, _Collvec* ploc)
	{
		return Module1._Wcsxfrm((char*)_string1, (char*)_end1, (char*)_string2, (char*)_end2, ploc);
	}

	internal static void afey()
	{
		Module1.mwa = true;
	}

	internal static void afez()
	{
		Module1.mwr = true;
	}

	internal static void affa()
	{
		Module1.mwe = true;
	}

	internal static void affb()
	{
		Module1.mwp = true;
	}
}
