/*
 * Fires the tower's Tap and Destroy animator triggers; Destroy also plays the destroyed sound at
 * volume 1.
 */
using System;
using UnityEngine;

public class Component_ZomblinTower_Anim : MonoBehaviour
{
  public Animator	animator;

  private void Awake()
  {
    // Advancing by a random 0–1 seconds offsets towers that start together.
    animator.Update(UnityEngine.Random.Range(0f, 1f));
  }

  public void PlayTapAnim()
  {
    animator.SetTrigger("Tap");
  }

  public void PlayDestroyAnim()
  {
    animator.SetTrigger("Destroy");
    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ZomblinTowerDestroyed, 1f);
  }
}
