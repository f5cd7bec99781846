/*
 * Contract for the browsable content. It has a refresh that takes the session call source and can
 * be forced, streams of root categories, subcategories, items and menu entries, and asynchronous
 * lookups by integer id. The item lookup also returns the item's category.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface IContentService
    {
        Task RefreshContentAsync(SessionCallSource source, bool force = false);
        IObservable<IList<Category>> RootCategories();
        IObservable<IList<Category>> NextCategories(Category category);
        IObservable<IList<ContentItem>> NextItems(Category category);
        Task<(Category, ContentItem)> GetItem(int id);
        Task<Category> GetCategory(int id);
        IObservable<IList<MenuItem>> MenuItems();
        Task<MenuItem> GetMenuItem(int id);
    }
}
