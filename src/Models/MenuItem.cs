/*
 * In-memory menu entry with id, name, type, weight flag and an optional parent product group. The
 * two constructors differ only in whether the parent group is supplied.
 */
using System;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class MenuItem
    {
        public Guid Id { get; set; }
        public Guid? ParentProductGroupId { get; set; }
        public string Name { get; set; }
        public bool IsWeightProduct { get; set; }
        public MenuItemType Type { get; set; }

        /// <summary>
        /// Leaves ParentProductGroupId null, the same as calling the other constructor with null;
        /// the weight flag defaults to false in both.
        /// </summary>
        public MenuItem(Guid id, string name, MenuItemType type, bool isWeightProduct = false)
        {
            Id = id;
            Name = name;
            Type = type;
            IsWeightProduct = isWeightProduct;
        }

        public MenuItem(Guid id, string name, MenuItemType type, Guid? parentProductGroupId, bool isWeightProduct = false)
        {
            Id = id;
            Name = name;
            Type = type;
            ParentProductGroupId = parentProductGroupId;
            IsWeightProduct = isWeightProduct;
        }
    }
}
