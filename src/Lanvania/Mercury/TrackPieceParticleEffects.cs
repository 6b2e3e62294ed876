/*
 * Track piece that plays three groups of particle systems at fixed points in its primary
 * animation. Start collects every ParticleSystem under each effect node. It then adds three
 * animation events to the clip, at 0.2, 0.9 and 2 seconds. Unity calls each event's function by
 * name on this GameObject, and the matching FireParticleEffect method plays every system in its
 * group.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class TrackPieceParticleEffects : MazelCoasterTrackPiece
    {
        public GameObject EffectNode1;
        public GameObject EffectNode2;
        public GameObject EffectNode3;

        private ParticleSystem[] Effects1;
        private ParticleSystem[] Effects2;
        private ParticleSystem[] Effects3;

        public TrackPieceParticleEffects() : base()
        {
        }

        public override void Start()
        {
            // The base Start runs first, before the inherited _primaryAnimation is used below.
            base.Start();

            Effects1 = EffectNode1.GetComponentsInChildren<ParticleSystem>();
            Effects2 = EffectNode2.GetComponentsInChildren<ParticleSystem>();
            Effects3 = EffectNode3.GetComponentsInChildren<ParticleSystem>();

            AnimationEvent event1 = new AnimationEvent();
            AnimationEvent event2 = new AnimationEvent();
            AnimationEvent event3 = new AnimationEvent();

            event1.time = 0.2f;
            event2.time = 0.9f;
            event3.time = 2f;

            // These strings must match the method names below exactly, since Unity looks the
            // methods up by name; renaming a method without its string stops that effect from
            // firing.
            event1.functionName = "FireParticleEffect1";
            event2.functionName = "FireParticleEffect2";
            event3.functionName = "FireParticleEffect3";

            _primaryAnimation.clip.AddEvent(event1);
            _primaryAnimation.clip.AddEvent(event2);
            _primaryAnimation.clip.AddEvent(event3);
        }

        /// <summary>
        /// GetComponentsInChildren also includes a system on the node itself, and a node with no
        /// systems gives an empty group that plays nothing.
        /// </summary>
        private void FireParticleEffect1()
        {
            for (int i = 0; i < Effects1.Length; i++)
            {
                Effects1[i].Play();
            }
        }

        private void FireParticleEffect2()
        {
            for (int i = 0; i < Effects2.Length; i++)
            {
                Effects2[i].Play();
            }
        }

        private void FireParticleEffect3()
        {
            for (int i = 0; i < Effects3.Length; i++)
            {
                Effects3[i].Play();
            }
        }
    }
}
