// Replacement of the maker's helper library: serial port and TCP client (only the members this
// program calls). The TCP client hands received bytes on one array per read; the serial port
// hands a reply on whole, once the line has been quiet for a few byte times.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using Dwl_Comment_ToolCore2._0.NetEvent;

namespace Dwl_Comment_ToolCore2._0.NetEvent
{
    public delegate void TCPDataReceivedHandler(object sender, byte[] data);
}

namespace Dwl_Comment_ToolCore2._0.Communication.DwlSerialPort
{
    public class SerialPortUtility
    {
        /// <summary>
        /// Called with the bytes read from the port.
        /// </summary>
        public TCPDataReceivedHandler ComDataReceived;

        SerialPort _port;
        readonly object _readLock = new object();

        public bool IsOpen
        {
            get { return _port != null && _port.IsOpen; }
        }

        /// <summary>
        /// Opens the port; parity and stopBits are the values of System.IO.Ports.Parity and StopBits.
        /// </summary>
        public void OpenSerialPort(string portName, int baudRate, int parity, int dataBits, int stopBits)
        {
            CloseSerialPort();
            _port = new SerialPort(portName, baudRate, (Parity)parity, dataBits, (StopBits)stopBits);
            _port.DataReceived += Port_DataReceived;
            _port.Open();
        }

        public void CloseSerialPort()
        {
            if (_port != null)
            {
                _port.DataReceived -= Port_DataReceived;
                _port.Close();
                _port = null;
            }
        }

        public void SendData(byte[] data)
        {
            _port.Write(data, 0, data.Length);
        }

        /// <summary>
        /// A reply arrives in pieces: read until the line has been quiet for five byte times (10 bits
        /// each) and hand on what came. An event whose bytes an earlier one already read hands on nothing.
        /// </summary>
        void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            int quietMs = Math.Max(1, 50000 / port.BaudRate);
            lock (_readLock)
            {
                MemoryStream reply = new MemoryStream();
                while (port.IsOpen && port.BytesToRead > 0)
                {
                    byte[] buffer = new byte[port.BytesToRead];
                    reply.Write(buffer, 0, port.Read(buffer, 0, buffer.Length));
                    Thread.Sleep(quietMs);
                }
                if (reply.Length > 0)
                {
                    ComDataReceived?.Invoke(this, reply.ToArray());
                }
            }
        }
    }
}

namespace Dwl_Comment_ToolCore2._0.Communication.DwlLanSet.IOCPClient
{
    public class IOCPClient
    {
        public Socket m_socket;
        public event TCPDataReceivedHandler DataReceived;

        readonly string _ip;
        readonly int _port;
        readonly byte[] _buffer = new byte[4096];
        volatile bool _connected;

        public IOCPClient(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// False once the peer closed the connection, a read failed or DisConnect was called.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
        }

        /// <summary>
        /// Connects and starts receiving; false when the connection cannot be made.
        /// </summary>
        public bool Start()
        {
            try
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_socket.Connect(_ip, _port);
                _connected = true;
                m_socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnReceive, null);
                return true;
            }
            catch (Exception)
            {
                DisConnect();
                return false;
            }
        }

        public void Send(byte[] data)
        {
            m_socket.Send(data);
        }

        public void DisConnect()
        {
            _connected = false;
            if (m_socket != null)
            {
                try
                {
                    m_socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                m_socket.Close();
            }
        }

        void OnReceive(IAsyncResult ar)
        {
            int count;
            try
            {
                count = m_socket.EndReceive(ar);
            }
            catch (Exception)
            {
                count = 0;
            }
            if (count <= 0)
            {
                DisConnect();
                return;
            }
            byte[] data = new byte[count];
            Buffer.BlockCopy(_buffer, 0, data, 0, count);
            DataReceived?.Invoke(this, data);
            try
            {
                m_socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnReceive, null);
            }
            catch (Exception)
            {
                DisConnect();
            }
        }
    }
}
