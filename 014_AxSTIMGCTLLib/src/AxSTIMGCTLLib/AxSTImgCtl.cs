/*
 * Wraps a COM ActiveX control in a Windows Forms AxHost so .NET code can host it, read and write
 * its properties, call its methods and receive its events. AxHost drives the life cycle. After the
 * native control is created it calls AttachInterfaces, which stores the typed interface in ocx.
 * When events are wired it calls CreateSink, which builds an event multicaster and connects it to
 * the control's event interface, and DetachSink later disconnects it. Every property and method
 * first checks ocx and throws InvalidActiveXStateException while it is null, then forwards the
 * call unchanged. Subscribers are reached through the internal Raise methods, and the small
 * classes at the end carry each event's data.
 */
namespace AxSTIMGCTLLib {
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// DesignTimeVisible lets the control show in the designer toolbox, and DefaultEvent makes
    /// MarkEnd the event the designer wires on double-click. The CLSID in the Clsid attribute and
    /// the one passed to the base constructor name the same COM class and must stay identical.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(true)]
[AxHost.ClsidAttribute("{88946473-7651-4b24-a003-009f749b76b2}")]
[System.ComponentModel.DefaultEvent("MarkEnd")]
public class AxSTImgCtl : AxHost {
        /// <summary>
        /// Typed interface to the live control. It is null until AttachInterfaces succeeds, and
        /// each wrapper member below tests it before forwarding anything.
        /// </summary>
        private STIMGCTLLib._DSTImgCtl ocx;
        /// <summary>
        /// Sink created in CreateSink with a reference back to this host. It is the object handed
        /// to the COM connection point for _DSTImgCtlEvents.
        /// </summary>
        private AxSTIMGCTLLib.AxSTImgCtlEventMulticaster eventMulticaster;
        /// <summary>
        /// Handle for the connection made in CreateSink. DetachSink uses it to undo that
        /// connection.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Hands the CLSID string to AxHost, which creates the COM control from it later, when the
        /// control is actually needed. Until then ocx stays null and every member throws.
        /// </summary>
        public AxSTImgCtl() : 
                base("88946473-7651-4b24-a003-009f749b76b2") {
        }

        /// <summary>
        /// Hidden keeps the designer from writing this property into generated code, so a value set
        /// here is not persisted and must be assigned at run time against the live control. -504 is
        /// the stock border-style dispatch id.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(-504)]
    public virtual short BorderStyle {
            get {
                // Before the control exists there is nothing to forward to. The getter throws,
                // naming the property and PropertyGet, instead of dereferencing null.
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "BorderStyle", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Reads through the COM interface on each access. The wrapper keeps no cached
                // copy, so the value always reflects the control's current state.
                return this.ocx.BorderStyle;
            }
            set {
                // Same guard as the getter, but reporting PropertySet so the exception says which
                // direction of access failed.
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "BorderStyle", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // No range checking is done here. The short is passed to the control exactly as
                // given.
                this.ocx.BorderStyle = value;
            }
        }
        
        /// <summary>
        /// Follows the same forward-and-guard pattern as BorderStyle. Dispatch ids 1 through 9 on
        /// this and the following properties identify each member in the control's dispatch
        /// interface.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(1)]
    public virtual short DocumentType {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "DocumentType", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DocumentType;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "DocumentType", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.DocumentType = value;
            }
        }

