/*
 * Hosts a signature-pad surface in a Windows Forms control by pairing a native control object,
 * reached through the m_pSTPadCtrl pointer, with a managed STPadLib object that most public
 * members forward to. The STPadLib is either created lazily by GetSTPadLib on first use or
 * supplied through ControlSetSTPadLib, and a replaced library is disposed only when this control
 * created it. Erase, open, close, confirm and cancel calls go straight to the native object
 * between a lock and an unlock, and a negative native result is turned into an exception by the
 * library. Events from the STPadLib are re-raised with the control as sender, while mouse, wheel
 * and visibility events are passed on to the native object. Nearly every member ends with
 * GC.KeepAlive(this), so the control cannot be finalized and its native resources released while a
 * call into it is still running.
 */
namespace obsanor.STPadLibNet
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    #pragma warning disable 223

    ///<summary>The STPadLibControl class wraps most of the functionality of the signature pad.
    ///
    ///The STPadLibControl class inherits from the UserControl class and can be used within Windows Forms just like other +
    ///controls.
    ///</summary>
    public partial class STPadLibControl : UserControl
    {
        private Container m_Components;
        /// <summary>
        /// Pointer to the native control object. GetSTPadCtrl treats null as "already released" and
        /// throws ObjectDisposedException. The mouse, wheel and visibility handlers and the
        /// ControlBackColor getter catch that exception, while the other members let it reach the
        /// caller.
        /// </summary>
        private unsafe CSTPadCtrl* m_pSTPadCtrl;
        /// <summary>
        /// Library object that most public members forward to. It is null until GetSTPadLib creates
        /// one or ControlSetSTPadLib assigns one. The cached-setting property getters read this
        /// field directly instead of calling GetSTPadLib, so reading them never forces a library
        /// into existence.
        /// </summary>
        private STPadLib m_STPadLib;
        private GCHandle m_gchCallback;
        private GCHandle m_gchThis;
        /// <summary>
        /// Cached settings, from this field through m_RSASignPasswordLength, that hold values set
        /// while no library exists, for example from the designer. GetSTPadLib copies them into a
        /// library it creates, and ControlSetSTPadLib overwrites them with the values of any
        /// library it assigns.
        /// </summary>
        private String m_ControlAppName;
        private bool m_DeviceLedDefaultFlag;
        private int m_DisplayScrollSpeed;
        private int m_DisplayRotation;
        private int m_RSASignPasswordLength;
        /// <summary>
        /// True only for a library that GetSTPadLib created. When ControlSetSTPadLib replaces such
        /// a library it also unlinks and disposes it, whereas a library passed in by a caller is
        /// only detached and left alive.
        /// </summary>
        private bool m_bIsSTPadLibOwner;
        ///<summary>The event occurs as soon as a device is disconnected through an external event.</summary>
        [Category("STPadLibControl"), Description("Called as soon as a device is disconnected through an external event.")]
        public event DeviceDisconnectedEventHandler DeviceDisconnected;
        /// <summary>
        /// Copies the delegate into a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot leave a null delegate to invoke. With no
        /// subscribers the notification is dropped without error, and every raise_ method below
        /// follows this same pattern.
        /// </summary>
        protected void raise_DeviceDisconnected(System.Object value0, DeviceDisconnectedEventArgs value1)
        {
            DeviceDisconnectedEventHandler eventDelegate;

            eventDelegate = DeviceDisconnected;
            if (eventDelegate != null)
            {
                eventDelegate(value0, value1);
            }
        }

        ///<summary>The event occurs as soon as the user lifts the pen off a hotspot.</summary>
        [Category("STPadLibControl"), Description("Called as soon as the user lifts the pen off a hotspot.")]
        public event SensorHotSpotPressedEventHandler SensorHotSpotPressed;
        /// <summary>
        /// Reached from STPadLibControl_SensorHotSpotPressed, which has already replaced the
        /// library as sender with this control.
        /// </summary>
        protected void raise_SensorHotSpotPressed(System.Object value0, SensorHotSpotPressedEventArgs value1)
        {
            SensorHotSpotPressedEventHandler eventDelegate;

            eventDelegate = SensorHotSpotPressed;
            if (eventDelegate != null)
            {
                eventDelegate(value0, value1);
            }
        }

        ///<summary>The event occurs as soon as the timer started with SensorStartTimer() has expired.</summary>
        [Category("STPadLibControl"), Description("Called as soon as the timer started with SensorStartTimer() has expired.")]
        public event SensorTimeoutOccuredEventHandler SensorTimeoutOccured;
        /// <summary>
        /// Reached from STPadLibControl_SensorTimeoutOccured; the event arguments are those
        /// produced by the library.
        /// </summary>
        protected void raise_SensorTimeoutOccured(System.Object value0, SensorTimeoutOccuredEventArgs value1)
        {
            SensorTimeoutOccuredEventHandler eventDelegate;

            eventDelegate = SensorTimeoutOccured;
            if (eventDelegate != null)
            {
                eventDelegate(value0, value1);
            }
        }

        ///<summary>The event occurs as soon as the scroll position of the display contents has changed.</summary>
        [Category("STPadLibControl"), Description("Called as soon as the scroll position of the display contents has changed.")]
        public event DisplayScrollPosChangedEventHandler DisplayScrollPosChanged;
        /// <summary>
        /// Reached from STPadLibControl_DisplayScrollPosChanged whenever the library reports a new
        /// scroll position.
        /// </summary>
        protected void raise_DisplayScrollPosChanged(System.Object value0, DisplayScrollPosChangedEventArgs value1)
        {
            DisplayScrollPosChangedEventHandler eventDelegate;

            eventDelegate = DisplayScrollPosChanged;
            if (eventDelegate != null)
            {
                eventDelegate(value0, value1);
            }
        }

        ///<summary>The event occurs when signature data is received from the pad.</summary>
        [Category("STPadLibControl"), Description("Called when signature data is received from the pad.")]
        public event SignatureDataReceivedEventHandler SignatureDataReceived;
        /// <summary>
        /// Reached from STPadLibControl_SignatureDataReceived; the arguments reach subscribers
        /// unchanged.
        /// </summary>
        protected void raise_SignatureDataReceived(System.Object value0, SignatureDataReceivedEventArgs value1)
        {
            SignatureDataReceivedEventHandler eventDelegate;

            eventDelegate = SignatureDataReceived;
            if (eventDelegate != null)
            {
                eventDelegate(value0, value1);
            }
        }

		///<summary>Assigns a given STPadLib object to the control. This way an STPadLib object can be +
		///shared between controls.
		///</summary>
		///<param name="stPadLib">A STPad Library object</param>
        public unsafe void ControlSetSTPadLib(STPadLib stPadLib)
        {
            STPadLib oldSTPadLib;

            // Assigning the library already held is a no-op. No handlers are added again and no
            // settings are copied again, so repeated calls with the same object cannot subscribe
            // the forwarders twice.
            oldSTPadLib = m_STPadLib;
            if (oldSTPadLib != stPadLib)
            {
                if (oldSTPadLib != null)
                {
                    // Detaches the five forwarding handlers from the outgoing library. A new
                    // delegate for the same method and target compares equal to the one added
                    // earlier, so each removal matches the earlier addition.
                    oldSTPadLib.DeviceDisconnected -= new DeviceDisconnectedEventHandler(STPadLibControl_DeviceDisconnected);
                    m_STPadLib.SensorHotSpotPressed -= new SensorHotSpotPressedEventHandler(STPadLibControl_SensorHotSpotPressed);
                    m_STPadLib.SensorTimeoutOccured -= new SensorTimeoutOccuredEventHandler(STPadLibControl_SensorTimeoutOccured);
                    m_STPadLib.DisplayScrollPosChanged -= new DisplayScrollPosChangedEventHandler(STPadLibControl_DisplayScrollPosChanged);
                    m_STPadLib.SignatureDataReceived -= new SignatureDataReceivedEventHandler(STPadLibControl_SignatureDataReceived);

                    // Clears the outgoing library's link to this control's native object before
                    // the field is pointed elsewhere.
                    m_STPadLib.SetSTPadCtrlObject(null);
                    // Only a library this control created is torn down. The native control's link
                    // to it is cleared before DisposeInternal runs, so the native side no longer
                    // refers to the library while it is being disposed.
                    if (m_bIsSTPadLibOwner)
                    {
                        STPADMethodsControlSetSTPadLib(GetSTPadCtrl(), null);
                        m_STPadLib.DisposeInternal();
                    }
                }

                m_STPadLib = stPadLib;
                // A library passed in from outside stays owned by the caller. GetSTPadLib sets the
                // flag back to true after this call for the instance it creates itself.
                m_bIsSTPadLibOwner = false;
                if (stPadLib != null)
                {
                    // Subscribes the forwarders that re-raise library events with this control as
                    // sender; this must mirror the unsubscriptions above exactly, or handlers leak
                    // onto libraries that are shared between controls.
                    stPadLib.DeviceDisconnected += new DeviceDisconnectedEventHandler(STPadLibControl_DeviceDisconnected);
                    m_STPadLib.SensorHotSpotPressed += new SensorHotSpotPressedEventHandler(STPadLibControl_SensorHotSpotPressed);
                    m_STPadLib.SensorTimeoutOccured += new SensorTimeoutOccuredEventHandler(STPadLibControl_SensorTimeoutOccured);
                    m_STPadLib.DisplayScrollPosChanged += new DisplayScrollPosChangedEventHandler(STPadLibControl_DisplayScrollPosChanged);
                    m_STPadLib.SignatureDataReceived += new SignatureDataReceivedEventHandler(STPadLibControl_SignatureDataReceived);

                    // Pulls the assigned library's current settings into the cached fields. If
                    // that library is later detached, the property getters then fall back to these
                    // values rather than to older designer values.
                    m_ControlAppName = m_STPadLib.ControlAppName;
                    m_DeviceLedDefaultFlag = m_STPadLib.DeviceLedDefaultFlag;
                    m_DisplayScrollSpeed = m_STPadLib.DisplayScrollSpeed;
                    m_DisplayRotation = m_STPadLib.DisplayRotation;
                    m_RSASignPasswordLength = m_STPadLib.RSASignPasswordLength;

                    // Links both directions. The native control receives the library's native
                    // object (GetPointer cast to CSTPad*), and the library then receives this
                    // control's native object. GetSTPadCtrl throws ObjectDisposedException here if
                    // the native object has already been released.
                    STPADMethodsControlSetSTPadLib(GetSTPadCtrl(), (CSTPad*)m_STPadLib.GetPointer());
                    m_STPadLib.SetSTPadCtrlObject(GetSTPadCtrl());
                }
                else
                {
                    // With null passed in, the native control is left without a library. The next
                    // call that goes through GetSTPadLib creates a new library and owns it.
                    STPADMethodsControlSetSTPadLib(GetSTPadCtrl(), null);
                }
                // Keeps the control reachable until the native calls above have returned, so a
                // finalizer cannot release the native object mid-call.
                GC.KeepAlive(this);
            }
        }

        ///<summary>Sets the path for the diagnostic log file.</summary>
        ///<param name="path">Location of the log file</param>
        ///<param name="options">Selects the object which executes the logging.</param>
        public void ControlSetLogDirectory(String path, LogFlag options)
        {
            STPadLib stPadLib;
            // GetSTPadLib creates and owns a library if none exists yet, so the log directory can
            // be set before any device is opened.
            stPadLib = GetSTPadLib();

            stPadLib.ControlSetLogDirectory(path, options);
        }

        ///<summary>Sets the path for the diagnostic log file.</summary>
        ///<param name="path">Location of the log file</param>
        public void ControlSetLogDirectory(String path)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();

            // The one-argument overload is the two-argument call with LogFlag.STPadLibNet fixed as
            // the option.
            stPadLib.ControlSetLogDirectory(path, LogFlag.STPadLibNet);
        }

        ///<summary>Erases the control.</summary>
        public unsafe void ControlErase()
        {
            // Takes the native lock only around the native call. The result is copied out and the
            // lock released before any exception is thrown, and DeviceOpen, DeviceClose,
            // DisplayErase, SignatureConfirm and SignatureCancel follow the same lock, call,
            // unlock, then throw sequence. GetSTPadCtrl is evaluated before the lock is taken, so
            // a released native object throws ObjectDisposedException without locking anything.
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int nResult;

                {
                    result = STPADMethodsControlErase(GetSTPadCtrl());
                }
                nResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                // A negative native result is an error code, and zero or positive results return
                // normally. CreateException is reached through GetSTPadLib, which creates a
                // library first if none was ever assigned.
                if (nResult < 0)
                {
                    throw GetSTPadLib().CreateException(nResult);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The getter returns the live library value when a library exists and the cached field
        /// otherwise, so the designer can read and write this property without creating a library.
        /// The setter always updates the cache and also forwards the value when a library is
        /// present.
        /// </summary>
        [Category("STPadLibControl"), Description("The name of the application that uses this control")]
        public String ControlAppName
        {
            get
            {
                STPadLib stPadLib;
                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    String functionReturnValue;
                    functionReturnValue = stPadLib.ControlAppName;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
                GC.KeepAlive(this);

                return m_ControlAppName;
            }
            set
            {
                m_ControlAppName = value;
                STPadLib stPadLib;

                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    stPadLib.ControlAppName = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Unlike ControlAppName, reading this creates a library through GetSTPadLib when none
        /// exists. Browsable(false) keeps it out of the property grid.
        /// </summary>
        [Browsable(false)]
        public String ControlVersion
        {
            get
            {
                String functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.ControlVersion;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        ///<summary>Gets or sets the background colour of the control.</summary>
        [Category("STPadLibControl"), Description("The background colour")]
        public unsafe Color ControlBackColor
        {
            get
            {
                uint result;
                // The native value stores red in the low byte, green in the next byte and blue in
                // the third, the 0x00BBGGRR layout. For example, 0x00FF8000 reads as R 0x00, G
                // 0x80, B 0xFF, and the three-component FromArgb always returns an alpha of 255.
                try
                {
                    result = STPADMethodsControlGetBkColor(GetSTPadCtrl());
                    return Color.FromArgb((byte)result, (byte)((uint)result >> 8), (byte)(result >> 16));
                }
                catch (ObjectDisposedException)
                {
                    // This is the only colour getter with a fallback: on a released native object
                    // it returns white instead of throwing. The BackColor override reads through
                    // here, so it shares this behaviour.
                    return Color.White;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                // Updates the native object under its lock. If the native object is gone,
                // GetSTPadCtrl throws before the lock is taken.
                STPADMethodsLock(GetSTPadCtrl());
                {
                    // Packs the colour as R | G<<8 | B<<16, the inverse of the getter, and drops
                    // alpha. Color.Red (255,0,0) becomes 0x000000FF, and Color.Blue becomes (0 |
                    // 255<<8)<<8 = 0x00FF0000.
                    STPADMethodsControlSetBkColor(GetSTPadCtrl(), (uint)value.R | (uint)(value.G | (uint)value.B << 8) << 8);
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
                GC.KeepAlive(this);
            }
        }

        ///<summary>Gets or sets the colour of the borders of the control.</summary>
        [Category("STPadLibControl"), Description("The border colour")]
        public unsafe Color ControlRectColor
        {
            get
            {
                uint result;

                // Uses the same byte layout as ControlBackColor but has no disposed fallback, so a
                // released native object surfaces as ObjectDisposedException.
                result = STPADMethodsControlGetRectColor(GetSTPadCtrl());

                {
                    Color functionReturnValue;
                    functionReturnValue = Color.FromArgb((byte)result, (byte)((uint)result >> 8), (byte)(result >> 16));
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
            }
            set
            {
                STPADMethodsLock(GetSTPadCtrl());
                {
                    // Packed in the same R | G<<8 | B<<16 form as the background colour, with
                    // alpha discarded; a semi-transparent colour is stored as fully opaque.
                    STPADMethodsControlSetRectColor(GetSTPadCtrl(), (uint)value.R | (uint)(value.G | (uint)value.B << 8) << 8);
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
                GC.KeepAlive(this);
            }
        }

        ///<summary>Gets or sets the colour in which the captured signature is rendered.</summary>
        [Category("STPadLibControl"), Description("The colour in which the captured signature is rendered")]
        public unsafe Color ControlPenColor
        {
            get
            {
                uint result;

                // Decoded exactly like the border colour; reading it on a released native object
                // throws ObjectDisposedException.
                result = STPADMethodsControlGetPenColor(GetSTPadCtrl());

                {
                    Color functionReturnValue;
                    functionReturnValue = Color.FromArgb((byte)result, (byte)((uint)result >> 8), (byte)(result >> 16));
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
            }
            set
            {
                STPADMethodsLock(GetSTPadCtrl());
                {
                    // Same packing as the other colour setters, so a pen colour set here reads
                    // back with alpha 255 even if a translucent colour was assigned.
                    STPADMethodsControlSetPenColor(GetSTPadCtrl(), (uint)value.R | (uint)(value.G | (uint)value.B << 8) << 8);
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
                GC.KeepAlive(this);
            }
        }

        ///<summary>Gets or sets the width in which the captured signature is rendered.</summary>
        [Category("STPadLibControl"), Description("The pen width with which the captured signature is rendered")]
        public unsafe int ControlPenWidth
        {
            get
            {
                int result;

                // The native width comes back as an int and is returned unchanged, without unit
                // conversion.
                result = STPADMethodsControlGetPenWidth(GetSTPadCtrl());

                {
                    int functionReturnValue;
                    functionReturnValue = result;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
            }
            set
            {
                STPADMethodsLock(GetSTPadCtrl());
                {
                    // The width is narrowed to short, so values outside -32768..32767 wrap around;
                    // 70000 is sent as 70000 - 65536 = 4464.
                    STPADMethodsControlSetPenWidth(GetSTPadCtrl(), (short)value);
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
                GC.KeepAlive(this);
            }
        }

        ///<summary>Gets or sets the mirror mode of the control.</summary>
        [Category("STPadLibControl"), Description("The content of the window")]
        public unsafe MirrorMode ControlMirrorDisplay
        {
            get
            {
                int result;

                // The native value is cast straight to MirrorMode, so the enum's numeric values
                // must match the native ones. An unrecognised number yields an undefined enum
                // value rather than an error.
                result = STPADMethodsControlGetMirror(GetSTPadCtrl());

                {
                    MirrorMode functionReturnValue;
                    functionReturnValue = (MirrorMode)result;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
            }
            set
            {
                STPADMethodsLock(GetSTPadCtrl());
                {
                    // The enum is narrowed to short for the native call, which relies on every
                    // MirrorMode value fitting in 16 bits.
                    STPADMethodsControlSetMirror(GetSTPadCtrl(), (short)value);
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
                GC.KeepAlive(this);
            }
        }

        ///<summary>Changes the hotspot input mode of a specific hotspot or all hotspots.</summary>
        ///<param name="mode">New hotspot mode</param>
        ///<param name="hotSpotId">The hotspot</param>
        public unsafe void ControlSetHotspotMode(HotSpotMode mode, int hotSpotId)
        {
            STPADMethodsLock(GetSTPadCtrl());
            {
                // Goes to the native control object under its lock, unlike SensorSetHotspotMode,
                // which goes through the library. No result is read back, so a rejected mode is
                // not reported here.
                STPADMethodsControlSetHotspotMode(GetSTPadCtrl(), (int)mode, hotSpotId);
                STPADMethodsUnlock(GetSTPadCtrl());
            }
            GC.KeepAlive(this);
        }

		///<summary>
        ///Sets the scan list of serial ports.
        ///</summary>
        ///<param name="portList">
        ///List of serial ports.
        ///</param>
        public int DeviceSetComPort(String portList)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            // GetSTPadLib supplies the library, creating and owning one on the first call if none
            // was assigned. The many pure wrappers below share this fetch, forward, KeepAlive
            // shape and add no checks of their own, so any validation or error reporting comes
            // from the library call.
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.DeviceSetComPort(portList);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>Returns the COM port of a connected device.</summary>
		///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public int DeviceGetComPort(int index)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // index is not checked here and goes straight to the library.
            functionReturnValue = stPadLib.DeviceGetComPort(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Returns the IP address of a connected IP device.</summary>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public String DeviceGetIPAddress(int index)
        {
            String functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The string is returned as the library produced it; index is passed through
            // unchanged.
            functionReturnValue = stPadLib.DeviceGetIPAddress(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>Returns the connection type of a connected device.</summary>
		///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public int DeviceGetConnectionType(int index)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The connection type is returned as a plain int; no conversion to an enum happens in
            // this wrapper.
            functionReturnValue = stPadLib.DeviceGetConnectionType(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Gets the number of connected pads.</summary>
        public int DeviceGetCount()
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Calling this creates a library if none exists, so it can be used before anything
            // else has been configured.
            functionReturnValue = stPadLib.DeviceGetCount();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>
        ///Returns the serial number and type of a connected device.
        ///</summary>
        ///<param name="serial">Receives the serial number.</param>
        ///<param name="type">Receives the type number.</param>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public void DeviceGetInfo(out String serial, out int type, int index)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Both out values are filled by the library call, and the wrapper only hands them back
            // to the caller.
            stPadLib.DeviceGetInfo(out serial, out type, index);
            GC.KeepAlive(this);
        }

        ///<summary>Returns the firmware version of a connected device.</summary>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public String DeviceGetVersion(int index)
        {
            String functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.DeviceGetVersion(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Returns the capabilities of a connected device.</summary>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public PadCapabilities DeviceGetCapabilities(int index)
        {
            PadCapabilities functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The capabilities object is whatever the library returns for that index.
            functionReturnValue = stPadLib.DeviceGetCapabilities(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Opens the connection to a pad.</summary>
        ///<param name="index">Index of the pad (0-based)</param>
        ///<param name="eraseDisplay">Specifies if the display should be erased.</param>
        public unsafe void DeviceOpen(int index, bool eraseDisplay)
        {
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int nResult;

                {
                    // eraseDisplay is passed as 1 or 0, and this overload always supplies 0 as the
                    // last argument.
                    result = STPADMethodsDeviceOpen(GetSTPadCtrl(), index, (uint)(eraseDisplay ? 1 : 0), 0);
                }
                nResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                if (nResult < 0)
                {
                    throw GetSTPadLib().CreateException(nResult);
                }
            }
            GC.KeepAlive(this);
        }

        public void DeviceOpen(int index)
        {
            // The one-argument overload always erases the display when opening.
            DeviceOpen(index, true);
        }

        ///<summary>Closes the connection to the pad.</summary>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public unsafe void DeviceClose(int index)
        {
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int nResult;

                {
                    // Closing uses the native object directly; a negative result becomes an
                    // exception only after the lock has been released.
                    result = STPADMethodsDeviceClose(GetSTPadCtrl(), index);
                }
                nResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                if (nResult < 0)
                {
                    throw GetSTPadLib().CreateException(nResult);
                }
            }
            GC.KeepAlive(this);
        }

		///<summary>Sets the colour of the LED on the front of the pad.</summary>
		///<param name="ledColor">Colour of the LED.</param>
        public void DeviceSetLed(LedColorFlag ledColor)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // LED colour changes go through the library rather than the native control object.
            stPadLib.DeviceSetLed(ledColor);
            GC.KeepAlive(this);
        }

        public void DeviceStartService(int type)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // type is forwarded without range checking.
            stPadLib.DeviceStartService(type);
            GC.KeepAlive(this);
        }

        ///<summary>Returns the state of the NFC reader.</summary>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public NFCMode DeviceGetNFCMode(int index)
        {
            NFCMode functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The library's NFC state for the given index is returned as is.
            functionReturnValue = stPadLib.DeviceGetNFCMode(index);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Sets the state of the NFC reader.</summary>
        ///<param name="mode">The new state</param>
        ///<param name="index">Index of the pad (between 0 and numDevices-1)</param>
        public void DeviceSetNFCMode(NFCMode mode, int index)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // mode and index reach the library unchanged.
            stPadLib.DeviceSetNFCMode(mode, index);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use DeviceDisableFeature(SecureString feature)"), EditorBrowsable(EditorBrowsableState.Never)]
        public int DeviceDisableFeature(String feature)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // This overload is marked Obsolete and hidden from the editor. It forwards the plain
            // string to the library's matching overload and returns its result.
            functionReturnValue = stPadLib.DeviceDisableFeature(feature);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DeviceDisableFeature(SecureString feature)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Same as the String overload but keeps the feature value in a SecureString all the
            // way to the library.
            functionReturnValue = stPadLib.DeviceDisableFeature(feature);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <exclude />
        [Obsolete("Please use DeviceSetPassword(SecureString key, SecureString currentPassword, SecureString newPassword)"), EditorBrowsable(EditorBrowsableState.Never)]
        public int DeviceSetPassword(String key, String currentPassword, String newPassword)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The String form returns the library's int result, whereas the SecureString overload
            // below returns nothing.
            functionReturnValue = stPadLib.DeviceSetPassword(key, currentPassword, newPassword);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DeviceSetPassword(SecureString key, SecureString currentPassword, SecureString newPassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Both passwords and the key stay as SecureString until the library handles them.
            stPadLib.DeviceSetPassword(key, currentPassword, newPassword);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Follows the same cache-or-library pattern as ControlAppName: reading or writing it never
        /// creates a library, and a value set while no library exists is copied into the one
        /// GetSTPadLib later creates.
        /// </summary>
        [Category("STPadLibControl"), Description("LED lights up green for a capture process")]
        public bool DeviceLedDefaultFlag
        {
            get
            {
                STPadLib stPadLib;
                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    bool functionReturnValue;
                    functionReturnValue = stPadLib.DeviceLedDefaultFlag;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
                GC.KeepAlive(this);

                return m_DeviceLedDefaultFlag;
            }
            set
            {
                m_DeviceLedDefaultFlag = value;
                STPadLib stPadLib;

                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    stPadLib.DeviceLedDefaultFlag = value;
                }
                GC.KeepAlive(this);
            }
        }

        public DisplayTarget DisplaySetTarget(DisplayTarget target)
        {
            DisplayTarget functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Returns whatever the library returns for the target switch.
            functionReturnValue = stPadLib.DisplaySetTarget(target);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Erases the currently selected display target content.</summary>
        public unsafe void DisplayErase()
        {
            // Goes through the native control object under its lock, unlike DisplayEraseRect,
            // which clears a region through the library.
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int nResult;

                {
                    result = STPADMethodsDisplayErase(GetSTPadCtrl());
                }
                nResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                if (nResult < 0)
                {
                    throw GetSTPadLib().CreateException(nResult);
                }
            }
            GC.KeepAlive(this);
        }

        public void DisplayEraseRect(int left, int top, int width, int height)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplayEraseRect(left, top, width, height);
            GC.KeepAlive(this);
        }

        public void DisplaySetFont(Font font)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The Font object is handed to the library as is.
            stPadLib.DisplaySetFont(font);
            GC.KeepAlive(this);
        }

        public void DisplaySetFontColor(Color fontColor)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetFontColor(fontColor);
            GC.KeepAlive(this);
        }

        public int DisplaySetText(int xPos, int yPos, TextAlignment alignment, String text)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Returns the library's int result for the placed text unchanged.
            functionReturnValue = stPadLib.DisplaySetText(xPos, yPos, alignment, text);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int DisplaySetTextInRect(int left, int top, int width, int height, TextAlignment alignment, String text, TextFlag options)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.DisplaySetTextInRect(left, top, width, height, alignment, text, options);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int DisplaySetTextInRect(int left, int top, int width, int height, TextAlignment alignment, String text)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The overload without options passes TextFlag.None.
            functionReturnValue = stPadLib.DisplaySetTextInRect(left, top, width, height, alignment, text, TextFlag.None);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void DisplaySetImage(int xPos, int yPos, Bitmap bitmap)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The bitmap is passed by reference; this wrapper neither copies nor disposes it.
            stPadLib.DisplaySetImage(xPos, yPos, bitmap);
            GC.KeepAlive(this);
        }

        public void DisplaySetImageFromFile(int xPos, int yPos, String path)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetImageFromFile(xPos, yPos, path);
            GC.KeepAlive(this);
        }

        public void DisplaySetPDF(int xPos, int yPos, int page, double scale, PdfFlag options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // scale and options reach the library unchanged.
            stPadLib.DisplaySetPDF(xPos, yPos, page, scale, options);
            GC.KeepAlive(this);
        }

        public int DisplaySetImageFromStore(DisplayTarget storeId)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.DisplaySetImageFromStore(storeId);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void DisplaySetOverlayRect(int left, int top, int width, int height)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetOverlayRect(left, top, width, height);
            GC.KeepAlive(this);
        }

        public void DisplaySetScrollPos(int xPos, int yPos)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The scroll position set here goes through the library. A library-reported change
            // comes back through DisplayScrollPosChanged, re-raised with this control as sender.
            stPadLib.DisplaySetScrollPos(xPos, yPos);
            GC.KeepAlive(this);
        }

        public void DisplayGetScrollPos(out int xPos, out int yPos)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplayGetScrollPos(out xPos, out yPos);
            GC.KeepAlive(this);
        }

        public int DisplayGetStandbyId(out String id)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // id is filled by the library, and the int result is returned alongside it.
            functionReturnValue = stPadLib.DisplayGetStandbyId(out id);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void DisplaySetStandbyImage(Bitmap bitmap)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetStandbyImage(bitmap);
            GC.KeepAlive(this);
        }

        public void DisplaySetStandbyImageEx(Bitmap bitmap, int duration)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The Ex variants add a duration argument and otherwise forward like their plain
            // counterparts.
            stPadLib.DisplaySetStandbyImageEx(bitmap, duration);
            GC.KeepAlive(this);
        }

        public void DisplaySetStandbyImageFromFile(String path)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetStandbyImageFromFile(path);
            GC.KeepAlive(this);
        }

        public void DisplaySetStandbyImageFromFileEx(String path, int duration)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetStandbyImageFromFileEx(path, duration);
            GC.KeepAlive(this);
        }

        public int DisplayConfigSlideShow(String slideList, int duration)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // slideList and duration are passed as given; the Ex form takes a list of durations as
            // a string instead of one value.
            functionReturnValue = stPadLib.DisplayConfigSlideShow(slideList, duration);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int DisplayConfigSlideShowEx(String slideList, String durationList)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.DisplayConfigSlideShowEx(slideList, durationList);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>
        ///Returns the displayed image as Bitmap.
        ///</summary>
        ///<param name="options">Image options.</param>
        public Bitmap DisplaySaveImageAsStream(DisplayImageFlag options)
        {
            Bitmap functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The Bitmap comes from the library and belongs to the caller once returned.
            functionReturnValue = stPadLib.DisplaySaveImageAsStream(options);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void DisplaySaveImageAsFile(String path, ImageFormat fileType, DisplayImageFlag options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySaveImageAsFile(path, fileType, options);
            GC.KeepAlive(this);
        }

		///<summary>
        ///Sets the width and colour of the pen.
        ///</summary>
        ///<param name="width">Line width, measured in pixels.</param>
        ///<param name="penColor">Colour of the line.</param>
        public void DisplayConfigPen(int width, Color penColor)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Configures the pen through the library, separately from ControlPenColor and
            // ControlPenWidth, which change the native control object.
            stPadLib.DisplayConfigPen(width, penColor);
            GC.KeepAlive(this);
        }

        ///<summary>Sets the mode of the display backlight.</summary>
		///<param name="mode">Mode to switch the backlight</param>
        public void DisplaySetBacklight(BacklightMode mode)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.DisplaySetBacklight(mode);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The display size and resolution properties are read-only and hidden from the property
        /// grid. Each read goes through GetSTPadLib and so creates a library if none exists.
        /// </summary>
        [Browsable(false)]
        public int DisplayWidth
        {
            get
            {
                int functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.DisplayWidth;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        [Browsable(false)]
        public int DisplayHeight
        {
            get
            {
                int functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.DisplayHeight;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        [Browsable(false)]
        public double DisplayResolution
        {
            get
            {
                double functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.DisplayResolution;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        /// <summary>
        /// The target dimensions come from the library and may differ from DisplayWidth and
        /// DisplayHeight.
        /// </summary>
        [Browsable(false)]
        public int DisplayTargetWidth
        {
            get
            {
                int functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.DisplayTargetWidth;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        [Browsable(false)]
        public int DisplayTargetHeight
        {
            get
            {
                int functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.DisplayTargetHeight;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        /// <exclude />
        [Browsable(false)]
        public int DisplayScrollSpeed
        {
            // Uses the same cache-or-library pattern as ControlAppName, so it can be set before
            // any library exists and is copied into a new one by GetSTPadLib.
            get
            {
                STPadLib stPadLib;
                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    int functionReturnValue;
                    functionReturnValue = stPadLib.DisplayScrollSpeed;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
                GC.KeepAlive(this);

                return m_DisplayScrollSpeed;
            }
            set
            {
                m_DisplayScrollSpeed = value;
                STPadLib stPadLib;

                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    stPadLib.DisplayScrollSpeed = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Uses the same cache-or-library pattern. A rotation set while no library exists takes
        /// effect only once GetSTPadLib copies it into a newly created library.
        /// </summary>
        public int DisplayRotation
        {
            get
            {
                STPadLib stPadLib;
                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    int functionReturnValue;
                    functionReturnValue = stPadLib.DisplayRotation;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
                GC.KeepAlive(this);

                return m_DisplayRotation;
            }
            set
            {
                m_DisplayRotation = value;
                STPadLib stPadLib;

                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    stPadLib.DisplayRotation = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <exclude />
        [Obsolete("Please use PDFLoad(String document, SecureString password)")]
        public void PDFLoad(String document, String password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // This obsolete overload forwards the plain string password to the library's String
            // overload.
            stPadLib.PDFLoad(document, password);
            GC.KeepAlive(this);
        }

        public void PDFLoad(String document, SecureString password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.PDFLoad(document, password);
            GC.KeepAlive(this);
        }

        public void PDFLoad(String document)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The null is cast to SecureString because a bare null would be ambiguous between the
            // library's String and SecureString PDFLoad overloads.
            stPadLib.PDFLoad(document, (SecureString)null);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use PDFLoad(byte[] document, SecureString password)")]
        public void PDFLoad(byte[] document, String password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The byte-array form takes the document contents in memory instead of a path.
            stPadLib.PDFLoad(document, password);
            GC.KeepAlive(this);
        }

        public void PDFLoad(byte[] document, SecureString password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.PDFLoad(document, password);
            GC.KeepAlive(this);
        }

        public void PDFLoad(byte[] document)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // As with the path overload, the cast picks the SecureString overload for the missing
            // password.
            stPadLib.PDFLoad(document, (SecureString)null);
            GC.KeepAlive(this);
        }

        public void PDFLoad()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The parameterless call is forwarded to the library's parameterless PDFLoad.
            stPadLib.PDFLoad();
            GC.KeepAlive(this);
        }

        ///<summary>Determines the page count of the loaded PDF.</summary>
        public int PDFGetPageCount()
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.PDFGetPageCount();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public double PDFGetWidth(int page, MeasurementUnit unit)
        {
            double functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.PDFGetWidth(page, unit);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public double PDFGetHeight(int page, MeasurementUnit unit)
        {
            double functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.PDFGetHeight(page, unit);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void PDFSelectRect(int page, double left, double top, double width, double height, MeasurementUnit unit)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // All six values reach the library unchanged, including the measurement unit used to
            // read them.
            stPadLib.PDFSelectRect(page, left, top, width, height, unit);
            GC.KeepAlive(this);
        }

        public int PDFAddImage(int page, int left, int top, Bitmap bitmap)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The returned int comes from the library; PDFRemoveImage takes an id together with
            // the page.
            functionReturnValue = stPadLib.PDFAddImage(page, left, top, bitmap);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int PDFAddImageFromFile(int page, int left, int top, String path)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.PDFAddImageFromFile(page, left, top, path);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void PDFRemoveImage(int page, int id)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.PDFRemoveImage(page, id);
            GC.KeepAlive(this);
        }

        public void SignatureSetSecureMode(bool enable)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SignatureSetSecureMode(enable);
            GC.KeepAlive(this);
        }

        ///<summary>Starts the signature process.</summary>
        public void SignatureStart()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Starting goes through the library, while confirming and cancelling use the native
            // control object directly.
            stPadLib.SignatureStart();
            GC.KeepAlive(this);
        }

        ///<summary>Restarts the signature process.</summary>
        public void SignatureRetry()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SignatureRetry();
            GC.KeepAlive(this);
        }

        ///<summary>Stops the signature process.</summary>
        public int SignatureStop()
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Stopping goes through the library, and its int result is returned unchanged.
            functionReturnValue = stPadLib.SignatureStop();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>Confirms the signature process.</summary>
		///<exception cref="STPadException">Thrown when the pad reports an error.</exception>
        public unsafe int SignatureConfirm()
        {
            // Returns the non-negative native result as is. A negative result becomes an exception
            // after the lock is released, so callers only ever receive values of zero or more.
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int functionResult;

                {
                    result = STPADMethodsSignatureConfirm(GetSTPadCtrl());
                }
                functionResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                if (functionResult < 0)
                {
                    throw GetSTPadLib().CreateException(functionResult);
                }

                {
                    int functionReturnValue;
                    functionReturnValue = functionResult;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
            }
        }

		///<summary>Cancels the signature process.</summary>
        ///<param name="erase">Display erase option.</param>
        public unsafe void SignatureCancel(EraseOption erase)
        {
            STPADMethodsLock(GetSTPadCtrl());
            {
                int result;
                int nResult;

                {
                    // The public EraseOption is cast directly to the native CSTPad.eraseOption, so
                    // the two enums must keep the same numeric values.
                    result = STPADMethodsSignatureCancel(GetSTPadCtrl(), (CSTPad.eraseOption)erase);
                }
                nResult = result;
                STPADMethodsUnlock(GetSTPadCtrl());

                if (nResult < 0)
                {
                    throw GetSTPadLib().CreateException(nResult);
                }
            }
            GC.KeepAlive(this);
        }

        public void SignatureCancel()
        {
            // The parameterless overload cancels with EraseOption.Complete.
            SignatureCancel(EraseOption.Complete);
        }

        public Bitmap SignatureSaveAsStreamEx(int resolution, int width, int height, int penWidth, Color penColor, SignatureImageFlag options)
        {
            Bitmap functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // All rendering parameters go to the library; the returned Bitmap belongs to the
            // caller.
            functionReturnValue = stPadLib.SignatureSaveAsStreamEx(resolution, width, height, penWidth, penColor, options);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void SignatureSaveAsFileEx(String path, int resolution, int width, int height, ImageFormat fileType, int penWidth, Color penColor, SignatureImageFlag options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SignatureSaveAsFileEx(path, resolution, width, height, fileType, penWidth, penColor, options);
            GC.KeepAlive(this);
        }

        public void SignatureGetBounds(out int left, out int top, out int right, out int bottom, SignatureBoundsOption options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The four out values are filled by the library according to options.
            stPadLib.SignatureGetBounds(out left, out top, out right, out bottom, options);
            GC.KeepAlive(this);
        }

        public int SignatureScaleToDisplay(int sensorValue)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Converts one value through the library; nothing is cached here.
            functionReturnValue = stPadLib.SignatureScaleToDisplay(sensorValue);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <summary>
        /// Hidden from the property grid; reading it creates a library if none exists.
        /// </summary>
        [Browsable(false)]
        public bool SignatureState
        {
            get
            {
                bool functionReturnValue;
                STPadLib stPadLib;
                stPadLib = GetSTPadLib();
                functionReturnValue = stPadLib.SignatureState;
                GC.KeepAlive(this);

                return functionReturnValue;
            }
        }

        public byte[] SignatureGetSignData()
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.SignatureGetSignData();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] SignatureGetIsoData(IsoDataFlag options, byte[] customData, int customDataBlocks)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // customData and customDataBlocks are passed together unchanged, and their consistency
            // is not checked here.
            functionReturnValue = stPadLib.SignatureGetIsoData(options, customData, customDataBlocks);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public SampleRate SensorGetSampleRateMode()
        {
            SampleRate functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.SensorGetSampleRateMode();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void SensorSetSampleRateMode(SampleRate mode)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorSetSampleRateMode(mode);
            GC.KeepAlive(this);
        }

        public void SensorStartTimer(int waitBeforeAction, int waitAfterAction, TimerOption options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // A timer started here ends with SensorTimeoutOccured, re-raised by this control.
            stPadLib.SensorStartTimer(waitBeforeAction, waitAfterAction, options);
            GC.KeepAlive(this);
        }

        public void SensorStopTimer()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorStopTimer();
            GC.KeepAlive(this);
        }

        public void SensorSetScrollArea(int left, int top, int width, int height)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorSetScrollArea(left, top, width, height);
            GC.KeepAlive(this);
        }

        public void SensorSetPenScrollingEnabled(bool enable)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorSetPenScrollingEnabled(enable);
            GC.KeepAlive(this);
        }

        public void SensorSetSignRect(int left, int top, int width, int height)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorSetSignRect(left, top, width, height);
            GC.KeepAlive(this);
        }

        public void SensorClearSignRect()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorClearSignRect();
            GC.KeepAlive(this);
        }

        public int SensorAddHotSpot(int left, int top, int width, int height)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Returns the library's int result, which SensorSetHotspotMode can use as a hotspot
            // id.
            functionReturnValue = stPadLib.SensorAddHotSpot(left, top, width, height);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int SensorAddKeypadHotSpot(int left, int top, int width, int height, SecureString chars)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The keypad characters stay in a SecureString until the library handles them.
            functionReturnValue = stPadLib.SensorAddKeypadHotSpot(left, top, width, height, chars);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public int SensorAddScrollHotSpot(int left, int top, int width, int height, ScrollOption type)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.SensorAddScrollHotSpot(left, top, width, height, type);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void SensorClearHotSpots()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorClearHotSpots();
            GC.KeepAlive(this);
        }

        ///<summary>Defines the behavioural mode of a specific or all hotspot(s).</summary>
        ///<param name="mode">The new state</param>
        ///<param name="hotSpotId">The specified hotspot</param>
        public void SensorSetHotspotMode(HotSpotMode mode, int hotSpotId)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Hotspot mode through the library, as opposed to ControlSetHotspotMode, which changes
            // the native control object.
            stPadLib.SensorSetHotspotMode(mode, hotSpotId);
            GC.KeepAlive(this);
        }

        public int SensorGetKeypadEntries(out SecureString entries, int maxEntries)
        {
            int functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // entries is filled by the library as a SecureString; maxEntries is passed through.
            functionReturnValue = stPadLib.SensorGetKeypadEntries(out entries, maxEntries);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        ///<summary>Clears the entries made by a user through the keypad.</summary>
        public void SensorClearKeypadEntries()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.SensorClearKeypadEntries();
            GC.KeepAlive(this);
        }

        public void RSAGenerateSigningCert(int keyLen, int validity)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Without a device password, the Pw variant is called with a null cast to
            // SecureString, which selects that overload over the library's String one.
            stPadLib.RSAGenerateSigningCertPw(keyLen, validity, (SecureString)null);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSAGenerateSigningCertPw(long keyLen, long validity, SecureString devicePassword)")]
        public void RSAGenerateSigningCertPw(int keyLen, int validity, String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The obsolete String overload forwards the plain device password to the library's
            // String overload.
            stPadLib.RSAGenerateSigningCertPw(keyLen, validity, devicePassword);
            GC.KeepAlive(this);
        }

        public void RSAGenerateSigningCertPw(int keyLen, int validity, SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSAGenerateSigningCertPw(keyLen, validity, devicePassword);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetSigningCert(String cert, SecureString password)")]
        public void RSASetSigningCert(String cert, String password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Passes a null device password and stays on the library's all-String
            // RSASetSigningCertPw overload.
            stPadLib.RSASetSigningCertPw(cert, password, (String)null);
            GC.KeepAlive(this);
        }

        public void RSASetSigningCert(String cert, SecureString password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Passes a null device password typed as SecureString, matching the SecureString
            // certificate password.
            stPadLib.RSASetSigningCertPw(cert, password, (SecureString)null);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetSigningCert(X509Certificate2 cert, SecureString password)")]
        public void RSASetSigningCert(X509Certificate2 cert, String password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Certificate-object form of the obsolete overload, with a null String device
            // password.
            stPadLib.RSASetSigningCertPw(cert, password, (String)null);
            GC.KeepAlive(this);
        }

        public void RSASetSigningCert(X509Certificate2 cert, SecureString password)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Certificate-object form with a null SecureString device password.
            stPadLib.RSASetSigningCertPw(cert, password, (SecureString)null);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetSigningCertPw(String cert, SecureString password, SecureString devicePassword)")]
        public void RSASetSigningCertPw(String cert, String password, String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetSigningCertPw(cert, password, devicePassword);
            GC.KeepAlive(this);
        }

        public void RSASetSigningCertPw(String cert, SecureString password, SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetSigningCertPw(cert, password, devicePassword);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetSigningCertPw(X509Certificate2 cert, SecureString password, SecureString devicePassword)")]
        public void RSASetSigningCertPw(X509Certificate2 cert, String password, String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetSigningCertPw(cert, password, devicePassword);
            GC.KeepAlive(this);
        }

        public void RSASetSigningCertPw(X509Certificate2 cert, SecureString password, SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetSigningCertPw(cert, password, devicePassword);
            GC.KeepAlive(this);
        }

        public object RSASaveSigningCertAsStream(CertType type)
        {
            object functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The result is returned as object, typed as the library returns it.
            functionReturnValue = stPadLib.RSASaveSigningCertAsStream(type);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void RSASaveSigningCertAsFile(String path, CertType type)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASaveSigningCertAsFile(path, type);
            GC.KeepAlive(this);
        }

		///<summary>
        ///Sets the hash algorithm which is used for hashing the data from the device.
        ///</summary>
        ///<param name="algorithm">The hash algorithm</param>
        public void RSASetHash(HashAlgo algorithm)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Only the algorithm is set; the three-argument overload below also supplies the data
            // to hash.
            stPadLib.RSASetHash(algorithm);
            GC.KeepAlive(this);
        }

		///<summary>
        ///Sets the hash for the given data.
        ///</summary>
        ///<param name="data">The data</param>
        ///<param name="algorithm">The hash algorithm</param>
        ///<param name="options">Hash options</param>
        public void RSASetHash(byte[] data, HashAlgo algorithm, HashFlag options)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetHash(data, algorithm, options);
            GC.KeepAlive(this);
        }

		///<summary>Creates a hash of the displayed content.</summary>
		///<returns>Returns the created hash.</returns>
        public byte[] RSACreateDisplayHash(HashAlgo algorithm, DisplayTarget source)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Both the algorithm and the display source reach the library unchanged.
            functionReturnValue = stPadLib.RSACreateDisplayHash(algorithm, source);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public Bitmap RSACreateHashedImage(byte[] imageData, Color backColor, int nModelType)
        {
            Bitmap functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSACreateHashedImage(imageData, backColor, nModelType);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSASign(RSAScheme scheme, HashValue hashValue, SignFlag options)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // RSASign has no sign password, while RSASignPw adds one as a SecureString.
            functionReturnValue = stPadLib.RSASign(scheme, hashValue, options);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSASignPw(RSAScheme scheme, HashValue hashValue, SignFlag options, SecureString signPassword)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSASignPw(scheme, hashValue, options, signPassword);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public void RSASetEncryptionCert(String cert)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Passes a null device password cast to SecureString, which chooses that overload over
            // the library's String one.
            stPadLib.RSASetEncryptionCertPw(cert, (SecureString)null);
            GC.KeepAlive(this);
        }

        public void RSASetEncryptionCert(X509Certificate2 cert)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(cert, (SecureString)null);
            GC.KeepAlive(this);
        }

        public void RSASetEncryptionCert()
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Forwarded to the library's parameterless RSASetEncryptionCert.
            stPadLib.RSASetEncryptionCert();
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetEncryptionCertPw(String cert, SecureString devicePassword)")]
        public void RSASetEncryptionCertPw(String cert, String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(cert, devicePassword);
            GC.KeepAlive(this);
        }

        public void RSASetEncryptionCertPw(String cert, SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(cert, devicePassword);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetEncryptionCertPw(SecureString devicePassword)")]
        public void RSASetEncryptionCertPw(X509Certificate2 cert, String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(cert, devicePassword);
            GC.KeepAlive(this);
        }

        public void RSASetEncryptionCertPw(X509Certificate2 cert, SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(cert, devicePassword);
            GC.KeepAlive(this);
        }

        /// <exclude />
        [Obsolete("Please use RSASetEncryptionCertPw(SecureString devicePassword)")]
        public void RSASetEncryptionCertPw(String devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The obsolete String form goes to the library's single-argument String overload.
            stPadLib.RSASetEncryptionCertPw(devicePassword);
            GC.KeepAlive(this);
        }

        public void RSASetEncryptionCertPw(SecureString devicePassword)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetEncryptionCertPw(devicePassword);
            GC.KeepAlive(this);
        }

        public String RSAGetEncryptionCertId()
        {
            String functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSAGetEncryptionCertId();
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSAGetSignData(SignDataGetFlag options)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSAGetSignData(options);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSADecryptSignData(ref SignDataDecryptFlag extraData)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Passes null for the encrypted data, the certificate and the password, each cast so
            // the library overload taking String and SecureString is chosen. extraData is passed
            // by ref, so changes made by the library reach the caller.
            functionReturnValue = stPadLib.RSADecryptSignData((byte[])null, (String)null, (SecureString)null, ref extraData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <exclude />
        [Obsolete("Please use RSADecryptSignData(byte[] encrypted, String cert, SecureString password, SignDataDecryptFlag extraData)")]
        public byte[] RSADecryptSignData(byte[] encrypted, String cert, String password, ref SignDataDecryptFlag extraData)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // Obsolete String-password form; extraData is still passed by ref.
            functionReturnValue = stPadLib.RSADecryptSignData(encrypted, cert, password, ref extraData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSADecryptSignData(byte[] encrypted, String cert, SecureString password, ref SignDataDecryptFlag extraData)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSADecryptSignData(encrypted, cert, password, ref extraData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <exclude />
        [Obsolete("Please use RSADecryptSignData(byte[] encrypted, X509Certificate2 cert, SecureString password, SignDataDecryptFlag extraData)")]
        public byte[] RSADecryptSignData(byte[] encrypted, X509Certificate2 cert, String password, ref SignDataDecryptFlag extraData)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSADecryptSignData(encrypted, cert, password, ref extraData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public byte[] RSADecryptSignData(byte[] encrypted, X509Certificate2 cert, SecureString password, ref SignDataDecryptFlag extraData)
        {
            byte[] functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSADecryptSignData(encrypted, cert, password, ref extraData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

		///<summary>
        ///Sets the signing password.
        ///</summary>
        ///<param name="newPassword">The new sign password.</param>
        ///<param name="oldPassword">The old sign password.</param>
        ///<param name="maxWrongEntries">Maximum number of allowed wrong sign password entries.</param>
        public void RSASetSignPassword(SecureString newPassword, SecureString oldPassword, int maxWrongEntries)
        {
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            stPadLib.RSASetSignPassword(newPassword, oldPassword, maxWrongEntries);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same cache-or-library pattern as ControlAppName and is hidden from the property
        /// grid despite its category and description.
        /// </summary>
        [Category("STPadLibControl"), Browsable(false), Description("The length of the RSA sign password")]
        public int RSASignPasswordLength
        {
            get
            {
                STPadLib stPadLib;
                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    int functionReturnValue;
                    functionReturnValue = stPadLib.RSASignPasswordLength;
                    GC.KeepAlive(this);

                    return functionReturnValue;
                }
                GC.KeepAlive(this);

                return m_RSASignPasswordLength;
            }
            set
            {
                m_RSASignPasswordLength = value;
                STPadLib stPadLib;

                stPadLib = m_STPadLib;
                if (stPadLib != null)
                {
                    stPadLib.RSASignPasswordLength = value;
                }
                GC.KeepAlive(this);
            }
        }

        public ExtraData RSAExtractExtraData()
        {
            ExtraData functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            // The parameterless form calls the two-argument library method with HashAlgo.SHA1 and
            // no sign data.
            functionReturnValue = stPadLib.RSAExtractExtraData(HashAlgo.SHA1, null);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        public ExtraData RSAExtractExtraData(HashAlgo hash2Algorithm, byte[] signData)
        {
            ExtraData functionReturnValue;
            STPadLib stPadLib;
            stPadLib = GetSTPadLib();
            functionReturnValue = stPadLib.RSAExtractExtraData(hash2Algorithm, signData);
            GC.KeepAlive(this);

            return functionReturnValue;
        }

        /// <summary>
        /// Replaces the library as sender with this control, so subscribers see the control they
        /// subscribed to. The event arguments pass through unchanged.
        /// </summary>
        private void STPadLibControl_DeviceDisconnected(System.Object sender, DeviceDisconnectedEventArgs e)
        {
            raise_DeviceDisconnected(this, e);
        }

        /// <summary>
        /// Subscribed in ControlSetSTPadLib and removed there again when the library is replaced.
        /// </summary>
        private void STPadLibControl_SensorHotSpotPressed(System.Object sender, SensorHotSpotPressedEventArgs e)
        {
            raise_SensorHotSpotPressed(this, e);
        }

        private void STPadLibControl_SensorTimeoutOccured(System.Object sender, SensorTimeoutOccuredEventArgs e)
        {
            raise_SensorTimeoutOccured(this, e);
        }

        private void STPadLibControl_DisplayScrollPosChanged(System.Object sender, DisplayScrollPosChangedEventArgs e)
        {
            raise_DisplayScrollPosChanged(this, e);
        }

        private void STPadLibControl_SignatureDataReceived(System.Object sender, SignatureDataReceivedEventArgs e)
        {
            raise_SignatureDataReceived(this, e);
        }

        private unsafe void STPadLibControl_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button changes the cursor; other buttons go straight to the KeepAlive.
            if ((e.Button == MouseButtons.Left))
            {
                try
                {
                    // If the native object is gone, GetSTPadCtrl throws before the lock is taken,
                    // so the inner finally never unlocks a lock that was not acquired, and the
                    // outer catch resets the cursor to the default.
                    STPADMethodsLock(GetSTPadCtrl());
                    try
                    {
                        CSTPadCtrl.cursor cursorType;

                        // Asks the native control which cursor to show for a press, passing 1 here
                        // where MouseUp passes 4.
                        cursorType = STPADMethodsControlGetCursor(GetSTPadCtrl(), 1);

                        switch (cursorType)
                        {
                            case CSTPadCtrl.cursor.cursorNone:
                                {
                                    this.Cursor = Cursors.Default;
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorOtf:
                                {
                                    this.Cursor = Cursors.Hand;
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorPenEnter:
                                {
                                    // Loads cursor resource 101 from the module that defines this
                                    // control, and builds a new Cursor on each press.
                                    IntPtr hinst = Marshal.GetHINSTANCE(this.GetType().Module);
                                    IntPtr hIcon = (IntPtr)LoadCursorW((HINSTANCE__*)hinst.ToPointer(), 101);
                                    this.Cursor = new Cursor(hIcon);
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorPenDown:
                                {
                                    IntPtr hinst = Marshal.GetHINSTANCE(this.GetType().Module);
                                    // The pen-down case uses cursor resource 102 from the same
                                    // module.
                                    IntPtr hIcon = (IntPtr)LoadCursorW((HINSTANCE__*)hinst.ToPointer(), 102);
                                    this.Cursor = new Cursor(hIcon);
                                    break;
                                }

                            default:
                                {
                                    // Cursor values not listed fall back to the default cursor,
                                    // the same as cursorNone.
                                    this.Cursor = Cursors.Default;
                                    break;
                                }
                        }
                    }
                    finally
                    {
                        // The unlock runs even if loading a cursor throws, so the native lock is
                        // not left held.
                        STPADMethodsUnlock(GetSTPadCtrl());
                    }
                }
                catch (ObjectDisposedException)
                {
                    this.Cursor = Cursors.Default;
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe void STPadLibControl_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Mirrors MouseDown, using 4 as the query argument; the mapping from cursor type to
            // Cursor is identical.
            if ((e.Button == MouseButtons.Left))
            {
                try
                {
                    STPADMethodsLock(GetSTPadCtrl());
                    try
                    {
                        CSTPadCtrl.cursor cursorType;

                        cursorType = STPADMethodsControlGetCursor(GetSTPadCtrl(), 4);

                        switch (cursorType)
                        {
                            case CSTPadCtrl.cursor.cursorNone:
                                {
                                    this.Cursor = Cursors.Default;
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorOtf:
                                {
                                    this.Cursor = Cursors.Hand;
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorPenEnter:
                                {
                                    IntPtr hinst = Marshal.GetHINSTANCE(this.GetType().Module);
                                    IntPtr hIcon = (IntPtr)LoadCursorW((HINSTANCE__*)hinst.ToPointer(), 101);
                                    this.Cursor = new Cursor(hIcon);
                                    break;
                                }

                            case CSTPadCtrl.cursor.cursorPenDown:
                                {
                                    IntPtr hinst = Marshal.GetHINSTANCE(this.GetType().Module);
                                    IntPtr hIcon = (IntPtr)LoadCursorW((HINSTANCE__*)hinst.ToPointer(), 102);
                                    this.Cursor = new Cursor(hIcon);
                                    break;
                                }

                            default:
                                {
                                    this.Cursor = Cursors.Default;
                                    break;
                                }
                        }
                    }
                    finally
                    {
                        STPADMethodsUnlock(GetSTPadCtrl());
                    }
                }
                catch (ObjectDisposedException)
                {
                    // A released native object again ends with the default cursor rather than an
                    // exception escaping the UI event.
                    this.Cursor = Cursors.Default;
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe void STPadLibControl_MouseWheel(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Handles any wheel movement regardless of buttons. The delta, usually a multiple
                // of 120 per notch (one notch toward the user gives -120), is narrowed to short
                // and passed to the native control. A released native object makes this a no-op
                // because the exception is swallowed.
                STPADMethodsLock(GetSTPadCtrl());
                try
                {
                    STPADMethodsControlMouseWheel(GetSTPadCtrl(), (short)e.Delta);
                }
                finally
                {
                    STPADMethodsUnlock(GetSTPadCtrl());
                }
            }
            catch (ObjectDisposedException)
            {
            }
            GC.KeepAlive(this);
        }

        private unsafe void STPadLibControl_VisibleChanged(System.Object sender, System.EventArgs e)
        {
            // Only the change to visible is handled. Reading Handle creates the window handle if
            // needed, and the native control is bound to it and sized to the control's current
            // width and height; becoming hidden changes nothing on the native side.
            if (this.Visible)
            {
                try
                {
                    STPADMethodsLock(GetSTPadCtrl());
                    try
                    {
                        STPADMethodsControlSetWnd(GetSTPadCtrl(), (HWND__*)this.Handle.ToPointer());
                        STPADMethodsControlSetSize(GetSTPadCtrl(), this.Size.Width, this.Size.Height, false);
                    }
                    finally
                    {
                        STPADMethodsUnlock(GetSTPadCtrl());
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            }
            GC.KeepAlive(this);
        }

        private STPadLib GetSTPadLib()
        {
            // Creates the library on first use only, so two controls never share a library unless
            // ControlSetSTPadLib is called with the same instance.
            if (m_STPadLib == null)
            {
                STPadLib stPadLibTmp;

                stPadLibTmp = new STPadLib();
                {
                    if (stPadLibTmp == null)
                    {
                        throw new STPadException(-118);
                    }

                    // copy parameters which have been set in the designer
                    stPadLibTmp.ControlAppName = m_ControlAppName;
                    stPadLibTmp.DeviceLedDefaultFlag = m_DeviceLedDefaultFlag;
                    stPadLibTmp.DisplayScrollSpeed = m_DisplayScrollSpeed;
                    stPadLibTmp.DisplayRotation = m_DisplayRotation;
                    stPadLibTmp.RSASignPasswordLength = m_RSASignPasswordLength;

                    // set new STPadLib object
                    ControlSetSTPadLib(stPadLibTmp);
                    // Set after ControlSetSTPadLib because that call resets the flag to false.
                    // With the two lines swapped, the control would not own the library it just
                    // created, and ControlSetSTPadLib would not dispose it when it is replaced.
                    m_bIsSTPadLibOwner = true;
                }
            }
            return m_STPadLib;
        }

        private unsafe CSTPadCtrl* GetSTPadCtrl()
        {
            CSTPadCtrl* pTmp;
            pTmp = m_pSTPadCtrl;

            // A null pointer means the native object has been released. Throwing
            // ObjectDisposedException lets the UI handlers catch one known type and lets the
            // ControlBackColor getter return white.
            if (pTmp == null)
            {
                throw new ObjectDisposedException("STPadLibControl");
            }

            return pTmp;
        }

        /// <summary>
        /// Static entry point for native notifications. The control is recovered from pCustomPar,
        /// which must be an IntPtr from GCHandle.ToIntPtr for a handle whose target is an
        /// STPadLibControl. Only event 5 is acted on, and every other event, together with pData
        /// and nDataSize, is ignored.
        /// </summary>
        private static void Callback(int nEvent, IntPtr pData, int nDataSize, IntPtr pCustomPar)
        {
            if (nEvent == 5)
            {
                GCHandle gchThis;
                STPadLibControl control;

                gchThis = GCHandle.FromIntPtr(pCustomPar);
                // The handle's target is cast back to the control so that GetSTPadLib can create
                // the library if it does not exist yet.
                control = (STPadLibControl)gchThis.Target;

                // ensure that the STPadLib object gets created
                control.GetSTPadLib();
            }
        }

        /// <summary>
        /// Hidden from the designer and the editor while still passing through to the base control.
        /// The same hiding is applied to the inherited scrolling, image, font, colour, input and
        /// tab properties below.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            set
            {
                base.AllowDrop = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Localizable(true)]
        public override bool AutoScroll
        {
            get
            {
                return base.AutoScroll;
            }
            set
            {
                base.AutoScroll = value;
            }
        }

        /// <summary>
        /// Declared with new rather than override, so code holding the control as a
        /// ScrollableControl or Control reference still reaches the base property and its
        /// attributes; the same applies to the other new members below.
        /// </summary>
        [Localizable(true), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public new Size AutoScrollMargin
        {
            get
            {
                return base.AutoScrollMargin;
            }
            set
            {
                base.AutoScrollMargin = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Localizable(true)]
        public new Size AutoScrollMinSize
        {
            get
            {
                return base.AutoScrollMinSize;
            }
            set
            {
                base.AutoScrollMinSize = value;
            }
        }

        /// <summary>
        /// Routed to ControlBackColor, so the colour lives in the native object rather than in the
        /// base control. It reads as white once the native object has been released.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return ControlBackColor;
            }
            set
            {
                ControlBackColor = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Localizable(true)]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            set
            {
                base.BackgroundImage = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Localizable(true), Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                base.BackgroundImageLayout = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return base.ContextMenuStrip;
            }
            set
            {
                base.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Passes through to the base Font. Text on the pad uses DisplaySetFont instead, so this
        /// value does not affect pad output.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Localizable(true)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Localizable(true), Browsable(false)]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
            set
            {
                base.ImeMode = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Localizable(true), Browsable(false)]
        public new Padding Padding
        {
            get
            {
                return base.Padding;
            }
            set
            {
                base.Padding = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Localizable(true)]
        public override RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
            set
            {
                base.RightToLeft = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Localizable(true), Browsable(false)]
        public new int TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                base.TabIndex = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        /// <summary>
        /// Sets font-based autoscaling and subscribes the size, visibility, paint, mouse-button,
        /// mouse-move and wheel handlers. The native object is bound to the window only from the
        /// VisibleChanged handler subscribed here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "STPadLibControl";
            this.SizeChanged += new System.EventHandler(this.STPadLibControl_SizeChanged);
            this.VisibleChanged += new System.EventHandler(this.STPadLibControl_VisibleChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.STPadLibControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.STPadLibControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.STPadLibControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.STPadLibControl_MouseUp);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.STPadLibControl_MouseWheel);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets corrupted-state exceptions raised by native
        /// code during release still run the finally blocks in this method on .NET Framework, so
        /// the base class is disposed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // An explicit Dispose (disposing true) calls ReleaseManagedResources, and the
            // finalizer path (false) calls ReleaseNativeResources. In both cases base.Dispose runs
            // in a finally block, so it is reached even when the release throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.ReleaseNativeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
    #pragma warning restore 223
}
