/*
 * Enumerations for the signature library. ModelType holds device model codes and is produced by
 * casting the native ushort in SignatureUtilsLib.ModelType; a code not listed here still casts and
 * shows as a number. SignatureImageFlag and IsoDataFlag are bit flags that can be combined with
 * bitwise OR.
 */
using System;

namespace obsanor.SignatureUtils
{
	public enum ModelType : int
	{
		TabletPC = 0x14,

		Wacom = 0x17,

		ObsanorSigmaHID = 0x65,

		ObsanorSigmaSerial = 0x66,

		ObsanorZetaUSB = 0x69,

		ObsanorZetaSerial = 0x6A,

		ObsanorOmegaHID = 0x6F,

		ObsanorOmegaSerial = 0x70,

		ObsanorGammaUSB = 0x73,

		ObsanorGammaSerial = 0x74,

		ObsanorDeltaUSB = 0x79,

		ObsanorDeltaSerial = 0x7A,

		ObsanorDeltaIP = 0x7B,

		ObsanorDeltaPD = 0x7C,

		ObsanorDeltaPDT = 0x7D,

		ObsanorKronosPD = 0x80,

		ObsanorAlphaUSB = 0x83,

		ObsanorAlphaSerial = 0x84,

		ObsanorAlphaIP = 0x85,

		ObsanorEpsilonPDT = 0x86
	}

	[Flags]
	public enum SignatureImageFlag : int
	{
		None = 0x0,

		DontCrop = 0x01,

		AlignLeft = 0x02,

		AlignRight = 0x04,

		AlignTop = 0x08,

		AlignBottom = 0x10,

		DontSmooth = 0x40,

		Smooth = 0x80,

		TransparentBack = 0x100,

		VariablePenWidth = 0x200,

		FullScreen = 0x400
	}

	[Flags]
	public enum IsoDataFlag : int
	{
		None = 0x0,

		/// <summary>
		/// ExtendedData is the option CreateIsoData(customData, dataBlocksCount) always passes.
		/// </summary>
		ExtendedData = 0x1
	}
}
