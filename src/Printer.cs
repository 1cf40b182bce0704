/*
 * Sends ZPL label text to kitchen printers chosen by a key, here always "Kitchen", over TCP to the
 * configured IP, through the configured driver printer name, or both. The constructor fills the
 * static key maps from settings, opens and closes each printer once to log its state, and starts
 * the printer status timer. The static print methods only read those maps, so nothing is printed
 * until a Printer has been constructed. Print turns act items into labels, one per unit for
 * counted products and one carrying the amount for weight products, and PrintLabel routes each
 * label to TCP first and then to the driver printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;
using LormeDor.Plugins.Stickers4Kitchen.Labels;
using Resto.Front.Api;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer.Discovery;

namespace LormeDor.Plugins.Stickers4Kitchen
{
    public class Printer : IDisposable
    {
        /// <summary>
        /// Settings are read once, when the class is first used; an empty value leaves that route
        /// out of the maps, so PrintLabel never uses it.
        /// </summary>
        private static readonly string _kitchenUSBPrinterName = Properties.Settings.Default.KitchenUSBPrinterName;
        private static readonly string _kitchenPrinterIp = Properties.Settings.Default.KitchenPrinterIp;

        private static readonly string _encoding = Properties.Settings.Default.Encoding;
        private static readonly int _port = Properties.Settings.Default.DefaultPrinterPort;
        
        /// <summary>
        /// Maps a printer key to a driver printer name for the USB route; Ips below does the same
        /// for TCP addresses.
        /// </summary>
        private static readonly Dictionary<string, string> _names = new Dictionary<string, string>();
        public static Dictionary<string, string> Ips = new Dictionary<string, string>();
        /// <summary>
        /// PrintLabel adds each IP whose availability check failed, once per IP, so the list holds
        /// no duplicates.
        /// </summary>
        public static List<string> UnavailablePrinters = new List<string>();

        public Printer()
        {
            if (!string.IsNullOrEmpty(_kitchenPrinterIp))
            {
                Ips.Add("Kitchen", _kitchenPrinterIp);
            }
            if (!string.IsNullOrEmpty(_kitchenUSBPrinterName))
            {
                _names.Add("Kitchen", _kitchenUSBPrinterName);
            }
            // This probe only logs; a failed open leaves the entry in Ips, and PrintLabel checks
            // availability again before each send.
            foreach (var printerAddress in Ips)
            {
                try
                {
                    Connection printerConnection = new TcpConnection(printerAddress.Value, _port);
                    // Connected is logged before Open, so it shows the state of a connection not
                    // yet opened.
                    PluginContext.Log.Info($"Ip Printer {printerAddress.Key} - \"{printerAddress.Value}\" Connected status: {printerConnection.Connected}");
                    try
                    {
                        printerConnection.Open();
                    }
                    catch (ConnectionException exc)
                    {
                        PluginContext.Log.Error(exc.ToString());
                    }
                    catch (Zebra.Sdk.Printer.ZebraPrinterLanguageUnknownException exc)
                    {
                        PluginContext.Log.Error(exc.ToString());
                    }
                    finally
                    {
                        // Runs whether or not Open succeeded, so no probe connection is left open.
                        printerConnection.Close();
                    }
                }
                catch (Exception exc)
                {
                    PluginContext.Log.Error(exc.Message, exc);
                }
            }
            foreach (var printerName in _names)
            {
                try
                {
                    Connection printerConnection = new DriverPrinterConnection(printerName.Value);
                    PluginContext.Log.Info($"USB Printer {printerName.Key} - \"{printerName.Value}\" Connected status: {printerConnection.Connected}");
                    try
                    {
                        printerConnection.Open();
                    }
                    catch (Exception exc)
                    {
                        PluginContext.Log.Error(exc.ToString());
                    }
                    finally
                    {
                        printerConnection.Close();
                    }
                }
                catch (Exception exc)
                {
                    PluginContext.Log.Error(exc.Message, exc);
                }
            }
            // Started after both maps are filled.
            Timers.CheckPrinterTimer.StartCheckPrintersStatusTimer();
        }

        /// <summary>
        /// Returns true only when a TCP connection to the IP on the configured port opens without
        /// any exception; every failure, including a bad address, gives false. The connection is
        /// closed either way, and the null check covers a constructor that threw before assignment.
        /// </summary>
        public static bool CheckPrinterAvailability(string ip)
        {
            var res = true;
            Connection connection = null;

            try
            {
                connection = new TcpConnection(ip, _port);
                connection.Open();
            }
            catch (Exception)
            {
                res = false;
            }
            finally
            {
                connection?.Close();
            }
            return res;
        }

        /// <summary>
        /// The key picks the route: an unknown key prints nothing, and a key present in both maps
        /// sends the same label to both printers. Exceptions are logged and never reach the caller.
        /// </summary>
        public static void PrintLabel(string type, string zplData)
        {
            try
            {
                if (Ips.TryGetValue(type, out var ip))
                {
                    // The check opens its own connection, so each TCP label costs two connections:
                    // one to test, one to send.
                    if (CheckPrinterAvailability(ip))
                    {
                        SendZplOverTcp(zplData, ip);
                    }
                    else
                    {
                        PluginContext.Log.Info("Cannot print stick - printer " + ip + " is unavailable.");
                        // Keeps each IP in the list at most once, however many labels fail.
                        if (!UnavailablePrinters.Contains(ip))
                        {
                            UnavailablePrinters.Add(ip);
                        }
                    }
                }

                // The driver route is tried even after a failed TCP attempt, and it has no
                // availability check of its own.
                if (_names.TryGetValue(type, out var printerName))
                {
                     SendZplOverUsb(zplData, printerName);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Each item's Product is parsed as a GUID and resolved to a menu product. A bad GUID or
        /// any other exception ends the whole loop, so the remaining items of the act are not
        /// printed.
        /// </summary>
        internal static void Print(NotSendedAct notSendedAct)
        {
            try
            {
                foreach (var product in notSendedAct.Items)
                {
                    var dish = PluginContext.Operations.GetProductById(new Guid(product.Product));
                    if (MenuHandler.IsWeightProduct(dish))
                    {
                        // Weight products get one label that carries the amount, for example a
                        // single label for 0.25.
                        var label = ProductLabel.GetActLabel(dish, product.Amount);
                        PluginContext.Log.Info("ZPL for weight product:\n" + label);
                        PrintLabel("Kitchen", label);
                    }
                    else
                    {
                        // Counted products get one label per unit: Amount 3 prints three identical
                        // labels, and Amount 0 prints none.
                        for (var i = 0; i < product.Amount; i++)
                        {
                            var label = ProductLabel.GetActLabel(dish);
                            PluginContext.Log.Info("ZPL for product:\n" + label);
                            PrintLabel("Kitchen", label);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        /// <summary>
        /// Builds a test label from the optional command and sends it the same way, logged under
        /// the weight product heading.
        /// </summary>
        internal static void TestPrintSticker(string command = "")
        {
            var label = ProductLabel.GetTestLabel(command);
            PluginContext.Log.Info("ZPL for weight product:\n" + label);
            PrintLabel("Kitchen", label);
        }

        /// <summary>
        /// Same item-to-label logic as the act overload, but without its try/catch: a parse or
        /// lookup exception reaches the caller, while print failures are still absorbed inside
        /// PrintLabel.
        /// </summary>
        internal static void Print(List<Item> productsList)
        {
            foreach (var product in productsList)
            {
                var dish = PluginContext.Operations.GetProductById(new Guid(product.Product));
                if (MenuHandler.IsWeightProduct(dish))
                {
                    var label = ProductLabel.GetActLabel(dish, product.Amount);
                    PluginContext.Log.Info("ZPL for weight product:\n" + label);
                    PrintLabel("Kitchen", label);
                }
                else
                {
                    for (var i = 0; i < product.Amount; i++)
                    {
                        var label = ProductLabel.GetActLabel(dish);
                        PluginContext.Log.Info("ZPL for product:\n" + label);
                        PrintLabel("Kitchen", label);
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the ZPL with the encoding named in settings. An unknown name, a failed open or a
        /// failed write is logged and not rethrown, and the finally block still closes the
        /// connection after the return in the catch.
        /// </summary>
        private static void SendZplOverTcp(string zplData, string productPrinterIp)
        {
            Connection printerConnection = null;
            try
            {
                printerConnection = new TcpConnection(productPrinterIp, _port);
                PluginContext.Log.Info($"Printer connection: Connected:{printerConnection.Connected}");
                printerConnection.Open();
                // BitConverter.ToString writes the bytes as dash-separated hex pairs, for example
                // "5E-58"; the text is encoded twice, once for the log and once for the write.
                PluginContext.Log.Info("Recived byte[] over Tcp: " + BitConverter.ToString(Encoding.GetEncoding(_encoding).GetBytes(zplData)));
                printerConnection.Write(Encoding.GetEncoding(_encoding).GetBytes(zplData));
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error(exc.Message, exc);
                return;
            }
            finally
            {
                printerConnection?.Close();
            }
        }
        /// <summary>
        /// The driver route always encodes as UTF-8, whatever encoding setting the TCP route uses.
        /// </summary>
        private static void SendZplOverUsb(string zplData, string printerName)
        {
            Connection printerConnection = new DriverPrinterConnection(printerName);
            PluginContext.Log.Info("printerName: " + printerName);
            PluginContext.Log.Info($"Printer connection: Connected:{printerConnection.Connected}");
            try
            { 
                printerConnection.Open();
                // The 20000 ms read timeouts are set after Open, on the open connection.
                printerConnection.MaxTimeoutForRead = 20000;
                printerConnection.TimeToWaitForMoreData = 20000;
                PluginContext.Log.Info("Recived byte[] over Usb: " + BitConverter.ToString(Encoding.UTF8.GetBytes(zplData)));
                printerConnection.Write(Encoding.UTF8.GetBytes(zplData));
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error(exc.Message, exc);
                printerConnection.Close();
                return;
            }
            finally
            {
                printerConnection.Close();
            }
        }

        /// <summary>
        /// Logs the Zebra driver printers and direct USB printers that the SDK finds; it changes no
        /// state, and only discovery ConnectionExceptions are caught.
        /// </summary>
        private static void FindPrinter()
        {
            try
            {
                foreach (var driverPrinter in UsbDiscoverer.GetZebraDriverPrinters())
                {
                    PluginContext.Log.Info("Printer name: " + driverPrinter.PrinterName);
                    PluginContext.Log.Info("Printer adress: " + driverPrinter.Address);
                }
                foreach (var discoveredUsbPrinter in UsbDiscoverer.GetZebraUsbPrinters())
                {
                    PluginContext.Log.Info("USB printer adress: " + discoveredUsbPrinter.Address);
                }
            }
            catch (ConnectionException e)
            {
                PluginContext.Log.Error("Error discovering local printers: " + e.Message);
            }

            PluginContext.Log.Info("Done discovering local printers.");
        }

        /// <summary>
        /// Releases nothing: the static maps, the unavailable list and the status timer stay as
        /// they are after the plugin's disposal stack calls this.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
