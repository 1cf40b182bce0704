/*
 * Builds ZPL print commands for product stickers as strings, from product data in the front API,
 * plugin settings and the label size held by LabelSizeHandler. GetActLabel gathers the product's
 * name, expiry, price, barcode and weight. It splits the description into sections with
 * GetDescription and adds the host restaurant's address and a dated QR code. It stacks the text
 * blocks using line counts from GetCountOfStrings and positions from GetVerticalCoordinate. The
 * finished command goes through ReturnZpl, which rewrites each multibyte character as
 * underscore-prefixed UTF-8 hex for the ^FH fields. GetTestLabel either escapes a supplied command
 * or builds a fixed sample the same way, and ConvertTextToHex is a separate table-driven
 * per-character encoder.
 */
using System.Globalization;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using System.Text;
using System;
using System.Linq;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;

namespace LormeDor.Plugins.Stickers4Kitchen.Labels
{
    /// <summary>
    /// Класс, формируемый код для печати стикера
    /// </summary>
    public static class ProductLabel
    {
        /// <summary>
        /// Замена многобайтовых символов на шестнадцатеричные коды UTF-8
        /// </summary>
        private static string ReturnZpl(string newZplCommand)
        {
            // Takes each distinct character once and keeps only those whose UTF-8 form needs more
            // than one byte. ASCII characters never match, so all ZPL command text and the ^GFA
            // hex data stay as they are. The query is lazy, but its source is the string instance
            // passed in, so reassigning newZplCommand inside the loop does not change what is
            // enumerated.
            var keys = newZplCommand
                .Distinct()
                .Select(c => c.ToString())
                .Select(c => new { key = c, UTF8Bytes = Encoding.UTF8.GetBytes(c) })
                .Where(c => c.UTF8Bytes.Length > 1);

            foreach (var item in keys)
            {
                // Prefixes each UTF-8 byte with an underscore and writes it as two lowercase hex
                // digits: a character encoded as the bytes 0xD0 0x9F becomes "_d0_9f". The
                // underscore is the default hex indicator that ^FH enables in the following field.
                var valueToInsert = string.Join("", item.UTF8Bytes.Select(c => "_" + BitConverter.ToString(new[] { c }).ToLower()).ToArray());

                // Replace swaps every occurrence of the character at once, and the inserted text
                // is pure ASCII, so later iterations never find and escape it again.
                newZplCommand = newZplCommand.Replace(item.key, valueToInsert);
            }

            // A command with no multibyte characters comes back unchanged.
            return newZplCommand;
        }

