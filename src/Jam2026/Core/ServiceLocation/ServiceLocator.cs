/*
 * Keeps one service per type in a static dictionary keyed by the generic type argument, not the
 * object's runtime type. A service registered as IAudioService must therefore be fetched with
 * Get<IAudioService>(). Entries last until they are unregistered, across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jam2026.Core.ServiceLocation
{
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, IGameService> _services = new Dictionary<Type, IGameService>();

        public static void Register<T>(T service) where T : IGameService
        {
            var type = typeof(T);
            if (!_services.ContainsKey(type))
            {
                _services.Add(type, service);
            }
            else
            {
                _services[type] = service;
                Debug.LogWarning($"Service {type.Name} already registered. Overwriting.");
            }
        }

        public static void Unregister<T>(T service) where T : IGameService
        {
            // Removal goes by T alone; the passed instance is not compared with the stored one.
            var type = typeof(T);
            if (_services.ContainsKey(type))
            {
                _services.Remove(type);
            }
        }

        public static T Get<T>() where T : class, IGameService
        {
            var type = typeof(T);
            if (_services.TryGetValue(type, out var service))
            {
                return service as T;
            }
            
            Debug.LogError($"Service {type.Name} not found in ServiceLocator.");
            // A missing service logs an error and returns null, so callers must handle null.
            return null;
        }
    }
}
