/*
 * Destroys its own GameObject once the Animator's base layer reaches the Finished state, checked
 * every physics step.
 */
using UnityEngine;

public class LosingTooth : MonoBehaviour 
{
	private const string FINISHED_STATE = "Finished";
	private Animator m_animator;

	void Awake () {
		m_animator = GetComponent<Animator> ();
	}

	void FixedUpdate () {
		if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(FINISHED_STATE)) {
			Destroy (this.gameObject);
		}
	}
}
