/*
 * Checks label printing against a ZebraPrinter stub that listens on the configured kitchen address
 * and port. One test checks that a label's ZPL arrives encoded with the configured encoding. The
 * other checks that a printer that can't be reached is listed as unavailable until the
 * status-check timer finds it answering again.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using LormeDor.Plugins.Stickers4Kitchen;
using LormeDor.Plugins.Stickers4Kitchen.Properties;
using LormeDor.Plugins.Stickers4Kitchen.Timers;
using Stubs;
using Xunit;

namespace Stickers4Kitchen.Tests
{
    public class PrinterTests
    {
        private static string Ip => Settings.Default.KitchenPrinterIp;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test, but the
        /// Printer behind it is created only once.
        /// </summary>
        public PrinterTests() => TestHost.ConnectPrinters();

        [Fact]
        public void LabelIsSentToKitchenPrinterInConfiguredEncoding()
        {
            const string zpl = "^XA^FDБорщ^FS^XZ";
            using (var printer = new ZebraPrinter(Ip, Settings.Default.DefaultPrinterPort))
            {
                Printer.PrintLabel("Kitchen", zpl);

                // Waits up to five seconds for the stub to receive the bytes.
                Assert.True(printer.Received.TryTake(out var bytes, 5000));
                Assert.Equal(Encoding.GetEncoding(Settings.Default.Encoding).GetBytes(zpl), bytes);
            }
        }

        [Fact]
        public void UnavailablePrinterIsMarkedAndPrinterCheckTakesItOutWhenItAnswers()
        {
            Printer.PrintLabel("Kitchen", "^XA^XZ");
            // No stub is open at this point, so this print can't reach the address.
            Assert.Contains(Ip, Printer.UnavailablePrinters);

            using (new ZebraPrinter(Ip, Settings.Default.DefaultPrinterPort))
            {
                CheckPrinterTimer.StartCheckPrintersStatusTimer();
                var watch = Stopwatch.StartNew();
                while (Printer.UnavailablePrinters.Contains(Ip) && watch.ElapsedMilliseconds < 5000)
                    Thread.Sleep(50);

                Assert.DoesNotContain(Ip, Printer.UnavailablePrinters);
            }
        }
    }
}
