/*
 * Starts every particle system in its list at once when DoFireworks is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireworkController : MonoBehaviour
{
  public List<ParticleSystem> Particles = new List<ParticleSystem>();

  public void DoFireworks()
  {
    foreach(var particle in Particles)
    {
      particle.Play();
    }
  }
}
