using UnityEngine;

/// <summary>
/// Objeto oculto que solo se ve con la máscara activa.
/// Se registra en el MaskVisionController y muestra u oculta sus renderers.
/// </summary>
public class HiddenObject : MonoBehaviour
{
    private Renderer[] renderers;

    /// <summary>
    /// Registered in Start, once MaskVisionController has set its Instance in Awake.
    /// </summary>
    private void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();

        MaskVisionController mask = MaskVisionController.Instance;
        if (mask != null)
        {
            mask.RegisterHiddenObject(this);
        }

        // Oculto al inicio, salvo que la máscara ya esté activa
        SetVisible(mask != null && mask.IsMaskActive);
    }

    private void OnDestroy()
    {
        if (MaskVisionController.Instance != null)
        {
            MaskVisionController.Instance.UnregisterHiddenObject(this);
        }
    }

    public void OnMaskActivated()
    {
        SetVisible(true);
    }

    public void OnMaskDeactivated()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        foreach (var r in renderers)
        {
            r.enabled = visible;
        }
    }
}
