using System;
using UnityEngine;

/// <summary>
/// Detecta visualmente al jugador dentro de un cono de visión en 3D.
/// Implementa detección continua mientras el jugador esté en el cono.
/// </summary>
public class VisionCone : MonoBehaviour
{
    /// <summary>
    /// The cone is tested as two separate angles, so the region seen is a pyramid-like cone, not a
    /// true ellipse.
    /// </summary>
    [Header("Vision Settings")]
    [Tooltip("Ángulo horizontal del cono de visión en grados (eje X)")]
    [Range(0f, 180f)]
    public float visionAngleHorizontal = 60f;

    [Tooltip("Ángulo vertical del cono de visión en grados (eje Y)")]
    [Range(0f, 180f)]
    public float visionAngleVertical = 45f;

    [Tooltip("Distancia máxima de visión")]
    public float visionDistance = 15f;

    /// <summary>
    /// Eye height is applied along transform.up, so tilting the enemy moves the eye.
    /// </summary>
    [Tooltip("Altura del punto de origen de visión desde el transform")]
    public float eyeHeight = 1f;
    
    /// <summary>
    /// Checks per second; for example, 10 means about 0.1 s between raycasts, so detection can lag
    /// by up to that long.
    /// </summary>
    [Tooltip("Frecuencia de actualización de detección (veces por segundo)")]
    public float detectionRate = 10f;

    [Header("Detection")]
    [Tooltip("Layer del jugador")]
    public LayerMask playerLayer;

    [Tooltip("Layers que bloquean la visión (paredes, obstáculos)")]
    public LayerMask obstacleLayer;

    [Header("Debug")]
    [Tooltip("Mostrar cono de visión en el editor")]
    public bool showGizmos = true;

    [Tooltip("Mostrar mensajes de diagnóstico en la consola")]
    public bool showDebug = true;

    [Tooltip("Color del cono cuando no detecta")]
    public Color gizmoColorNormal = new Color(1f, 1f, 0f, 0.2f);

    [Tooltip("Color del cono cuando detecta al jugador")]
    public Color gizmoColorDetected = new Color(1f, 0f, 0f, 0.4f);

    // Eventos
    public event Action OnPlayerDetected;
    public event Action OnPlayerLost;

    // Variables internas
    private Transform player;
    private bool canSeePlayer;
    /// <summary>
    /// Holds the previous result so events fire only on a change, not on every check.
    /// </summary>
    private bool wasSeenLastFrame;
    private float detectionTimer;
    /// <summary>
    /// Holds the earliest Time.time at which the next status log may print.
    /// </summary>
    private float nextDebugLogTime; // Throttling de logs

    public bool CanSeePlayer => canSeePlayer;

