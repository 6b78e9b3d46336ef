/*
 * Sets triggers on the enemy animator from mouse clicks: left click sets OnHitReact and right
 * click sets OnDeath.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour {

	public Animator enemyAnimator;
	public Animator playerAnimator;


	void Update()
	{
		if (Input.GetMouseButtonDown (0))
		{

			enemyAnimator.SetTrigger ("OnHitReact");

		}
		if (Input.GetMouseButtonDown (1))
		{
			
			enemyAnimator.SetTrigger ("OnDeath");

		}



	}


}
