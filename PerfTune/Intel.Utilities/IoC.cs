using System;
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
        /// Registers TTo as the one instance of TFrom. It is built, and its [InjectionMethod]
        /// methods run, on the first Resolve.
        /// </summary>
        public static void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            m_Container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Registers an object that is already built as the instance of T.
        /// </summary>
        public static void RegisterInstance<T>(T instance)
        {
            m_Container.RegisterInstance<T>(instance);
        }

        /// <summary>
        /// Returns the registered instance of T, or null (default) when T was never registered.
        /// </summary>
        public static T Resolve<T>()
        {
            if (!m_Container.IsRegistered<T>())
            {
                return default(T);
            }
            return m_Container.Resolve<T>();
        }
    }
}
