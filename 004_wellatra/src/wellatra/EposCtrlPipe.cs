using System;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;

namespace wellatra
{
    /// <summary>
    /// Pipe Server
    /// </summary>
    public class EposCtrlServerPipe
    {
        private NamedPipeServerStream m_PipeStream;

        #region Constructor/Deconstructor
        /// <summary>
        /// Constructor
        /// </summary>
        public EposCtrlServerPipe()
        {
            try
            {
                // Only one server instance may exist for this pipe name. Message mode is what lets
                // the readers use IsMessageComplete to find where each message ends.
                m_PipeStream = new NamedPipeServerStream("iproepos", PipeDirection.InOut, 1, PipeTransmissionMode.Message);
            }
            catch (Exception e)
            {
                // log exceptions
                lorvoRa.wellatra.Environment.EventLog.Information("Unable to create a pipe connection: " + e.Message);
                throw;
            }
        }
        #endregion

        #region class member functions

        /// <summary>
        /// Wait for a client to connect.
        /// The server cannot accept any read or write request until a client connect to it.
        /// If invoked, this method will freeze the main thread until a client connection
        /// or an exception is returned.
        /// </summary>
        /// <returns></returns>
        public bool WaitForConnection()
        {
            if (m_PipeStream == null)
            {
                return false;
            }
            // wait
            if (m_PipeStream != null)
            {
                // Blocks until a client connects. Once Disconnect has been called, this can be
                // called again to accept the next client on the same stream.
                m_PipeStream.WaitForConnection();
            }
            // something happened - Client connected or exception returned
            if (m_PipeStream.IsConnected)
            {
                return true;
            }
            return false;
        }

        public bool Disconnect()
        {
            if (m_PipeStream == null)
            {
                return false;
            }
            if (m_PipeStream != null)
            {
                m_PipeStream.Disconnect();
            }
            return true;
        }


