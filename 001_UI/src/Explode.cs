/*
 * Fires the Animator's OnExplode trigger each frame the right mouse button is held.
 */
using UnityEngine;

public class Explode : MonoBehaviour {
  private void Update()
  {
    if (Input.GetMouseButton(1))
    {
      GetComponent<Animator>().SetTrigger("OnExplode");
    }
  }
}
