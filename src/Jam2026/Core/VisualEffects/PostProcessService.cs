/*
 * Registers this component with the service locator under the PostProcessService type when it
 * wakes, and removes it on destroy so lookups do not return a destroyed instance.
 */
using UnityEngine;
using Jam2026.Core.ServiceLocation;


namespace Jam2026.Core.VisualEffects
{
    public class PostProcessService : MonoBehaviour, IGameService
    {
        void Awake()
        {
            ServiceLocator.Register<PostProcessService>(this);
        }

        void OnDestroy()
        {
            ServiceLocator.Unregister<PostProcessService>(this);
        }

        public void SetTerrorLevel(float intensity)
        {
            
        }

    }
}
