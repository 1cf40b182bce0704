/*
 * Keeps the current label size in static state shared by every instance and persists the chosen
 * size in a database collection. CreateCollection must run first; otherwise the parameterless
 * constructor finds no stored size and uses (120, 60). Constructing with a LabelSize replaces the
 * stored entry, logs the choice and shows a notification.
 */
using LormeDor.Plugins.Stickers4Kitchen.Labels;
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.Linq;

namespace LormeDor.Plugins.Stickers4Kitchen.Handlers
{
    public class LabelSizeHandler
    {
        public static (int Height, int Width) LabelSize { get; set; }
        public static string SizeDescription { get; set; }

        public static string AddressOffset { get; set; }
        public static string Text1Offset { get; set; }
        public static string Text2Offset { get; set; }
        public static string Text3Offset { get; set; }
        public static string Text4Offset { get; set; }
        public static string Text5Offset { get; set; }

        const string _name = "LableSize";
        static LiteDatabaseCollection<LabelSize> _labelSize;

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                // On failure the error is only logged and _labelSize stays unset.
                _labelSize = dataBase.CreateNewCollection<LabelSize>(_name);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public LabelSizeHandler()
        {
            // Takes the first stored entry; because selection clears the collection before adding,
            // this is the last size chosen.
            var size = _labelSize?.GetAllEntities().FirstOrDefault();
            LabelSize = size != null
                ? (size.Height, size.Width)
                : (120, 60);
        }

        public LabelSizeHandler(LabelSize labelSize)
        {
            LabelSize = (labelSize.Height, labelSize.Width);

            // Clearing first leaves a single stored size for the parameterless constructor to
            // read.
            _labelSize?.RemoveAll();
            _labelSize.AddOrUpdate(labelSize);
            PluginContext.Operations.AddNotificationMessage($"Выбран размер этикеток {labelSize}", "Kitchen");
            PluginContext.Log.Info($"Label size selected {labelSize.Width} x {labelSize.Height}");
        }
    }
}
