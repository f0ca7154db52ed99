// Base of a level's scenario component: starts the level's script once the match has started and
// gives it its helpers: spawns and waves, heroes, dialogs, waits, win and lose conditions, night,
// patrols and spell casts.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's subclass overrides StartScenario and usually the progress properties. It builds its
/// script from the protected helpers, most of which are coroutines or return Coroutine so the
/// script can yield on them. The static hero is shared with every wait that follows the hero.
/// </summary>
public class NativeScenario : MonoBehaviour
{
    /// <summary>The local player's hero, once spawned.</summary>
    public static Monster hero;

    /// <summary>Progress the human (computer) player starts from; null takes the session's.</summary>
    public virtual InitialProgress HumanPlayer
    {
        get { return null; }
    }

    public virtual InitialProgress ComputerPlayer
    {
        get { return null; }
    }

    private void Start()
    {
        // hero is static, so it is cleared when each level's scenario starts. Otherwise waits and
        // the healer would act on the previous level's hero.
        hero = null;
        StartCoroutine(Begin());
    }

    private IEnumerator Begin()
    {
        // Polls once a frame until the game logic exists and reports the match started.
        // OnStartLevel then runs before StartScenario, so the camera moves before the script
        // begins.
        while (The.gameLogic == null || !The.gameLogic.GameStarted)
        {
            yield return null;
        }
        OnStartLevel();
        StartScenario();
    }

    /// <summary>
    /// A plain level (one with no script of its own): the hero at the human spawn, the goal, and
    /// the default end: won when the enemy main buildings fall, lost when the local one does.
    /// </summary>
    protected virtual void StartScenario()
    {
        SpawnHero(Player.Human);
        The.ui.SetGoal("tut_step_07R_goa_02");
        // Win and lose are watched by two independent coroutines running side by side.
        StartCoroutine(PlainWinCondition());
        StartCoroutine(PlainLoseCondition());
    }

