/*
 * Builds a ZPL print job for a product label as a single string. GetActLabel reads the product's
 * first barcode, shelf life, names, description and price, plus configuration settings and the
 * host restaurant's legal details. It joins fixed-position ZPL fields between ^XA and ^XZ, then
 * passes the result through ReturnZpl, which rewrites multi-byte characters as underscore-prefixed
 * hex bytes that ^FH fields decode. IsPrintPrice decides whether the price line is printed.
 */
using LormeDor.Front.Plugin.Kitchen.WPF;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using System;
using System.Globalization;
using System.Linq;
using System.Text;


namespace LormeDor.Front.Plugin.Kitchen.Labels
{
    public static class ProductLabel
    {
        private static string ReturnZpl(string newZplCommand)
        {
            // Each distinct character whose UTF-8 form takes more than one byte is replaced
            // everywhere by its bytes as lowercase two-digit hex, each preceded by an underscore.
            // A two-byte letter therefore becomes six ASCII characters of the form _xx_yy, while
            // ASCII characters, and so the ZPL commands themselves, pass through unchanged.
            var cyrillicSymbols = newZplCommand.Distinct().Select(c => c.ToString()).Select(c => new { key = c, UTF8Bytes = Encoding.UTF8.GetBytes(c) }).Where(c => c.UTF8Bytes.Length > 1);
            foreach (var symbol in cyrillicSymbols)
            {
                var newWord = string.Join("", symbol.UTF8Bytes.Select(c => "_" + BitConverter.ToString(new byte[] { c }).ToLower()).ToArray());
                newZplCommand = newZplCommand.Replace(symbol.key, newWord);
            }

            return newZplCommand;
        }

