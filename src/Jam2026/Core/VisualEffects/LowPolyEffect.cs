/*
 * Camera image effect that copies the rendered source image to the destination unchanged through
 * Graphics.Blit.
 */
using UnityEngine;


namespace Jam2026.Core.VisualEffects
{
    public class LowPolyEffect : MonoBehaviour
    {
        [SerializeField] private int verticalResolution = 240;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }
}