    private IEnumerator PlainWinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        // PreWin comes first, then the non-hero units walk right for 2 seconds, and only then does
        // Win end the level.
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(2f);
        Win();
    }

    private IEnumerator PlainLoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    /// <summary>Before the script runs: the camera goes to the local main building.</summary>
    public virtual void OnStartLevel()
    {
        Building main = The.Players.Local.Main;
        // If the local player has no living main building, the camera stays where it is.
        if (Building.IsAlive(main))
        {
            The.ui.CameraFollow(main.transform, 30f, 0f);
        }
    }

    // ---- spawning

    protected Monster Spawn(MonsterKind kind, Player player, Node node = null, bool idle = false, int? level = null, bool usePool = true)
    {
        // Maps the Player value to its PlayerClass before handing off to the game logic.
        return The.gameLogic.SpawnMonster(kind, The.Players.GetPlayer(player), node, idle, level, usePool);
    }

    protected Monster SpawnHero(Player player, Node node = null)
    {
        PlayerClass owner = The.Players.GetPlayer(player);
        Monster spawned = The.gameLogic.SpawnHero(owner, node);
        // Only the local player's hero is stored in the static hero. Spawning a computer hero
        // leaves it unchanged.
        if (owner == The.Players.Local)
        {
            hero = spawned;
        }
        return spawned;
    }

    /// <summary>Spawns the player's hero after delay and again respawnDelay after each death.</summary>
    protected IEnumerator RespawnHero(PlayerClass player, float delay, float respawnDelay, bool moveCamera = true)
    {
        yield return new WaitForSeconds(delay);
        // Each pass spawns the hero and checks every 0.5 s whether it died. After a death it waits
        // respawnDelay before the next spawn, and it stops once the game has ended.
        while (!The.gameLogic.GameEnded)
        {
            Monster spawned = SpawnHero(player.player);
            // The camera follows only the local player's hero, and only when moveCamera is set.
            if (moveCamera && player == The.Players.Local && spawned != null)
            {
                The.ui.CameraFollowHero(spawned);
            }
            while (Monster.IsAlive(spawned))
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(respawnDelay);
        }
    }

    /// <summary>count units of a kind, one every interval seconds, at node (null: the player's spawn).</summary>
    protected Coroutine Wave(MonsterKind kind, int count, Player player = Player.Computer, Node node = null, float interval = 1f)
    {
        // Wave builds the WaveInfo from a kind and player, while SpawnWave takes one ready-made.
        // Both return the Coroutine, so a script can yield on it or stop it.
        return StartCoroutine(WaveRoutine(new WaveInfo(kind, The.Players.GetPlayer(player), node), count, interval));
    }

    protected Coroutine SpawnWave(WaveInfo wave, int count, float interval)
    {
        return StartCoroutine(WaveRoutine(wave, count, interval));
    }

    private IEnumerator WaveRoutine(WaveInfo wave, int count, float interval)
    {
        // The first unit comes at once. With count 3 and interval 1, units appear at 0, 1 and 2 s,
        // and the routine ends near 3 s because it also waits after the last one. It stops early
        // if the game ends.
        for (int i = 0; i < count && !The.gameLogic.GameEnded; i++)
        {
            The.gameLogic.SpawnMonster(wave.Kind, wave.Player, wave.Node, false, null, true);
            yield return new WaitForSeconds(interval);
        }
    }

    protected int GetUnitCount(Player player)
    {
        int count = 0;
        foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(The.Players.GetPlayer(player)))
        {
            // Units without a monster, and heroes, are not counted. WaitForNoUnits therefore
            // ignores these too.
            if (unit.monster != null && !unit.IsHero())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>Every monster but the heroes stops fighting and walks off to one side.</summary>
    protected void MoveAllMonstersToRight()
    {
        MoveAllMonsters(GraphDirection.Right);
    }

    protected void MoveAllMonstersToLeft()
    {
        MoveAllMonsters(GraphDirection.Left);
    }

    private static void MoveAllMonsters(GraphDirection direction)
    {
        // Walks a copy of the unit collection, so the loop does not depend on the live collection
        // staying unchanged while units are redirected.
        foreach (Attackable unit in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (unit.monster != null && !unit.IsHero())
            {
                if (unit.monster.ai != null)
                {
                    // The AI is switched off before the move, so it no longer drives the unit.
                    unit.monster.ai.Disable();
                }
                unit.monster.StartMove(direction, true);
            }
        }
    }

    /// <summary>Walks the monster between two nodes for as long as it lives.</summary>
    protected Coroutine Patrol(Monster monster, Node first, Node second)
    {
        return StartCoroutine(PatrolRoutine(monster, first, second));
    }

    private IEnumerator PatrolRoutine(Monster monster, Node first, Node second)
    {
        while (Monster.IsAlive(monster))
        {
            monster.SetTargetNode(first);
            // WaitForUnitAppearsAt also returns when the monster dies, so the liveness check on
            // the next step ends the patrol.
            yield return StartCoroutine(WaitForUnitAppearsAt(monster, first, 2f));
            if (!Monster.IsAlive(monster))
            {
                yield break;
            }
            monster.SetTargetNode(second);
            yield return StartCoroutine(WaitForUnitAppearsAt(monster, second, 2f));
        }
    }

    /// <summary>Casts a spell of the player's hero: at the target, else at the nearest enemy for aimed spells.</summary>
    protected bool Cast(SpellKind kind, Player player, Attackable target, bool assureInRange)
    {
        PlayerClass owner = The.Players.GetPlayer(player);
        if (owner == null || !Monster.IsAlive(owner.Hero))
        {
            return false;
        }
        Spell spell = owner.Hero.SpellContainer.Get(kind);
        if (spell == null || !spell.CanCast())
        {
            return false;
        }
        // A target is searched for only when the spell wants one or needs touch input. A hero
        // without AI finds none, and the cast fails.
        if (target == null && (spell.WantsTarget || spell.RequiresTouchInput != TouchInputKind.None))
        {
            target = owner.Hero.attackable.ai != null ? owner.Hero.attackable.ai.SearchTarget(spell, false) : null;
            if (target == null)
            {
                return false;
            }
        }
        if (spell.RequiresTouchInput == TouchInputKind.GraphPosition)
        {
            // When this line is reached, target is not null: GraphPosition is not None, so a
            // missing target was searched for or the method already returned false.
            spell.ProcessGraphTouchInput(target.graphTraveler.graphPosition);
        }
        return spell.Cast(target, assureInRange);
    }

    // ---- dialogs

    /// <summary>
    /// Shows a speech cloud and gives what waits for it to close. A line of a session the player
    /// skipped is not shown. closeOthers closes the clouds already up.
    /// </summary>
    protected YieldInstruction ShowDialog(DialogConfig config, bool closeOthers = true)
    {
        // For a skipped session, WasSkipped is set and null is returned. Yielding null waits one
        // frame, and ShowDialogsList stops at the flag.
        if (config.Session != null && Dialogs.singleton.ClosedSessions.Contains(config.Session))
        {
            config.WasSkipped = true;
            return null;
        }
        if (closeOthers)
        {
            // Iterates a copy, so clouds closing cannot disturb the loop over
            // Dialogs.singleton.dialogs.
            foreach (Dialog open in new List<Dialog>(Dialogs.singleton.dialogs))
            {
                open.Close();
            }
        }
        return Dialogs.singleton.Show(Dialogs.MakeSimple(config));
    }

    protected IEnumerator ShowDialogsList(float delay, params DialogConfig[] configs)
    {
        foreach (DialogConfig config in configs)
        {
            yield return ShowDialog(config);
            if (config.WasSkipped)
            {
                yield break;
            }
            // The delay also follows the last line of the list.
            yield return new WaitForSeconds(delay);
        }
    }

    protected IEnumerator WaitForDialogClose()
    {
        // Keeps waiting while either check reports a cloud still up.
        while (Dialogs.singleton.IsAny() || Dialogs.singleton.dialogs.Count > 0)
        {
            yield return null;
        }
    }

    protected void PlayAudio(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        // Reuses the audio source on the scenario object, or adds one the first time.
        AudioSource source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(clip);
    }

    // ---- waits

    protected IEnumerator WaitForUnitAppearsAt(Monster monster, Node node, float distance = 2f)
    {
        // Ends when the monster is within distance of the node, or when it dies. With distance 2,
        // a gap of 1.9 ends it.
        while (Monster.IsAlive(monster) && Vector3.Distance(monster.transform.position, node.transform.position) > distance)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForHeroAppearsAt(Node node, float distance = 3f)
    {
        // Unlike WaitForUnitAppearsAt, this keeps waiting while the hero is dead or not yet
        // spawned, so a respawned hero can still satisfy it.
        while (!Monster.IsAlive(hero) || Vector3.Distance(hero.transform.position, node.transform.position) > distance)
        {
            yield return null;
        }
    }

    /// <summary>Until the hero is within distance of a living monster of the kind.</summary>
    protected IEnumerator WaitForHeroAppearsWith(MonsterKind kind, float distance)
    {
        while (true)
        {
            if (Monster.IsAlive(hero))
            {
                foreach (Attackable unit in The.Cells.GetAllUnits())
                {
                    // Any owner's unit counts, but the hero itself is excluded.
                    if (unit.monster != null && unit.monster != hero && unit.monster.MonsterKind == kind
                        && Vector3.Distance(unit.Position, hero.attackable.Position) <= distance)
                    {
                        yield break;
                    }
                }
            }
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitAppears(PlayerClass player, MonsterKind kind)
    {
        while (The.gameLogic.FindAnyMonster(player.player, kind) == null)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForNoUnits(Player player)
    {
        while (GetUnitCount(player) > 0)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitHpLessPercent(Attackable unit, float percent)
    {
        // Ends when the unit dies or its HpPercent drops below percent.
        while (Attackable.IsAlive(unit) && unit.HpPercent >= percent)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitHpMorePercent(Attackable unit, float percent)
    {
        // Ends when the value rises above percent, or when the unit reference is null.
        while (unit != null && unit.HpPercent <= percent)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitEnergyMorePercent(Attackable unit, float percent)
    {
        while (unit != null && unit.EnergyPercent <= percent)
        {
            yield return null;
        }
    }

    /// <summary>The healer keeps healing the hero whenever it is under half health.</summary>
    protected IEnumerator HealHeroWithMonster(Monster healer)
    {
        while (!The.gameLogic.GameEnded)
        {
            yield return new WaitForSeconds(1f);
            // Checks once a second and does nothing while the healer or hero is dead, or while the
            // hero is at or above 0.5 HpPercent.
            if (!Monster.IsAlive(healer) || !Monster.IsAlive(hero) || hero.attackable.HpPercent >= 0.5f)
            {
                continue;
            }
            Spell heal = healer.SpellContainer.Get(SpellKind.Healing);
            if (heal != null && heal.CanCast() && heal.IsInRange(hero.attackable))
            {
                heal.Cast(hero.attackable);
            }
        }
    }

    // ---- night

    protected IEnumerator SetNight(float duration, Color color)
    {
        // The starting ambient colour and each NightLight's current colour are recorded once, and
        // every step blends from them.
        Color from = RenderSettings.ambientLight;
        var lights = new List<KeyValuePair<Light, Color>>();
        foreach (NightLight night in FindObjectsOfType(typeof(NightLight)))
        {
            Light light = night.GetComponent<Light>();
            if (light != null)
            {
                lights.Add(new KeyValuePair<Light, Color>(light, light.color));
            }
        }
        // k is t / duration. With duration 4, at 2 s the blend is halfway. With duration 0 the
        // loop is skipped, so SetNightImmediate goes straight to the final step.
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            ApplyNight(from, color, lights, t / duration);
            yield return null;
        }
        // The last step at k = 1 lands exactly on the targets, which the per-frame loop can fall
        // short of.
        ApplyNight(from, color, lights, 1);
    }

    protected void SetNightImmediate(Color color)
    {
        StartCoroutine(SetNight(0, color));
    }

    private static void ApplyNight(Color from, Color to, List<KeyValuePair<Light, Color>> lights, float k)
    {
        RenderSettings.ambientLight = Color.Lerp(from, to, k);
        foreach (var light in lights)
        {
            // Lights destroyed since they were recorded are skipped.
            if (light.Key != null)
            {
                // Lights fade toward their own NightLight.FadeColor. The color argument changes
                // only the ambient light.
                light.Key.color = Color.Lerp(light.Value, light.Key.GetComponent<NightLight>().FadeColor, k);
            }
        }
    }

    // ---- end of the level

    /// <summary>Until every enemy main building of the local player has fallen.</summary>
    protected IEnumerator DefaultWinCondition()
    {
        // The enemy mains are gathered on the first check, 0.25 s in. If none are alive yet, the
        // list stays null and is gathered again, so the win cannot fire before an enemy main
        // exists. Mains built later are not added.
        List<Building> mains = null;
        while (mains == null || mains.Exists(b => Building.IsAlive(b)))
        {
            yield return new WaitForSeconds(0.25f);
            if (mains == null)
            {
                mains = new List<Building>();
                foreach (PlayerClass p in The.Players.players.Values)
                {
                    if (p != null && The.Players.Local.IsEnemy(p) && Building.IsAlive(p.Main))
                    {
                        mains.Add(p.Main);
                    }
                }
                if (mains.Count == 0)
                {
                    mains = null;
                }
            }
        }
    }

    /// <summary>Until the local main building has fallen.</summary>
    protected IEnumerator DefaultLoseCondition()
    {
        Building main = null;
        bool seen = false;
        // seen turns true only once the local main is alive. A level can therefore not be lost
        // before its main building has appeared.
        while (!seen || Building.IsAlive(main))
        {
            yield return new WaitForSeconds(0.25f);
            if (!seen && Building.IsAlive(The.Players.Local.Main))
            {
                main = The.Players.Local.Main;
                seen = true;
            }
        }
    }

    protected void PreWin()
    {
        The.gameLogic.PreWin();
    }

    protected void Win()
    {
        The.gameLogic.Win();
    }

    protected void Lose()
    {
        // The parameterless Lose always makes the local player the loser.
        Lose(The.Players.Local);
    }

    protected void Lose(PlayerClass loser)
    {
        The.gameLogic.Lose(loser);
    }
}
