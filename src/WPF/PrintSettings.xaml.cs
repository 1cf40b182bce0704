/*
 * Settings window that controls whether labels print the price. The choice lives in the static
 * IsCheck, first read from the PrintPriceInLable app setting. The checkbox handlers change only
 * that field, and the close button applies it to ProductLabel.IsPrintPrice and writes it back to
 * the application's config file.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using LormeDor.Plugins.Stickers4Kitchen.Labels;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.WPF
{
    public partial class PrintSettings
    {
        /// <summary>
        /// Read once when the type is first used; Convert.ToBoolean needs text such as True or
        /// False, and a missing key makes this initializer throw.
        /// </summary>
        public static bool IsCheck = Convert.ToBoolean(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["PrintPriceInLable"].Value);

        public PrintSettings()
        {
            this.InitializeComponent();

            this.CheckPrintingPrice.IsChecked = IsCheck;
        }

        /// <summary>
        /// The checkbox handlers only change the static value; nothing is applied or saved until
        /// the window is closed with the close button.
        /// </summary>
        private void CheckPrintingPrice_Checked(object sender, RoutedEventArgs e)
        {
            IsCheck = true;
        }

        private void CheckPrintingPrice_Unchecked(object sender, RoutedEventArgs e)
        {
            IsCheck = false;
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Applied before the config is written, so labels use the new choice even if
                // saving fails.
                ProductLabel.IsPrintPrice = IsCheck;

                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings["PrintPriceInLable"].Value = IsCheck.ToString();
                config.Save();

                PluginContext.Log.Warn($"PrinterPrice update. New value: {IsCheck}");

                Close();
            }
            catch (Exception ex)
            {
                // A failed save is only logged, and the window still closes.
                PluginContext.Log.Error($"Error in PrintSettings WPF: {ex}");
                Close();
            }
        }
    }
}
