using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Clase base abstracta para todos los estados del enemigo.
/// </summary>
public abstract class EnemyState
{
    protected EnemyAI enemyAI;

    /// <summary>
    /// Each state keeps the owning EnemyAI to reach its agent, speeds and shared player data.
    /// </summary>
    public EnemyState(EnemyAI ai)
    {
        enemyAI = ai;
    }

    /// <summary>
    /// Se ejecuta al entrar en el estado.
    /// </summary>
    public virtual void OnEnter()
    {
        // Logs on every transition, whatever the showDebug setting.
        Debug.Log($"[EnemyAI] Entrando a estado: {GetType().Name}");
    }

    /// <summary>
    /// Se ejecuta cada frame mientras estemos en el estado.
    /// </summary>
    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Se ejecuta al salir del estado.
    /// </summary>
    public virtual void OnExit()
    {
        Debug.Log($"[EnemyAI] Saliendo de estado: {GetType().Name}");
    }

    /// <summary>
    /// Devuelve el tipo de estado.
    /// </summary>
    public abstract EnemyStateType GetStateType();
}
