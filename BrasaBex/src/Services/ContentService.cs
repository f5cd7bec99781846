/*
 * Serves app content (categories, items and menu entries) from an Akavache blob cache under one
 * key. When the key is missing or the content is invalid, it seeds the cache from locally bundled
 * content; after a session opens, it refreshes the cache from the content API. Queries run through
 * Search, which emits a result from the cached copy, starts a forced refresh if none has started
 * yet, and emits again from the refreshed content. RefreshContentFromApi sets
 * refreshContentObservable and Search reads it; a static semaphore serialises the check-and-start
 * across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using BrasaBex.Common;
using BrasaBex.Repository;
using BrasaBex.Repository.Local;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public class ContentService : BaseApiService, IContentService
    {
        /// <summary>
        /// Categories with this ParentId are the top-level ones.
        /// </summary>
        private const int RootMenuParentId = -1;
        private const string ContentCacheKey = "ContentList";
        /// <summary>
        /// Being static, it is shared by every ContentService instance, and a count of 1 lets only
        /// one caller at a time check and start the first refresh in Search.
        /// </summary>
        private static readonly SemaphoreSlim refreshContentSemaphore = new SemaphoreSlim(1);

        private readonly IContentApi contentApi;
        private readonly IBlobCache repository;
        private readonly ISessionService sessionService;
        private readonly IContentRefreshTimerService contentTimerService;
        private readonly ISettingsService settingsService;

        /// <summary>
        /// This stays null until RefreshContentFromApi runs, and Search uses null to mean no API
        /// refresh has started yet.
        /// </summary>
        IObservable<Content> refreshContentObservable;

        public ContentService(IContentApi contentApi, IBlobCache repository, ISessionService sessionService, IContentRefreshTimerService contentTimerService, ISettingsService settingsService)
        {
            this.contentApi = contentApi;
            this.repository = repository;
            this.sessionService = sessionService;
            this.contentTimerService = contentTimerService;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// If the cache key is absent, only the local seed is stored. If opening a session throws
        /// SessionException or returns null, the method returns quietly. Otherwise the API fetch
        /// starts when forced or when the timer allows it, and it is not awaited here.
        /// </summary>
        public async Task RefreshContentAsync(SessionCallSource source, bool force = false)
        {
            try
            {
                // This only probes whether the key is present and discards the value.
                await repository.Get(ContentCacheKey);
            }
            catch (KeyNotFoundException)
            {
                await FetchInitialContentAsync();
                return;
            }

            SessionInfo cachedSession = null;
            try
            {
                // Because of the `as` cast, a setting that is not a string yields a null token.
                var pnsToken = settingsService.Get("PnsToken") as string;
                cachedSession = await sessionService.OpenSession(source, pnsToken).ConfigureAwait(false);
            }
            catch (SessionException) { }

            if (cachedSession == null)
                return;

            // Search passes force = true, which skips the timer check.
            if (force || contentTimerService.HasTimeToRefreshContentPassed())
                RefreshContentFromApi(cachedSession.SessionToken);
        }

        /// <summary>
        /// For example, a category with ParentId -1 whose ExpirationDateUtc is yesterday is left
        /// out.
        /// </summary>
        public IObservable<IList<Category>> RootCategories()
        {
            return Search(content =>
                content
                    .Categories
                    .Where(category =>
                        category.ParentId == RootMenuParentId &&
                        (category.ExpirationDateUtc == null || category.ExpirationDateUtc > DateTime.UtcNow))
                    .OrderBy(x => x.Sequence)
                    .ToList());
        }

        public IObservable<IList<Category>> NextCategories(Category category)
        {
            // A category lists either child categories or items. Asking for the other kind gives
            // one empty list, after which the observable completes.
            if (category.SelectChildFrom != SelectType.Categories)
                return Observable.FromAsync(() => Task.FromResult(new List<Category>()));

            return Search(content =>
                content
                    .Categories
                    .Where(x => x.ParentId == category.SelectChildWithParentId &&
                        (x.ExpirationDateUtc == null || x.ExpirationDateUtc > DateTime.UtcNow))
                    .OrderBy(x => x.Sequence)
                    .ToList());
        }

        public IObservable<IList<ContentItem>> NextItems(Category category)
        {
            if (category.SelectChildFrom != SelectType.Items)
                return Observable.FromAsync(() => Task.FromResult(new List<ContentItem>()));

            return Search(content =>
                content
                    .Items
                    .Where(x => x.ParentId == category.SelectChildWithParentId &&
                        (x.ExpirationDateUtc == null || x.ExpirationDateUtc > DateTime.UtcNow))
                    .OrderBy(x => x.Sequence)
                    .ToList());
        }

        public async Task<(Category, ContentItem)> GetItem(int id)
        {
            var c = await CachedContent();

            var item = c.Items.SingleOrDefault(x => x.Id == id);

            // The parent category is looked up through the item's ParentId; an unknown id gives
            // neither. SingleOrDefault throws if two entries share an id.
            return (c.Categories.SingleOrDefault(x => x.Id == item?.ParentId), item);
        }

        public async Task<Category> GetCategory(int id)
        {
            var c = await CachedContent();

            return c.Categories.SingleOrDefault(x => x.Id == id);
        }

        public IObservable<IList<MenuItem>> MenuItems()
        {
            return Search(content =>
                content.Menu
                    .Where(x => x.ExpirationDateUtc == null || x.ExpirationDateUtc > DateTime.UtcNow)
                    .OrderBy(x => x.Sequence)
                    .ToList());
        }

        public async Task<MenuItem> GetMenuItem(int id)
        {
            var c = await CachedContent();

            // Unlike GetItem and GetCategory, this returns null for an expired entry even when the
            // id matches.
            return c.Menu.SingleOrDefault(m => (m.ExpirationDateUtc == null || m.ExpirationDateUtc > DateTime.UtcNow) && m.Id == id);
        }

        /// <summary>
        /// The returned observable emits at most twice, first from the cache and then from the API
        /// refresh. Any exception reaches observers as OnError rather than being thrown.
        /// </summary>
        IObservable<IList<T>> Search<T>(Func<Content, IList<T>> query)
            => Observable.Create<IList<T>>(async (observer, cancelationToken) =>
            {
                try
                {
                    var cached = await CachedContent();

                    //si el content todavía no se refresco después de lanzzar la app, espera y refrescalo.
                    observer.OnNext(query(cached));

                    // If RefreshContentAsync returns without starting a fetch (no session, or an
                    // unseeded cache), the field stays null and a later Search call tries again.
                    await refreshContentSemaphore.WaitAsync();
                    try
                    {
                        if (refreshContentObservable == null)
                        {
                            var source = settingsService.Get<bool>("IsOnboardingSession")
                                ? SessionCallSource.Onboarding
                                : SessionCallSource.OpenApp;
                            await RefreshContentAsync(source, true);
                        }
                    }
                    finally
                    {
                        refreshContentSemaphore.Release();
                    }

                    // When no refresh could be started, only the cached result is emitted before
                    // completion.
                    if (refreshContentObservable != null)
                    {
                        // Awaiting an observable yields its last value, which for
                        // GetAndFetchLatest is the fetched content that follows the cached copy.
                        var cachedAfterRefresh = await refreshContentObservable;
                        observer.OnNext(query(cachedAfterRefresh));
                    }
                    observer.OnCompleted();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }
            });

        void RefreshContentFromApi(string token)
        {
            // GetAndFetchLatest emits the cached value, then fetches through the base class's
            // TaskWithDefaultPolicy, unwraps Content from the response and stores it under the
            // same key.
            refreshContentObservable = repository
            .GetAndFetchLatest
            (
                ContentCacheKey, 
                 () => TaskWithDefaultPolicy(() => contentApi.All(token))
                    .ContinueWith(task => task.Result.Content)
            );
            // A successful fetch resets the refresh timer through OnNewApiContentReceived.
            refreshContentObservable
            .Subscribe
            (
                (content) => OnNewApiContentReceived(content),
                (exception) => OnFetchContentError(exception),
                () => OnRefreshContentCompleted()
            );
        }

        /// <summary>
        /// Content without categories or menu entries, or a missing key, triggers reseeding from
        /// local content. The final read returns the reseeded copy, and it can throw if seeding
        /// failed, because that error was only logged.
        /// </summary>
        async Task<Content> CachedContent()
        {
            Content c;
            try
            {
                c = await repository.GetObject<Content>(ContentCacheKey);
                if (!IsValidContent(c))
                {
                    await ResetCacheContent();
                }
            }
            catch (KeyNotFoundException)
            {
                await FetchInitialContentAsync();
            }

            return await repository.GetObject<Content>(ContentCacheKey);
        }

        /// <summary>
        /// For example, content with categories but an empty Menu is invalid. A null content or a
        /// null list also counts as invalid.
        /// </summary>
        bool IsValidContent(Content content) => content?.Categories?.Any() == true && content?.Menu?.Any() == true;
 
        async Task ResetCacheContent()
        {
            // The invalid entry is removed before the seed content is written under the key.
            await repository.InvalidateObject<Content>(ContentCacheKey);
            await FetchInitialContentAsync();
        }

        async Task FetchInitialContentAsync()
        {
            try
            {
                // The await yields the local initial content, which GetAndFetchLatest also writes
                // to the cache.
                await repository.GetAndFetchLatest<Content>(ContentCacheKey, () => LocalContentProvider.GetApplicationInitialContentAsync());
                OnNewContentReceived();
            }
            catch (Exception x)
            {
                // The error is logged and swallowed, so callers carry on and may later find the
                // key missing.
                OnFetchContentError(x);
            }
        }

        void OnNewContentReceived()
        {
            Log.Debug("New content received");
        }

        void OnNewApiContentReceived(Content content)
        {
            Log.Debug("New content received from API");
            // This restarts the interval that HasTimeToRefreshContentPassed checks.
            contentTimerService.ResetTimer();
        }

        void OnFetchContentError(Exception exception)
        {
            Log.Error("Error fetching content", exception);
        }

        void OnRefreshContentCompleted()
        {
            Log.Debug("Refresh content completed");
        }
    }
}
