/*
 * Drives the School scene's enemy through patrol, sight checks, hunting and losing the player, the
 * search area following the player, and the catch that opens the lose menu. Tests move objects and
 * advance time through text commands passed to Run ("place name x y z yaw" and "wait frames").
 * They then check the AI's state object, its agent's speed and destination, and the log lines its
 * states write. Waits count frames, and the losePlayerTime conversion multiplies seconds by 60, so
 * the timings assume 60 frames a second.
 */
using System;
using Jam2026.Core.UI;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
    /// <summary>
    /// Invariant formatting keeps a dot as the decimal point on any machine culture, so the command
    /// reads the coordinates correctly; yaw is in degrees.
    /// </summary>
    static void Place(string name, Vector3 p, float yaw = 0) =>
        Run(FormattableString.Invariant($"place {name} {p.x} {p.y} {p.z} {yaw}"));

    /// <summary>
    /// Distance on the ground plane only: (0, 1, 0) to (3, 0, 4) gives 5, so a height difference
    /// never keeps the agent from counting as arrived.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));

    [Fact]
    public void PatrolWalksToRandomPointsInTheAreaAndWaitsTwoSecondsAtEach()
    {
        Host.Load("School");
        Run("wait 1");
        var ai = Get<EnemyAI>("Enemy");
        var enemy = ai.transform;
        Assert.IsType<SearchState>(ai.GetCurrentState());
        Assert.Equal(ai.patrolSpeed, ai.Agent.speed);
        // After one frame, the destination is already the first random patrol point.
        var first = ai.Agent.destination;
        Assert.True(Flat(first, ai.SearchArea.AreaCenter) <= ai.SearchArea.searchRadius);

        var from = enemy.position;
        Run("wait 60");
        // 60 frames is one second of walking, so the flat distance shrinks by patrolSpeed, to 2
        // decimals: from 10 m away at speed 3, 7 m are left.
        Assert.Equal(Flat(from, first) - ai.patrolSpeed, Flat(enemy.position, first), 2);

        // At the point, facing away from the player: it stands 2 s, then picks the next point.
        Place("Enemy", first, MathF.Atan2(first.x, first.z) * Mathf.Rad2Deg);
        // 110 frames is just under the 2 s wait, so the destination and position are unchanged;
        // the next 20 frames pass it.
        Run("wait 110");
        Assert.Equal(first, ai.Agent.destination);
        Assert.Equal(first, enemy.position);
        Run("wait 20");
        Assert.NotEqual(first, ai.Agent.destination);
        Assert.True(Flat(ai.Agent.destination, ai.SearchArea.AreaCenter) <= ai.SearchArea.searchRadius);
        Assert.Equal(ai.patrolSpeed, ai.Agent.speed);
        Assert.IsType<SearchState>(ai.GetCurrentState());
    }

    [Fact]
    public void SightNeedsClearLineAngleAndDistanceThenHuntsAtChaseSpeed()
    {
        Host.Load("School");
        Run("wait 1");
        var ai = Get<EnemyAI>("Enemy");
        var wall = Find("Wall").transform.position;
        // Flattening the wall's position to the floor keeps the placed objects on the ground.
        wall.y = 0;
        // The enemy walks toward its patrol point, so it looks along this line.
        var ahead = (ai.Agent.destination - wall).normalized;

        // With the wall between the enemy and the player, 3 m before it and 4 m past it on the
        // same line, the ray hits the wall first.
        Place("Enemy", wall - ahead * 3);
        Place("Player", wall + ahead * 4);
        Run("wait 10");
        Assert.Contains("[Vision Status] Bloqueado por 'Wall' en capa 'Obstacle'", Log);

        // The player stands 2 m behind the enemy relative to where it looks, so the angle check
        // fails.
        Place("Enemy", wall + ahead * 4);
        Place("Player", wall + ahead * 2);
        Run("wait 70");
        Assert.Contains("[Vision Status] Fuera de ángulo", Log);

        Place("Enemy", wall + ahead);
        // 19 m ahead is within the angle but beyond the view distance.
        Place("Player", wall + ahead * 20);
        Run("wait 70");
        Assert.Contains("[Vision Status] Jugador demasiado lejos", Log);
        Assert.DoesNotContain("¡Jugador Detectado!", Log);
        Assert.IsType<SearchState>(ai.GetCurrentState());

        // 5 m straight ahead passes every check; the hunt's destination is exactly the player's
        // position.
        var player = ai.transform.position + ahead * 5;
        Place("Player", player);
        Run("wait 8");
        Assert.Contains("¡Jugador Detectado!", Log);
        Assert.IsType<HuntState>(ai.GetCurrentState());
        Assert.Equal(ai.chaseSpeed, ai.Agent.speed);
        Assert.Equal(player, ai.Agent.destination);
    }

    [Fact]
    public void LosingThePlayerGoesToTheLastKnownPositionWaitsThenSearches()
    {
        Host.Load("School");
        Run("wait 300");
        var ai = Get<EnemyAI>("Enemy");
        var enemy = ai.transform;
        // The forward direction is taken once, and both sightings use it.
        var ahead = enemy.forward;
        // Seen a second time while it stands at the last known position, it chases at full speed again.
        for (int sighting = 0; sighting < 2; sighting++)
        {
            Place("Player", enemy.position + ahead * 6);
            Run("wait 8");
            Assert.IsType<HuntState>(ai.GetCurrentState());
            Assert.Equal(ai.chaseSpeed, ai.Agent.speed);

            // Out of range ahead; once sight is lost, away behind the enemy.
            var last = enemy.position + ahead * 20;
            Place("Player", last);
            Run("wait 8");
            Assert.Contains("Jugador Perdido", Log);
            Place("Player", enemy.position - ahead * 4);
            Assert.Equal(last, ai.LastKnownPlayerPosition);

            int frames = 0;
            while (enemy.position != last && frames++ < 600) Run("wait 1");
            Assert.Equal(last, enemy.position);
            Assert.Equal(last, ai.Agent.destination);
            Run("wait 2");
            // Two frames after arrival, the agent is at investigateSpeed.
            Assert.Equal(ai.investigateSpeed, ai.Agent.speed);
        }
        // For a losePlayerTime of 5 s, this waits 290 frames, still hunting; the 15 frames after
        // it pass the limit and the enemy goes back to searching.
        Run($"wait {(int)(ai.losePlayerTime * 60) - 10}");
        Assert.IsType<HuntState>(ai.GetCurrentState());
        Run("wait 15");
        Assert.Contains("[HuntState] Jugador perdido, volviendo a búsqueda", Log);
        Assert.IsType<SearchState>(ai.GetCurrentState());
        Assert.Equal(ai.patrolSpeed, ai.Agent.speed);
    }

    [Fact]
    public void SearchAreaFollowsAPlayerBeyondTheRadiusAndPullsTheEnemyIn()
    {
        Host.Load("School");
        Run("wait 1");
        var area = Get<SearchArea>("Enemy");
        var start = area.AreaCenter;
        // A player at (20, 0, -20) stays within reach of the current area, so the centre does not
        // move after 31 frames.
        Place("Player", new Vector3(20, 0, -20));
        Run("wait 31");
        Assert.Equal(start, area.AreaCenter);

        // A player at (25, 0, -25), about 7 m further out, is beyond the radius, so the centre
        // moves onto them.
        var far = new Vector3(25, 0, -25);
        Place("Player", far);
        Run("wait 31");
        Assert.Equal(far, area.AreaCenter);
        // The centre is logged with two decimals per component.
        Assert.Contains("[SearchArea] Área actualizada. Nuevo centro: (25.00, 0.00, -25.00)", Log);
        Assert.Contains("[SearchArea] Enemigo teletransportado", Log);
        // The teleport leaves the enemy within searchRadius of the new centre on the ground plane.
        Assert.True(Flat(Find("Enemy").transform.position, far) <= area.searchRadius);
    }

    [Fact]
    public void TheEnemyReachingThePlayerOpensTheLoseMenu()
    {
        Host.Load("School");
        Run("wait 120");
        var enemy = Find("Enemy").transform;
        // 2 s in, the player is placed 2 m in front of the enemy, close enough to be caught within
        // the 60-frame wait.
        Place("Player", enemy.position + enemy.forward * 2);
        var hud = Find("Canvas/HUD");
        var lose = UnityEngine.Object.FindFirstObjectByType<LoseMenu>(FindObjectsInactive.Include);
        Assert.False(lose.gameObject.activeSelf);
        Run("wait 60");
        Assert.True(lose.gameObject.activeSelf);
        Assert.False(hud.activeSelf);
        // Being caught also plays the Scream clip through PlayOneShot, which the log records.
        Assert.Contains("PlayOneShot Scream", Log);
    }
}