    private void Start()
    {
        if (playerLayer == 0)
        {
            Debug.LogError($"[VisionCone] {gameObject.name}: Player Layer no está asignada (está en 'Nothing'). ¡El enemigo no podrá ver al jugador!");
        }

        // Intentar encontrar el jugador
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                player = playerObj.transform;
            }
            else
            {
                Debug.LogError("[VisionCone] No se encontró el jugador con tag 'Player'. Asegúrate de que el jugador tenga el tag asignado.");
            }
        }
    }

    /// <summary>
    /// Allows at most about one status log per second, together with SetNextLogTime.
    /// </summary>
    private bool ShouldLogDebug => showDebug && Time.time > nextDebugLogTime;

    private void SetNextLogTime()
    {
        nextDebugLogTime = Time.time + 1.0f;
    }

    private void Update()
    {
        // The player is searched for again every frame while missing, which covers a player
        // spawned after Start.
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null) player = playerObj.transform;
        }

        detectionTimer += Time.deltaTime;
        if (detectionTimer >= (1f / detectionRate))
        {
            detectionTimer = 0f;
            CheckForPlayer();
        }
    }

    /// <summary>
    /// Verifica si el jugador está dentro del cono de visión.
    /// </summary>
    private void CheckForPlayer()
    {
        if (player == null)
        {
            UpdateDetectionState(false);
            return;
        }

        // Posición real de los ojos (altura desde el transform)
        Vector3 eyePosition = transform.position + (transform.up * eyeHeight);
        // Aims 1 m above the player's pivot, on the assumption that the pivot is at the feet.
        Vector3 playerPosition = player.position + Vector3.up * 1f; // Centro del jugador

        // Dirección hacia el jugador
        Vector3 directionToPlayer = (playerPosition - eyePosition).normalized;
        float distanceToPlayer = Vector3.Distance(eyePosition, playerPosition);

        // Verificar distancia
        if (distanceToPlayer > visionDistance)
        {
            if (ShouldLogDebug)
            {
                Debug.Log($"[Vision Status] Jugador demasiado lejos ({distanceToPlayer:F1}m > {visionDistance}m)");
                SetNextLogTime();
            }
            UpdateDetectionState(false);
            return;
        }

        // Verificar ángulos (elipse 3D: horizontal en X, vertical en Y)
        // Proyectar la dirección en los ejes X e Y de visión
        Vector3 localDirection = transform.InverseTransformDirection(directionToPlayer);
        
        // Ángulo en el plano horizontal (X-Z)
        float horizontalAngle = Vector3.Angle(Vector3.forward, new Vector3(localDirection.x, 0, localDirection.z));
        
        // Ángulo en el plano vertical (Y-Z)
        float verticalAngle = Vector3.Angle(Vector3.forward, new Vector3(0, localDirection.y, localDirection.z));

        // Verificar si está dentro de la elipse 3D
        if (horizontalAngle > visionAngleHorizontal / 2f || verticalAngle > visionAngleVertical / 2f)
        {
            if (ShouldLogDebug)
            {
                Debug.Log($"[Vision Status] Fuera de ángulo (H:{horizontalAngle:F1}°, V:{verticalAngle:F1}°)");
                SetNextLogTime();
            }
            UpdateDetectionState(false);
            return;
        }

        // Usar Raycast desde los ojos del enemigo hacia la dirección del jugador
        RaycastHit hit;
        // Starting 0.1 m out keeps the ray from hitting the enemy's own collider when that
        // collider is on a masked layer.
        Vector3 raycastStart = eyePosition + (directionToPlayer * 0.1f); // Salir un poquito para no tocarse a sí mismo
        // Only player and obstacle layers are hit, so geometry on other layers never blocks sight.
        if (Physics.Raycast(raycastStart, directionToPlayer, out hit, visionDistance, playerLayer | obstacleLayer))
        {
            // Verificar si el hit es el jugador o cualquiera de sus hijos
            if (hit.transform == player || hit.transform.IsChildOf(player))
            {
                UpdateDetectionState(true);
            }
            else
            {
                if (ShouldLogDebug)
                {
                    Debug.Log($"[Vision Status] Bloqueado por '{hit.transform.name}' en capa '{LayerMask.LayerToName(hit.transform.gameObject.layer)}'");
                    Debug.DrawLine(raycastStart, hit.point, Color.yellow, 1f);
                    SetNextLogTime();
                }
                UpdateDetectionState(false);
            }
        }
        else
        {
            if (ShouldLogDebug)
            {
                Debug.Log("[Vision Status] El Raycast no alcanzó al jugador (capa incorrecta o sin collider)");
                SetNextLogTime();
            }
            UpdateDetectionState(false);
        }
    }

    /// <summary>
    /// Runs on every check, whatever the result, so canSeePlayer always matches the latest check.
    /// </summary>
    private void UpdateDetectionState(bool canSee)
    {
        canSeePlayer = canSee;

        // Eventos
        if (canSeePlayer && !wasSeenLastFrame)
        {
            OnPlayerDetected?.Invoke();
            Debug.Log("¡Jugador Detectado!");
        }
        else if (!canSeePlayer && wasSeenLastFrame)
        {
            OnPlayerLost?.Invoke();
            Debug.Log("Jugador Perdido");
        }

        wasSeenLastFrame = canSeePlayer;
    }

    /// <summary>
    /// Verifica si el jugador se perdió de vista.
    /// </summary>
    private void CheckPlayerLost()
    {
        if (wasSeenLastFrame && !canSeePlayer)
        {
            OnPlayerLost?.Invoke();
        }
    }

    /// <summary>
    /// Devuelve la última dirección conocida del jugador.
    /// </summary>
    public Vector3 GetDirectionToPlayer()
    {
        if (player == null) return Vector3.zero;
        
        // This uses world up for the eye, unlike CheckForPlayer, and aims at the pivot rather than
        // the center at +1 m.
        Vector3 eyePosition = transform.position + (Vector3.up * eyeHeight);
        return (player.position - eyePosition).normalized;
    }

    // Gizmos para visualizar el cono de visión
    private void OnDrawGizmos()
    {
        if (!showGizmos) return;

        Gizmos.color = canSeePlayer ? gizmoColorDetected : gizmoColorNormal;

        Vector3 eyePosition = transform.position + (transform.up * eyeHeight);

        // Dibujar cono como elipse 3D
        DrawEllipticalCone(
            eyePosition,
            transform.forward,
            visionAngleHorizontal,
            visionAngleVertical,
            visionDistance
        );

        // Dibujar línea hacia el jugador si lo detecta
        if (canSeePlayer && player != null)
        {
            Gizmos.color = Color.red;
            Vector3 playerCenter = player.position + Vector3.up * 1f;
            Gizmos.DrawLine(eyePosition, playerCenter);
            Gizmos.DrawWireSphere(playerCenter, 0.3f);
        }

        // Dibujar esfera en el punto de visión
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(eyePosition, 0.2f);
    }

    /// <summary>
    /// Dibuja un cono elíptico 3D para representar el área de visión.
    /// </summary>
    private void DrawEllipticalCone(Vector3 origin, Vector3 direction, float horizontalAngle, float verticalAngle, float distance)
    {
        int segments = 16; // Segmentos en la base del cono
        int rings = 4; // Anillos en altura

        // Calcular vectores perpendiculares a la dirección
        Vector3 right = Vector3.up;
        if (Vector3.Dot(direction, right) > 0.9f)
        {
            right = Vector3.right;
        }
        // The two perpendiculars form a frame across the view direction for drawing the ellipses.
        Vector3 perpendicularX = Vector3.Cross(direction, right).normalized;
        Vector3 perpendicularY = Vector3.Cross(perpendicularX, direction).normalized;

        // Dibujar el cono en anillos
        for (int r = 0; r <= rings; r++)
        {
            // Ring 0 has zero radius at the eye; for example, a distance of 15 with 4 rings places
            // rings every 3.75 m.
            float ringDist = (distance / rings) * r;
            
            // Calcular el tamaño horizontal y vertical de la elipse
            float horizontalRadius = Mathf.Tan(horizontalAngle * 0.5f * Mathf.Deg2Rad) * ringDist;
            float verticalRadius = Mathf.Tan(verticalAngle * 0.5f * Mathf.Deg2Rad) * ringDist;

            Vector3 ringCenter = origin + direction * ringDist;

            // Dibujar elipse en este anillo
            for (int i = 0; i < segments; i++)
            {
                float angle1 = (360f / segments) * i;
                float angle2 = (360f / segments) * ((i + 1) % segments);

                Vector3 p1 = GetPointOnEllipse(ringCenter, perpendicularX, perpendicularY, horizontalRadius, verticalRadius, angle1);
                Vector3 p2 = GetPointOnEllipse(ringCenter, perpendicularX, perpendicularY, horizontalRadius, verticalRadius, angle2);

                Gizmos.DrawLine(p1, p2);

                // Líneas hacia el anillo anterior
                if (r < rings && i % 4 == 0)
                {
                    float prevRingDist = (distance / rings) * (r + 1);
                    float prevHorizontalRadius = Mathf.Tan(horizontalAngle * 0.5f * Mathf.Deg2Rad) * prevRingDist;
                    float prevVerticalRadius = Mathf.Tan(verticalAngle * 0.5f * Mathf.Deg2Rad) * prevRingDist;
                    Vector3 prevRingCenter = origin + direction * prevRingDist;
                    Vector3 prevPoint = GetPointOnEllipse(prevRingCenter, perpendicularX, perpendicularY, prevHorizontalRadius, prevVerticalRadius, angle1);
                    Gizmos.DrawLine(p1, prevPoint);
                }
            }
        }

        // Líneas de los bordes
        for (int i = 0; i < 8; i++)
        {
            float angle = (360f / 8) * i;
            float horizontalRadius = Mathf.Tan(horizontalAngle * 0.5f * Mathf.Deg2Rad) * distance;
            float verticalRadius = Mathf.Tan(verticalAngle * 0.5f * Mathf.Deg2Rad) * distance;
            Vector3 point = GetPointOnEllipse(origin + direction * distance, perpendicularX, perpendicularY, horizontalRadius, verticalRadius, angle);
            Gizmos.DrawLine(origin, point);
        }
    }

    /// <summary>
    /// Calcula un punto en una elipse.
    /// </summary>
    private Vector3 GetPointOnEllipse(Vector3 center, Vector3 right, Vector3 up, float radiusX, float radiusY, float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        Vector3 offset = right * Mathf.Cos(rad) * radiusX + up * Mathf.Sin(rad) * radiusY;
        return center + offset;
    }
}
