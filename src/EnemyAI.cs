using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Controlador principal de la IA del enemigo con máquina de estados.
/// Gestiona las transiciones entre Patrulla, Persecución e Investigación.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Speeds are written to the NavMeshAgent by each state on enter, so edits here apply from the
    /// next state change.
    /// </summary>
    [Header("Speed Settings")]
    [Tooltip("Velocidad de patrulla")]
    public float patrolSpeed = 2f;
    
    [Tooltip("Velocidad de investigación")]
    public float investigateSpeed = 3f;
    
    [Tooltip("Velocidad de persecución")]
    public float chaseSpeed = 6f;

    /// <summary>
    /// Seconds the enemy waits at the last known position before giving up the chase and returning
    /// to search.
    /// </summary>
    [Header("Detection Settings")]
    [Tooltip("Tiempo que tarda en perder al jugador después de perderlo de vista")]
    public float losePlayerTime = 3f;

    [Header("References")]
    [Tooltip("Transform del jugador")]
    public Transform player;

    [Header("Debug")]
    [Tooltip("Mostrar información de debug")]
    public bool showDebug = true;

    // Referencias a componentes
    private NavMeshAgent agent;
    private VisionCone visionCone;
    private SearchArea searchArea;

    // Estado actual
    private EnemyState currentState;
    /// <summary>
    /// These two instances are built once in Awake and reused by EnemyAI itself; the states also
    /// create fresh instances when they switch.
    /// </summary>
    private SearchState searchState;
    private HuntState huntState;

    // Variables para tracking del jugador
    private Vector3 lastKnownPlayerPosition;
    private bool hasLastKnownPosition;
    /// <summary>
    /// Counts up only while hunting without sight, and resets to zero in every other frame.
    /// </summary>
    private float timeSinceLastSeen;

    #region Public Properties

    public NavMeshAgent Agent => agent;
    public Transform Player => player;
    public Vector3 LastKnownPlayerPosition => lastKnownPlayerPosition;
    public bool HasLastKnownPosition => hasLastKnownPosition;
    public SearchArea SearchArea => searchArea;
    public VisionCone VisionCone => visionCone;

    #endregion

    /// <summary>
    /// Components are fetched here so the states built below can read Agent, VisionCone and
    /// SearchArea in their constructors.
    /// </summary>
    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        visionCone = GetComponent<VisionCone>();
        searchArea = GetComponent<SearchArea>();

        // Crear estados
        searchState = new SearchState(this);
        huntState = new HuntState(this);

        // Buscar jugador si no está asignado
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                player = playerObj.transform;
            }
            else
            {
                Debug.LogError("[EnemyAI] No se encontró el jugador! Asigna el player o usa el tag 'Player'");
            }
        }
    }

    /// <summary>
    /// Subscribing in Start rather than Awake lets every component finish its own Awake first.
    /// </summary>
    private void Start()
    {
        // Suscribirse a eventos de visión
        if (visionCone != null)
        {
            visionCone.OnPlayerDetected += OnPlayerSpotted;
            visionCone.OnPlayerLost += OnPlayerLostSight;
        }

        // Iniciar en estado de patrulla
        ChangeState(searchState);
    }

    private void Update()
    {
        // Actualizar estado actual
        currentState?.OnUpdate();

        // Actualizar timer si estamos en hunt y perdimos de vista
        if (currentState is HuntState && !visionCone.CanSeePlayer)
        {
            timeSinceLastSeen += Time.deltaTime;
        }
        else
        {
            timeSinceLastSeen = 0f;
        }
    }

    /// <summary>
    /// Cambia al estado especificado.
    /// </summary>
    public void ChangeState(EnemyState newState)
    {
        // Exit runs before the swap, so the old state can restore speed before the new one sets
        // its own.
        currentState?.OnExit();
        currentState = newState;
        currentState?.OnEnter();
    }

    /// <summary>
    /// Actualiza la velocidad del agente.
    /// </summary>
    public void SetSpeed(float speed)
    {
        if (agent != null)
        {
            agent.speed = speed;
        }
    }

    /// <summary>
    /// Guarda la última posición conocida del jugador.
    /// </summary>
    public void UpdateLastKnownPosition(Vector3 position)
    {
        lastKnownPlayerPosition = position;
        // Set on every write, so a stored position of Vector3.zero still counts as known.
        hasLastKnownPosition = true;

        if (showDebug)
        {
            Debug.Log($"[EnemyAI] Última posición conocida actualizada: {position}");
        }
    }

    /// <summary>
    /// Limpia la última posición conocida.
    /// </summary>
    public void ClearLastKnownPosition()
    {
        hasLastKnownPosition = false;
    }

    /// <summary>
    /// Devuelve el estado actual.
    /// </summary>
    public EnemyState GetCurrentState()
    {
        return currentState;
    }

    /// <summary>
    /// Devuelve el tiempo que lleva sin ver al jugador.
    /// </summary>
    public float GetTimeSinceLastSeen()
    {
        return timeSinceLastSeen;
    }

    /// <summary>
    /// Called only on the rising edge of sight; the position is saved before the switch so the hunt
    /// starts with a valid target.
    /// </summary>
    private void OnPlayerSpotted()
    {
        if (showDebug)
        {
            Debug.Log("[EnemyAI] ¡Jugador detectado visualmente!");
        }

        // Guardar posición del jugador
        if (player != null)
        {
            UpdateLastKnownPosition(player.position);
        }

        // Cambiar a estado de persecución
        if (!(currentState is HuntState))
        {
            ChangeState(huntState);
        }
    }

    private void OnPlayerLostSight()
    {
        if (showDebug)
        {
            Debug.Log("[EnemyAI] Jugador perdido de vista");
        }
    }

    /// <summary>
    /// Unsubscribing stops a destroyed enemy from being called by a cone that outlives it.
    /// </summary>
    private void OnDestroy()
    {
        // Desuscribirse de eventos
        if (visionCone != null)
        {
            visionCone.OnPlayerDetected -= OnPlayerSpotted;
            visionCone.OnPlayerLost -= OnPlayerLostSight;
        }
    }

    // Gizmos para debug visual
    private void OnDrawGizmos()
    {
        if (!showDebug) return;

        if (hasLastKnownPosition)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(lastKnownPlayerPosition, 0.5f);
            Gizmos.DrawLine(transform.position, lastKnownPlayerPosition);
        }
    }
}
