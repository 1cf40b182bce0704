using LormeDor.Plugins.Stickers4Kitchen.Labels;
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.Linq;

namespace LormeDor.Plugins.Stickers4Kitchen.Handlers
{
    public class LabelSizeHanlder
    {
        public static (int Width, int Height) LableSize { get; set; }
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
                _labelSize = dataBase.CreateNewCollection<LabelSize>(_name);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(@$"{ex}");
            }
        }

        public LabelSizeHanlder()
        {
            var size = _labelSize?.GetAllEntities().FirstOrDefault();
            LableSize = size != null
                ? (size.Height, size.Width)
                : (120, 60);
        }

        public LabelSizeHanlder(LabelSize lableSize)
        {
            LableSize = (lableSize.Height, lableSize.Width);

            _labelSize?.RemoveAll();
            _labelSize.AddOrUpdate(lableSize);
            PluginContext.Operations.AddNotificationMessage($"Выбран размер этикеток {lableSize}", "Kitchen");
            PluginContext.Log.Info($"Label size selected {lableSize.Width} x {lableSize.Height}");
        }
    }
}
