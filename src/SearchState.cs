using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Estado principal de búsqueda cuando el enemigo no detecta visualmente al jugador.
/// </summary>
public class SearchState : EnemyState
{
    private NavMeshAgent agent;
    private SearchArea searchArea;

    private Vector3 currentPatrolTarget;
    private float waitTimer;
    /// <summary>
    /// Seconds spent idle at each patrol point before the next one is picked.
    /// </summary>
    private float waitDuration = 2f;

    public SearchState(EnemyAI ai) : base(ai)
    {
        agent = ai.Agent;
        searchArea = ai.SearchArea;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Establecer velocidad de patrulla
        enemyAI.SetSpeed(enemyAI.patrolSpeed);

        // Iniciar dinámica de patrullaje in-place
        SelectNewPatrolPoint();
    }

    public override void OnUpdate()
    {
        // Verificar si el enemigo detecta al jugador
        if (enemyAI.VisionCone != null && enemyAI.VisionCone.CanSeePlayer)
        {
            // Cambiar a estado de persecución
            enemyAI.ChangeState(new HuntState(enemyAI));
            return;
        }

        // Continuar patrullaje
        HandlePatrol();
    }

    private void HandlePatrol()
    {
        // Si llegamos al destino, esperar un momento y elegir nuevo punto
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            waitTimer += Time.deltaTime;

            if (waitTimer >= waitDuration)
            {
                waitTimer = 0f;
                SelectNewPatrolPoint();
            }
        }
    }

    private void SelectNewPatrolPoint()
    {
        // Seleccionar un punto aleatorio dentro del área de búsqueda
        if (searchArea != null)
        {
            // The point comes from the area's current center, so a moved zone affects only patrol
            // targets chosen after the move.
            currentPatrolTarget = searchArea.GetRandomPointInArea();
            agent.SetDestination(currentPatrolTarget);
            
            // Mantener la velocidad de patrullaje
            enemyAI.SetSpeed(enemyAI.patrolSpeed);
        }
    }

    public override EnemyStateType GetStateType()
    {
        return EnemyStateType.Search;
    }
}
