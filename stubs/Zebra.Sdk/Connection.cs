// Заглушка Zebra Link-OS SDK (Zebra.Sdk): пакет не раздаётся ни одним реестром. TcpConnection по-настоящему пишет в TCP;
// печать через драйвер Windows и поиск USB-принтеров заменены: драйверов принтеров на этой машине нет.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Zebra.Sdk.Comm
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public abstract class Connection
    {
        public bool Connected { get; protected set; }
        public int MaxTimeoutForRead { get; set; }
        public int TimeToWaitForMoreData { get; set; }

        public abstract void Open();
        public abstract void Write(byte[] data);
        public abstract void Close();
    }

    public class TcpConnection : Connection
    {
        private readonly string _address;
        private readonly int _port;
        private TcpClient _client;

        public TcpConnection(string address, int port)
        {
            _address = address;
            _port = port;
        }

        public override void Open()
        {
            try
            {
                _client = new TcpClient(_address, _port);
                Connected = true;
            }
            catch (SocketException e)
            {
                throw new ConnectionException($"Could not connect to {_address}:{_port}", e);
            }
        }

        public override void Write(byte[] data)
        {
            if (!Connected)
                throw new ConnectionException("The connection is not open");
            _client.GetStream().Write(data, 0, data.Length);
        }

        public override void Close()
        {
            _client?.Close();
            Connected = false;
        }
    }

    /// <summary>
    /// Печать через драйвер принтера Windows: на этой машине драйверов нет, открыть соединение нельзя.
    /// </summary>
    public class DriverPrinterConnection : Connection
    {
        private readonly string _printerName;

        public DriverPrinterConnection(string printerName) => _printerName = printerName;

        public override void Open() => throw new ConnectionException($"Printer driver '{_printerName}' is not installed");
        public override void Write(byte[] data) => throw new ConnectionException("The connection is not open");
        public override void Close() => Connected = false;
    }
}

namespace Zebra.Sdk.Printer
{
    public class ZebraPrinterLanguageUnknownException : Exception
    {
    }
}

namespace Zebra.Sdk.Printer.Discovery
{
    public class DiscoveredPrinter
    {
        public string Address { get; set; }
        public string PrinterName { get; set; }
    }

    /// <summary>
    /// Поиск принтеров через драйверы и USB Windows: на этой машине их нет, списки пусты.
    /// </summary>
    public static class UsbDiscoverer
    {
        public static List<DiscoveredPrinter> GetZebraDriverPrinters() => new List<DiscoveredPrinter>();
        public static List<DiscoveredPrinter> GetZebraUsbPrinters() => new List<DiscoveredPrinter>();
    }
}