        /// <summary>
        /// Получение ZPL-кода для данных из весов
        /// </summary>
        public static string GetActLabel(IProduct product, decimal? weight = null)
        {
            // Top of the first stacked description block in dots; each later block starts below
            // the one before it via GetVerticalCoordinate.
            var startVerticalIndex = 310;
            // Both are assigned inside the concatenation below. Each ^FB stores its line count
            // here, and the next ^FO computes its position from it. This works because C#
            // evaluates the + operands left to right, so reordering the blocks changes which count
            // feeds which position.
            int stringCount;
            int verticalIndex;

            // ZPL's line-break sequence inside a ^FB field block, appended after the product name
            // so the name block ends with a new line.
            var circumflex = "\\&";
            // Fixed notice printed on every label as the first description block, before the
            // sections taken from the product description.
            var defrostProduct = "Продукт в открытой упаковке не хранить. Продукт готов к употреблению. Может содержать следы горчицы, орехов, кунжута, молочных продуктов, ракообразных, рыбы, злаков, содержащих глютен.";

            // A section whose heading is missing comes back as an empty string. Its ^FB then gets
            // zero lines, yet it still moves the next block down by one 20-dot step.
            var (storageConditions, compound, foodstuff) = GetDescription(product.Description);

            // Queried from the host restaurant each time a label is built.
            var address = GetFormattedAddress();

            // The payload is the configured URL with today's date appended as yyyy-MM-dd, so codes
            // printed on different days differ. Those 10 date characters count toward the length
            // thresholds in GetQrCoordinates.
            var qrData = Properties.Settings.Default.UrlForQr + DateTime.Now.ToString("yyyy-MM-dd");

            // The horizontal value positions the QR field, and the second value becomes the ^BQ
            // magnification.
            var (qrHorizontalIndex, qrVerticalIndex) = GetQrCoordinates(qrData);

            // Field-block width is the label Width scaled by 8 minus 80, so a Width of 58 gives
            // 58*8-80 = 384. Line counts in GetCountOfStrings are derived from Width separately,
            // not from this value.
            var width = LabelSizeHandler.LabelSize.Width * 8-80;
            // Scaled the same way minus 50, so a Height of 100 gives 750. The address, the three
            // review lines, the QR code and the small graphic are placed relative to it, while the
            // upper blocks use fixed or stacked positions.
            var height = LabelSizeHandler.LabelSize.Height * 8-50;


            // Built as one expression and escaped once by ReturnZpl. GetLogo's ^LH120,20 moves the
            // origin for the logo only; the following ^LH0,0 restores it, so every later ^FO
            // counts from the label corner. ^CI28 selects UTF-8, which the _xx escapes rely on,
            // and each text ^FD follows ^FH. Rows 150 to 290 are fixed, and the four description
            // blocks stack from 310. With height 750 the address starts at 570 and the QR ^FT y is
            // 770.
            var commandAct =
                // Начало процесса печати
                "^XA" +
                //// Заголовок
                GetLogo() +
                //// Начало формирования этикетки.
                "^LH0,0" +
                //// Разводящий код статична и задается 28 знаком в таблице кодировки DC0-DC4 в драйвере принтера.
                "^CI28" +
                //// Стартовая позиция блока для печати названия продукта
                "^CF0,30" +
                "^FO30,80" +
                //// Ширина поля, число строк – 3, межстрочный интервал – 1, центрирование текста.
                string.Format("^FB{0},3,1,C", width) +
                //// Название продукта
                $"^FH^FD{product.ForeignName}{circumflex}^FS" +
                //// Стартовая позиция блока для печати информации о дате
                "^CF0,20" +
                "^FO20,150" +
                //// Дата изготовления
                string.Format("^FH^FDИзготовлено: {0:dd.MM.yy HH:mm}^FS", DateTime.Now) +
                //// Дата упаковки + Срок хранения
                "^FO20,170" +
                $"^FH^FDГоден до: {GetDate(product)}^FS" +
                //// Стартовая позиция блока для печати информации о цены товара
                "^FO20,190" +
                //// Полная цена
                GetPrice(weight, product) +
                //// Штрихкод
                //// Размер поля — «Выравнивание» – 2.Высота штрихкода – 3.Высота букв – 40.
                GetBarcode(product) +
                //// Стартовая позиция блока для печати информации о весе товара
                "^FO20,290" +
                //// Вес
                string.Format("^FB{0},1,0,L", width) +
                $"^FH^FDВес:{GetWeight(weight, product)}^FS" +
                //// Информация о страховке продукта, хранении,пищевой ценности
                $"^FO20,{startVerticalIndex}" +
                string.Format("^FB{0},{1},0,L", width, stringCount = GetCountOfStrings(defrostProduct)) +
                $"^FH^FD{defrostProduct}^FS" +
                $"^FO20,{verticalIndex = GetVerticalCoordinate(startVerticalIndex, stringCount)}" +
                string.Format("^FB{0},{1},0,L", width, stringCount = GetCountOfStrings(storageConditions)) +
                $"^FH^FD{storageConditions}^FS" +
                $"^FO20,{verticalIndex = GetVerticalCoordinate(verticalIndex, stringCount)}" +
                string.Format("^FB{0},{1},0,L", width, stringCount = GetCountOfStrings(compound)) +
                $"^FH^FD{compound}^FS" +
                $"^FO20,{verticalIndex = GetVerticalCoordinate(verticalIndex, stringCount)}" +
                string.Format("^FB{0},{1},0,L", width, stringCount = GetCountOfStrings(foodstuff)) +
                $"^FH^FD{foodstuff}^FS" +
                $"^FO20,{height-180}" +
                string.Format("^FB{0},{1},0,L", width, stringCount = GetCountOfStrings(address)) +
                $"^FH^FD{address}^FS" +

                $"^FO20,{height-40}^FH^FDМного^FS" +
                $"^FO20,{height-20}^FH^FDВпечатлений?^FS" +
                $"^FO20,{height}^FH^FDОставьте отзыв:^FS" +

                //// Информация о QR-коде
                string.Format("^FT{0},{1}", qrHorizontalIndex, height+20) +
                //// Версия QR кода
                string.Format("^BQN,2,{0}", qrVerticalIndex) +
                $"^FH^FDLA,{qrData}^FS" +
                //// Изображение
                "^FO50,50" +
                $"^FT370,{height-60}" +
                "^GFA,462,462,6,,::0FE0FFE0FE,0FF0FFE0FE,0FE0FFE0FE,0F00F1E0F,0F00F0E0F,:::::::0F00F1E0F,0F80FBE0F,0FF0FFE0F,:0FE0FFE0F,0F00F1E0F,:0F00F0E0F,:::::::0FC0F0E0FC,0FF0F0E0FE,:,:::07JFE04,0NF8,0CJ07FF8,0CJ03FF8,::::0CJ03FE8,0CJ03008,:::0CJ03018,0CJ03078,0CJ030F,0CJ030E,0EJ060E,06J060E,07J0C0E,03800380E,01E00700E,007E7C00E,001EFI0E,I0EEI0E,I06CI0E,:::I0EEI0E,I0C6I0E,001C7I0E,00383800E,00701E00E,07C00FC0E,,::::"+
                "^FS"+
                //// Конец процесса печати
                "^XZ";


            // Escaping runs on the finished command, so it covers the product name, description
            // sections, address and fixed Cyrillic captions alike.
            return ReturnZpl(commandAct);
        }
        /// <summary>
        /// Получение ZPL-кода логотипа
        /// </summary>
        private static string GetLogo()
        {
            // With the cap setting off, both the logo and its ^LH shift are left out; the caller's
            // ^LH0,0 follows either way, so the rest of the layout does not move.
            if (!Properties.Settings.Default.PrintLabelCap)
            {
                return string.Empty;
            }
            // ^LH120,20 offsets the origin for the graphic. ^GFA carries the bitmap as compressed
            // ASCII hex, with a header giving total and per-row byte counts. There is no ^XA or
            // ^XZ here because the string is spliced into the caller's command.
            return (@"^LH120,20^GFA,1080,1080,20,,K0C,I03FFC,003IFE,01KF,07KF8,0LF8,1LFC,:3LFC1C1C,3KF9E3C1C,3IFC19E3C1C1,3IF808E3C1C18I03C01C,3F03088F3C1C1CI03C03E,3E01188F3C1C1EI03E07E,3E311C4F3C1E0EI03F07E,3E391C4F3C1E0FI03F0FEK038K0E,3E201C477C1EK03F8FE3C3E1FF0FFC7FC,1E208847FC1FK03F9FE3C3E3FF8FFCFFE,1E3880CFFC1FCJ03FDFE3C3E3EFCFFCFBF,1E00C1MF9I03IFE3C3E7C7CF81F1F,1F01PF8003DFBE3FFE7C3CF81F0F,0F87PF8003CFBE3FFE7C3CF81F0F,0SF8003CF3E3FFE7C3CF81F0F,0MF87IFJ03C73E3E3E7C3CF81F0F,07KFE00FF8J03C03E3C3E7C7CF81F1F,07KFC007FK03C03E3C3E3FF8F80FFE,07KF8003EK03C03E3C3E3FF8F80FFE,03KF0783E0FI03C03E3C3E1FF0F803FC,01JFE0F83C1F8,00IFDE0FC3C1F8,I0FEDE0IFC1F8,I07E1E0IFC1F8,::I07C1E0FC3C1F8,I07C1E0F83E0F,I0381F0703E0FI01FFC1FC01F807F00FE01FF,K03FI03EK01FFC3FF07FE0FF81FF07FF,K07F8007FK01FFC7FF8IF1FFC3FF87FF,K0FFC01FFCJ01E7C7CF8F9F3E3E7C7CF0F,I07PF8001E3CF879F0F3E3E7C7CF0F,I07PF8001E3CF87DF003C1E7C00F9F,I07PFI01E3CF87DF003C1E7C007FF,I07PFI01E3CF879F003C1E7C003FF,I03F03FFE00FFI03E3CF878F0F3E3E7C7C3FF,I03C00FF800FEI07C3C7CF8F9F3E3E7EFC78F,I018007FI0FEI07C3C7FF8FFE1FFC3FF878F,I01I03EI0FCI0787C3FF07FC0FF81FF0F1F,K0783E0F0F8I0603C0FC01F003E007C0F0F,K0FCFC1F0F,K0IFC1F0C,K03FFE0F,,^FS");
        }
        /// <summary>
        /// Получение даты, которая высчитывается отностительно дней добавленных для продукта
        /// </summary>
        private static string GetDate(IProduct product)
        {
            // Stays empty when there is no expiration time, and the label then prints the "Годен
            // до:" caption with nothing after it.
            string date = string.Empty;

            // ExpirationTime is nullable, and only a present value is read.
            if (product.ExpirationTime != null)
            {
                // Reads the day, hour and minute parts by formatting the value with the dd, hh and
                // mm patterns and parsing the digits back as numbers.
                double days = Convert.ToDouble(product.ExpirationTime.Value.ToString("dd"));
                double hours = Convert.ToDouble(product.ExpirationTime.Value.ToString("hh"));
                double minutes = Convert.ToDouble(product.ExpirationTime.Value.ToString("mm"));
                // A value that formats as 02, 06 and 30 gives the moment of printing plus 2 days,
                // 6 hours and 30 minutes. It is formatted to the minute like the "Изготовлено"
                // line.
                date = DateTime.Now.AddDays(days).AddHours(hours).AddMinutes(minutes).ToString("dd.MM.yy HH:mm");
            }
            return date;
        }

