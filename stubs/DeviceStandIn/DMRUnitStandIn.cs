// STAND-IN for the DMR unit (PT340 / PT330 / DP320): the device cannot be had here.
// A TCP server on 127.0.0.1 that answers the WELVINIA protocol as 002 sends it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Header;

namespace DeviceStandIn
{
    /// <summary>
    /// Stand-in for the DMR unit: listens on 127.0.0.1 and serves each connection
    /// (one response per request, header and body in one write).
    /// </summary>
    public class DMRUnitStandIn : IDisposable
    {
        /// <summary>
        /// Port the console start listens on when none is given
        /// </summary>
        public const int DefaultPort = 50100;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <summary>
        /// The unit: its settings, state, SD card and event log
        /// </summary>
        public DMRUnit Unit { get; private set; }

        /// <summary>
        /// Port listened on (a free one when 0 was given)
        /// </summary>
        public int Port { get; private set; }

        public DMRUnitStandIn(int port, byte model, string userName, string password)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Unit = new DMRUnit(model, userName, password, Port);
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // listener stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            DMRUnit.Login login = new DMRUnit.Login();
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header;
                while ((header = ReadExactly(stream, WELVINIAHeaderBaseClass.HEADER_LENGTH)) != null)
                {
                    RequestHeader request = new RequestHeader();
                    request.UnPack(header, 0);
                    byte[] body = ReadExactly(stream, request.SizeOfData);
                    if (body == null)
                    {
                        break;
                    }
                    byte[] response = Unit.Handle(login, request, body);
                    stream.Write(response, 0, response.Length);
                }
            }
            catch (IOException)
            {
                // the client went away
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                client.Close();
                lock (clients)
                {
                    clients.Remove(client);
                }
            }
        }

        /// <summary>
        /// Read exactly count bytes; null when the connection closes first
        /// </summary>
        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    return null;
                }
                offset += read;
            }
            return buffer;
        }

        /// <summary>
        /// Stop listening, close the connections and remove the SD card folder
        /// </summary>
        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
            }
            Unit.RemoveSDCard();
        }
    }
}