        /// <summary>
        /// Has a setter as well as a getter. Writes are forwarded without being compared to any
        /// loaded document.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(2)]
    public virtual int PageCount {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PageCount", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PageCount;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PageCount", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PageCount = value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(3)]
    public virtual int ImageDisplayed {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "ImageDisplayed", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ImageDisplayed;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "ImageDisplayed", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ImageDisplayed = value;
            }
        }

        /// <summary>
        /// Like the others, hidden from designer serialization. Both accessors forward the int
        /// untouched.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(4)]
    public virtual int PDFTotalFormularFields {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PDFTotalFormularFields", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PDFTotalFormularFields;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PDFTotalFormularFields", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PDFTotalFormularFields = value;
            }
        }
        
        /// <summary>
        /// Reserved2, Reserved3 and Reserved4 use the identical pattern with dispatch ids 5, 6 and
        /// 7.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(5)]
    public virtual int Reserved2 {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved2", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Reserved2;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved2", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Reserved2 = value;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(6)]
    public virtual int Reserved3 {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved3", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Reserved3;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved3", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Reserved3 = value;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(7)]
    public virtual int Reserved4 {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved4", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Reserved4;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Reserved4", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Reserved4 = value;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(8)]
    public virtual int PDFFormularMode {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PDFFormularMode", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PDFFormularMode;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "PDFFormularMode", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PDFFormularMode = value;
            }
        }
        
        /// <summary>
        /// Read or assigned through the same guard. Assignment forwards the int unchanged, with no
        /// bounds check against PageCount in this wrapper.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [DispId(9)]
    public virtual int Page {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Page", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Page;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException(
                        "Page", 
                        System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Page = value;
            }
        }

        /// <summary>
        /// Field-like events for subscribers. They are fired only by the matching internal Raise
        /// methods further down, not by AxHost itself.
        /// </summary>
        public event _DSTImgCtlEvents_MarkEndEventHandler MarkEnd;
        
        public event _DSTImgCtlEvents_UpdatePageEventHandler UpdatePage;
        
        public event _DSTImgCtlEvents_MarkChangeEventHandler MarkChange;

        public event _DSTImgCtlEvents_FormFieldClickedEventHandler FormFieldClicked;
        
        public event _DSTImgCtlEvents_FormFieldTouchedEventHandler FormFieldTouched;
        
        /// <summary>
        /// Passes the file name straight to the control and returns its int result untouched. The
        /// wrapper neither checks the path nor interprets the result.
        /// </summary>
        public virtual int LoadDocument(string strFilename) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "LoadDocument", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Any COM error raised by the call propagates to the caller as an exception. Nothing
            // here catches it.
            int result = this.ocx.LoadDocument(strFilename);
            return result;
        }
        
        /// <summary>
        /// The flag is an int, as in the COM signature, not a bool, and it is passed through as
        /// given.
        /// </summary>
        public virtual void ShowToolbar(int bShow) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "ShowToolbar", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ShowToolbar(bShow);
        }
        
        /// <summary>
        /// Both ClearDisplay and ClearSelection take no arguments and return nothing. Only the ocx
        /// guard runs before the call.
        /// </summary>
        public virtual void ClearDisplay() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "ClearDisplay", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearDisplay();
        }
        
        /// <summary>
        /// The short algorithm number reaches the control unvalidated.
        /// </summary>
        public virtual void SetScaleAlgorithm(short nAlgo) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetScaleAlgorithm", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetScaleAlgorithm(nAlgo);
        }
        
        public virtual void ClearSelection() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "ClearSelection", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearSelection();
        }
        
        /// <summary>
        /// All six ints go to the control in the order received: the page, then x1, y1, x2, y2,
        /// then the options. The int result is returned without interpretation.
        /// </summary>
        public virtual int SetSelection(
                    int nPage, 
                    int x1, 
                    int y1, 
                    int x2, 
                    int y2, 
                    int nOptions) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetSelection", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetSelection(nPage, x1, y1, x2, y2, nOptions);
            return result;
        }
        
        public virtual void AllowMouseSelection(int bAllow) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "AllowMouseSelection", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AllowMouseSelection(bAllow);
        }
        
        /// <summary>
        /// The short format code is forwarded unchanged. Its accepted values are whatever the
        /// control accepts.
        /// </summary>
        public virtual void FitTo(short nFormat) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "FitTo", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.FitTo(nFormat);
        }
        
        /// <summary>
        /// Returns the string the control reports, with no conversion or null handling here.
        /// </summary>
        public virtual string GetFilename() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "GetFilename", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string result = this.ocx.GetFilename();
            return result;
        }
        
        /// <summary>
        /// Takes no arguments. Control returns to the caller only when the COM call itself returns.
        /// </summary>
        public virtual void PrintWithDialog() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "PrintWithDialog", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintWithDialog();
        }
        
        /// <summary>
        /// Start and end page are shorts, so pages above 32767 cannot be requested through this
        /// call. The printer name is forwarded as a string unchanged.
        /// </summary>
        public virtual int PrintDirect(short nStartPage, short nEndPage, string strPrintername) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "PrintDirect", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.PrintDirect(nStartPage, nEndPage, strPrintername);
            return result;
        }
        
        /// <summary>
        /// Forwards the key string and returns the control's int result. The key is not kept
        /// anywhere in this wrapper.
        /// </summary>
        public virtual int SetLicenseKey(string bstrLicenseKey) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetLicenseKey", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetLicenseKey(bstrLicenseKey);
            return result;
        }
        
        /// <summary>
        /// Takes an int flag and returns an int, both passed straight through.
        /// </summary>
        public virtual int PrintPDFWithAcrobat(int bEnable) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "PrintPDFWithAcrobat", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.PrintPDFWithAcrobat(bEnable);
            return result;
        }
        
        /// <summary>
        /// Same int-flag convention as AllowMouseSelection. Nothing is returned.
        /// </summary>
        public virtual void AllowMultiSelection(int bAllow) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "AllowMultiSelection", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AllowMultiSelection(bAllow);
        }

        /// <summary>
        /// Unlike most methods here this one returns bool, matching the typed interface signature
        /// it forwards to.
        /// </summary>
        public virtual bool SetRenderInternal(int bEnable) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetRenderInternal", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool result = this.ocx.SetRenderInternal(bEnable);
            return result;
        }

        public virtual int EnablePDFFormularMode(int bEnable) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "EnablePDFFormularMode", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.EnablePDFFormularMode(bEnable);
            return result;
        }
        
        /// <summary>
        /// CanZoomIn, CanZoomOut, ZoomIn and ZoomOut all return the control's bool unchanged after
        /// the usual ocx guard.
        /// </summary>
        public virtual bool CanZoomIn() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "CanZoomIn", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool result = this.ocx.CanZoomIn();
            return result;
        }
        
        public virtual bool CanZoomOut() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "CanZoomOut", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool result = this.ocx.CanZoomOut();
            return result;
        }
        
        public virtual bool ZoomIn() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "ZoomIn", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool result = this.ocx.ZoomIn();
            return result;
        }
        
        public virtual bool ZoomOut() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "ZoomOut", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool result = this.ocx.ZoomOut();
            return result;
        }

        /// <summary>
        /// Declared as object, so interop marshals the argument as a VARIANT. The wrapper does not
        /// inspect it.
        /// </summary>
        public virtual int LoadDocument2(object varBinaryArray) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "LoadDocument2", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.LoadDocument2(varBinaryArray);
            return result;
        }
        
        /// <summary>
        /// The result arrives as object from the VARIANT the control returns. Callers must cast or
        /// unpack it themselves.
        /// </summary>
        public virtual object SaveDocument() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SaveDocument", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object result = this.ocx.SaveDocument();
            return result;
        }
        
        /// <summary>
        /// GetEmptyMandatoryField and GetEmptyOptionalField each forward one int argument and
        /// return the control's int.
        /// </summary>
        public virtual int GetEmptyMandatoryField(int lReserved) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "GetEmptyMandatoryField", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.GetEmptyMandatoryField(lReserved);
            return result;
        }
        
        /// <summary>
        /// The copy count is a short and is forwarded without a lower or upper bound check.
        /// </summary>
        public virtual int SetPrinterCopyCount(short nCopyCount) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetPrinterCopyCount", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetPrinterCopyCount(nCopyCount);
            return result;
        }
        
        /// <summary>
        /// Returns an int rather than a bool, so callers should compare against the control's own
        /// convention.
        /// </summary>
        public virtual int IsModified() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "IsModified", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.IsModified();
            return result;
        }
        
        /// <summary>
        /// The short mode is passed through. The int result is returned as is.
        /// </summary>
        public virtual int SetHighlightFields(short nMode) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetHighlightFields", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetHighlightFields(nMode);
            return result;
        }
        
        /// <summary>
        /// The four ref arguments are passed by reference into the COM call, so values the control
        /// writes into them are visible to the caller after return, alongside the int result.
        /// </summary>
        public virtual int GetSelectionScreenPos(
                    ref int plXPos1, 
                    ref int plYPos1, 
                    ref int plXPos2, 
                    ref int plYPos2) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "GetSelectionScreenPos", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.GetSelectionScreenPos(
                ref plXPos1, 
                ref plYPos1, 
                ref plXPos2,
                ref plYPos2);
            return result;
        }
        
        /// <summary>
        /// The paper bin id is an int forwarded unchanged.
        /// </summary>
        public virtual int SetPrinterPaperBin(int nPaperBinID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetPrinterPaperBin", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetPrinterPaperBin(nPaperBinID);
            return result;
        }
        
        /// <summary>
        /// Both short arguments are forwarded unchanged, and the object result is returned as the
        /// interop layer produced it.
        /// </summary>
        public virtual object SaveCurrentPDFPageAsImage(short reserved1, short reserved2) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SaveCurrentPDFPageAsImage", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object result = this.ocx.SaveCurrentPDFPageAsImage(reserved1, reserved2);
            return result;
        }

        /// <summary>
        /// Index and second argument go to the control in that order, and its int result comes back
        /// untouched.
        /// </summary>
        public virtual int SelectFormfield(int nIndex, int nReserved) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SelectFormfield", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SelectFormfield(nIndex, nReserved);
            return result;
        }

        /// <summary>
        /// Both int options are forwarded in order, page scaling first.
        /// </summary>
        public virtual int SetPrintOptions(int lPageScaling, int lAutoRotateCenter) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetPrintOptions", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetPrintOptions(lPageScaling, lAutoRotateCenter);
            return result;
        }

        /// <summary>
        /// The mapping itself happens in the control. This wrapper only forwards the index and
        /// returns its answer.
        /// </summary>
        public virtual int MapFieldIndex2PDFIndex(int nIndex) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "MapFieldIndex2PDFIndex", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.MapFieldIndex2PDFIndex(nIndex);
            return result;
        }

        /// <summary>
        /// Forwards the printer name string and returns the control's int result.
        /// </summary>
        public virtual int SetPrinterName(string strPrintername) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "SetPrinterName", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.SetPrinterName(strPrintername);
            return result;
        }
        
        public virtual int GetEmptyOptionalField(int lReserved) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException(
                    "GetEmptyOptionalField", 
                    System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.GetEmptyOptionalField(lReserved);
            return result;
        }

        /// <summary>
        /// AxHost calls this to hook up events. It builds the sink with a reference to this host,
        /// then ConnectionPointCookie locates the connection point for _DSTImgCtlEvents on ocx,
        /// advises the sink and is kept for DetachSink.
        /// </summary>
        protected override void CreateSink() {
            // Any exception here, such as a missing connection point, is swallowed. The control
            // keeps working, but no events are delivered through the sink.
            try {
                this.eventMulticaster = new AxSTImgCtlEventMulticaster(this);
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(STIMGCTLLib._DSTImgCtlEvents));
            }
			catch (System.Exception) {
            }
        }
        
        /// <summary>
        /// Disconnects the sink through the cookie saved by CreateSink.
        /// </summary>
        protected override void DetachSink() {
            // Exceptions during the disconnect are caught and ignored, so teardown of the host
            // continues regardless.
            try {
                this.cookie.Disconnect();
            }
			catch (System.Exception) {
            }
        }
        
        /// <summary>
        /// AxHost calls this once the native control exists. GetOcx returns the underlying COM
        /// object, and the cast exposes the typed interface the wrapper members use.
        /// </summary>
        protected override void AttachInterfaces() {
            // If the cast throws, the exception is dropped and ocx stays null. Every property and
            // method then throws InvalidActiveXStateException.
            try {
                this.ocx = ((STIMGCTLLib._DSTImgCtl)(this.GetOcx()));
            }
			catch (System.Exception) {
            }
        }
        /// <summary>
        /// Invokes MarkEnd with the sender and argument object exactly as passed in. With no
        /// subscriber the null check turns the call into a no-op. Being internal, it can be called
        /// only from this assembly.
        /// </summary>
        internal void RaiseOnMarkEnd(object sender, _DSTImgCtlEvents_MarkEndEvent e)
        {
            if (MarkEnd != null)
            {
                MarkEnd(sender, e);
            }
        }
        /// <summary>
        /// Same pattern for UpdatePage. It does nothing when no handler is attached.
        /// </summary>
        internal void RaiseOnUpdatePage(object sender, _DSTImgCtlEvents_UpdatePageEvent e)
        {
            if (UpdatePage != null)
            {
                UpdatePage(sender, e);
            }
        }

        /// <summary>
        /// Same pattern for MarkChange, passing the argument object through unchanged.
        /// </summary>
        internal void RaiseOnMarkChange(object sender, _DSTImgCtlEvents_MarkChangeEvent e)
        {
            if (MarkChange != null)
            {
                MarkChange(sender, e);
            }
        }

        /// <summary>
        /// Same pattern for FormFieldClicked.
        /// </summary>
        internal void RaiseOnFormFieldClicked(object sender, _DSTImgCtlEvents_FormFieldClickedEvent e)
        {
            if (FormFieldClicked != null)
            {
                FormFieldClicked(sender, e);
            }
        }
        /// <summary>
        /// Same pattern for FormFieldTouched, the last of the five events.
        /// </summary>
        internal void RaiseOnFormFieldTouched(object sender, _DSTImgCtlEvents_FormFieldTouchedEvent e)
        {
            if (FormFieldTouched != null)
            {
                FormFieldTouched(sender, e);
            }
        }
    }
    /// <summary>
    /// Argument holder for MarkEnd. The four public ints are set by the constructor and can be read
    /// or overwritten by handlers.
    /// </summary>
    public class _DSTImgCtlEvents_MarkEndEvent {
        public int xPos1;
        public int yPos1;
        public int xPos2;
        public int yPos2;

        public _DSTImgCtlEvents_MarkEndEvent(int xPos1, int yPos1, int xPos2, int yPos2) {
            this.xPos1 = xPos1;
            this.yPos1 = yPos1;
            this.xPos2 = xPos2;
            this.yPos2 = yPos2;
        }
    }

    /// <summary>
    /// Carries a single short page value for UpdatePage.
    /// </summary>
    public class _DSTImgCtlEvents_UpdatePageEvent {
        public short nPage;

        public _DSTImgCtlEvents_UpdatePageEvent(short nPage) {
            this.nPage = nPage;
        }
    }

    /// <summary>
    /// Like the MarkEnd arguments plus a leading short nPos. The constructor stores all five in the
    /// order given.
    /// </summary>
    public class _DSTImgCtlEvents_MarkChangeEvent {
        public short nPos;
        public int xPos1;
        public int yPos1;
        public int xPos2;
        public int yPos2;

        public _DSTImgCtlEvents_MarkChangeEvent(short nPos, int xPos1, int yPos1, int xPos2, int yPos2) {
            this.nPos = nPos;
            this.xPos1 = xPos1;
            this.yPos1 = yPos1;
            this.xPos2 = xPos2;
            this.yPos2 = yPos2;
        }
    }
    /// <summary>
    /// Three ints stored in constructor order: nType, nIndex, nSubIndex.
    /// </summary>
    public class _DSTImgCtlEvents_FormFieldClickedEvent {
        public int nType;
        public int nIndex;
        public int nSubIndex;

        public _DSTImgCtlEvents_FormFieldClickedEvent(int nType, int nIndex, int nSubIndex)
        {
            this.nType = nType;
            this.nIndex = nIndex;
            this.nSubIndex = nSubIndex;
        }
    }

    /// <summary>
    /// Same shape as the FormFieldClicked arguments but a separate type, so the two events'
    /// argument objects are not interchangeable.
    /// </summary>
    public class _DSTImgCtlEvents_FormFieldTouchedEvent
    {
        public int nType;
        public int nIndex;
        public int nSubIndex;

        public _DSTImgCtlEvents_FormFieldTouchedEvent(int nType, int nIndex, int nSubIndex)
        {
            this.nType = nType;
            this.nIndex = nIndex;
            this.nSubIndex = nSubIndex;
        }
    }
}
