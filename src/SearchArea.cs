using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Maneja el área de búsqueda del enemigo alrededor del jugador.
/// Controla el teletransporte del enemigo al área.
/// </summary>
public class SearchArea : MonoBehaviour
{
    /// <summary>
    /// The area is a vertical cylinder: searchRadius across the XZ plane and maxVerticalDistance
    /// above and below the center.
    /// </summary>
    [Header("Area Settings")]
    [Tooltip("Radio horizontal del área de búsqueda")]
    public float searchRadius = 30f;
    
    [Tooltip("Distancia vertical máxima permitida antes de actualizar el área (ideal para cambios de piso)")]
    public float maxVerticalDistance = 4f;
    
    /// <summary>
    /// Checks per second; zero makes 1f / checkRate infinite, so the check never runs, and negative
    /// values run it every frame.
    /// </summary>
    [Tooltip("Frecuencia de verificación (veces por segundo)")]
    public float checkRate = 2f;
    
    [Tooltip("Transform del jugador")]
    public Transform player;
    
    [Tooltip("Si no hay puntos, generar uno aleatorio en el área")]
    public bool useRandomPointIfNoTeleportPoints = true;
    
    [Header("Debug")]
    [Tooltip("Mostrar área en el editor")]
    public bool showGizmos = true;

    // Variables internas
    private Vector3 areaCenter;
    /// <summary>
    /// Reset to zero rather than reduced, so leftover time is dropped; for example, at 2 checks per
    /// second each check runs at least 0.5 s apart.
    /// </summary>
    private float checkTimer;
    private Transform enemyTransform;

    // Evento cuando se actualiza el área
    public System.Action<Vector3> OnAreaUpdated;

    public Vector3 AreaCenter => areaCenter;

