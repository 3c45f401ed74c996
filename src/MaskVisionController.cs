/*
 * Holds a single global on/off mask state that is toggled by a key each frame or by callers. Each
 * real change is sent to registered HiddenObject instances, then to OnMaskStateChanged
 * subscribers, then to the shared EventBus. HiddenObject instances join and leave through the
 * register methods, and destroyed entries are purged before each notification. Sounds play only
 * when an AudioSource exists or was added in Start.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Controlador principal del sistema de máscara.
/// La máscara revela objetos ocultos cuando se activa.
/// </summary>
public class MaskVisionController : MonoBehaviour
{
    public static MaskVisionController Instance { get; private set; }

    [Header("Mask State")]
    [Tooltip("Estado actual de la máscara")]
    [SerializeField] private bool isMaskActive = false;

    [Header("Input Settings")]
    [Tooltip("Tecla para activar/desactivar la máscara")]
    public KeyCode maskToggleKey = KeyCode.E;

    [Header("Audio (Optional)")]
    [Tooltip("Sonido al activar la máscara")]
    public AudioClip maskActivateSound;
    [Tooltip("Sonido al desactivar la máscara")]
    public AudioClip maskDeactivateSound;

    // Eventos
    public delegate void MaskStateChanged(bool isActive);
    public event MaskStateChanged OnMaskStateChanged;

    // Referencias internas
    private List<HiddenObject> registeredHiddenObjects = new List<HiddenObject>();
    private AudioSource audioSource;

    public bool IsMaskActive => isMaskActive;

    private void Awake()
    {
        // A second instance destroys its whole GameObject, so the first one stays the global
        // Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            // An AudioSource is added only when at least one clip is assigned; otherwise sounds
            // are skipped.
            if (maskActivateSound != null || maskDeactivateSound != null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
            }
        }

        // With the serialized field false, this call returns at the guard and notifies nobody; if
        // it was set true in the Inspector, it switches off and notifies everyone.
        SetMaskActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(maskToggleKey))
        {
            ToggleMask();
        }
    }

    public void ToggleMask()
    {
        SetMaskActive(!isMaskActive);
    }

    public void SetMaskActive(bool active)
    {
        // Repeated requests for the current state do nothing, so sounds and events fire only on a
        // real change.
        if (isMaskActive == active)
            return;

        isMaskActive = active;

        if (audioSource != null)
        {
            if (active && maskActivateSound != null)
            {
                audioSource.PlayOneShot(maskActivateSound);
            }
            else if (!active && maskDeactivateSound != null)
            {
                audioSource.PlayOneShot(maskDeactivateSound);
            }
        }

        NotifyHiddenObjects(active);
        OnMaskStateChanged?.Invoke(active);
        Jam2026.Core.Management.EventBus.TriggerMaskToggle(active);

        Debug.Log($"[MaskVision] Máscara {(active ? "ACTIVADA" : "DESACTIVADA")}");
    }

    public void RegisterHiddenObject(HiddenObject hiddenObject)
    {
        if (!registeredHiddenObjects.Contains(hiddenObject))
        {
            registeredHiddenObjects.Add(hiddenObject);
        }
    }

    public void UnregisterHiddenObject(HiddenObject hiddenObject)
    {
        registeredHiddenObjects.Remove(hiddenObject);
    }

    private void NotifyHiddenObjects(bool maskActive)
    {
        // Destroyed Unity objects compare equal to null, so they are dropped before being called.
        registeredHiddenObjects.RemoveAll(obj => obj == null);

        foreach (var obj in registeredHiddenObjects)
        {
            if (maskActive)
            {
                obj.OnMaskActivated();
            }
            else
            {
                obj.OnMaskDeactivated();
            }
        }
    }

    private void OnDestroy()
    {
        // When a rejected duplicate is destroyed, this check keeps it from clearing the live
        // instance.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
