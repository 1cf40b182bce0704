// Пример хоста: делает часть iikoFront и не больше — загружает собранный плагин, находит его класс IFrontPlugin
// и спрашивает заглушку лицензий о его модуле PluginLicenseModuleId. Без лицензии плагин не создаётся.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;

namespace ExampleHost
{
    internal static class Program
    {
        private static int Main()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stickers4Kitchen.dll"));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Окна WPF загружаются только в .NET Framework на Windows.
                types = e.Types;
            }

            var pluginType = types.First(t => t != null && typeof(IFrontPlugin).IsAssignableFrom(t));
            var moduleId = pluginType.GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
            Console.WriteLine($"Плагин {pluginType.FullName}, модуль лицензии {moduleId}.");

            if (!LicenseService.IsModuleLicensed(moduleId))
            {
                Console.WriteLine($"Лицензия на модуль {moduleId} не получена: плагин не создан.");
                return 1;
            }

            using ((IFrontPlugin)Activator.CreateInstance(pluginType))
            {
                Console.WriteLine("Плагин запущен.");
            }
            return 0;
        }
    }
}
