/*
 * Data model for content as returned by the API and as shipped in the app. Categories form a tree
 * through ParentId, and items point to a category through ParentId. Menu entries stand apart. Each
 * of these carries a Sequence and an optional expiry.
 */
using System;
using System.Collections.Generic;

namespace BrasaBex.Repository.Models
{
    /// <summary>
    /// The whole content tree: home and list categories, their items and the menu entries.
    /// </summary>
    public class Content
    {
        /// <summary>
        /// Starts as an empty list, so a JSON body that omits the list leaves it empty rather than
        /// null.
        /// </summary>
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<ContentItem> Items { get; set; } = new List<ContentItem>();
        public List<MenuItem> Menu { get; set; } = new List<MenuItem>();
    }

    /// <summary>
    /// Tells whether a category's children are looked up among Categories or among Items.
    /// </summary>
    public enum SelectType
    {
        Categories,
        Items
    }

    public enum DisplayView
    {
        List,
        Grid,
        WebPage
    }

    public class Category
    {
        /// <summary>
        /// The value other records refer to through ParentId and SelectChildWithParentId.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// -1 for a root (home) category.
        /// </summary>
        public int ParentId { get; set; }
        public int Sequence { get; set; }
        public DateTime? ExpirationDateUtc { get; set; }
        public SelectType SelectChildFrom { get; set; }
        /// <summary>
        /// The ParentId that children are selected by, from the collection that SelectChildFrom
        /// names.
        /// </summary>
        public int SelectChildWithParentId { get; set; }
        public DisplayView DisplayChildAs { get; set; }
        public string LaunchUrl { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// A list, so a category may carry more than one background.
        /// </summary>
        public IList<string> Backgrounds { get; set; }
    }

    /// <summary>
    /// How an item shows in a list (ListView) or on its details page (DetailView).
    /// </summary>
    public class ItemView
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public IList<string> Backgrounds { get; set; }
    }

    public class ContentItem
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int Sequence { get; set; }
        public DateTime? ExpirationDateUtc { get; set; }
        public ItemView ListView { get; set; }
        public ItemView DetailView { get; set; }
        public string Description { get; set; }
        public string Logo { get; set; }
        public string BulletsTitle { get; set; }
        /// <summary>
        /// An IEnumerable, unlike the IList fields, so it only supports enumeration.
        /// </summary>
        public IEnumerable<string> Bullets { get; set; }
        public IList<string> Locations { get; set; }
        public string VideoUrl { get; set; }
        public string PromoUrl { get; set; }
        public string BookInstructions { get; set; }
    }

    public enum MenuItemType
    {
        Link,
        Separator
    }

    public enum MenuItemStyle
    {
        Default,
        Primary
    }

    public class MenuItem
    {
        public int Id { get; set; }
        public int Sequence { get; set; }
        public DateTime? ExpirationDateUtc { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Logo { get; set; }
        public MenuItemType ItemType { get; set; }
        public MenuItemStyle Style { get; set; }
    }

    public class ContentResponse
    {
        /// <summary>
        /// The API wraps the tree in a Content property instead of returning it bare.
        /// </summary>
        public Content Content { get; set; }
    }
}
