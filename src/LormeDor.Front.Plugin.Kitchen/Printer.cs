/*
 * Sends ZPL label data to Zebra printers through the Zebra SDK, either over TCP to a configured IP
 * or through the Windows driver for a named USB printer. Printers are registered in static
 * dictionaries keyed by a type string, currently only Kitchen. The constructor fills these from
 * configuration, probes each printer once and starts the status timer. PrintLabel looks a type up
 * in both dictionaries and prints on every match, recording unreachable IPs in
 * UnavailablePrinters. All state is static, so every instance and caller shares it.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LormeDor.Front.Plugin.Kitchen.Properties;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Device;
using Zebra.Sdk.Printer;
using Zebra.Sdk.Printer.Discovery;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class Printer : IDisposable
    {
        private static readonly string kitchenUSBPrinterName = Configuration.Default.KitchenUSBPrinterName;
        private static readonly string kitchenPrinterIp = Configuration.Default.KitchenPrinterIp;
        private static readonly string encoding = Configuration.Default.Encoding;

        /// <summary>
        /// The same port is used for probing, availability checks and printing.
        /// </summary>
        public static readonly int Port = Configuration.Default.DefaultPrinterPort;

        public static Dictionary<string, string> Ips = new Dictionary<string, string>();
        public static Dictionary<string, string> Names = new Dictionary<string, string>();
        /// <summary>
        /// Holds IPs that failed an availability check during printing; each is added once and this
        /// class never removes it.
        /// </summary>
        public static List<string> UnavailablePrinters = new List<string>();

        

        /// <summary>
        /// Dictionary.Add throws on an existing key, so a second construction in the same process
        /// fails at the first Add; the plugin creates a single instance.
        /// </summary>
        public Printer()
        {
            if (!string.IsNullOrEmpty(kitchenPrinterIp))
                Ips.Add("Kitchen", kitchenPrinterIp );
            if (!string.IsNullOrEmpty(kitchenUSBPrinterName))
                Names.Add("Kitchen", kitchenUSBPrinterName);

            // This is only a probe: each connection is opened and closed again so its outcome is
            // logged. Failures neither stop the loop nor remove the entry.
            foreach (var item in Ips)
                try
                {
                    var thePrinterConn = new TcpConnection(item.Value, Port);
                    // Connected is read before Open, so it reports the state of a fresh connection
                    // object.
                    PluginContext.Log.Info($"Ip Printer {item.Key} - \"{item.Value}\" Connected status: {thePrinterConn.Connected }");
                    try
                    {
                        thePrinterConn.Open();
                    }
                    catch (ConnectionException e)
                    {
                        PluginContext.Log.Error(e.ToString());
                    }
                    catch (ZebraPrinterLanguageUnknownException e)
                    {
                        PluginContext.Log.Error(e.ToString());
                    }
                    finally
                    {
                        thePrinterConn.Close();
                    }
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }

            foreach (var item in Names)
                try
                {
                    // DriverPrinterConnection addresses the printer by its Windows driver name.
                    var thePrinterConn = new DriverPrinterConnection(item.Value);
                    PluginContext.Log.Info($"USB Printer {item.Key} - \"{item.Value}\" Connected status: {thePrinterConn.Connected }");
                    try
                    {
                        thePrinterConn.Open();
                    }
                    catch (Exception e)
                    {
                        PluginContext.Log.Error(e.ToString());
                    }
                    finally
                    {
                        thePrinterConn.Close();
                    }
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            // Called after both probe loops, so the timer starts with the dictionaries already
            // filled.
            Timer.StartCheckPrintersStatusTimer();
        }

        /// <summary>
        /// Returns true only if a TCP connection to ip on Port opens. The connection is closed in
        /// every case, and no data is sent.
        /// </summary>
        public static bool CheckPrinterAvailability(string ip)
        {
            var result = true;
            Connection connection = null;

            try
            {
                connection = new TcpConnection(ip, Port);
                connection.Open();
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                connection?.Close();
            }

            return result;
        }
        
        public static void PrintLabel(string type, string zplData)
        {
            try
            {
                // A type may be in both dictionaries. In that case the label goes to both the
                // network printer and the USB printer, and the USB send does not depend on the TCP
                // outcome.
                if (Ips.TryGetValue(type, out var productPrinterIp))
                {
                    if (CheckPrinterAvailability(productPrinterIp))
                    {
                        SendZplOverTcp(zplData, productPrinterIp);
                    }
                    else
                    {
                        PluginContext.Log.Info($"Cannot print stick - printer {productPrinterIp} is unavailable.");

                        // The Contains check keeps the list free of duplicates when the same
                        // printer fails repeatedly.
                        if (!UnavailablePrinters.Contains(productPrinterIp))
                        {
                            UnavailablePrinters.Add(productPrinterIp);
                        }
                    }
                }

                if (Names.TryGetValue(type, out var name)) SendZplOverUsb(zplData, name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private static void SendZplOverTcp(string zplData, string productPrinterIp)
        {
            Connection connection = null;
            try
            {
                connection = new TcpConnection(productPrinterIp, Port);

                PluginContext.Log.Info(string.Format("Printer connection: Connected:{0}", connection.Connected));

                connection.Open();

                // Bytes use the code page named by the Encoding setting. An unknown name makes
                // GetEncoding throw, which is logged, and nothing is printed.
                PluginContext.Log.Info("Recived byte[] over Tcp: " + BitConverter.ToString(Encoding.GetEncoding(encoding).GetBytes(zplData)));

                connection.Write(Encoding.GetEncoding(encoding).GetBytes(zplData));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            finally
            {
                connection?.Close();
            }
        }

        private static void SendZplOverUsb(string zplData, string printerName)
        {
            Connection printerUsb = new DriverPrinterConnection(printerName);

            PluginContext.Log.Info("printerName: " + printerName);
            PluginContext.Log.Info(string.Format("Printer connection: Connected:{0}", printerUsb.Connected));

            try
            {
                printerUsb.Open();
                printerUsb.MaxTimeoutForRead = 20000; 
                printerUsb.TimeToWaitForMoreData = 20000;

                // The USB path always encodes as UTF-8, unlike the TCP path, which uses the
                // configured encoding.
                PluginContext.Log.Info("Recived byte[] over Usb: " + BitConverter.ToString(Encoding.UTF8.GetBytes(zplData)));

                printerUsb.Write(Encoding.UTF8.GetBytes(zplData));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
                printerUsb.Close();
            }
            finally
            {
                printerUsb.Close();
            }
        }

        /// <summary>
        /// Only logs the Zebra driver printers and raw USB printers it discovers and changes no
        /// dictionary; only ConnectionException is caught.
        /// </summary>
        private static void FindPrinter()
        {
            try
            {

                var usbPrinters = UsbDiscoverer.GetZebraDriverPrinters();
                foreach (DiscoveredPrinterDriver usbPrinter in usbPrinters)
                {
                    PluginContext.Log.Info("Printer name: " + usbPrinter.PrinterName);
                    PluginContext.Log.Info("Printer adress: " + usbPrinter.Address);
                }

                var usbPrinters1 = UsbDiscoverer.GetZebraUsbPrinters();
                foreach (DiscoveredUsbPrinter removablePrinter in usbPrinters1)
                    PluginContext.Log.Info("USB printer adress: " + removablePrinter.Address);
            }
            catch (ConnectionException e)
            {
                PluginContext.Log.Error("Error discovering local printers: " + e.Message);
            }

            PluginContext.Log.Info("Done discovering local printers.");
        }

        /// <summary>
        /// Holds nothing to release; the static dictionaries and list outlive the instance.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
