/*
 * Holds one row of an act for binding in a WPF view: name, shelf life, price, amount, quantity,
 * nomenclature id, type, comment, service quality and an alcohol flag. Only ShelfLifeChecked,
 * ShelfLifeEnabled and IsAlcohol raise change notifications from their setters. The plain
 * auto-properties do not, so after changing them a caller invokes Change to refresh bound
 * controls. PosType drives the quantity text, price visibility and the Fee rule.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    public class ActItem : PropertyChangedNotifier
    {
        /// <summary>
        /// Starts true, matching the value that Fee forces for products.
        /// </summary>
        private bool? _fee = true;

        /// <summary>
        /// Название.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Срок хранения
        /// </summary>
        public int ShelfLife { get; set; }

        public bool ShelfLifeChecked
        {
            get => this._shelfLifeChecked;
            set
            {
                if (this._shelfLifeChecked != value)
                {
                    this._shelfLifeChecked = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool ShelfLifeEnabled
        {
            get => this._shelfLifeEnabled;
            set => this.Set<bool>(ref this._shelfLifeEnabled, value, nameof(this.ShelfLifeEnabled));
        }

        /// <summary>
        /// Цена.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Стоимость.
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// Количество.
        /// </summary>
        public decimal Quantity { get; set; }
        public string QuantityDescription
        {
            // For products, a whole quantity is shown without decimals, e.g. 3.000 becomes "3",
            // while 2.50 keeps its scale; groups always show the raw decimal. Convert.ToInt32
            // throws OverflowException for whole quantities beyond the int range.
            get => this.PosType == MenuItemType.Product ? (this.Quantity % 1M == 0M ? Convert.ToInt32(this.Quantity) : Convert.ToDecimal(this.Quantity)).ToString() : this.Quantity.ToString();
            // Parsed with the current culture; text that is not a number throws FormatException.
            set => this.Quantity = decimal.Parse(value);
        }
        /// <summary>
        /// Отображает является ли вознаграждением.
        /// </summary>
        public bool? Fee
        {
            get
            {
                return this._fee;
            }
            set
            {
                // Products always keep Fee true, whatever value is assigned. PosType defaults to
                // Product, so PosType must be set before Fee, otherwise the assigned value is
                // lost.
                if (this.PosType == MenuItemType.Product)
                    this._fee = true;
                else
                    this._fee = value;
            }
        }

        /// <summary>
        /// Идентификатор номенклатурной позиции.
        /// </summary>
        public Guid NomenclatureId { get; set; }
        /// <summary>
        /// Тип продукта.
        /// </summary>
        public MenuItemType PosType { get; set; }
        /// <summary>
        /// Comment.
        /// </summary>
        public string Comment { get; set; }

        public ServiceQuality ServiceQuality { get; set; }
        public BitmapSource QualityImageSource { get; set; }
        public bool PriceIsVisible { get => PosType == MenuItemType.Product; }
        /// <summary>
        /// Признак акцизного товара.
        /// </summary>
        public bool IsAlcohol
        {
            get => this._isAlcohol;
            set => this.Set<bool>(ref this._isAlcohol, value, nameof(this.IsAlcohol));
        }

        /// <summary>
        /// Raises a change notification for each listed name, so bindings re-read values that were
        /// set through the plain auto-properties.
        /// </summary>
        internal void Change()
        {
            this.OnPropertyChanged("Name");
            this.OnPropertyChanged("ShelfLife");
            this.OnPropertyChanged("Price");
            this.OnPropertyChanged("Amount");
            this.OnPropertyChanged("Quantity");
            this.OnPropertyChanged("QuantityDescription");
            this.OnPropertyChanged("NomenclatureId");
            this.OnPropertyChanged("Product");
            this.OnPropertyChanged("Fee");
            this.OnPropertyChanged("PosType");
            this.OnPropertyChanged("Comment");
            this.OnPropertyChanged("ServiceQuality");
            this.OnPropertyChanged("QualityImageSource");
        }

        /// <summary>
        /// Признак акцизного товара.
        /// </summary>
        private bool _isAlcohol;
        private bool _shelfLifeChecked;
        private bool _shelfLifeEnabled = true;
    }
}
