using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// Decompiler residue of the native host (C++/CLI marshalling and CRT helpers), used only by file2.cs: out of the build.
#if NATIVE_HOST_RESIDUE
namespace msclr.interop
{
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    internal class context_node_char : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        protected virtual unsafe void Dispose(bool A_0)
        {
            if (A_0)
            {
                ManagedExports.xp((void*)_ptr);
            }
            else
            {
                Helper();
            }
        }

        private unsafe void Helper()
        {
            ManagedExports.xp((void*)_ptr);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    internal class context_node_wchar : context_node_base, IDisposable
    {
        private nint _ip;

        public unsafe context_node_wchar(char** _to_object, string _from_object)
        {
            nint ptr = Marshal.StringToHGlobalUni(_from_object);
            _ip = ptr;
            *_to_object = (char*)((IntPtr)_ip).ToPointer();
        }

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                clean_up();
            }
            else
            {
                clean_up();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void clean_up()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }
    }
}

namespace msclr
{
    internal struct _detail_class
    {
        public static string _safe_true = _detail_class.dummy_struct.dummy_string;
        public static string _safe_false = null;

        public struct dummy_struct
        {
            public static readonly string dummy_string = "";
        }
    }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct exception_ptr
    {
        [SpecialName]
        public static unsafe void _CXX_Copy(exception_ptr* _Dest, exception_ptr* _Src)
        {
            ManagedExports.__ExceptionPtrCopy((void*)_Dest, (void*)_Src);
        }

        [SpecialName]
        public static unsafe void _CXX_Destructor(exception_ptr* _This)
        {
            ManagedExports.__ExceptionPtrDestroy((void*)_This);
        }
    }
}
#endif

namespace lorvoRa
{
    internal class OneProcessAtATimeCtrlService : IDisposable
    {
        private lorvoRa.wellatra.OneProcessAtATime pCtrl;
        public OneProcessAtATimeCtrlService()
        {
            pCtrl = new lorvoRa.wellatra.OneProcessAtATime();
        }

        public bool Lock()
        {
            if (pCtrl != null)
                return pCtrl.Lock();
            return false;
        }

        public void Release()
        {
            if (pCtrl != null)
                pCtrl.Release();
        }

        private void ReleaseEvent()
        {
            IDisposable disposable = (object)pCtrl as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            pCtrl = null;
        }

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                ReleaseEvent();
            }
            else
            {
                ReleaseEvent();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    internal class EposEftService : IDisposable
    {
        private global::wellatra.EposCtrlClientPipe m_pClientPipe;
        private System.Threading.Thread m_pThreadPipe;

        public EposEftService()
        {
            m_pClientPipe = null;
            m_pThreadPipe = null;
            lorvoRa.wellatra.Environment.EventLog.Information("Enter 0 EposEftService");
            try
            {
                m_pClientPipe = new global::wellatra.EposCtrlClientPipe();
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 1 EposEftService");
                ConnectPipe();
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 2 EposEftService");
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 3 EposEftService");
            }
            catch (Exception exception)
            {
                lorvoRa.wellatra.Environment.EventLog.Information(exception.Message);
            }
            lorvoRa.wellatra.Environment.EventLog.Information("Leave 0 EposEftService");
        }

        private void ReleaseClientPipe()
        {
            if (m_pClientPipe != null)
                m_pClientPipe.Close();
            IDisposable disposable = (object)m_pClientPipe as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            m_pClientPipe = null;
        }

        public int Open(int Tid, int CashierId)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagEft EftInfo = new global::wellatra.tagEft();
            EftInfo.Cmd = global::wellatra.EftCmd.Open;
            EftInfo.Tid = Tid;
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Eft, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public unsafe int Debit(int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            global::wellatra.tagEft EftInfo = new global::wellatra.tagEft();
            EftInfo.Cmd = global::wellatra.EftCmd.Debit;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 0;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Eft, Serializer);
            }
            catch (Exception)
            {
                return 0;
            }
            return IsCommited(RefNo);
        }