        /// <summary>
        /// Initialized from WPF.PrintSettings.IsCheck once, when the class is first initialized.
        /// Later changes there are not seen unless something assigns this property, and GetPrice
        /// reads it on every call.
        /// </summary>
        public static bool IsPrintPrice { get; set; } = WPF.PrintSettings.IsCheck;


        /// <summary>
        /// Получение ZPL-кода цены
        /// </summary>
        private static string GetPrice(decimal? weight, IProduct product)
        {
            // With a weight, the total is weight times unit price; without one, it is the unit
            // price alone. Both round to 2 places away from zero, so 0.125 becomes 0.13 where the
            // default banker's rounding would give 0.12.
            var price = weight.HasValue ? Math.Round(weight.Value * product.Price, 2, MidpointRounding.AwayFromZero)
                                        : Math.Round(product.Price, 2, MidpointRounding.AwayFromZero);

            // The price is computed before this check but discarded when printing is off, and the
            // label then has no price field at all.
            if (!IsPrintPrice)
            {
                return string.Empty;
            }
            // Carries its own ^FO20,190, the same origin the caller writes before it. {price} is
            // formatted with the current culture, so its decimal separator follows the machine's
            // settings, unlike the weight.
            return
                "^FO20,190" +
                $"^FH^FDЦена: {price}р.^FS";
        }

        /// <summary>
        /// Получение ZPL-кода баркода
        /// </summary>
        private static string GetBarcode(IProduct product)
        {
            // Only the first barcode container is read. With no containers, or an empty barcode in
            // the first one, the method returns an empty string and the label has no barcode.
            var barcode = product.BarcodeContainers.Count > 0
                ? product.BarcodeContainers[0].Barcode
                : string.Empty;
            // ^BY2,3,40 sets module width 2, wide-to-narrow ratio 3 and bar height 40 dots. ^BC
            // prints Code 128 at 20,225, between the price row and the weight row at 290.
            barcode = string.IsNullOrEmpty(barcode) ? string.Empty : "^FO20,225^BY2,3,40^BC^FD" + barcode + "^FS";
            return barcode;
        }

        /// <summary>
        /// Полчение числа строк в тексте, отталкиваясь от длины строки
        /// </summary>
        private static int GetCountOfStrings(string text)
        {
            // Characters per line, derived from label Width as Width*0.8-7 rounded: 58 gives
            // round(39.4) = 39. Width must make this positive, since a result of 0 divides by zero
            // below.
            var maxStringTextLength = (int)Math.Round(LabelSizeHandler.LabelSize.Width * .8 - 7);
            // Decimal division keeps the fraction, so 190 characters over 39 per line give about
            // 4.87.
            var countStringPart = (decimal)text.Length / maxStringTextLength;

            // Rounds up to a whole number of lines. For 4.87, Round gives 5, which is not below
            // 4.87, so the result is 5. For 4.2, Round gives 4, which is below 4.2, so it becomes
            // 5. An exact 4.0 stays 4, and empty text gives 0. Decimal Math.Round uses banker's
            // rounding, but the comparison still lifts 4.5, rounded to 4, up to 5.
            return Math.Round(countStringPart) < countStringPart
                ? (int)(Math.Round(countStringPart) + 1)
                : (int)Math.Round(countStringPart);
        }

        /// <summary>
        /// Рассчет вертикальной координаты для блок с текстом
        /// </summary>
        private static int GetVerticalCoordinate(int startIndex, int countOfStrings)
        {
            // Each line counts as 20 dots, matching the ^CF0,20 font the blocks print in, plus one
            // spare line as a gap. From 310 with 5 lines: 310 + 20*(5+1) = 430. An empty block
            // still advances 20.
            return startIndex + 20 * (countOfStrings + 1);
        }

        /// <summary>
        /// Получение координат для QR кода
        /// </summary>
        private static (int qrHorizontalIndex, int qrVerticalIndex) GetQrCoordinates(string qrData)
        {
            // The ifs below are not exclusive: each later test overrides the earlier ones, so the
            // highest threshold reached wins. Length 54 satisfies both the 18–54 and the
            // 54-or-more tests and ends at 270 and 3. Length 120 ends at 285 and 2.
            var qrHorizontalIndex = 285;
            var qrVerticalIndex = qrData.Length < 18 ? 4 : 3;
            // Every length matches at least one of the first three tests, so the starting values
            // are always confirmed or replaced.
            if (qrData.Length <= 17)
            {
                qrHorizontalIndex = 285;
                qrVerticalIndex = 4;
            }
            // Payloads here are at least 10 characters, the appended date alone. A 40-character
            // URL gives 50 and lands on 295 and 3.
            if (qrData.Length >= 18 && qrData.Length <= 54)
            {
                qrHorizontalIndex = 295;
                qrVerticalIndex = 3;
            }
            if (qrData.Length >= 54)
            {
                qrHorizontalIndex = 270;
                qrVerticalIndex = 3;
            }
            if (qrData.Length >= 79)
            {
                qrHorizontalIndex = 255;
                qrVerticalIndex = 3;
            }
            // From 107 characters on, the magnification drops to 2, and the x position is then
            // shifted per threshold.
            if (qrData.Length >= 107)
            {
                qrHorizontalIndex = 285;
                qrVerticalIndex = 2;
            }
            if (qrData.Length >= 136)
            {
                qrHorizontalIndex = 275;
                qrVerticalIndex = 2;
            }
            if (qrData.Length >= 156)
            {
                qrHorizontalIndex = 265;
                qrVerticalIndex = 2;
            }
            return (qrHorizontalIndex, qrVerticalIndex);
        }

