/*
 * Polls every configured printer on a thread-pool timer that starts at once and repeats every two
 * minutes, keeping Printer.UnavailablePrinters in step with the results. A printer that fails the
 * check is added to that list and its loss logged once. When it answers again it is removed and
 * its recovery logged. Every pass also logs an ALIVE or DEAD line per printer.
 */
using System;
using System.Threading;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.Timers
{
    public class CheckPrinterTimer : IDisposable
    {
        #region Fields
        /// <summary>
        /// 120 000 ms, so checks run two minutes apart.
        /// </summary>
        private static TimeSpan _timeOut = TimeSpan.FromMilliseconds(120_000);
        private static Timer _checkPrinterTimer;
        #endregion

        #region Public methods
        public static void StartCheckPrintersStatusTimer()
        {
            // A zero due time runs the first check immediately, then once every _timeOut.
            _checkPrinterTimer = new Timer(OnTimedEvent, null, TimeSpan.FromMinutes(0), _timeOut);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Проверяет доступность принтеров
        /// </summary>
        private static void OnTimedEvent(Object sender)
        {
            PluginContext.Log.Info("Check printers status:");
            foreach (var ip in Printer.Ips)
            {
                string state = "ALIVE";
                // The Contains checks keep each address in the list at most once and limit the
                // Russian log messages to the pass where the state changes.
                if (Printer.CheckPrinterAvailability(ip.Value))
                {
                    if (Printer.UnavailablePrinters.Contains(ip.Value))
                    {
                        Printer.UnavailablePrinters.Remove(ip.Value);

                        PluginContext.Log.Info($"Устройство {ip.Key} доступно, возможность печати этикеток восстановлена!");
                    }
                }
                else
                {

                    state = "DEAD";
                    if (!Printer.UnavailablePrinters.Contains(ip.Value))
                    {
                        Printer.UnavailablePrinters.Add(ip.Value);

                        PluginContext.Log.Info($"Устройство {ip.Key} недоступно, печать этикеток невозможна!");
                    }
                }
                PluginContext.Log.Info($"Printer {ip.Key}:\"{ip.Value}\"  Status:{state}");
            }
        }


        /// <summary>
        /// Clean up.
        /// </summary>
        public void Dispose()
        {
            // Timer is static, so disposing any instance stops the checks for every instance.
            _checkPrinterTimer?.Dispose();
        }
        #endregion
    }
}