        public unsafe int Credit(int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            global::wellatra.tagEft EftInfo = new global::wellatra.tagEft();
            EftInfo.Cmd = global::wellatra.EftCmd.Credit;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 0;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Eft, Serializer);
            }
            catch (Exception)
            {
                return 0;
            }
            return IsCommited(RefNo);
        }

        public unsafe int Void(int Tid, int Amount, sbyte* Currency, int CashierId, sbyte* RefNo)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagEft EftInfo = new global::wellatra.tagEft();
            EftInfo.Cmd = global::wellatra.EftCmd.Void;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            EftInfo.RefNo = ManagedExports.jt(RefNo);
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Eft, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public int Balance(int Tid, int CashierId)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagEft EftInfo = new global::wellatra.tagEft();
            EftInfo.Cmd = global::wellatra.EftCmd.Balance;
            EftInfo.Tid = Tid;
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Eft, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public int Interrupt()
        {
            if (m_pClientPipe == null)
                return 0x7FFFFFFF;
            if (m_pClientPipe.Interrupt() == false)
                return 0x7FFFFFFF;
            int nState = IsCommited();
            return nState;
        }

        private bool IsOK()
        {
            if (m_pClientPipe == null)
                return false;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return false;
            if (Device != global::wellatra.DeviceContext.Ctrl)
                return false;
            string Content = System.Text.Encoding.UTF8.GetString(bytes);
            bool bRet = Content == "+OK";
            return bRet;
        }

        private int IsCommited()
        {
            if (m_pClientPipe == null)
                return 0;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return 0;
            if (Device != global::wellatra.DeviceContext.Ctrl)
                return 0;
            string Content = System.Text.Encoding.UTF8.GetString(bytes);
            string nSize = Content.Substring(0, Math.Min(3, Content.Length));
            if (nSize == "+EX")
                return 0;
            if (nSize == "+RT")
                return 1;
            if (nSize == "+IG")
                return 2;
            return 0;
        }

        private unsafe int IsCommited(tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return 0;
            if (Device == global::wellatra.DeviceContext.Ctrl)
            {
                string Content = System.Text.Encoding.UTF8.GetString(bytes);
                if (Content.StartsWith("+OK"))
                    return 1;
                if (Content.StartsWith("+ID"))
                {
                    if (RefNo != null)
                    {
                        string Content2 = Content.Substring(3, Content.Length - 3);
                        if (Content2.Length <= 0x1D)
                        {
                            for (int i = 0; i < Content2.Length; ++i)
                                ((sbyte*)RefNo)[i] = (sbyte)Content2[i];
                            return Content2.Length;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                if (Content.StartsWith("-NO"))
                    return 0;
                return 0;
            }
            if (Device == global::wellatra.DeviceContext.Tag)
            {
                global::wellatra.tagAck TagAck = m_pClientPipe.Deserialize(bytes);
                if (RefNo != null)
                {
                    if (TagAck.Brand.Length <= 0x1D)
                    {
                        for (int i = 0; i < TagAck.Brand.Length; ++i)
                            ((sbyte*)RefNo)[0x1E + i] = (sbyte)TagAck.Brand[i];
                    }
                    if (TagAck.RefNo.Length <= 0x1D)
                    {
                        for (int i = 0; i < TagAck.RefNo.Length; ++i)
                            ((sbyte*)RefNo)[i] = (sbyte)TagAck.RefNo[i];
                        return TagAck.RefNo.Length;
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
            return 0;
        }

        private void ConnectPipe()
        {
            byte[] bytes = null;

            if (m_pClientPipe == null)
                return;
            m_pClientPipe.Connect();
            bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes != null && bytes.Length != 0)
            {
                if (Device == global::wellatra.DeviceContext.Ctrl)
                {
                    string Content = System.Text.Encoding.UTF8.GetString(bytes);
                    int temp = (Content == "+OK" ? 1 : 0);
                }
            }
        }

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                ReleaseClientPipe();
            }
            else
            {
                ReleaseClientPipe();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    internal class EposAtmService : IDisposable
    {
        private global::wellatra.EposCtrlClientPipe m_pClientPipe;
        private System.Threading.Thread m_pThreadPipe;

        public EposAtmService()
        {
            m_pClientPipe = null;
            m_pThreadPipe = null;
            lorvoRa.wellatra.Environment.EventLog.Information("Enter 0 EposAtmService");
            try
            {
                m_pClientPipe = new global::wellatra.EposCtrlClientPipe();
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 1 EposAtmService");
                ConnectPipe();
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 2 EposAtmService");
                lorvoRa.wellatra.Environment.EventLog.Information("Enter 3 EposAtmService");
            }
            catch (Exception exception)
            {
                lorvoRa.wellatra.Environment.EventLog.Information(exception.Message);
            }
            lorvoRa.wellatra.Environment.EventLog.Information("Leave 0 EposAtmService");
        }

        private void ReleaseClientPipe()
        {
            if (m_pClientPipe != null)
                m_pClientPipe.Close();
            IDisposable disposable = (object)m_pClientPipe as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            m_pClientPipe = null;
        }

        public int Open(int Tid, int CashierId)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagAtm EftInfo = new global::wellatra.tagAtm();
            EftInfo.Cmd = global::wellatra.AtmCmd.Open;
            EftInfo.Tid = Tid;
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Atm, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public unsafe int Debit(int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            global::wellatra.tagAtm EftInfo = new global::wellatra.tagAtm();
            EftInfo.Cmd = global::wellatra.AtmCmd.Debit;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 0;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Atm, Serializer);
            }
            catch (Exception)
            {
                return 0;
            }
            return IsCommited(RefNo);
        }

        public unsafe int Credit(int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            global::wellatra.tagAtm EftInfo = new global::wellatra.tagAtm();
            EftInfo.Cmd = global::wellatra.AtmCmd.Credit;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 0;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Atm, Serializer);
            }
            catch (Exception)
            {
                return 0;
            }
            return IsCommited(RefNo);
        }

        public unsafe int Void(int Tid, int Amount, sbyte* Currency, int CashierId, sbyte* RefNo)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagAtm EftInfo = new global::wellatra.tagAtm();
            EftInfo.Cmd = global::wellatra.AtmCmd.Void;
            EftInfo.Tid = Tid;
            EftInfo.Amount = Amount;
            EftInfo.Currency = ManagedExports.jt(Currency);
            EftInfo.CashierId = CashierId;
            EftInfo.RefNo = ManagedExports.jt(RefNo);
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Atm, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public int Balance(int Tid, int CashierId)
        {
            if (m_pClientPipe == null)
                return 1;
            global::wellatra.tagAtm EftInfo = new global::wellatra.tagAtm();
            EftInfo.Cmd = global::wellatra.AtmCmd.Balance;
            EftInfo.Tid = Tid;
            EftInfo.CashierId = CashierId;
            IFormatter formatter = new BinaryFormatter();
            MemoryStream Serializer = new MemoryStream();
            try
            {
                formatter.Serialize(Serializer, EftInfo);
            }
            catch
            {
                return 1;
            }
            try
            {
                m_pClientPipe.SendData(global::wellatra.DeviceContext.Atm, Serializer);
            }
            catch (Exception)
            {
                return 1;
            }
            if (IsOK() == true)
                return 0;
            return 1;
        }

        public int Interrupt()
        {
            if (m_pClientPipe == null)
                return 0x7FFFFFFF;
            if (m_pClientPipe.Interrupt() == false)
                return 0x7FFFFFFF;
            int nState = IsCommited();
            return nState;
        }

        private bool IsOK()
        {
            if (m_pClientPipe == null)
                return false;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return false;
            if (Device != global::wellatra.DeviceContext.Ctrl)
                return false;
            string Content = System.Text.Encoding.UTF8.GetString(bytes);
            bool bRet = Content == "+OK";
            return bRet;
        }

        private int IsCommited()
        {
            if (m_pClientPipe == null)
                return 0;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return 0;
            if (Device != global::wellatra.DeviceContext.Ctrl)
                return 0;
            string Content = System.Text.Encoding.UTF8.GetString(bytes);
            string nSize = Content.Substring(0, Math.Min(3, Content.Length));
            if (nSize == "+EX")
                return 0;
            if (nSize == "+RT")
                return 1;
            if (nSize == "+IG")
                return 2;
            return 0;
        }

        private unsafe int IsCommited(tagEposRefNo* RefNo)
        {
            if (m_pClientPipe == null)
                return 0;
            byte[] bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes == null || bytes.Length == 0)
                return 0;
            if (Device == global::wellatra.DeviceContext.Ctrl)
            {
                string Content = System.Text.Encoding.UTF8.GetString(bytes);
                if (Content.StartsWith("+OK"))
                    return 1;
                if (Content.StartsWith("+ID"))
                {
                    if (RefNo != null)
                    {
                        string Content2 = Content.Substring(3, Content.Length - 3);
                        if (Content2.Length <= 0x1D)
                        {
                            for (int i = 0; i < Content2.Length; ++i)
                                ((sbyte*)RefNo)[i] = (sbyte)Content2[i];
                            return Content2.Length;
                        }
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                if (Content.StartsWith("-NO"))
                    return 0;
                return 0;
            }
            if (Device == global::wellatra.DeviceContext.Tag)
            {
                global::wellatra.tagAck TagAck = m_pClientPipe.Deserialize(bytes);
                if (RefNo != null)
                {
                    if (TagAck.Brand.Length <= 0x1D)
                    {
                        for (int i = 0; i < TagAck.Brand.Length; ++i)
                            ((sbyte*)RefNo)[0x1E + i] = (sbyte)TagAck.Brand[i];
                    }
                    if (TagAck.RefNo.Length <= 0x1D)
                    {
                        for (int i = 0; i < TagAck.RefNo.Length; ++i)
                            ((sbyte*)RefNo)[i] = (sbyte)TagAck.RefNo[i];
                        return TagAck.RefNo.Length;
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
            return 0;
        }

        private void ConnectPipe()
        {
            byte[] bytes = null;
            if (m_pClientPipe == null)
                return ;
            m_pClientPipe.Connect();
            bytes = null;
            global::wellatra.DeviceContext Device = m_pClientPipe.ReadData(out bytes);
            if (bytes != null && bytes.Length != 0)
            {
                if (Device == global::wellatra.DeviceContext.Ctrl)
                {
                    string Content = System.Text.Encoding.UTF8.GetString(bytes);
                    int temp = (Content == "+OK" ? 1 : 0);
                }
            }
        }

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                ReleaseClientPipe();
            }
            else
            {
                ReleaseClientPipe();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}

internal class ESR3Service : IDisposable
{
    public IntPtr m_hWnd;

    public unsafe ESR3Service(HWND__* hWnd)
    {
        m_hWnd = (IntPtr)hWnd;
    }

    public void ShowDialog(uint[] A_0)
    {
      lorvoRa.wellatra.IPESR3Dlg iPESR3Dlg = new lorvoRa.wellatra.IPESR3Dlg(this.m_hWnd, A_0);
      iPESR3Dlg.Show();
      IDisposable disposable = (object)iPESR3Dlg as IDisposable;
      if (disposable != null)
          disposable.Dispose();
    }

    protected virtual void Dispose(bool A_0)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
