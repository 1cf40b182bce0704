/*
 * Every two minutes, checks whether each printer in Printer.Ips can be reached, using a static
 * System.Timers.Timer. The shared Printer.UnavailablePrinters list records which addresses are
 * down, and a message is logged only when a printer's state changes. A plain status line is logged
 * for every printer on each pass. Nothing is checked until StartCheckPrintersStatusTimer is
 * called.
 */
using LormeDor.Front.Plugin.Kitchen;
using Resto.Front.Api;
using System.Collections.Generic;
using System.Timers;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class Timer
    {
        /// <summary>
        /// Таймер для проверки статуса устройства
        /// </summary>
        private static System.Timers.Timer checkPrinterTimer;


        public static void StartCheckPrintersStatusTimer()
        {
            // The interval is in milliseconds, so 120000 gives one check every two minutes, and
            // AutoReset keeps the timer repeating instead of firing once.
            checkPrinterTimer = new System.Timers.Timer(120000);
            checkPrinterTimer.Elapsed += OnTimedEvent;
            checkPrinterTimer.AutoReset = true;
            checkPrinterTimer.Enabled = true;
        }
        private static void OnTimedEvent(object sender, ElapsedEventArgs eArg)
        {
            PluginContext.Log.Info("Check printers status:");
            foreach (KeyValuePair<string, string> p in Printer.Ips)
            {
                string Status = "ALIVE";

                // The check uses the printer's address, and the key is used as its name in the
                // messages. An address is added to the unavailable list on its first failed check
                // and removed on its first successful one, so each loss or recovery message is
                // logged once per change.
                if (Printer.CheckPrinterAvailability(p.Value))
                {
                    if (Printer.UnavailablePrinters.Contains(p.Value))
                    {
                        Printer.UnavailablePrinters.Remove(p.Value);
                        PluginContext.Log.Info($"Устройство {p.Key} доступно, возможность печати этикеток восстановлена!");
                    };
                }
                else
                {
                    Status = "DEAD";
                    if (!Printer.UnavailablePrinters.Contains(p.Value))
                    {
                        Printer.UnavailablePrinters.Add(p.Value);
                        PluginContext.Log.Info($"Устройство {p.Key} недоступно, печать этикеток невозможна!");
                    };
                }
                PluginContext.Log.Info($"Printer {p.Key}:\"{p.Value}\"  Status:{Status}");
            }

        }
    }
}
