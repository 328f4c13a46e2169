/*
 * Keeps one object per requested type in a static dictionary so that any code can fetch a shared
 * service by its interface type. Registering the same type again replaces the earlier entry, and
 * Get throws until something has been registered for that type.
 */
using OBRIVIK.MOB.APP.WALLET.Helpers;
using System;
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public static class ServiceLocator
    {
        /// <summary>
        /// Keyed by the first generic argument, the interface type, not by the concrete class that
        /// was created.
        /// </summary>
        static readonly Dictionary<Type, object> dic = new Dictionary<Type, object>();
        public static IService Get<IService>()
        {
            Type type = typeof(IService);
            if (dic.ContainsKey(type))
            {
                return (IService)dic[type];
            }
            else
            {
                throw new KeyNotFoundException($"There is no registered: {type.Name}.");
            }
        }

        /// <summary>
        /// Builds the instance with Activator.CreateInstance, so Service needs a public
        /// parameterless constructor.
        /// </summary>
        public static void Register<IService, Service>() where Service : IService
        {
            Type type = typeof(IService);
            if (dic.ContainsKey(type))
            {
                dic.Remove(type);
            }

            object service = System.Activator.CreateInstance(typeof(Service));
            dic.Add(type, service);
        }

        public static void Register<IService>(IService service)
        {
            Type type = typeof(IService);
            if (dic.ContainsKey(type))
            {
                dic.Remove(type);
            }
            dic.Add(type, service);
        }
    }
}
