// Stand-in for DryIoc (not served here): a small IoC container with the members this project and
// the Prism stand-in call — registrations by type (transient or singleton, optionally named),
// instances, and resolution by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    /// <summary>
    /// How long a resolved instance lives.
    /// </summary>
    public enum Reuse
    {
        /// <summary>
        /// In DryIoc, Reuse is a static class whose Transient and Singleton members are IReuse
        /// objects; this stub makes them values of an enum.
        /// </summary>
        Transient,
        Singleton
    }

    public interface IContainer
    {
        void Register<TService, TImplementation>(Reuse reuse = Reuse.Transient, object serviceKey = null)
            where TImplementation : TService;

        void Register(Type serviceType, Type implementationType, Reuse reuse = Reuse.Transient, object serviceKey = null);

        void RegisterInstance(Type serviceType, object instance);

        TService Resolve<TService>(object serviceKey = null);

        object Resolve(Type serviceType, object serviceKey = null);

        /// <summary>
        /// Resolves with extra constructor arguments, each given to the first parameter whose type
        /// it fits; they take precedence over registrations for the top-level constructor only.
        /// </summary>
        object Resolve(Type serviceType, object[] args);
    }

    /// <summary>
    /// A later registration of the same service type and key replaces the earlier one. Resolving
    /// an unregistered type throws, except a concrete class the optional condition accepts, which
    /// is built through its constructor.
    /// </summary>
    public class Container : IContainer
    {
        private readonly object sync = new object();
        private readonly Dictionary<(Type, object), Registration> registrations = new Dictionary<(Type, object), Registration>();
        private readonly Func<Type, bool> buildUnregisteredConcreteType;

        public Container()
            : this(null)
        {
        }

        public Container(Func<Type, bool> buildUnregisteredConcreteType)
        {
            this.buildUnregisteredConcreteType = buildUnregisteredConcreteType;
        }

        public void Register<TService, TImplementation>(Reuse reuse = Reuse.Transient, object serviceKey = null)
            where TImplementation : TService
        {
            Register(typeof(TService), typeof(TImplementation), reuse, serviceKey);
        }

        public void Register(Type serviceType, Type implementationType, Reuse reuse = Reuse.Transient, object serviceKey = null)
        {
            lock (sync)
            {
                registrations[(serviceType, serviceKey)] = new Registration(implementationType, reuse);
            }
        }

        public void RegisterInstance(Type serviceType, object instance)
        {
            lock (sync)
            {
                registrations[(serviceType, null)] = new Registration(instance);
            }
        }

        public TService Resolve<TService>(object serviceKey = null)
        {
            return (TService)Resolve(typeof(TService), serviceKey);
        }

        public object Resolve(Type serviceType, object serviceKey = null)
        {
            lock (sync)
            {
                return ResolveCore(serviceType, serviceKey, null, new Stack<Type>());
            }
        }

        public object Resolve(Type serviceType, object[] args)
        {
            lock (sync)
            {
                return ResolveCore(serviceType, null, args, new Stack<Type>());
            }
        }

        private object ResolveCore(Type serviceType, object serviceKey, object[] args, Stack<Type> path)
        {
            if (registrations.TryGetValue((serviceType, serviceKey), out var registration))
            {
                if (registration.HasInstance)
                {
                    return registration.Instance;
                }

                if (registration.Reuse == Reuse.Singleton)
                {
                    registration.Instance = Construct(registration.ImplementationType, args, path);
                    registration.HasInstance = true;
                    return registration.Instance;
                }

                return Construct(registration.ImplementationType, args, path);
            }

            if (serviceKey == null && CanBuildUnregistered(serviceType))
            {
                return Construct(serviceType, args, path);
            }

            var key = serviceKey == null ? string.Empty : $" with key \"{serviceKey}\"";
            throw new ContainerException($"Unable to resolve {serviceType}{key}: it is not registered.");
        }

        private bool CanBuildUnregistered(Type type)
        {
            return buildUnregisteredConcreteType != null
                && type.IsClass
                && !type.IsAbstract
                && !type.ContainsGenericParameters
                && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type)
                && buildUnregisteredConcreteType(type);
        }

        private bool CanResolve(Type type)
        {
            return registrations.ContainsKey((type, null)) || CanBuildUnregistered(type);
        }

        /// <summary>
        /// Picks among several public constructors the one with the most parameters it can supply.
        /// DryIoc's default rules instead fail on a type that has more than one public constructor,
        /// unless a constructor-selection rule is configured.
        /// </summary>
        private object Construct(Type type, object[] args, Stack<Type> path)
        {
            if (path.Contains(type))
            {
                throw new ContainerException($"Recursive dependency: {string.Join(" -> ", path.Reverse().Append(type))}.");
            }

            // The constructor with the most parameters that can all be supplied is used.
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p =>
                    FindArg(p.ParameterType, args) != null || CanResolve(p.ParameterType) || p.HasDefaultValue));

            if (constructor == null)
            {
                throw new ContainerException($"Unable to resolve {type}: no public constructor has parameters that can all be resolved.");
            }

            path.Push(type);
            try
            {
                var values = constructor.GetParameters()
                    .Select(p => FindArg(p.ParameterType, args)
                        ?? (CanResolve(p.ParameterType) ? ResolveCore(p.ParameterType, null, null, path) : p.DefaultValue))
                    .ToArray();

                return constructor.Invoke(values);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new ContainerException($"Unable to resolve {type}: its constructor threw {ex.InnerException.GetType().Name}: {ex.InnerException.Message}", ex.InnerException);
            }
            finally
            {
                path.Pop();
            }
        }

        private static object FindArg(Type parameterType, object[] args)
        {
            return args?.FirstOrDefault(a => a != null && parameterType.IsInstanceOfType(a));
        }

        private sealed class Registration
        {
            public Registration(Type implementationType, Reuse reuse)
            {
                ImplementationType = implementationType;
                Reuse = reuse;
            }

            public Registration(object instance)
            {
                Instance = instance;
                HasInstance = true;
            }

            public Type ImplementationType { get; }

            public Reuse Reuse { get; }

            public object Instance { get; set; }

            public bool HasInstance { get; set; }
        }
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
