/*
 * Shows an integer health value as a sprite on this object's SpriteRenderer and flashes it when
 * health is 1. setHealth maps the value to a sprite by descending thresholds and sets or clears a
 * shared alarm flag. A coroutine started in Awake checks that flag every tenth of a second and,
 * while it is set, swaps between the red and empty sprites.
 */
using UnityEngine;
using System.Collections;

public class HealthBar : MonoBehaviour {

    /// <summary>
    /// m_health0 is shown at 13 or more, and each later sprite covers one point less, down to
    /// m_health11 at 2.
    /// </summary>
    public Sprite m_health0, m_health1, m_health2, m_health3, m_health4, m_health5, m_health6, m_health7, m_health8, m_health9, m_health10, m_health11, m_healthRed, m_healthNone;

    SpriteRenderer m_renderer;
    /// <summary>
    /// Written by setHealth and read by the AlarmMode loop.
    /// </summary>
    bool m_alarmMode;

	// Use this for initialization
	void Awake () {
        m_renderer = GetComponent<SpriteRenderer>();
        StartCoroutine(AlarmMode());
	}
    public void setHealth(int healthInt)
    {
        // Cleared first so that any value other than 1 stops the flashing.
        m_alarmMode = false;
        // Example: setHealth(5) fails every test above 5 and shows m_health8.
        if (healthInt >= 13)
        {
            m_renderer.sprite = m_health0;
            
        }
        else if (healthInt >= 12)
        {
            m_renderer.sprite = m_health1;
        }
        else if (healthInt >= 11)
        {
            m_renderer.sprite = m_health2;
        }
        else if (healthInt >= 10)
        {
            m_renderer.sprite = m_health3;
        }
        else if (healthInt >= 9)
        {
            m_renderer.sprite = m_health4;
        }
        else if (healthInt >= 8)
        {
            m_renderer.sprite = m_health5;
        }
        else if (healthInt >= 7)
        {
            m_renderer.sprite = m_health6;
        }
        else if (healthInt >= 6)
        {
            m_renderer.sprite = m_health7;
        }
        else if (healthInt >= 5)
        {
            m_renderer.sprite = m_health8;
        }
        else if (healthInt >= 4)
        {
            m_renderer.sprite = m_health9;
        }
        else if (healthInt >= 3)
        {
            m_renderer.sprite = m_health10;
        }
        else if (healthInt >= 2)
        {
            m_renderer.sprite = m_health11;
        }
        else if (healthInt >= 1)
        {
            // The sprite is left unchanged here; the coroutine replaces it on its next tick.
            m_alarmMode = true;
        }
        else
        {
            // Reached for zero and any negative value.
            m_renderer.sprite = m_healthNone;
        }
    }
    IEnumerator AlarmMode()
    {
        while (true)
        {
            if(m_alarmMode == true)
            {
                if(m_renderer.sprite.Equals(m_healthRed))
                {
                    m_renderer.sprite = m_healthNone;
                }
                else
                {
                    m_renderer.sprite = m_healthRed;
                }
            }
            // Sets the flash rate to about ten swaps a second.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
