/*
 * Turns app deeplinks into navigation targets. A mapper translates the whole link into an internal
 * route name, and GetId takes the single segment after the scheme. Per-route helpers parse that id
 * and, for items and categories, fetch content to build navigation parameters. Helpers report bad
 * ids or missing content by throwing ArgumentException, which callers catch and turn into a
 * fallback result or a logged empty value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Repository.Models;
using BrasaBex.Views;
using Prism.Navigation;

namespace BrasaBex.Services
{
    public class DeeplinkService : IDeeplinkService
    {
        /// <summary>
        /// Supplies items and categories looked up by numeric id for detail, category and booking
        /// links.
        /// </summary>
        private readonly IContentService contentService;
        private readonly IMapperContainer mapper;

        public DeeplinkService(IContentService contentService, IMapperContainer mapper)
        {
            this.contentService = contentService;
            this.mapper = mapper;
        }

        public async Task<NavigationDetails> GetNavigationDetailsFromDeeplink(string deeplink)
        {
            // The route comes only from the mapper's string-to-string translation; a null or empty
            // result falls through to the empty-route answer at the end.
            var route = mapper.Map<string, string>(deeplink);

            if (!string.IsNullOrEmpty(route))
            {
                try
                {
                    // The id is read before the route is matched, so a link for any route that
                    // lacks exactly one id segment throws here and returns that route with no
                    // parameters.
                    var id = GetId(deeplink);
                    switch (route)
                    {
                        case nameof(DetailsPage):
                            return await GetDetailsNavigationDetails(id);
                        case nameof(ContentListPage):
                            return await GetCategoryNavigationDetails(id);
                        case nameof(NotificationDetailPage):
                            return GetNotificationNavigationDetails(id);
                        case nameof(MenuPage):
                            return GetMenuNavigationDetails(id);
                    }
                }
                catch(ArgumentException ex)
                {
                    // A bad id, missing content or missing segment keeps the route but carries no
                    // parameters or menu id.
                    Log.Error(ex);
                    return new NavigationDetails(route, null, false, null);
                }
            }

            // Reached for an empty route and for any route the switch does not name.
            return new NavigationDetails(string.Empty, null, false, null);
        }

        public string GetRouteFromMenuLink(string deeplink)
        {
            return mapper.Map<string, string>(deeplink);
        }

        public bool IsChat(string deeplink)
        {
            return mapper.Map<string, string>(deeplink) == "chat";
        }

        public bool IsMenuItem(string deeplink)
        {
            // GetId throws rather than returning null, so a menu link without exactly one id
            // segment is caught and answered false.
            try
            {
                return mapper.Map<string, string>(deeplink) == nameof(MenuPage) &&
                       GetId(deeplink) != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public bool IsConcierge(string deeplink)
        {
            return mapper.Map<string, string>(deeplink) == "concierge";
        }

        /// <summary>
        /// Returns the booking instructions of the content item whose numeric id is in the link, or
        /// an empty string after logging any failure, such as a missing id, a non-numeric id or no
        /// content.
        /// </summary>
        public async Task<string> GetBookingInfo(string deeplink)
        {
            try
            {
                var id = GetId(deeplink);
                
                if (int.TryParse(id, out var itemId))
                {
                    var item = await contentService.GetItem(itemId);
                    // Only the content half of the pair is required here; the category may be
                    // null.
                    if (item.Item2 != null)
                    {
                        return item.Item2.BookInstructions;
                    }

                    throw new ArgumentException($"No content found for id {id}");
                }
                else
                {
                    throw new ArgumentException($"{id} is not a valid id");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Both halves of the pair from GetItem must be present; for example, id "42" with a
        /// category and content gives DetailsPage with ContentItem and Category parameters.
        /// </summary>
        private async Task<NavigationDetails> GetDetailsNavigationDetails(string id)
        {
            if (int.TryParse(id, out var itemId))
            {
                var item = await contentService.GetItem(itemId);
                var category = item.Item1;
                var content = item.Item2;

                if (category != null && content != null)
                {
                    var parameters = new NavigationParameters
                        {
                            { "ContentItem", content },
                            { "Category", category }
                        };

                    return new NavigationDetails(nameof(DetailsPage), parameters, true, null);
                }
                else
                {
                    throw new ArgumentException($"No content found for id {id}");
                }
            }
            else
            {
                throw new ArgumentException($"{id} is not a valid id");
            }
        }

        /// <summary>
        /// Parses a numeric category id and passes the fetched category as the only parameter.
        /// </summary>
        private async Task<NavigationDetails> GetCategoryNavigationDetails(string id)
        {
            if (int.TryParse(id, out var categoryId))
            {
                var category = await contentService.GetCategory(categoryId);

                if (category != null)
                {
                    var parameters = new NavigationParameters
                        {
                            { "Category", category }
                        };

                    return new NavigationDetails(nameof(ContentListPage), parameters, false, null);
                }
                else
                {
                    throw new ArgumentException($"No content found for id {id}");
                }
            }
            else
            {
                throw new ArgumentException($"{id} is not a valid id");
            }
        }

        /// <summary>
        /// Notification ids must parse as a Guid; the parsed Guid, not the string, is passed as
        /// NotificationItem.
        /// </summary>
        private NavigationDetails GetNotificationNavigationDetails(string id)
        {
            if (Guid.TryParse(id, out var guid))
            {
                var parameters = new NavigationParameters
                    {
                        { "NotificationItem", guid }
                    };

                return new NavigationDetails(nameof(NotificationDetailPage), parameters, true, null);
            }
            else
            {
                throw new ArgumentException($"{id} is not a valid Guid");
            }
        }

        private NavigationDetails GetMenuNavigationDetails(string id)
        {
            // The raw id string goes in the last argument, with no parsing or validation and no
            // parameters.
            return new NavigationDetails(nameof(MenuPage), null, false, id);
        }

        private string GetId(string deeplink)
        {
            var fragments = deeplink.Replace("galmelor://", string.Empty)
                .Split('/');

            if (fragments.Length == 2)
            {
                return fragments.Last();
            }

            throw new ArgumentException("No id found in deeplink", nameof(deeplink));
        }
    }
}
