// Заглушка этикеточного принтера Zebra: слушает TCP на адресе и порту из настроек плагина и хранит полученные байты.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs
{
    public class ZebraPrinter : IDisposable
    {
        private readonly TcpListener _listener;

        /// <summary>Данные каждого соединения, в котором что-то пришло.</summary>
        public BlockingCollection<byte[]> Received { get; } = new BlockingCollection<byte[]>();

        public ZebraPrinter(string address, int port)
        {
            _listener = new TcpListener(IPAddress.Parse(address), port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Receive(client));
                }
            });
        }

        private void Receive(TcpClient client)
        {
            using (client)
            using (var data = new MemoryStream())
            {
                client.GetStream().CopyTo(data);
                // Bytes are only stored, one entry per connection, and never printed as on a real
                // printer; a connection that sends nothing leaves no entry.
                if (data.Length > 0)
                    Received.Add(data.ToArray());
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