        /// <summary>
        /// Получение строки веса
        /// </summary>
        private static string GetWeight(decimal? weight, IProduct product)
        {
            // With a weight, the number is formatted with the invariant culture, so 0.355 always
            // prints as "0.355 кг" with a dot. Without one, DescriptionForeign is printed followed
            // by a single space and no unit.
            return (weight.HasValue ? weight.Value.ToString(CultureInfo.InvariantCulture) : product.DescriptionForeign) + " " +
                   (weight.HasValue ? "кг" : string.Empty);
        }

        /// <summary>
        /// Парсинг описания
        /// </summary>
        private static (string storageConditions, string compound, string foodstuff) GetDescription(string description)
        {
            // Finds each heading's first occurrence; a missing heading gives -1.
            var compoundIndex = description.IndexOf("Состав");
            var storageConditionsIndex = description.IndexOf("Условия хранения");
            var foodstuffIndex = description.IndexOf("Пищевая ценность");

            // Each section runs from its own heading to the nearest other heading after it, or to
            // the end of the text. For the composition: if the storage heading is absent or
            // earlier, the end is the nutrition heading when that lies after it, else the text
            // end. Otherwise the end is whichever of nutrition or storage comes first after it.
            var (compoundStartPosition, compoundLength) = (storageConditionsIndex == -1 || storageConditionsIndex < compoundIndex)
                                                            ? (foodstuffIndex == -1 || foodstuffIndex < compoundIndex ? (compoundIndex, description.Length - compoundIndex) : (compoundIndex, foodstuffIndex - compoundIndex))
                                                            : (compoundIndex, (foodstuffIndex > compoundIndex && foodstuffIndex < storageConditionsIndex ? foodstuffIndex : storageConditionsIndex) - compoundIndex);

            // The same rule for storage conditions, with composition and nutrition as possible end
            // markers. In the test description (nutrition at 0, then storage, then composition),
            // storage ends where the composition heading begins.
            var (storageConditionsStartPosition, storageConditionsLength) = (compoundIndex == -1 || compoundIndex < storageConditionsIndex)
                                                                            ? (foodstuffIndex == -1 || foodstuffIndex < storageConditionsIndex ? (storageConditionsIndex, description.Length - storageConditionsIndex) : (storageConditionsIndex, foodstuffIndex - storageConditionsIndex))
                                                                            : (storageConditionsIndex, (foodstuffIndex > storageConditionsIndex && foodstuffIndex < compoundIndex ? foodstuffIndex : compoundIndex) - storageConditionsIndex);

            // The same rule for nutrition. In that test description it ends at the storage
            // heading, while composition, with no heading after it, runs to the end of the text.
            var (foodstuffStartPosition, foodstuffLength) = (storageConditionsIndex == -1 || storageConditionsIndex < foodstuffIndex)
                                                                                  ? (compoundIndex == -1 || compoundIndex < foodstuffIndex ? (foodstuffIndex, description.Length - foodstuffIndex) : (foodstuffIndex, compoundIndex - foodstuffIndex))
                                                                                  : (foodstuffIndex, (compoundIndex > foodstuffIndex && compoundIndex < storageConditionsIndex ? compoundIndex : storageConditionsIndex) - foodstuffIndex);

            // A section is cut only when its heading exists, so lengths computed above from a -1
            // index are never used. Each found section keeps its heading text and gets a trailing
            // newline. The printed order of storage, composition and nutrition is set by the
            // caller, not by their order in the description.
            var storageConditions = storageConditionsIndex != -1
                ? description.Substring(storageConditionsStartPosition, storageConditionsLength) + "\n"
                : string.Empty;

            var compound = compoundIndex != -1
                ? description.Substring(compoundStartPosition, compoundLength) + "\n"
                : string.Empty;

            var foodstuff = foodstuffIndex != -1
                ? description.Substring(foodstuffStartPosition, foodstuffLength) + "\n"
                : string.Empty;

            return (storageConditions, compound, foodstuff);
        }
        /// <summary>
        /// Получение адреса с формированием 
        /// </summary>
        private static string GetFormattedAddress()
        {
            // Joins the legal name, legal address and address of the host restaurant from the
            // front API, calling GetHostRestaurant three times. The Cyrillic captions are escaped
            // later by ReturnZpl.
            return "Произведено: " + PluginContext.Operations.GetHostRestaurant().LegalName + " " +
                   PluginContext.Operations.GetHostRestaurant().LegalAddress + " Адрес изготовителя: " +
                   PluginContext.Operations.GetHostRestaurant().Address;
        }

