/*
 * Runs the fight rules. It turns the controllers' button presses into timed turns, applies damage
 * and ends the match. A punch spends a shot and records the first attacker. FixedUpdate, after
 * ATTACK_MARGIN, locks further punches and plays the attack. After DEFENSE_MARGIN from the turn's
 * first press, it compares the attacker's punches with the defender's dodges, applies damage,
 * resets both FighterStates and starts a new turn. Shots regenerate one at a time on a per-fighter
 * timer, and float timestamps of 0 mean nothing is pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : FighterController.FighterControllerListener
{

    /// <summary>
    /// Seconds after the first punch during which a second punch can still join the attack, for
    /// example both buttons for a hook.
    /// </summary>
    private const float ATTACK_MARGIN = 0.1f;
    /// <summary>
    /// Seconds from the turn's first press until damage is resolved; dodges pressed in this window
    /// count.
    /// </summary>
    private const float DEFENSE_MARGIN = 0.5f;
    /// <summary>
    /// Seconds between regenerating one shot.
    /// </summary>
    private const float SHOTS_REGENERATION = 1.5f;
    /// <summary>
    /// Seconds after a resolved turn during which every press is ignored.
    /// </summary>
    private const float NEXT_TURN_MARGIN = 0.5f;

    private const int DOUBLE_HIT = 2;
    private const int SINGLE_HIT = 1;

    /// <summary>
    /// A hook on an unguarded fighter costs 2 of these, and any other hit costs 1.
    /// </summary>
    private const int MAX_HEALTH = 13;
    private const int MAX_SHOTS = 4;

    /// <summary>
    /// Per-fighter health, shots and presses for the current turn; the pressed flags are cleared
    /// after each resolved turn.
    /// </summary>
    private class FighterState
    {
        public int health;
        public int shots;

        /// <summary>
        /// Set for both fighters once the attack window closes, blocking new punches until the turn
        /// resolves; dodges are not blocked.
        /// </summary>
        public bool attackLocked;

        public bool leftPunchPressed;
        public bool rightPunchPressed;

        public bool leftDodgePressed;
        public bool rightDodgePressed;

        public void ClearPressed()
        {
            leftPunchPressed = false;
            rightPunchPressed = false;
            leftDodgePressed = false;
            rightDodgePressed = false;
        }
    }

    private readonly Fighter m_fighterA;
    private readonly Fighter m_fighterB;

    private readonly HealthBar m_healthBarA;
    private readonly HealthBar m_healthBarB;

    private readonly ShotsBar m_shotsBarA;
    private readonly ShotsBar m_shotsBarB;

    private readonly SoundManager m_soundManager;

    private readonly FighterState m_fighterStateA;
    private readonly FighterState m_fighterStateB;

    /// <summary>
    /// Time of the turn's first press, punch or dodge; 0 means no turn is open.
    /// </summary>
    private float m_defenseRequestTime;
    /// <summary>
    /// Time of the turn's first punch; reset to 0 once the attack animation has been played.
    /// </summary>
    private float m_attackRequestTime;
    /// <summary>
    /// ID of the fighter who punched first in this turn; 0 means none yet.
    /// </summary>
    private int m_attackerID;

    /// <summary>
    /// When each fighter last spent or regained a shot; 0 stops regeneration.
    /// </summary>
    private float m_lastShotConsumptionA;
    private float m_lastShotConsumptionB;

    /// <summary>
    /// When the last turn resolved; it starts at 0.
    /// </summary>
    private float m_lastTurnTime;

    private bool m_finished;

    public GameManager(Fighter fighterA, Fighter fighterB, HealthBar healthBarA, HealthBar healthBarB, ShotsBar shotsBarA, ShotsBar shotsBarB, SoundManager soundManager)
    {
        m_fighterStateA = new FighterState();
        m_fighterStateB = new FighterState();

        m_finished = false;

        // Initial Context
        m_defenseRequestTime = 0f;
        m_attackRequestTime = 0f;
        m_attackerID = 0;
        m_lastShotConsumptionA = 0f;
        m_lastShotConsumptionB = 0f;
        m_lastTurnTime = 0f;

        m_fighterA = fighterA;
        m_fighterB = fighterB;

        m_healthBarA = healthBarA;
        m_healthBarB = healthBarB;

        m_shotsBarA = shotsBarA;
        m_shotsBarB = shotsBarB;

        m_soundManager = soundManager;

        m_fighterStateA.health = MAX_HEALTH;
        m_fighterStateB.health = MAX_HEALTH;
        UpdateHealthBars();

        m_fighterStateA.shots = MAX_SHOTS;
        m_fighterStateB.shots = MAX_SHOTS;
        UpdateShotsBars();
    }

    /// <summary>
    /// A punch is ignored within NEXT_TURN_MARGIN of the last turn, after the attack lock, or when
    /// the presser has no shot left. Otherwise it spends a shot, marks the press and opens the
    /// turn.
    /// </summary>
    void FighterController.FighterControllerListener.LeftPunchPressed(int fighterID)
    {
        if (!CheckValidTurnTime())
            return;

        if (m_fighterStateA.attackLocked || m_fighterStateB.attackLocked)
            return;

        // Check attack consumption
        if (fighterID.Equals(m_fighterA.GetID()))
        {
            if (!CheckValidShots(m_fighterStateA, ref m_lastShotConsumptionA, m_shotsBarA))
                return;
            m_fighterStateA.leftPunchPressed = true;
        }
        else if (fighterID.Equals(m_fighterB.GetID()))
        {
            if (!CheckValidShots(m_fighterStateB, ref m_lastShotConsumptionB, m_shotsBarB))
                return;
            m_fighterStateB.leftPunchPressed = true;
        }
        TriggerAttackEvent(fighterID);
        UpdateShotsBars();
    }

    /// <summary>
    /// Same as the left punch for the right button. Pressing both within ATTACK_MARGIN of the
    /// turn's first punch makes a hook, for example left at 5.00 s and right at 5.08 s, and each
    /// press costs a shot.
    /// </summary>
    void FighterController.FighterControllerListener.RightPunchPressed(int fighterID)
    {
        if (!CheckValidTurnTime())
            return;

        if (m_fighterStateA.attackLocked || m_fighterStateB.attackLocked)
            return;

        // Check attack consumption
        if (fighterID.Equals(m_fighterA.GetID()))
        {
            if (!CheckValidShots(m_fighterStateA, ref m_lastShotConsumptionA, m_shotsBarA))
                return;
            m_fighterStateA.rightPunchPressed = true;
        }
        else if (fighterID.Equals(m_fighterB.GetID()))
        {
            if (!CheckValidShots(m_fighterStateB, ref m_lastShotConsumptionB, m_shotsBarB))
                return;
            m_fighterStateB.rightPunchPressed = true;
        }
        TriggerAttackEvent(fighterID);
        UpdateShotsBars();
    }

    /// <summary>
    /// Dodges cost nothing and are accepted even while punches are locked, until the turn resolves.
    /// A dodge alone also opens the turn's window.
    /// </summary>
    void FighterController.FighterControllerListener.RightDodgePressed(int fighterID)
    {
        if (!CheckValidTurnTime())
            return;

        if (fighterID.Equals(m_fighterA.GetID()))
        {
            m_fighterStateA.rightDodgePressed = true;
        }
        else if (fighterID.Equals(m_fighterB.GetID()))
        {
            m_fighterStateB.rightDodgePressed = true;
        }
        TriggerDefenseEvent(fighterID);
    }

    void FighterController.FighterControllerListener.LeftDodgePressed(int fighterID)
    {
        if (!CheckValidTurnTime())
            return;

        if (fighterID.Equals(m_fighterA.GetID()))
        {
            m_fighterStateA.leftDodgePressed = true;
        }
        else if (fighterID.Equals(m_fighterB.GetID()))
        {
            m_fighterStateB.leftDodgePressed = true;
        }
        TriggerDefenseEvent(fighterID);
    }

    public void FixedUpdate()
    {

        if (m_finished)
        {
            return;
        }

        // SHOTS REGENERATION
        if (m_lastShotConsumptionA != 0f && Time.time - m_lastShotConsumptionA > SHOTS_REGENERATION)
        {
            UpdateShots(m_fighterStateA, ref m_lastShotConsumptionA, m_shotsBarA);
        }
        if (m_lastShotConsumptionB != 0f && Time.time - m_lastShotConsumptionB > SHOTS_REGENERATION)
        {
            UpdateShots(m_fighterStateB, ref m_lastShotConsumptionB, m_shotsBarB);
        }

        // CONTROLLERS
        if (m_attackRequestTime != 0f && Time.time - m_attackRequestTime > ATTACK_MARGIN)
        { // A margin to block defense finishes
            // Lock attack
            m_fighterStateA.attackLocked = true;
            m_fighterStateB.attackLocked = true;

            if (m_attackerID.Equals(m_fighterA.GetID()))
            {
                ResolveAttack(m_fighterStateA, m_fighterA, m_fighterB);
            }
            else if (m_attackerID.Equals(m_fighterB.GetID()))
            {
                ResolveAttack(m_fighterStateB, m_fighterB, m_fighterA);
            }
            // Clear attack
            m_attackRequestTime = 0f;
        }
        // Resolution waits for the attack step, so it comes at least ATTACK_MARGIN after the first
        // punch and DEFENSE_MARGIN after the turn's first press. With only dodges pressed,
        // m_attackerID stays 0, so no branch matches unless a fighter's ID is 0.
        if (m_defenseRequestTime != 0f && m_attackRequestTime == 0f && Time.time - m_defenseRequestTime > DEFENSE_MARGIN)
        {
            // Solve attack
            if (m_fighterA.GetID().Equals(m_attackerID))
            {
                ResolveDefense(m_fighterStateA, m_fighterStateB, m_fighterB);
            }
            else if (m_fighterB.GetID().Equals(m_attackerID))
            {
                ResolveDefense(m_fighterStateB, m_fighterStateA, m_fighterA);
            }
            // Clear states
            m_fighterStateA.attackLocked = false;
            m_fighterStateB.attackLocked = false;
            m_defenseRequestTime = 0f;
            m_attackRequestTime = 0f;
            m_attackerID = 0;

            m_fighterStateA.ClearPressed();
            m_fighterStateB.ClearPressed();

            // Update HP
            UpdateHealthBars();

            // Marks new turn
            m_lastTurnTime = Time.time;

            CheckWinner();
        }
    }

    /// <summary>
    /// Spends one shot if any is left and restarts that fighter's regeneration timer. At zero shots
    /// it returns false and changes nothing.
    /// </summary>
    private static bool CheckValidShots(FighterState fighterState, ref float lastShotConsumption, ShotsBar shotBar)
    {
        if (fighterState.shots < 1)
            return false;
        lastShotConsumption = Time.time;
        fighterState.shots--;
        shotBar.setShots(fighterState.shots);
        return true;
    }

    private bool CheckValidTurnTime()
    {
        return Time.time - m_lastTurnTime > NEXT_TURN_MARGIN;
    }

    /// <summary>
    /// Opens the turn only if none is open, so later presses keep the original start time;
    /// fighterID is not used.
    /// </summary>
    private void TriggerDefenseEvent(int fighterID)
    {
        if (m_defenseRequestTime == 0f)
            m_defenseRequestTime = Time.time;
    }

    private void TriggerAttackEvent(int fighterID)
    {
        if (m_defenseRequestTime == 0f)
            m_defenseRequestTime = Time.time;

        // Only the turn's first punch sets the attacker. The other fighter's punch in the same
        // window still spends a shot, but its flags are just cleared at resolution.
        if (m_attackerID == 0 && m_attackRequestTime == 0f)
        { // A margin to give priority to the fastest press for the same attack invocation
            m_attackerID = fighterID;
            m_attackRequestTime = Time.time;
        }
    }

    private void UpdateHealthBars()
    {
        m_healthBarA.setHealth(m_fighterStateA.health);
        m_healthBarB.setHealth(m_fighterStateB.health);
    }

    private void UpdateShotsBars()
    {
        m_shotsBarA.setShots(m_fighterStateA.shots);
        m_shotsBarB.setShots(m_fighterStateB.shots);
    }

    /// <summary>
    /// Adds one shot and restamps the timer while below MAX_SHOTS; at full it zeroes the timer so
    /// FixedUpdate stops checking.
    /// </summary>
    private static void UpdateShots(FighterState fighterState, ref float lastShotConsumption, ShotsBar shotBar)
    {
        if (fighterState.shots < MAX_SHOTS)
        {
            fighterState.shots++;
            lastShotConsumption = Time.time;
            shotBar.setShots(fighterState.shots);
        }
        else
        {
            lastShotConsumption = 0f;
        }
    }

    /// <summary>
    /// Plays animations only. Both punches make a hook, a left punch makes the defender's right
    /// side react and a right punch the left side; with no punch flags nothing happens.
    /// </summary>
    private static void ResolveAttack(FighterState attackerState, Fighter attacker, Fighter defender)
    {
        if (attackerState.rightPunchPressed && attackerState.leftPunchPressed)
        {
            attacker.HookPunch();
            defender.LeftOngoing();
        }
        else if (attackerState.leftPunchPressed)
        {
            attacker.LeftPunch();
            defender.RightOngoing();
        }
        else if (attackerState.rightPunchPressed)
        {
            attacker.RightPunch();
            defender.LeftOngoing();
        }
    }

    /// <summary>
    /// A hook against both dodges costs 1 and against anything else 2. A single punch is fully
    /// avoided only by the dodge on the matching side (right dodge for a left punch, left dodge for
    /// a right punch); otherwise it costs 1, even with both dodges held.
    /// </summary>
    private static void ResolveDefense(FighterState attackerState, FighterState defenderState, Fighter defender)
    {
        if (attackerState.leftPunchPressed && attackerState.rightPunchPressed)
        {
            if (defenderState.leftDodgePressed && defenderState.rightDodgePressed)
            {
                defenderState.health -= SINGLE_HIT;
                defender.HookBlock();
            }
            else
            {
                defenderState.health -= DOUBLE_HIT;
                defender.HookHit();
            }
        }
        else if (attackerState.leftPunchPressed)
        {
            if (defenderState.rightDodgePressed && defenderState.leftDodgePressed)
            {
                defenderState.health -= SINGLE_HIT;
                defender.RightHit();
            }
            else if (defenderState.rightDodgePressed)
            {
                defender.RightDodge();
                return;
            }
            else
            {
                defenderState.health -= SINGLE_HIT;
                defender.RightHit();
            }
        }
        else if (attackerState.rightPunchPressed)
        {
            if (defenderState.rightDodgePressed && defenderState.leftDodgePressed)
            {
                defenderState.health -= SINGLE_HIT;
                defender.LeftHit();
            }
            else if (defenderState.leftDodgePressed)
            {
                defender.LeftDodge();
                return;
            }
            else
            {
                defenderState.health -= SINGLE_HIT;
                defender.LeftHit();
            }
        }
    }

    /// <summary>
    /// Only the defender loses health in a turn, so at most one side can newly reach 0. m_finished
    /// stops FixedUpdate, and the ending coroutine runs on the loser's component because
    /// GameManager cannot start coroutines itself.
    /// </summary>
    private void CheckWinner()
    {
        if (m_fighterStateA.health <= 0)
        {
            m_finished = true;
            GameState.Instance.SetWinner(GameState.Winner.PLAYER_B);
            m_fighterA.Defeat();
            m_fighterB.Winner();
            m_fighterA.StartCoroutine(FinishAndCelebrate());
        }
        else if (m_fighterStateB.health <= 0)
        {
            m_finished = true;
            GameState.Instance.SetWinner(GameState.Winner.PLAYER_A);
            m_fighterB.Defeat();
            m_fighterA.Winner();
            m_fighterB.StartCoroutine(FinishAndCelebrate());
        }
    }

    /// <summary>
    /// Waits 2 s, then checks touches each frame and loads the OutcomeFight scene when any touch
    /// ends; the loop has no exit of its own.
    /// </summary>
    private IEnumerator FinishAndCelebrate()
    {
        yield return new WaitForSeconds(2f);
        while (true)
        {
            foreach (var touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    SceneManager.LoadScene("OutcomeFight");
                }
            }
            yield return null;
        }
    }

}
