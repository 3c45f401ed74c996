using UnityEngine;
namespace Jam2026.Core
{
    /// <summary>
    /// Empty MonoBehaviour with no effect at runtime.
    /// </summary>
    public class EnemyAnimationController : MonoBehaviour
    {
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