    /// <summary>
    /// The center starts at the player's spawn position and only moves when the player leaves the
    /// cylinder.
    /// </summary>
    private void Start()
    {
        // Buscar jugador si no está asignado
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                player = playerObj.transform;
            }
        }

        enemyTransform = transform;
        
        // Inicializar área al spawn del jugador
        if (player != null)
        {
            // With no player the area centers on the enemy, and Update does nothing afterwards.
            areaCenter = player.position;
        }
        else
        {
            areaCenter = transform.position;
        }
    }

    private void Update()
    {
        if (player == null) return;

        // Verificar distancia periódicamente
        checkTimer += Time.deltaTime;
        if (checkTimer >= (1f / checkRate))
        {
            checkTimer = 0f;
            CheckAndUpdateArea();
        }
    }

    /// <summary>
    /// Verifica si el jugador está fuera del área y actualiza si es necesario.
    /// </summary>
    private void CheckAndUpdateArea()
    {
        // Calcular distancia horizontal (ignorar Y)
        Vector3 center2D = new Vector3(areaCenter.x, 0, areaCenter.z);
        Vector3 playerPos2D = new Vector3(player.position.x, 0, player.position.z);
        float horizontalDistance = Vector3.Distance(center2D, playerPos2D);

        // Calcular distancia vertical
        float verticalDistance = Mathf.Abs(areaCenter.y - player.position.y);

        // El jugador está fuera si la distancia horizontal es mayor o el desnivel vertical excede el máximo
        if (horizontalDistance > searchRadius || verticalDistance > maxVerticalDistance)
        {
            UpdateAreaCenter(player.position);

            // Si el enemigo está actualmente FUERA de la nueva área del jugador, hacer teletransporte local
            if (!IsPositionInArea(enemyTransform.position))
            {
                TeleportEnemyToArea();
            }
            // Si el enemigo sigue dentro del área, no se teletransporta y continúa su búsqueda normal
        }
    }

    /// <summary>
    /// Actualiza el centro del área de búsqueda.
    /// </summary>
    private void UpdateAreaCenter(Vector3 newCenter)
    {
        areaCenter = newCenter;
        OnAreaUpdated?.Invoke(areaCenter);
        
        Debug.Log($"[SearchArea] Área actualizada. Nuevo centro: {areaCenter}");
    }

    /// <summary>
    /// Verifica si una posición está dentro del área de búsqueda.
    /// </summary>
    public bool IsPositionInArea(Vector3 position)
    {
        Vector3 center2D = new Vector3(areaCenter.x, 0, areaCenter.z);
        Vector3 pos2D = new Vector3(position.x, 0, position.z);
        
        float horizontalDistance = Vector3.Distance(center2D, pos2D);
        float verticalDistance = Mathf.Abs(areaCenter.y - position.y);
        
        return horizontalDistance <= searchRadius && verticalDistance <= maxVerticalDistance;
    }

    /// <summary>
    /// Teletransporta al enemigo dentro del área del jugador.
    /// </summary>
    private void TeleportEnemyToArea()
    {
        // Intentar encontrar un punto aleatorio válido en el NavMesh manteniendo la altura del jugador
        Vector3 randomPoint = GetRandomPointInArea();
        
        // Sets the transform directly, not through NavMeshAgent.Warp, so the agent's own position
        // and path may lag behind the new spot.
        enemyTransform.position = randomPoint;
        
        Debug.Log($"[SearchArea] Enemigo teletransportado a {randomPoint}");
    }

    /// <summary>
    /// Obtiene un punto aleatorio dentro del área de búsqueda que sea válido en el NavMesh.
    /// Incluye la altura del jugador para asegurar que se busca en el piso correcto.
    /// </summary>
    public Vector3 GetRandomPointInArea()
    {
        // Generar punto aleatorio en el plano XZ
        Vector2 randomCircle = Random.insideUnitCircle * searchRadius;
        
        // Usar la altura del jugador como base si está disponible
        float targetY = player != null ? player.position.y : areaCenter.y;
        
        Vector3 randomPoint = new Vector3(
            areaCenter.x + randomCircle.x,
            targetY, // Forzar la altura del jugador
            areaCenter.z + randomCircle.y
        );

        // Intentar encontrar punto válido en NavMesh
        // El radio muestreo aumenta a 5m para dar más margen de búsqueda en el mismo piso
        if (NavMesh.SamplePosition(randomPoint, out NavMeshHit hit, 5f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        // Si no encontramos punto válido con la altura exacta, probar búsqueda vertical en columna
        RaycastHit rayHit;
        // Casts down from 5 m above through 10 m, so it covers 5 m above to 5 m below the sampled
        // height, and any collider counts.
        if (Physics.Raycast(randomPoint + Vector3.up * 5f, Vector3.down, out rayHit, 10f))
        {
            return rayHit.point;
        }

        // Si todo falla, devolver el punto ajustado al jugador
        return randomPoint;
    }

    private void OnDrawGizmos()
    {
        if (!showGizmos) return;

        Gizmos.color = new Color(0f, 1f, 0f, 0.2f);
        
        // Usar posición del jugador o del centro
        Vector3 centerPos = Application.isPlaying ? areaCenter : (player != null ? player.position : transform.position);
        
        // Dibujar cilindro aproximado usando círculos horizontales (w/ maxVerticalDistance)
        // Círculo superior
        DrawCircle(centerPos + Vector3.up * maxVerticalDistance, searchRadius, new Color(0f, 1f, 0f, 0.4f));
        // Círculo inferior
        DrawCircle(centerPos - Vector3.up * maxVerticalDistance, searchRadius, new Color(0f, 1f, 0f, 0.4f));
        
        // Líneas verticales para conectar
        Gizmos.color = new Color(0f, 1f, 0f, 0.2f);
        // Four vertical edges at the cardinal points outline the cylinder's sides.
        Gizmos.DrawLine(centerPos + Vector3.up * maxVerticalDistance + Vector3.right * searchRadius, centerPos - Vector3.up * maxVerticalDistance + Vector3.right * searchRadius);
        Gizmos.DrawLine(centerPos + Vector3.up * maxVerticalDistance + Vector3.left * searchRadius, centerPos - Vector3.up * maxVerticalDistance + Vector3.left * searchRadius);
        Gizmos.DrawLine(centerPos + Vector3.up * maxVerticalDistance + Vector3.forward * searchRadius, centerPos - Vector3.up * maxVerticalDistance + Vector3.forward * searchRadius);
        Gizmos.DrawLine(centerPos + Vector3.up * maxVerticalDistance + Vector3.back * searchRadius, centerPos - Vector3.up * maxVerticalDistance + Vector3.back * searchRadius);
    }

    private void DrawCircle(Vector3 center, float radius, Color color)
    {
        Gizmos.color = color;
        int segments = 32;
        float angleStep = 360f / segments;
        
        Vector3 prevPoint = center + new Vector3(radius, 0, 0);
        // Starts at angle zero and runs through i equals segments, which closes the circle at
        // 360°.
        for (int i = 1; i <= segments; i++)
        {
            float rad = angleStep * i * Mathf.Deg2Rad;
            Vector3 nextPoint = center + new Vector3(Mathf.Cos(rad) * radius, 0, Mathf.Sin(rad) * radius);
            Gizmos.DrawLine(prevPoint, nextPoint);
            prevPoint = nextPoint;
        }
    }
}
