using LiteDB;

namespace LormeDor.Plugins.Stickers4Kitchen.Labels
{
    /// <summary>
    /// Размер этикетки, мм: длина (Height) и ширина (Width)
    /// </summary>
    public class LabelSize
    {
        public int Height { get; }
        public int Width { get; }

        /// <summary>
        /// LiteDB builds the object through this constructor. The parameter names must keep
        /// matching the Height and Width properties.
        /// </summary>
        [BsonCtor]
        public LabelSize(int height, int width)
        {
            Height = height;
            Width = width;
        }

        public override string ToString()
        {
            // Width comes first, so a 60 mm wide, 120 mm long label shows as "60 x 120" in the
            // size chooser.
            return $"{Width} x {Height}";
        }
    }
}