        public static string GetActLabel(IProduct product, decimal? weight)
        {
            string barcode = "";
            // Only the first barcode is used; with none, the barcode field at the end of the label
            // is skipped.
            if (product.BarcodeContainers.Count > 0)
            {
                barcode = product.BarcodeContainers[0].Barcode;
            }
            string expirationTime = "";

            if (product.ExpirationTime != null)
            {
                // Days, hours and minutes of the shelf life are formatted, parsed back to numbers
                // and added to the current time. For example, 2 days 6 hours printed at 10:00
                // gives 16:00 two days later. With no shelf life the best-before field stays
                // empty.
                double days = Convert.ToDouble(product.ExpirationTime.Value.ToString("dd"));
                double hours = Convert.ToDouble(product.ExpirationTime.Value.ToString("hh"));
                double minutes = Convert.ToDouble(product.ExpirationTime.Value.ToString("mm"));
                DateTime dateTime = DateTime.Now;
                dateTime = dateTime.AddDays(days);
                dateTime = dateTime.AddHours(hours);
                dateTime = dateTime.AddMinutes(minutes);
                expirationTime = dateTime.ToString("dd.MM.yy HH:mm");
            }


            string zplCommand = string.Empty;
            zplCommand += "^XA";

            // LogoZPL is inserted verbatim, so it must already be valid ZPL.
            if (Properties.Configuration.Default.PrintLabelCap)
            {
                zplCommand += "^FO90,25^LH0,7";
                zplCommand += (string.IsNullOrEmpty(Properties.Configuration.Default.LogoZPL)) ? String.Empty : Properties.Configuration.Default.LogoZPL;
            }

            zplCommand += "^CF0,60";
            zplCommand += "^CWT,E:TT0003M_.FNT";
            zplCommand += "^CI28";
            zplCommand += "^CF0,30";
            zplCommand += "^FO15,79";
            zplCommand += "^FB410,3,1,C^FH^FD" + product.ForeignName + "^FS";
            zplCommand += "^CF0,20";
            zplCommand += "^CWT,E:TT0003M_.FNT";
            zplCommand += "^CI28";
            zplCommand += "^CW0,20";
            zplCommand += "^FO40,172";
            zplCommand += "^FH^FDИзготовлено: " + DateTime.Now.ToString("dd.MM.yy HH:mm") + "^FS";
            zplCommand += "^FO40,197^FH^FDГоден до: " + expirationTime + "^FS";
            // With a weight the price is weight times unit price, e.g. 0.45 × 300 = 135.00;
            // otherwise it is the unit price. Both are rounded to two decimals and formatted with
            // the current culture.
            zplCommand += IsPrintPrice ? string.Format("^FO39,222^CF0,25^FH^FDЦена: {0}р^FS", weight.HasValue ? Math.Round((weight.Value * product.Price), 2) : Math.Round(product.Price, 2)) : String.Empty;
            // The invariant culture keeps a dot as the decimal separator. Without a weight, the
            // product's foreign description is printed and no unit follows.
            zplCommand += "^CF0,20^CWT,E:TT0003M_.FNT^CI28^CW0,15^^FO40,328^FH^FDВес: " + (weight.HasValue ? weight.Value.ToString(CultureInfo.InvariantCulture) : product.DescriptionForeign) + " " + ((weight.HasValue) ? "кг" : string.Empty) + "^FS";
            zplCommand += "^FO40,355^FH^FDПродукт в открытой упаковке не хранить.^FS";
            zplCommand += "^FO34,380^FH^FD Продукт готов к употреблению.^FS";
            zplCommand += "^FO34,405^FH^FD Может содержать следы горчицы, орехов^FS";
            zplCommand += "^FO34,425^FH^FD кунжута, молочных продуктов, ракообразных,^FS";
            zplCommand += "^FO34,445^FH^FD рыбы, злаков, содержащих глютен^FS";
            zplCommand += "^FO40,472^FB400,10,1,L^FH^FD" + product.Description + "^FS";
            zplCommand += "^FO40,685^FB400,8,2,L^FH^FD" + GetFormattedAddress() + "^FS";
            zplCommand += "^FO45,915^FH^FDОставьте отзыв:^FS";
            // The QR code encodes the configured URL followed by today's date as yyyy-MM-dd; ^FH\\
            // makes the backslash this field's hex indicator.
            zplCommand += "^FT255,950^BQN,3,4^FH\\^FDLA," + Properties.Configuration.Default.UrlForQr + DateTime.Now.ToString("yyyy-MM-dd") + "^FS";
            zplCommand += "^FO50,50^FT395,930^GFA,462,462,6,,::0FE0FFE0FE,0FF0FFE0FE,0FE0FFE0FE,0F00F1E0F,0F00F0E0F,:::::::0F00F1E0F,0F80FBE0F,0FF0FFE0F,:0FE0FFE0F,0F00F1E0F,:0F00F0E0F,:::::::0FC0F0E0FC,0FF0F0E0FE,:,:::07JFE04,0NF8,0CJ07FF8,0CJ03FF8,::::0CJ03FE8,0CJ03008,:::0CJ03018,0CJ03078,0CJ030F,0CJ030E,0EJ060E,06J060E,07J0C0E,03800380E,01E00700E,007E7C00E,001EFI0E,I0EEI0E,I06CI0E,:::I0EEI0E,I0C6I0E,001C7I0E,00383800E,00701E00E,07C00FC0E,,::::^FS";
            zplCommand += (!string.IsNullOrEmpty(barcode)) ? "^BY2,1,40^FO40,255^BC^FD" + barcode + "^FS" : string.Empty;

            zplCommand += "^XZ";

            return ReturnZpl(zplCommand);
        }

        private static string GetFormattedAddress()
        {
            return "Произведено: " + PluginContext.Operations.GetHostRestaurant().LegalName + " "
                    + PluginContext.Operations.GetHostRestaurant().LegalAddress + " Адрес изготовителя: "
                    + PluginContext.Operations.GetHostRestaurant().Address;
        }

        /// <summary>
        /// Read from PrintSettings.IsCheck once, when the class is first used; later changes must
        /// be assigned here.
        /// </summary>
        public static bool IsPrintPrice { get; set; } = PrintSettings.IsCheck;
    }
}
