// Заглушка API плагинов iikoFront (Resto.Front.Api): сама касса iikoFront не воссоздаётся, ни один реестр пакетов её API не раздаёт.
// Здесь только то, что вызывает плагин; хост (тест, пример) сам кладёт номенклатуру в Operations и папку данных в Integration.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface IReceiptPrinter
    {
    }

    public static class PluginContext
    {
        public static Log Log { get; } = new Log();
        public static Operations Operations { get; } = new Operations();
        public static Notifications Notifications { get; } = new Notifications();
        public static Integration Integration { get; } = new Integration();

        /// <summary>
        /// Only logs a warning; iikoFront would stop the plugin.
        /// </summary>
        public static void Shutdown(string reason = "") => Log.Warn($"Shutdown: {reason}");
    }

    public class Log
    {
        /// <summary>
        /// Log lines go to the console rather than to iikoFront's plugin log.
        /// </summary>
        public void Info(string message) => Console.WriteLine($"INFO  {message}");
        public void Warn(string message) => Console.WriteLine($"WARN  {message}");
        public void Error(string message, Exception exception = null) => Console.WriteLine($"ERROR {message} {exception}");
    }

    public class Integration
    {
        /// <summary>
        /// The folder can be set and defaults to the host's base directory, not a folder that
        /// iikoFront assigns to the plugin.
        /// </summary>
        public string DataStorageDirectoryPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        public string GetDataStorageDirectoryPath() => DataStorageDirectoryPath;
    }

    /// <summary>
    /// Проверка лицензии хостом. Заглушка сервера лицензий всегда отказывает.
    /// </summary>
    public static class LicenseService
    {
        public static bool IsModuleLicensed(int moduleId) => false;
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public class Notifications
    {
        public Subject<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosing { get; } =
            new Subject<(IReceiptPrinter receiptPrinter, IViewManager viewManager)>();
    }
}

namespace Resto.Front.Api.UI
{
    public enum ButtonWidth
    {
        Default,
        Long
    }

    /// <summary>
    /// Окна кассы; их передаёт плагину сам iikoFront.
    /// </summary>
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
        bool? ShowYesNoCancelPopup(string title, string message);
        string ShowKeyboard(string title, string initialText, bool isMultiline);
        int ShowChooserPopup(string title, IReadOnlyList<string> items, int selectedIndex = -1, ButtonWidth buttonWidth = ButtonWidth.Default);
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class ViewManagerExtensions
    {
        public static T ShowChooserPopup<T>(this IViewManager viewManager, string title, IReadOnlyList<T> items, Func<T, string> getText, T selectedItem)
        {
            var list = new List<T>(items);
            var index = viewManager.ShowChooserPopup(title, list.ConvertAll(item => getText(item)), list.IndexOf(selectedItem));
            return index < 0 ? default : list[index];
        }
    }
}
