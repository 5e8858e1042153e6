/*
 * Public enums, flag sets and delegate types for a signature pad library. They cover backlight and
 * display buffers, hashing, signing and certificates, signature image rendering, sensor options,
 * and event handler signatures. Enums marked Flags combine with bitwise OR, and the others hold
 * one choice. CallbackPtr is the shape of a function pointer that native code calls with an event
 * number, a data pointer and its size, and a caller-supplied pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace obsanor.STPadLibNet
{
    public enum BacklightMode
    {
        Off,
        On,
        Medium,
        Maximum
    }

    /// <summary>
    /// Native callers must use the cdecl convention. The managed delegate must stay referenced for
    /// as long as native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallbackPtr(int nEvent, IntPtr pData, int nDataSize, IntPtr pCustomPar);

    public enum CertType
    {
        Cert_DER,
        CSR_DER,
        Cert_PEM,
        CSR_PEM
    }

    /// <summary>
    /// Bits combine, for example ExcludeHotSpots | CurrentTarget is 5.
    /// </summary>
    [Flags]
    public enum DisplayImageFlag
    {
        None = 0,
        ExcludeHotSpots = 1,
        CompleteBuffer = 2,
        CurrentTarget = 4
    }

    /// <summary>
    /// Negative values request new stores, 0 to 13 name fixed buffers, and DisplayHashBuffer stands
    /// apart at 1000. Code that casts these to int depends on the numbers staying fixed.
    /// </summary>
    public enum DisplayTarget
    {
        NewLargeStore = -2,
        NewStandardStore = -1,
        ForegroundBuffer = 0,
        BackgroundBuffer = 1,
        OverlayBuffer = 2,
        Reserved1 = 3,
        Reserved2 = 4,
        Reserved3 = 5,
        Reserved4 = 6,
        Reserved5 = 7,
        Reserved6 = 8,
        Reserved7 = 9,
        Reserved8 = 10,
        Reserved9 = 11,
        Reserved10 = 12,
        Reserved11 = 13,
        DisplayHashBuffer = 1000
    }

    public enum EraseOption
    {
        Complete,
        Signature
    }

    public enum HashAlgo
    {
        SHA1,
        SHA256,
        SHA512
    }

    [Flags]
    public enum HashFlag
    {
        None = 0,
        LittleEndian = 1,
        HashData = 2
    }

    public enum HashValue
    {
        Combination,
        Hash1,
        Hash2
    }

    public enum HotSpotMode
    {
        Inactive,
        Active,
        InvertOff
    }

    [Flags]
    public enum IsoDataFlag
    {
        None = 0,
        Extended = 1
    }

    /// <summary>
    /// Unknown is -1. Internal, External and Factory follow implicitly as 0, 1 and 2.
    /// </summary>
    public enum KeySource
    {
        Unknown = -1,
        Internal,
        External,
        Factory
    }

    /// <summary>
    /// Both colours together is Yellow | Green, which is 3, and Off is no bits.
    /// </summary>
    [Flags]
    public enum LedColorFlag
    {
        Off = 0,
        Yellow = 1,
        Green = 2
    }

    /// <summary>
    /// Components can be enabled together, for example 7 turns on all three logs.
    /// </summary>
    [Flags]
    public enum LogFlag
    {
        Off = 0,
        STPadLibNet = 1,
        STPad = 2,
        STVCPad = 4
    }

    public enum MeasurementUnit
    {
        Pixels,
        Millimetres,
        Inches
    }

    public enum MirrorMode
    {
        Nothing,
        Signature,
        Everything,
        SignRect,
        EverythingActiveHotSpots
    }

    public enum NFCMode
    {
        Off,
        On,
        PermanentlyOff,
        PermanentlyOn
    }

    [Flags]
    public enum PdfFlag
    {
        None = 0,
        Cache = 1
    }

    public enum RSAScheme
    {
        NoOID,
        PKCS1_V1_5,
        PSS
    }

    /// <summary>
    /// Numbers do not follow member order: Hz125 is 0, Hz250 is 1, Hz500 is 2 and Hz280 is 3.
    /// </summary>
    public enum SampleRate
    {
        Hz125,
        Hz250,
        Hz280 = 3,
        Hz500 = 2
    }

    public enum ScrollOption
    {
        ScrollDown,
        ScrollUp,
        ScrollRight,
        ScrollLeft,
        Scrollable
    }

    [Flags]
    public enum SignDataDecryptFlag
    {
        None = 0,
        Timestamp = 1,
        Serial = 2,
        KeySource = 4,
        Firmware = 8,
        Hash1 = 16,
        Hash2 = 32,
        /// <summary>
        /// All is 1+2+4+8+16+32, which is 63, every other flag. A new flag must also be added to
        /// All.
        /// </summary>
        All = 63
    }

    [Flags]
    public enum SignDataGetFlag
    {
        None = 0,
        Uncompressed = 1
    }

    [Flags]
    public enum SignFlag
    {
        None = 0,
        LittleEndian = 1,
        PKCS7 = 2,
        IncludeChain = 4
    }

    public enum SignatureBoundsOption
    {
        DisplayRelative,
        SignRectRelative
    }

    /// <summary>
    /// Each flag is a single bit from 0x1 to 0x4000, so alignments combine, for example AlignLeft |
    /// AlignTop is 0x50.
    /// </summary>
    [Flags]
    public enum SignatureImageFlag
    {
        None = 0,
        Timestamp = 1,
        BackImage = 2,
        ExcludeHotSpots = 4,
        DontCrop = 8,
        AlignLeft = 0x10,
        AlignRight = 0x20,
        AlignTop = 0x40,
        AlignBottom = 0x80,
        TimestampRelToImage = 0x100,
        DontSmooth = 0x200,
        Smooth = 0x400,
        OverlayImage = 0x800,
        TransparentBack = 0x1000,
        CurrentImages = 0x2000,
        VariablePenWidth = 0x4000
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right,
        LeftCenteredVertically,
        CenterCenteredVertically,
        RightCenteredVertically,
        LeftNoWrap,
        CenterNoWrap,
        RightNoWrap
    }

    [Flags]
    public enum TextFlag
    {
        None = 0,
        NoResize = 1
    }

    public enum TimerOption
    {
        CallEvent,
        CallCancelOrConfirm,
        CallCancel
    }
    /// <summary>
    /// Each handler takes the sender plus a typed argument object for that device or sensor event.
    /// </summary>
    public delegate void DeviceDisconnectedEventHandler(object sender, DeviceDisconnectedEventArgs e);

    public delegate void DisplayScrollPosChangedEventHandler(object sender, DisplayScrollPosChangedEventArgs e);

    public delegate void SensorHotSpotPressedEventHandler(object sender, SensorHotSpotPressedEventArgs e);

    public delegate void SensorTimeoutOccuredEventHandler(object sender, SensorTimeoutOccuredEventArgs e);

    public delegate void SignatureDataReceivedEventHandler(object sender, SignatureDataReceivedEventArgs e);

}
