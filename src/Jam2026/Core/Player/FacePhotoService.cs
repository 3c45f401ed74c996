/*
 * Uses the device webcam to take a small square picture of the player's face. StartCamera asks for
 * webcam permission and starts a WebCamTexture, optionally showing it on a RawImage. CaptureSquare
 * then crops a centred square from the live feed and scales it down by nearest-neighbour sampling
 * into a single reused texture. SaveTextureToDisk writes that texture as a PNG and
 * LoadTextureFromDisk reads it back. Capturing needs a playing camera, and saving needs an earlier
 * capture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Cysharp.Threading.Tasks;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.Player
{
    public class FacePhotoService : MonoBehaviour, IGameService
    {
        [Header("Settings")]
        [SerializeField] private int _targetResolution = 64;
        [SerializeField] private string _fileName = "player_face.png";

        private WebCamTexture _webcamTexture;
        private Texture2D _capturedFace;

        private void Awake()
        {
            ServiceLocator.Register<FacePhotoService>(this);
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister<FacePhotoService>(this);
            StopCamera();
        }

        public async UniTask<bool> StartCamera(RawImage display)
        {
            // A camera that is already playing is reused: the display is pointed at it and no new
            // permission request is made.
            if (_webcamTexture != null && _webcamTexture.isPlaying)
            {
                if (display != null) display.texture = _webcamTexture;
                return true;
            }

            await Application.RequestUserAuthorization(UserAuthorization.WebCam);

            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                // Created with default settings, so the platform chooses the device and the
                // resolution.
                _webcamTexture = new WebCamTexture();
                if (display != null) display.texture = _webcamTexture;
                _webcamTexture.Play();
                return true;
            }

            return false;
        }

        public void StopCamera()
        {
            if (_webcamTexture != null)
            {
                _webcamTexture.Stop();
            }
        }

        /// <summary>
        /// Captures a square region from the camera and scales it down to _targetResolution.
        /// </summary>
        public Texture2D CaptureSquare(float zoomFactor = 1.0f)
        {
            if (_webcamTexture == null || !_webcamTexture.isPlaying) return null;

            // 1. Calculate the largest possible centered square from the camera feed, adjusted by zoom
            int minDim = Mathf.FloorToInt(Mathf.Min(_webcamTexture.width, _webcamTexture.height) / zoomFactor);
            // Keeps the crop at least one pixel wide when a large zoom shrinks the division below
            // one.
            if (minDim < 1) minDim = 1;
            
            // Centres the crop. For a 640x480 feed at zoom 1 the square is 480, giving offsets 80
            // and 0; at zoom 2 it is 240, giving offsets 200 and 120.
            int xOffset = (_webcamTexture.width - minDim) / 2;
            int yOffset = (_webcamTexture.height - minDim) / 2;

            // 2. Get pixels from that square region of the camera
            Color[] pixels = _webcamTexture.GetPixels(xOffset, yOffset, minDim, minDim);
            
            // 3. Scale it down to _targetResolution
            Color[] scaledPixels = new Color[_targetResolution * _targetResolution];
            // Source pixels per output pixel: 480 / 64 gives 7.5, so output column 63 samples
            // source column 472.
            float ratio = (float)minDim / _targetResolution;

            for (int y = 0; y < _targetResolution; y++)
            {
                for (int x = 0; x < _targetResolution; x++)
                {
                    // Find the corresponding pixel in the source square
                    int sampleX = Mathf.FloorToInt(x * ratio);
                    int sampleY = Mathf.FloorToInt(y * ratio);
                    sampleX = Mathf.Clamp(sampleX, 0, minDim - 1);
                    sampleY = Mathf.Clamp(sampleY, 0, minDim - 1);
                    
                    // Both arrays are row-major, so row y starts at y times that array's row
                    // width.
                    scaledPixels[y * _targetResolution + x] = pixels[sampleY * minDim + sampleX];
                }
            }

            // The last capture is replaced, so its texture is released.
            if (_capturedFace != null) Destroy(_capturedFace);
            _capturedFace = new Texture2D(_targetResolution, _targetResolution, TextureFormat.RGBA32, false);
            _capturedFace.filterMode = FilterMode.Point; // 8-bit look
            _capturedFace.SetPixels(scaledPixels);
            _capturedFace.Apply();

            return _capturedFace;
        }

        public void SaveTextureToDisk()
        {
            // Nothing is written until CaptureSquare has produced a texture.
            if (_capturedFace == null) return;

            byte[] bytes = _capturedFace.EncodeToPNG();
            string path = Path.Combine(Application.persistentDataPath, _fileName);
            File.WriteAllBytes(path, bytes);
            Debug.Log($"Face saved to: {path}");
        }

        public Texture2D LoadTextureFromDisk()
        {
            string path = Path.Combine(Application.persistentDataPath, _fileName);
            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the PNG's own
                // dimensions.
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                tex.filterMode = FilterMode.Point;
                return tex;
            }
            return null;
        }
    }
}