        /// <summary>
        /// Тестовая печать этикетки
        /// </summary>
        internal static string GetTestLabel(string command)
        {
            // Follows GetActLabel's layout with sample data and fixed coordinates for a 400-dot
            // field width, so positions do not depend on the label size. Line counts still come
            // from GetCountOfStrings, which reads LabelSize.Width.
            var startVerticalIndex = 310;
            int stringCount;
            int verticalIndex;

            var circumflex = "\\&";
            // The sample lists nutrition, storage and composition in that order, unlike the
            // printing order, so it exercises GetDescription's handling of headings in any order.
            var (storageConditions, compound, foodstuff) = GetDescription("Пищевая ценность: белки - 8г, жиры - 8г, углеводы - 28г, калорийность - 217 ккал. Условия хранения: хранить при температуре от 5 до +25. Состав: мука пшеничная в/с, сметана, яйцо, сливочное масло, соль, сода, картофель, говядина, репчатый лук, сливочное масло, соль, перец ч/м.");

            var defrostProduct = "Продукт в открытой упаковке не хранить. Продукт готов к употреблению. Может содержать следы горчицы, орехов, кунжута, молочных продуктов, ракообразных, рыбы, злаков, содержащих глютен.";

            var address = GetFormattedAddress();     

            var qrData = Properties.Settings.Default.UrlForQr + DateTime.Now.ToString("yyyy-MM-dd");

            var (qrHorizontalIndex, qrVerticalIndex) = GetQrCoordinates(qrData);

            // The sample price is always printed and the logo below is always included, regardless
            // of IsPrintPrice and PrintLabelCap.
            decimal price = 120;
            var name = "Эчпочмак с говядиной (бездрожжевой)";

            // A non-empty command from the caller is used as given and only escaped; otherwise the
            // sample is assembled. Its expiry is now plus one day, and the barcode and weight are
            // fixed. The footer sits at 670 and 870 to 910, and the QR ^FT y is 900. The fourth
            // block's position is computed without being stored because nothing after it needs it.
            command = !string.IsNullOrEmpty(command) ? command : $@"^XA^LH120,20^GFA,1080,1080,20,,K0C,I03FFC,003IFE,01KF,07KF8,0LF8,1LFC,:3LFC1C1C,3KF9E3C1C,3IFC19E3C1C1,3IF808E3C1C18I03C01C,3F03088F3C1C1CI03C03E,3E01188F3C1C1EI03E07E,3E311C4F3C1E0EI03F07E,3E391C4F3C1E0FI03F0FEK038K0E,3E201C477C1EK03F8FE3C3E1FF0FFC7FC,1E208847FC1FK03F9FE3C3E3FF8FFCFFE,1E3880CFFC1FCJ03FDFE3C3E3EFCFFCFBF,1E00C1MF9I03IFE3C3E7C7CF81F1F,1F01PF8003DFBE3FFE7C3CF81F0F,0F87PF8003CFBE3FFE7C3CF81F0F,0SF8003CF3E3FFE7C3CF81F0F,0MF87IFJ03C73E3E3E7C3CF81F0F,07KFE00FF8J03C03E3C3E7C7CF81F1F,07KFC007FK03C03E3C3E3FF8F80FFE,07KF8003EK03C03E3C3E3FF8F80FFE,03KF0783E0FI03C03E3C3E1FF0F803FC,01JFE0F83C1F8,00IFDE0FC3C1F8,I0FEDE0IFC1F8,I07E1E0IFC1F8,::I07C1E0FC3C1F8,I07C1E0F83E0F,I0381F0703E0FI01FFC1FC01F807F00FE01FF,K03FI03EK01FFC3FF07FE0FF81FF07FF,K07F8007FK01FFC7FF8IF1FFC3FF87FF,K0FFC01FFCJ01E7C7CF8F9F3E3E7C7CF0F,I07PF8001E3CF879F0F3E3E7C7CF0F,I07PF8001E3CF87DF003C1E7C00F9F,I07PFI01E3CF87DF003C1E7C007FF,I07PFI01E3CF879F003C1E7C003FF,I03F03FFE00FFI03E3CF878F0F3E3E7C7C3FF,I03C00FF800FEI07C3C7CF8F9F3E3E7EFC78F,I018007FI0FEI07C3C7FF8FFE1FFC3FF878F,I01I03EI0FCI0787C3FF07FC0FF81FF0F1F,K0783E0F0F8I0603C0FC01F003E007C0F0F,K0FCFC1F0F,K0IFC1F0C,K03FFE0F,,^FS^LH0,0^CI28^CF0,30^FO30,80^FB400,3,1,C^FH^FD{name}{circumflex}^FS^CF0,20^FO20,150" +
                //// Дата изготовления
                string.Format("^FH^FDИзготовлено: {0:dd.MM.yy HH:mm}^FS", DateTime.Now) +
                //// Дата упаковки + Срок хранения
                "^FO20,170" +
                string.Format("^FH^FDГоден до: {0:dd.MM.yy HH:mm}^FS", DateTime.Now.AddDays(1)) +
                //// Цена
                "^FO20,190" +
                $"^FH^FDЦена: {price}р.^FS" +
                //// Штрихкод
                "^FO20,225^BY2,3,40^BC^FD12345567890123^FS" +
                //// Вес
                "^FO20,290^FB400,10,0,L^FH^FDВес: 200г.^FS" +
                //// Информация о страховке продукта, хранении,пищевой ценности
                $"^FO20,{startVerticalIndex}" +
                string.Format("^FB400,{0},0,L", stringCount = GetCountOfStrings(defrostProduct)) +
                $"^FH^FD{defrostProduct}^FS" +
                $"^FO20,{verticalIndex = GetVerticalCoordinate(startVerticalIndex, stringCount)}" +
                string.Format("^FB400,{0},0,L", stringCount = GetCountOfStrings(storageConditions)) +
                $"^FH^FD{storageConditions}^FS" +
                $"^FO20,{verticalIndex = GetVerticalCoordinate(verticalIndex, stringCount)}" +
                string.Format("^FB400,{0},0,L", stringCount = GetCountOfStrings(compound)) +
                $"^FH^FD{compound}^FS" +
                $"^FO20,{GetVerticalCoordinate(verticalIndex, stringCount)}" +
                string.Format("^FB400,{0},0,L", stringCount = GetCountOfStrings(foodstuff)) +
                $"^FH^FD{foodstuff}^FS" +
                $"^FO20,670" +
                string.Format("^FB400,{0},0,L", stringCount = GetCountOfStrings(address)) +
                $"^FH^FD{address}^FS" +
                $"^FO20,870^FH^FDМного^FS" +
                $"^FO20,890^FH^FDВпечатлений?^FS" +
                $"^FO20,910^FH^FDОставьте отзыв:^FS" +
                //// Информация о QR-коде
                string.Format("^FT{0},900", qrHorizontalIndex) +
                //// Версия QR-кода
                string.Format("^BQN,2,{0}", qrVerticalIndex) +
                $"^FH^FDLA,{qrData}^FS" +
                //// Изображение
                "^FO50,50^FT370,830^GFA,462,462,6,,::0FE0FFE0FE,0FF0FFE0FE,0FE0FFE0FE,0F00F1E0F,0F00F0E0F,:::::::0F00F1E0F,0F80FBE0F,0FF0FFE0F,:0FE0FFE0F,0F00F1E0F,:0F00F0E0F,:::::::0FC0F0E0FC,0FF0F0E0FE,:,:::07JFE04,0NF8,0CJ07FF8,0CJ03FF8,::::0CJ03FE8,0CJ03008,:::0CJ03018,0CJ03078,0CJ030F,0CJ030E,0EJ060E,06J060E,07J0C0E,03800380E,01E00700E,007E7C00E,001EFI0E,I0EEI0E,I06CI0E,:::I0EEI0E,I0C6I0E,001C7I0E,00383800E,00701E00E,07C00FC0E,,::::" +
                "^FS"+
                //// Конец процесса печати
                "^XZ";

            // A caller's command gets the same _xx escaping, which the printer decodes only in
            // fields that follow ^FH.
            return ReturnZpl(command);
        }
        /// <summary>
        ///  Конвертирование текста в шестнадцатеричные коды
        /// </summary>
        private static string ConvertTextToHex(string text)
        {
            // Builds the result by string concatenation, one character at a time.
            var retval = "";
            foreach (var e in text.ToCharArray())
            {
                // Cases ending in continue append their fixed underscore-hex sequence and skip the
                // raw append below. Cases ending in break leave the switch and append the
                // character itself, the same as any character with no case. So "Ab1" gives "_41" +
                // "_62" + "1" = "_41_621".
                switch (e)
                {
                    // Multibyte letters map to two-byte sequences written in uppercase hex,
                    // whereas ReturnZpl writes lowercase.
                    case 'й': retval += "_D0_B9"; continue;
                    case 'Й': retval += "_D0_99"; continue;
                    case 'ц': retval += "_D1_86"; continue;
                    case 'Ц': retval += "_D0_A6"; continue;
                    case 'у': retval += "_D1_83"; continue;
                    case 'У': retval += "_D0_A3"; continue;
                    case 'к': retval += "_D0_BA"; continue;
                    case 'К': retval += "_D0_9A"; continue;
                    case 'е': retval += "_D0_B5"; continue;
                    case 'Е': retval += "_D0_95"; continue;
                    case 'н': retval += "_D0_BD"; continue;
                    case 'Н': retval += "_D0_9D"; continue;
                    case 'г': retval += "_D0_B3"; continue;
                    case 'Г': retval += "_D0_93"; continue;
                    case 'ш': retval += "_D1_88"; continue;
                    case 'Ш': retval += "_D0_A8"; continue;
                    case 'щ': retval += "_D1_89"; continue;
                    case 'Щ': retval += "_D0_A9"; continue;
                    case 'з': retval += "_D0_B7"; continue;
                    case 'З': retval += "_D0_97"; continue;
                    case 'х': retval += "_D1_85"; continue;
                    case 'Х': retval += "_D0_A5"; continue;
                    case 'ъ': retval += "_D1_8A"; continue;
                    case 'Ъ': retval += "_D0_AA"; continue;
                    case 'ф': retval += "_D1_84"; continue;
                    case 'Ф': retval += "_D0_A4"; continue;
                    case 'ы': retval += "_D1_8B"; continue;
                    case 'Ы': retval += "_D0_AB"; continue;
                    case 'в': retval += "_D0_B2"; continue;
                    case 'В': retval += "_D0_92"; continue;
                    case 'а': retval += "_D0_B0"; continue;
                    case 'А': retval += "_D0_90"; continue;
                    case 'п': retval += "_D0_BF"; continue;
                    case 'П': retval += "_D0_9F"; continue;
                    case 'р': retval += "_D1_80"; continue;
                    case 'Р': retval += "_D0_A0"; continue;
                    case 'о': retval += "_D0_BE"; continue;
                    case 'О': retval += "_D0_9E"; continue;
                    case 'л': retval += "_D0_BB"; continue;
                    case 'Л': retval += "_D0_9B"; continue;
                    case 'д': retval += "_D0_B4"; continue;
                    case 'Д': retval += "_D0_94"; continue;
                    case 'ж': retval += "_D0_B6"; continue;
                    case 'Ж': retval += "_D0_96"; continue;
                    case 'э': retval += "_D1_8D"; continue;
                    case 'Э': retval += "_D0_AD"; continue;
                    case 'я': retval += "_D1_8F"; continue;
                    case 'Я': retval += "_D0_AF"; continue;
                    case 'ч': retval += "_D1_87"; continue;
                    case 'Ч': retval += "_D0_A7"; continue;
                    case 'с': retval += "_D1_81"; continue;
                    case 'С': retval += "_D0_A1"; continue;
                    case 'м': retval += "_D0_BC"; continue;
                    case 'М': retval += "_D0_9C"; continue;
                    case 'и': retval += "_D0_B8"; continue;
                    case 'И': retval += "_D0_98"; continue;
                    case 'т': retval += "_D1_82"; continue;
                    case 'Т': retval += "_D0_A2"; continue;
                    case 'ь': retval += "_D1_8C"; continue;
                    case 'Ь': retval += "_D0_AC"; continue;
                    case 'б': retval += "_D0_B1"; continue;
                    case 'Б': retval += "_D0_91"; continue;
                    case 'ю': retval += "_D1_8E"; continue;
                    case 'Ю': retval += "_D0_AE"; continue;
                    case 'ӑ': retval += "_D3_91"; continue;
                    case 'Ӑ': retval += "_D3_90"; continue;
                    case 'ӓ': retval += "_D3_93"; continue;
                    case 'Ӓ': retval += "_D3_92"; continue;
                    case 'ә': retval += "_D3_99"; continue;
                    case 'Ә': retval += "_D3_98"; continue;
                    case 'ӛ': retval += "_D3_9B"; continue;
                    case 'Ӛ': retval += "_D3_9A"; continue;
                    case 'ӕ': retval += "_D3_95"; continue;
                    case 'Ӕ': retval += "_D3_94"; continue;
                    case 'ґ': retval += "_D2_91"; continue;
                    case 'Ґ': retval += "_D2_90"; continue;
                    case 'ѓ': retval += "_D1_93"; continue;
                    case 'Ѓ': retval += "_D0_83"; continue;
                    case 'ғ': retval += "_D2_93"; continue;
                    case 'Ғ': retval += "_D2_92"; continue;
                    case 'ӷ': retval += "_D3_B7"; continue;
                    case 'Ӷ': retval += "_D3_B6"; continue;
                    case 'ҕ': retval += "_D2_95"; continue;
                    case 'Ҕ': retval += "_D2_94"; continue;
                    case 'ђ': retval += "_D1_92"; continue;
                    case 'Ђ': retval += "_D0_82"; continue;
                    case 'ѐ': retval += "_D1_90"; continue;
                    case 'Ѐ': retval += "_D0_80"; continue;
                    case 'ӗ': retval += "_D3_97"; continue;
                    case 'Ӗ': retval += "_D3_96"; continue;
                    case 'ҽ': retval += "_D2_BD"; continue;
                    case 'Ҽ': retval += "_D2_BC"; continue;
                    case 'ҿ': retval += "_D2_BF"; continue;
                    case 'Ҿ': retval += "_D2_BE"; continue;
                    case 'є': retval += "_D1_94"; continue;
                    case 'Є': retval += "_D0_84"; continue;
                    case 'ӂ': retval += "_D3_82"; continue;
                    case 'Ӂ': retval += "_D3_81"; continue;
                    case 'җ': retval += "_D2_97"; continue;
                    case 'Җ': retval += "_D2_96"; continue;
                    case 'ӝ': retval += "_D3_9D"; continue;
                    case 'Ӝ': retval += "_D3_9C"; continue;
                    case 'ҙ': retval += "_D2_99"; continue;
                    case 'Ҙ': retval += "_D2_98"; continue;
                    case 'ӟ': retval += "_D3_9F"; continue;
                    case 'Ӟ': retval += "_D3_9E"; continue;
                    case 'ӡ': retval += "_D3_A1"; continue;
                    case 'Ӡ': retval += "_D3_A0"; continue;
                    case 'ѕ': retval += "_D1_95"; continue;
                    case 'Ѕ': retval += "_D0_85"; continue;
                    case 'ѝ': retval += "_D1_9D"; continue;
                    case 'Ѝ': retval += "_D0_8D"; continue;
                    case 'ӥ': retval += "_D3_A5"; continue;
                    case 'Ӥ': retval += "_D3_A4"; continue;
                    case 'ӣ': retval += "_D3_A3"; continue;
                    case 'Ӣ': retval += "_D3_A2"; continue;
                    case 'і': retval += "_D1_96"; continue;
                    case 'І': retval += "_D0_86"; continue;
                    case 'ї': retval += "_D1_97"; continue;
                    case 'Ї': retval += "_D0_87"; continue;
                    case 'Ӏ': retval += "_D3_80"; continue;
                    case 'ҋ': retval += "_D2_8B"; continue;
                    case 'Ҋ': retval += "_D2_8A"; continue;
                    case 'ј': retval += "_D1_98"; continue;
                    case 'Ј': retval += "_D0_88"; continue;
                    case 'қ': retval += "_D2_9B"; continue;
                    case 'Қ': retval += "_D2_9A"; continue;
                    case 'ҟ': retval += "_D2_9F"; continue;
                    case 'Ҟ': retval += "_D2_9E"; continue;
                    case 'ҡ': retval += "_D2_A1"; continue;
                    case 'Ҡ': retval += "_D2_A0"; continue;
                    case 'ӄ': retval += "_D3_84"; continue;
                    case 'Ӄ': retval += "_D3_83"; continue;
                    case 'ҝ': retval += "_D2_9D"; continue;
                    case 'Ҝ': retval += "_D2_9C"; continue;
                    case 'ӆ': retval += "_D3_86"; continue;
                    case 'Ӆ': retval += "_D3_85"; continue;
                    case 'љ': retval += "_D1_99"; continue;
                    case 'Љ': retval += "_D0_89"; continue;
                    case 'ӎ': retval += "_D3_8E"; continue;
                    case 'Ӎ': retval += "_D3_8D"; continue;
                    case 'ӊ': retval += "_D3_8A"; continue;
                    case 'Ӊ': retval += "_D3_89"; continue;
                    case 'ң': retval += "_D2_A3"; continue;
                    case 'Ң': retval += "_D2_A2"; continue;
                    case 'ӈ': retval += "_D3_88"; continue;
                    case 'Ӈ': retval += "_D3_87"; continue;
                    case 'ҥ': retval += "_D2_A5"; continue;
                    case 'Ҥ': retval += "_D2_A4"; continue;
                    case 'њ': retval += "_D1_9A"; continue;
                    case 'Њ': retval += "_D0_8A"; continue;
                    case 'ӧ': retval += "_D3_A7"; continue;
                    case 'Ӧ': retval += "_D3_A6"; continue;
                    case 'ө': retval += "_D3_A9"; continue;
                    case 'Ө': retval += "_D3_A8"; continue;
                    case 'ӫ': retval += "_D3_AB"; continue;
                    case 'Ӫ': retval += "_D3_AA"; continue;
                    case 'ҩ': retval += "_D2_A9"; continue;
                    case 'Ҩ': retval += "_D2_A8"; continue;
                    case 'ҧ': retval += "_D2_A7"; continue;
                    case 'Ҧ': retval += "_D2_A6"; continue;
                    case 'ҏ': retval += "_D2_8F"; continue;
                    case 'Ҏ': retval += "_D2_8E"; continue;
                    case 'ҫ': retval += "_D2_AB"; continue;
                    case 'Ҫ': retval += "_D2_AA"; continue;
                    case 'ҭ': retval += "_D2_AD"; continue;
                    case 'Ҭ': retval += "_D2_AC"; continue;
                    case 'ћ': retval += "_D1_9B"; continue;
                    case 'Ћ': retval += "_D0_8B"; continue;
                    case 'ќ': retval += "_D1_9C"; continue;
                    case 'Ќ': retval += "_D0_8C"; continue;
                    case 'ў': retval += "_D1_9E"; continue;
                    case 'Ў': retval += "_D0_8E"; continue;
                    case 'ӳ': retval += "_D3_B3"; continue;
                    case 'Ӳ': retval += "_D3_B2"; continue;
                    case 'ӱ': retval += "_D3_B1"; continue;
                    case 'Ӱ': retval += "_D3_B0"; continue;
                    case 'ӯ': retval += "_D3_AF"; continue;
                    case 'Ӯ': retval += "_D3_AE"; continue;
                    case 'ү': retval += "_D2_AF"; continue;
                    case 'Ү': retval += "_D2_AE"; continue;
                    case 'ұ': retval += "_D2_B1"; continue;
                    case 'Ұ': retval += "_D2_B0"; continue;
                    case 'ҳ': retval += "_D2_B3"; continue;
                    case 'Ҳ': retval += "_D2_B2"; continue;
                    case 'һ': retval += "_D2_BB"; continue;
                    case 'Һ': retval += "_D2_BA"; continue;
                    case 'ҵ': retval += "_D2_B5"; continue;
                    case 'Ҵ': retval += "_D2_B4"; continue;
                    case 'ӵ': retval += "_D3_B5"; continue;
                    case 'Ӵ': retval += "_D3_B4"; continue;
                    case 'ҷ': retval += "_D2_B7"; continue;
                    case 'Ҷ': retval += "_D2_B6"; continue;
                    case 'ӌ': retval += "_D3_8C"; continue;
                    case 'Ӌ': retval += "_D3_8B"; continue;
                    case 'ҹ': retval += "_D2_B9"; continue;
                    case 'Ҹ': retval += "_D2_B8"; continue;
                    case 'џ': retval += "_D1_9F"; continue;
                    case 'Џ': retval += "_D0_8F"; continue;
                    case 'ӹ': retval += "_D3_B9"; continue;
                    case 'Ӹ': retval += "_D3_B8"; continue;
                    case 'ҍ': retval += "_D2_8D"; continue;
                    case 'Ҍ': retval += "_D2_8C"; continue;
                    case 'ӭ': retval += "_D3_AD"; continue;
                    case 'Ӭ': retval += "_D3_AC"; continue;
                    // Latin letters are escaped too, each as a single-byte sequence, unlike
                    // ReturnZpl, which leaves all ASCII untouched.
                    case 'A': retval += "_41"; continue;
                    case 'a': retval += "_61"; continue;
                    case 'B': retval += "_42"; continue;
                    case 'b': retval += "_62"; continue;
                    case 'C': retval += "_43"; continue;
                    case 'c': retval += "_63"; continue;
                    case 'D': retval += "_44"; continue;
                    case 'd': retval += "_64"; continue;
                    case 'E': retval += "_45"; continue;
                    case 'e': retval += "_65"; continue;
                    case 'F': retval += "_46"; continue;
                    case 'f': retval += "_66"; continue;
                    case 'G': retval += "_47"; continue;
                    case 'g': retval += "_67"; continue;
                    case 'H': retval += "_48"; continue;
                    case 'h': retval += "_68"; continue;
                    case 'I': retval += "_49"; continue;
                    case 'i': retval += "_69"; continue;
                    case 'J': retval += "_4A"; continue;
                    case 'j': retval += "_6A"; continue;
                    case 'K': retval += "_4B"; continue;
                    case 'k': retval += "_6B"; continue;
                    case 'L': retval += "_4C"; continue;
                    case 'l': retval += "_6C"; continue;
                    case 'M': retval += "_4D"; continue;
                    case 'm': retval += "_6D"; continue;
                    case 'N': retval += "_4E"; continue;
                    case 'n': retval += "_6E"; continue;
                    case 'O': retval += "_4F"; continue;
                    case 'o': retval += "_6F"; continue;
                    case 'P': retval += "_50"; continue;
                    case 'p': retval += "_70"; continue;
                    // Q and q, like W, w, X and x below, take the break path and are appended
                    // unescaped.
                    case 'Q': break;
                    case 'q': break;
                    case 'R': retval += "_52"; continue;
                    case 'r': retval += "_72"; continue;
                    case 'S': retval += "_53"; continue;
                    case 's': retval += "_73"; continue;
                    case 'T': retval += "_54"; continue;
                    case 't': retval += "_74"; continue;
                    case 'U': retval += "_55"; continue;
                    case 'u': retval += "_75"; continue;
                    case 'V': retval += "_56"; continue;
                    case 'v': retval += "_76"; continue;
                    case 'W': break;
                    case 'w': break;
                    case 'X': break;
                    case 'x': break;
                    case 'Y': retval += "_59"; continue;
                    case 'y': retval += "_79"; continue;
                    case 'Z': retval += "_5A"; continue;
                    case 'z': retval += "_7A"; continue;
                    // These ASCII punctuation characters, including the underscore and caret, are
                    // appended raw as well.
                    case '[': break;
                    case '\\': break;
                    case ']': break;
                    case '^': break;
                    case '_': break;
                    case '`': break;
                    // These Cyrillic letters also take the break path and are copied unchanged
                    // rather than escaped.
                    case 'Ё': break;
                    case 'ё': break;
                    case 'Ѡ': break;
                    case 'ѡ': break;
                    case 'Ѣ': break;
                    case 'ѣ': break;
                    case 'Ѥ': break;
                    case 'ѥ': break;
                    case 'Ѧ': break;
                    case 'ѧ': break;
                    case 'Ѩ': break;
                    case 'ѩ': break;
                    case 'Ѫ': break;
                    case 'ѫ': break;
                    case 'Ѭ': break;
                    case 'ѭ': break;
                    case 'Ѯ': break;
                    case 'ѯ': break;
                    case 'Ѱ': break;
                    case 'ѱ': break;
                    case 'Ѳ': break;
                    case 'ѳ': break;
                    case 'Ѵ': break;
                    case 'ѵ': break;
                    case 'Ѷ': break;
                    case 'ѷ': break;
                    case 'Ѹ': break;
                    case 'ѹ': break;
                    case 'Ѻ': break;
                    case 'ѻ': break;
                    case 'Ѽ': break;
                    case 'ѽ': break;
                    case 'Ѿ': break;
                    case 'ѿ': break;
                    case 'Ҁ': break;
                    case 'ҁ': break;
                    case '҂': break;
                    case '҃': break;
                    case '҄': break;
                    case '҅': break;
                    case '҆': break;
                    case '҇': break;
                    case '҈': break;
                    case '҉': break;
                    case 'ӏ': break;
                }
                // Reached only after a break case or for a character with no case; every continue
                // case skips this line.
                retval += e;
            }

            // Empty input yields an empty string.
            return retval;
        }
    }
}
