using System;
using System.Collections.Generic;
using Dobble.Net.PlayFabImpl.Game;

namespace Dobble.Net
{
    // The registry of the server API implementations, looked up by their interface.
    public static class NetAPI
    {
        public static GameAPIClientImpl gameApiClient = new GameAPIClientImpl();

        static Dictionary<Type, object> s_apis = new Dictionary<Type, object>();

        public static void Initialize()
        {
            if (s_apis.Count > 0)
            {
                return;
            }

            foreach (Type type in typeof(NetAPI).Assembly.GetTypes())
            {
                if (type.IsAbstract || type.IsInterface || type.Namespace == null || !type.Namespace.StartsWith("Dobble.Net.PlayFabImpl"))
                {
                    continue;
                }

                object api = null;
                foreach (Type itf in type.GetInterfaces())
                {
                    if (itf.Namespace != "Dobble.Net" || itf.IsGenericType || !IsGameAPI(itf))
                    {
                        continue;
                    }
                    if (api == null)
                    {
                        api = Activator.CreateInstance(type);
                    }
                    s_apis[itf] = api;
                }
            }
        }

        static bool IsGameAPI(Type itf)
        {
            foreach (Type baseItf in itf.GetInterfaces())
            {
                if (baseItf.IsGenericType && baseItf.GetGenericTypeDefinition() == typeof(INetGameAPI<,,>))
                {
                    return true;
                }
            }
            return false;
        }

        public static T GetAPI<T>()
        {
            Initialize();
            object api;
            if (!s_apis.TryGetValue(typeof(T), out api))
            {
                throw new InvalidOperationException("No server API registered for " + typeof(T).Name);
            }
            return (T)api;
        }
    }
}