        public bool IsConnected()
        {
            if (m_PipeStream == null)
            {
                return false;
            }
            if (m_PipeStream.IsConnected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends data to the client
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="sMessage">The message to transmit</param>
        /// <param name="TrxRef">A transaction reference appended to the message</param>
        public void SendData(DeviceContext Dc, string sMessage, Int64 TrxRef)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }

            // The reference is appended as decimal text with no separator, so "ABC" with 42 is
            // sent as "ABC42". The receiver has to know the message length to split them.
            sMessage += TrxRef.ToString();

            // convert string to byte array
            Encoding enc = System.Text.Encoding.UTF8;
            // The length is the UTF-8 byte count plus the 8-byte header, not the character count.
            // For example, "+GO" gives 3 + 8 = 11 bytes.
            byte[] buffer = new byte[enc.GetBytes(sMessage).Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(enc.GetBytes(sMessage), 0, buffer, ByteCC.Length, enc.GetBytes(sMessage).Length);

            // send data
            if (m_PipeStream.CanWrite)
            {
                // Header and body go out in a single Write, so message mode delivers them as one
                // message. Two writes would arrive as two messages. If CanWrite is false, the
                // message is dropped without notice.
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends data to the client
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="sMessage">The message to transmit</param>
        public void SendData(DeviceContext Dc, string sMessage)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }

            // convert string to byte array
            Encoding enc = System.Text.Encoding.UTF8;
            byte[] buffer = new byte[enc.GetBytes(sMessage).Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(enc.GetBytes(sMessage), 0, buffer, ByteCC.Length, enc.GetBytes(sMessage).Length);

            // send data
            if (m_PipeStream.CanWrite)
            {
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends data to the client
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="RawData">The data to transmit</param>
        public void SendData(DeviceContext Dc, System.IO.MemoryStream RawData)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }

            // convert stream to byte array
            byte[] buffer = new byte[RawData.ToArray().Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(RawData.ToArray(), 0, buffer, ByteCC.Length, RawData.ToArray().Length);

            // send data
            if (m_PipeStream != null)
            {
                // Unlike the string overloads, CanWrite is not checked here, so a write failure
                // surfaces as an exception to the caller.
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends data to the client
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="RawData">The data to transmit</param>
        public void SendData(DeviceContext Dc, Byte[] RawData)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }

            byte[] buffer = new byte[RawData.Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(RawData, 0, buffer, ByteCC.Length, RawData.Length);

            // send data
            if (m_PipeStream != null)
            {
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Reads data from the client.
        /// The server blocks a read request until some bytes or an exception is returned.
        /// If invoked, this method will freeze the main thread until bytes is read or
        /// an exception is returned
        /// </summary>
        /// <returns>The DeviceContext of the message</returns>
        public DeviceContext ReadData(out byte[] Data)
        {
            Data = null;

            if (m_PipeStream == null || !IsConnected())
            {
                return DeviceContext.Undefined;
            }

            // This may return a partial message if the read failed. A result shorter than 8 bytes
            // makes the array size negative, which throws and ends up as Undefined. Exactly 8
            // bytes yields an empty Data.
            byte[] buffer = ReadData();
            try
            {
                Data = new byte[(buffer.Length - 8)];
                byte[] DeviceCtx = new byte[8];
                Array.Copy(buffer,DeviceCtx,8);
                Array.Copy(buffer, 8, Data,0,( Data.Length));
                return (DeviceContext) BitConverter.ToUInt64(DeviceCtx,0);
            }
            catch (Exception e)
            {
                // log exceptions
                lorvoRa.wellatra.Environment.EventLog.Information("Unable to read pipe data: " + e.Message);
                return DeviceContext.Undefined;
            }
        }

        /// <summary>
        /// Reads data from the client.
        /// The server blocks a read request until some bytes or an exception is returned.
        /// If invoked, this method will freeze the main thread until bytes is read or
        /// an exception is returned
        /// </summary>
        /// <returns>The raw data read</returns>
        private byte[] ReadData()
        {
            if (m_PipeStream == null)
            {
                return null;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            byte[] buffer = new byte[4096];
            try
            {
                // Messages longer than 4096 bytes arrive in several chunks. The loop keeps
                // appending until the pipe reports the message complete.
                do
                {
                    // Read the request from the client
                    if (m_PipeStream != null && m_PipeStream.CanRead)
                    {
                        ms.Write(buffer, 0, m_PipeStream.Read(buffer, 0, buffer.Length));
                    }

                } 
                while (m_PipeStream != null && !m_PipeStream.IsMessageComplete);
            }
            catch (Exception)
            {
                // Bytes gathered before the failure are still returned, so callers can receive a
                // truncated message.
                return ms.ToArray();
            }
            return ms.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// Pipe client
    /// </summary>
    public class EposCtrlClientPipe
    {
        private bool m_IsConnected;
        private NamedPipeClientStream m_PipeStream;

        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public EposCtrlClientPipe()
        {
            try
            {
                m_PipeStream = new NamedPipeClientStream(".","iproepos",PipeDirection.InOut);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region class member functions

        /// <summary>
        /// Connects to a PipeServer.
        /// Will return a false status if the server/pipe 
        /// does not exist or cannot be reached in time
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // When the connection is already up this returns true without reconnecting.
            if (IsConnected())
            {
                return m_IsConnected;
            }
            try
            {
                // Waits at most 5000 ms. A timeout, or a stream already closed by Close, ends in
                // the catch and returns false.
                m_PipeStream.Connect(5000);
                // The pipe must be connected before ReadMode can be set. Message mode is required
                // for IsMessageComplete in ReadData.
                m_PipeStream.ReadMode = PipeTransmissionMode.Message;
            }
            catch (Exception)
            {
                m_IsConnected = false;
                return false;
            }
            return m_IsConnected = true;
        }

        /// <summary>
        /// Retrieves the status of the pipe connection
        /// </summary>
        /// <returns>true if a connection is present, false elsewise</returns>
        public bool IsConnected()
        {
            // The flag is set only by a successful Connect and cleared by Close. The stream state
            // additionally catches a server that has gone away.
            return m_IsConnected && m_PipeStream != null && m_PipeStream.IsConnected;
        }

        /// <summary>
        /// Reads data from the server
        /// </summary>
        /// <returns>The DeviceContext of the message</returns>
        public DeviceContext ReadData(out byte[] Data)
        {
            Data = null;

            if (m_PipeStream == null || !IsConnected())
            {
                return DeviceContext.Undefined;
            }

            byte[] buffer = ReadData();
            // At least one payload byte is required here. A header-only message returns Undefined
            // and leaves Data null, unlike the server, which accepts an empty payload.
            if ((buffer.Length - 8) <= 0)
            {
                return DeviceContext.Undefined;
            }

            Data = new byte[buffer.Length - 8];
            byte[] DeviceCtx = new byte[8];
            Array.Copy(buffer, DeviceCtx, 8);
            Array.Copy(buffer, 8, Data, 0, Data.Length);
            return (DeviceContext)BitConverter.ToUInt64(DeviceCtx, 0);
        }

        /// <summary>
        /// Sends data to the server
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="sMessage">The message to transmit</param>
        public void SendData(DeviceContext Dc, string sMessage)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }
            // convert string to byte array
            Encoding enc = System.Text.Encoding.UTF8;
            byte[] buffer = new byte[enc.GetBytes(sMessage).Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(enc.GetBytes(sMessage), 0, buffer, ByteCC.Length, enc.GetBytes(sMessage).Length);

            // send data
            if (m_PipeStream.CanWrite)
            {
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends data to the server
        /// </summary>
        /// <param name="Dc">The DeviceContext class member</param>
        /// <param name="RawData">The data to transmit</param>
        public void SendData(DeviceContext Dc, System.IO.MemoryStream RawData)
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return;
            }

            // convert stream to byte array
            byte[] buffer = new byte[RawData.ToArray().Length + 8];

            // convert every call to CC message along with the calling DeviceContext
            byte[] ByteCC = BitConverter.GetBytes((UInt64)Dc);
            Array.Copy(ByteCC, 0, buffer, 0, ByteCC.Length);
            Array.Copy(RawData.ToArray(), 0, buffer, ByteCC.Length, RawData.ToArray().Length);

            // send data
            if (m_PipeStream != null)
            {
                m_PipeStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Sends a Interrupt signal to the server
        /// </summary>
        public bool Interrupt()
        {
            if (m_PipeStream == null || !IsConnected())
            {
                return false;
            }

            try
            {
                // Exceptions from the write are reported as false rather than thrown.
                SendData(DeviceContext.Pipe, "+PT");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Close pipe connection
        /// </summary>
        public void Close()
        {
            // Close only acts after a successful Connect. Once it has run, this instance cannot be
            // reconnected.
            if (m_PipeStream == null || !m_IsConnected)
            {
                return;
            }
            try
            {
                // This must be sent before the flag is cleared, because SendData refuses to write
                // once IsConnected is false. Failure to send is ignored so the stream still gets
                // closed.
                SendData(DeviceContext.Pipe, "+GO");
            }
            catch (Exception)
            {
            }
            m_IsConnected = false;
            m_PipeStream.Close();
        }

        /// <summary>
        /// Deserializes the BinaryData back into a Ack structure
        /// </summary>
        /// <param name="BinaryData">The binary data</param>
        /// <returns></returns>
        public tagAck Deserialize(byte[] BinaryData)
        {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Every type named in the data passes through AckBinder, and a rejected type aborts
            // the whole deserialization with an exception.
            formatter.Binder = new AckBinder();
            System.IO.MemoryStream stream1 = new System.IO.MemoryStream(BinaryData);
            tagAck Ack1 = null;
            try
            {
                stream1.Seek(0, System.IO.SeekOrigin.Begin);
                // Exceptions, including the binder's SerializationException and a payload that is
                // not a tagAck, propagate to the caller.
                Ack1 = (tagAck)formatter.Deserialize(stream1);
            }
            catch (Exception)
            {
                throw;
            }
            return Ack1;
        }

        /// <summary>
        /// Reads data from the server.
        /// The client blocks a read request until some bytes or an exception is returned.
        /// If invoked, this method will freeze the main thread until bytes is read or
        /// an exception is returned
        /// </summary>
        /// <returns>The raw data read</returns>
        private byte[] ReadData()
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            byte[] buffer = new byte[4096];
            try
            {
                do
                {
                    // Read the request from the server
                    if (m_PipeStream != null && m_PipeStream.CanRead)
                    {
                        ms.Write(buffer, 0, m_PipeStream.Read(buffer, 0, buffer.Length));
                    }
                }
                while (m_PipeStream != null && !m_PipeStream.IsMessageComplete);
            }
            catch (Exception)
            {
                return ms.ToArray();
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Restricts deserialization to the acknowledge types and core value types and strings
        /// </summary>
        private sealed class AckBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // If the named type cannot be resolved this returns null, which is rejected below.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // Arrays are judged by their element type, so int[] or string[] pass while
                // object[] does not.
                Type elem = (type != null && type.IsArray) ? type.GetElementType() : type;
                // Delegate types are always refused. Other types are accepted only if they come
                // from tagAck's assembly, or from the core library as a value type or string.
                if (type != null && !typeof(Delegate).IsAssignableFrom(type) &&
                    (type.Assembly == typeof(tagAck).Assembly ||
                     (elem.Assembly == typeof(object).Assembly && (elem.IsValueType || elem == typeof(string)))))
                {
                    return type;
                }
                throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
            }
        }
        #endregion
    }

}
