// Stand-in for Prism.DryIoc (not served here): the app's container registry and provider over the
// DryIoc stand-in, which builds unregistered concrete classes (but no unregistered page or view, so
// NavigationPage(Page root) is not chosen over NavigationPage()); also keeps the pages registered
// for navigation.
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public class DryIocContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, (Type View, Type ViewModel)> pages = new Dictionary<string, (Type View, Type ViewModel)>();

        public DryIocContainerExtension()
        {
            Instance = new global::DryIoc.Container(type => !typeof(Element).IsAssignableFrom(type));
        }

        public global::DryIoc.IContainer Instance { get; }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            Instance.Register<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry Register<TFrom, TTo>(string name) where TTo : TFrom
        {
            Instance.Register<TFrom, TTo>(serviceKey: name);
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            Instance.Register<TFrom, TTo>(global::DryIoc.Reuse.Singleton);
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            Instance.RegisterInstance(typeof(T), instance);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>() where TView : Page
        {
            return AddPage(typeof(TView).Name, typeof(TView), null);
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name) where TView : Page
        {
            return AddPage(name, typeof(TView), typeof(TViewModel));
        }

        public T Resolve<T>()
        {
            return Instance.Resolve<T>();
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public T Resolve<T>(string name)
        {
            return Instance.Resolve<T>(name);
        }

        /// <summary>
        /// The view and explicit view model (null: by convention) registered under a navigation
        /// name.
        /// </summary>
        internal bool TryGetPage(string name, out Type view, out Type viewModel)
        {
            lock (sync)
            {
                var found = pages.TryGetValue(name, out var entry);
                view = entry.View;
                viewModel = entry.ViewModel;
                return found;
            }
        }

        private IContainerRegistry AddPage(string name, Type view, Type viewModel)
        {
            Instance.Register(view, view);
            lock (sync)
            {
                pages[name] = (view, viewModel);
            }

            return this;
        }
    }
}
