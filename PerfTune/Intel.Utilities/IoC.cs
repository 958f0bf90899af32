using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;

namespace Intel.Utilities
{
    /// <summary>
    /// The server's single inversion-of-control container (Unity). The server registers its
    /// components here in the order their constructors need them; every part then finds them with
    /// Resolve. A type built by the container has its [InjectionMethod] methods run.
    /// </summary>
    public static class IoC
    {
        private static readonly IUnityContainer m_Container = new UnityContainer();

        /// <summary>
        /// The registered types, guarded by their own lock: Unity's registrations may not be read
        /// while another thread registers. Building (Resolve) stays outside the lock, since an
        /// [InjectionMethod] may itself resolve from other threads.
        /// </summary>
        private static readonly HashSet<Type> m_Registered = new HashSet<Type>();

        /// <summary>
        /// Registers TTo as the one instance of TFrom. It is built, and its [InjectionMethod]
        /// methods run, on the first Resolve.
        /// </summary>
        public static void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            lock (m_Registered)
            {
                m_Container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
                m_Registered.Add(typeof(TFrom));
            }
        }

        /// <summary>
        /// Registers an object that is already built as the instance of T.
        /// </summary>
        public static void RegisterInstance<T>(T instance)
        {
            lock (m_Registered)
            {
                m_Container.RegisterInstance<T>(instance);
                m_Registered.Add(typeof(T));
            }
        }

        /// <summary>
        /// Returns the registered instance of T, or null (default) when T was never registered.
        /// </summary>
        public static T Resolve<T>()
        {
            lock (m_Registered)
            {
                if (!m_Registered.Contains(typeof(T)))
                {
                    return default(T);
                }
            }
            return m_Container.Resolve<T>();
        }
    }
}
