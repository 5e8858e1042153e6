/*
 * Hosts a COM ActiveX control in Windows Forms through AxHost and forwards its members to the
 * control's ISignDraw interface. AttachInterfaces stores that interface in a field. Every property
 * and method checks the field and throws InvalidActiveXStateException while it is null. The three
 * properties have only setters, so values can be pushed to the control but not read back through
 * this class.
 */
namespace AxSIGNVIEWLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using SIGNVIEWLib;

    [DesignTimeVisible(true)]
    [ClsidAttribute("{d6e501f4-e6f7-4b07-90ca-e18775d86e01}")]
    public class AxSignDraw : AxHost
    {
        /// <summary>
        /// Assigned only in AttachInterfaces, and null until then; every forwarding member depends
        /// on it.
        /// </summary>
        private ISignDraw ocx;

        /// <summary>
        /// The class id passed to AxHost is the same one named in the Clsid attribute, and AxHost
        /// uses it to create the COM object.
        /// </summary>
        public AxSignDraw()
            : base("d6e501f4-e6f7-4b07-90ca-e18775d86e01")
        {
        }

        /// <summary>
        /// These attributes hide the property from the property grid and keep it out of designer
        /// serialization.
        /// </summary>
        [Browsable(false),
        DispId(1),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short PenWidth
        {
            set
            {
                // If the call comes before the interface is attached, the exception reports the
                // member name and that the call was a property set.
                if (this.ocx == null)
                {
                    throw new InvalidActiveXStateException("PenWidth", ActiveXInvokeKind.PropertySet);
                }

                this.ocx.PenWidth = value;
            }
        }

        [Browsable(false),
        DispId(2),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object SignData
        {
            set
            {
                if (this.ocx == null)
                {
                    throw new InvalidActiveXStateException("SignData", ActiveXInvokeKind.PropertySet);
                }

                this.ocx.SignData = value;
            }
        }

        [Browsable(false),
        DispId(3),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string PadData
        {
            set
            {
                if (this.ocx == null)
                {
                    throw new InvalidActiveXStateException("PadData", ActiveXInvokeKind.PropertySet);
                }

                this.ocx.PadData = value;
            }
        }

        public virtual void SetDrawingMode(int lModeVal)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SetDrawingMode", ActiveXInvokeKind.MethodInvoke);
            }

            this.ocx.SetDrawingMode(lModeVal);
        }

        public virtual void Clear()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("Clear", ActiveXInvokeKind.MethodInvoke);
            }

            this.ocx.Clear();
        }

        public virtual void ApiLicenseKey(string strLicenseKey)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ApiLicenseKey", ActiveXInvokeKind.MethodInvoke);
            }

            this.ocx.ApiLicenseKey(strLicenseKey);
        }
        
        /// <summary>
        /// AxHost calls this once the underlying control exists, and the cast of GetOcx to
        /// ISignDraw gives ocx its value.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = (ISignDraw)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }
    }
}
