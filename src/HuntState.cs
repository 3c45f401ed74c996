using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Estado de persecución cuando el enemigo ha detectado visualmente al jugador.
/// </summary>
public class HuntState : EnemyState
{
    private NavMeshAgent agent;
    private VisionCone visionCone;

    /// <summary>
    /// Written but never read.
    /// </summary>
    private bool isChasing;
    /// <summary>
    /// Counts time spent standing at the last known position; it is reset whenever the player is
    /// seen again.
    /// </summary>
    private float searchTimer;

    public HuntState(EnemyAI ai) : base(ai)
    {
        agent = ai.Agent;
        visionCone = ai.VisionCone;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        
        // Aumentar velocidad
        enemyAI.SetSpeed(enemyAI.chaseSpeed);
        
        isChasing = true;
        searchTimer = 0f;
    }

    /// <summary>
    /// Runs every frame, while CanSeePlayer only changes at the cone's detectionRate.
    /// </summary>
    public override void OnUpdate()
    {
        // Si todavía vemos al jugador, seguirlo
        if (visionCone != null && visionCone.CanSeePlayer && enemyAI.Player != null)
        {
            // Actualizar última posición conocida
            enemyAI.UpdateLastKnownPosition(enemyAI.Player.position);
            
            // Ir directamente hacia el jugador
            enemyAI.SetSpeed(enemyAI.chaseSpeed);
            agent.SetDestination(enemyAI.Player.position);
            
            isChasing = true;
            searchTimer = 0f;
        }
        else
        {
            // Perdimos de vista al jugador - ir a la última posición conocida
            HandleLostSight();
        }
    }

    private void HandleLostSight()
    {
        if (enemyAI.HasLastKnownPosition)
        {
            // Ir a la última posición conocida
            agent.SetDestination(enemyAI.LastKnownPlayerPosition);

            // Si llegamos a la última posición conocida y aún no vemos al jugador, podemos volver a buscar luego de un tiempo
            if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
            {
                // Llegar destino, reducir velocidad a investigación
                enemyAI.SetSpeed(enemyAI.investigateSpeed);

                // Iniciar timer para volver a búsqueda
                searchTimer += Time.deltaTime;

                if (searchTimer >= enemyAI.losePlayerTime)
                {
                    Debug.Log("[HuntState] Jugador perdido, volviendo a búsqueda");
                    enemyAI.ClearLastKnownPosition();
                    // A new SearchState is created here, so its patrol timers start from zero.
                    enemyAI.ChangeState(new SearchState(enemyAI));
                }
            }
        }
        else
        {
            // No hay posición conocida, volver a búsqueda
            enemyAI.ChangeState(new SearchState(enemyAI));
        }
    }

    /// <summary>
    /// Patrol speed is restored on exit so any following state starts from a known speed.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        
        // Restaurar velocidad por defecto
        enemyAI.SetSpeed(enemyAI.patrolSpeed);
    }

    public override EnemyStateType GetStateType()
    {
        return EnemyStateType.Hunt;
    }
}
