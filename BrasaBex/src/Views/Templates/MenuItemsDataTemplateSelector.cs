using BrasaBex.Repository.Models;
using BrasaBex.ViewModels;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// Link entries get LinkTemplate; every other kind of menu entry is drawn as a separator.
    /// </summary>
    public class MenuItemsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LinkTemplate { get; set; }

        public DataTemplate SeparatorTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (item as MenuItemViewModel)?.Item.ItemType == MenuItemType.Link ? LinkTemplate : SeparatorTemplate;
        }
    }
}
