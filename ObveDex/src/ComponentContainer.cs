/*
 * Wraps one process-wide Unity container, so services are registered once at startup and then
 * resolved anywhere through Current.
 */
using System;
using Unity;

namespace ObveDex
{
    public class ComponentContainer
    {
        /// <summary>
        /// Created lazily and thread-safely; the inner Unity container is built together with the
        /// wrapper and never replaced.
        /// </summary>
        static readonly Lazy<ComponentContainer> implementation = new Lazy<ComponentContainer>(() => CreateContainer(), true);
        IUnityContainer unityContainer;

        public static ComponentContainer Current
        {
            get
            {
                var ret = implementation?.Value;
                if (ret == null)
                {
                    throw new InvalidOperationException();
                }
                return ret;
            }
        }

        static ComponentContainer CreateContainer()
        {
            ComponentContainer container = new ComponentContainer
            {
                unityContainer = new UnityContainer()
            };

            return container;
        }

        /// <summary>
        /// With singelton true, Unity returns the same instance on every Resolve; otherwise each
        /// Resolve builds a new one. A later registration for the same interface replaces the
        /// earlier one.
        /// </summary>
        public void Register<TInterface, TType>(bool singelton = false)
        {
            if (singelton)
            {
                unityContainer.RegisterSingleton(typeof(TInterface), typeof(TType));
            }
            else
            {
                unityContainer.RegisterType(typeof(TInterface), typeof(TType));
            }
        }
            

        public T Resolve<T>()
        {
            return unityContainer.Resolve<T>();
        }
    }
}
