// Stand-in for the product's component foundation: port attributes, the component base class and
// the container that creates each providing component once and hands out its parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MultiPortConsumerAttribute : Attribute
    {
        public MultiPortConsumerAttribute(Type port) { Port = port; }

        public Type Port { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MultiPortProviderAttribute : Attribute
    {
        public MultiPortProviderAttribute(Type port) { Port = port; }

        public Type Port { get; }
    }

    public abstract class ComponentBase
    {
        internal readonly List<object> Parts = new List<object>();

        protected internal abstract void CreateParts();

        protected internal virtual void ConnectRequiredInternal() { }

        protected void CreateIncludedComponentPart<T>() where T : new()
        {
            Parts.Add(new T());
        }

        /// <summary>
        /// Ends the life cycle of every component the container started, where
        /// ShutDownRequestImpl agrees.
        /// </summary>
        protected bool ShutDownRequest()
        {
            bool agreed = ShutDownRequestImpl();
            if (agreed)
            {
                ComponentContainer.Default.EndLifeCycles();
            }
            return agreed;
        }

        protected virtual bool ShutDownRequestImpl()
        {
            return true;
        }
    }

    public class ComponentContainer
    {
        public static ComponentContainer Default { get; } = new ComponentContainer();

        private readonly Dictionary<Type, ComponentBase> started = new Dictionary<Type, ComponentBase>();

        /// <summary>
        /// Starts, once, the component that provides T (or the component T itself) and returns the
        /// part that implements T.
        /// </summary>
        public T InitiateLifeCycleForComponent<T>(string instanceName, bool mandatory) where T : class
        {
            Type componentType = typeof(ComponentBase).IsAssignableFrom(typeof(T)) ? typeof(T) : FindProvider(typeof(T));
            if (componentType == null)
            {
                return mandatory ? throw new InvalidOperationException("No component provides " + typeof(T).FullName) : (T)null;
            }
            ComponentBase component;
            if (!started.TryGetValue(componentType, out component))
            {
                component = (ComponentBase)Activator.CreateInstance(componentType, true);
                started[componentType] = component;
                component.CreateParts();
                component.ConnectRequiredInternal();
            }
            return new object[] { component }.Concat(component.Parts).OfType<T>().First();
        }

        public T GetProvidedComponentPart<T>(bool mandatory) where T : class
        {
            return InitiateLifeCycleForComponent<T>(null, mandatory);
        }

        internal void EndLifeCycles()
        {
            started.Clear();
        }

        private static Type FindProvider(Type port)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(type => typeof(ComponentBase).IsAssignableFrom(type)
                    && type.GetCustomAttributes(typeof(MultiPortProviderAttribute), false)
                           .Any(attribute => ((MultiPortProviderAttribute)attribute).Port == port));
        }
    }
}
