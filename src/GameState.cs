/*
 * Holds session data in one lazily created static instance: the current screen state, the chosen
 * fight setup, the last winner, win counts per player and flags for help and ads. SetCurrentState
 * enforces the cycle MENU, SETUP, GAME, END, RANKING and back to SETUP. It refuses GAME without a
 * setup and END without a winner, and ForceState skips both checks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameState {

    private static GameState s_instance;

    // SESSION

    private State m_currentState;
    private Winner m_currentWinner;
    private FightSetup m_currentSetup;
    private int m_adsCounter;

    private int m_rankingA;
    private int m_rankingB;

    private bool m_showedHelp;

    // METHODS
    public static GameState Instance
    {
        get
        {
            // Created on first access; as a static of a plain class, it keeps its data across
            // scene loads.
            return s_instance ?? (s_instance = new GameState());
        }
    }

    /// <summary>
    /// Returns true only on the first call of the session.
    /// </summary>
    public bool ShowHelp()
    {
        if (!m_showedHelp)
        {
            m_showedHelp = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true on every second call: the counter reaches 1, then 2, which resets it to 0 and
    /// returns true.
    /// </summary>
    public bool IncrementAndGetAds()
    {
        m_adsCounter++;
        if (m_adsCounter >= 2)
        {
            m_adsCounter = 0;
            return true;
        }
        return false;
    }

    public State GetCurrentState()
    {
        return m_currentState;
    }

    public void ForceState(State state)
    {
        m_currentState = state;
    }

    public void SetCurrentState(State nextState)
    {
        // Validating state transition sequence
        switch (m_currentState)
        {
            case (State.MENU):
                if (!nextState.Equals(State.SETUP))
                {
                    throw new WrongStateException("Invalid state transition (" + m_currentState + "->" + nextState + ")");
                }
                break;
            case (State.SETUP):
                if (!nextState.Equals(State.GAME))
                {
                    throw new WrongStateException("Invalid state transition (" + m_currentState + "->" + nextState + ")");
                }
                break;
            case (State.GAME):
                if (!nextState.Equals(State.END))
                {
                    throw new WrongStateException("Invalid state transition (" + m_currentState + "->" + nextState + ")");
                }
                break;
            case (State.END):
                if (!nextState.Equals(State.RANKING))
                {
                    throw new WrongStateException("Invalid state transition (" + m_currentState + "->" + nextState + ")");
                }
                break;
            case (State.RANKING):
                if (!nextState.Equals(State.SETUP))
                {
                    throw new WrongStateException("Invalid state transition (" + m_currentState + "->" + nextState + ")");
                }
                break;
        }

        // Validating context
        if (nextState.Equals(State.END))
        {
            if (m_currentWinner.Equals(Winner.NONE))
            {
                throw new WrongStateException("Unfinished state (" + m_currentState + "->" + nextState + ")");
            }
        }
        if (nextState.Equals(State.GAME))
        {
            if (m_currentSetup == null)
            {
                throw new WrongStateException("Unfinished state (" + m_currentState + "->" + nextState + ")");
            }
        }

        m_currentState = nextState;
    }

    public Winner GetWinner()
    {
        return m_currentWinner;
    }

    /// <summary>
    /// Each PLAYER_A or PLAYER_B call adds a win; NONE only clears the winner, which is how
    /// GameLoader resets it at the start of a fight.
    /// </summary>
    public void SetWinner(Winner winner)
    {
        m_currentWinner = winner;
        if (winner.Equals(Winner.PLAYER_A))
        {
            m_rankingA++;
        }
        else if (winner.Equals(Winner.PLAYER_B))
        {
            m_rankingB++;
        }
    }

    public int GetRankingA()
    {
        return m_rankingA;
    }

    public int GetRankingB()
    {
        return m_rankingB;
    }

    public void SetFightSetup(FightSetup fightSetup)
    {
        m_currentSetup = fightSetup;
    }

    public FightSetup GetFightSetup()
    {
        return m_currentSetup;
    }

    /// <summary>
    /// Thrown by SetCurrentState for a transition the table forbids or a state whose data is
    /// missing.
    /// </summary>
    public class WrongStateException : System.Exception
    {
        public WrongStateException() { }
        public WrongStateException(string message) : base(message) { }
        public WrongStateException(string message, System.Exception inner) : base(message, inner) { }
    }

    public enum State
    {
        /// <summary>
        /// Default value of the state field, before any transition has happened.
        /// </summary>
        NONE,
        MENU,
        SETUP,
        GAME,
        END,
        RANKING
    }

    public enum Winner
    {
        NONE,
        PLAYER_A,
        PLAYER_B
    }

    /// <summary>
    /// Immutable bundle of prefabs and icons for one match; GameLoader reads ring, fighterA and
    /// fighterB from it.
    /// </summary>
    public class FightSetup
    {

        public readonly GameObject ring;

        public readonly GameObject fighterA;
        public readonly Sprite fighterAWinnerIcon;
        public readonly Sprite fighterALoserIcon;

        public readonly GameObject fighterB;
        public readonly Sprite fighterBWinnerIcon;
        public readonly Sprite fighterBLoserIcon;

        public FightSetup(GameObject ring, GameObject fighterA, Sprite fighterAWinnerIcon, Sprite fighterALoserIcon, GameObject fighterB, Sprite fighterBWinnerIcon, Sprite fighterBLoserIcon)
        {
            this.ring = ring;
            this.fighterA = fighterA;
            this.fighterB = fighterB;
            this.fighterALoserIcon = fighterALoserIcon;
            this.fighterAWinnerIcon = fighterAWinnerIcon;
            this.fighterBWinnerIcon = fighterBWinnerIcon;
            this.fighterBLoserIcon = fighterBLoserIcon;
        }
    }

}
