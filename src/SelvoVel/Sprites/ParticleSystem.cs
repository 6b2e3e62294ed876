using ValneRex.Manager;
using System;
using System.Linq;

using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Media;

using Uniject.ActivityFramework;
using ValneRex.Primitives;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Sprite around a particle system controller. The position given to the base sprite is always
    /// Location plus the emitter offset, so each of the two setters recomputes that sum from both
    /// stored values.
    /// </summary>
    public class ParticleSystem :
        Sprite,
        IParticleSystem
    {
        private IParticleSystemController _particleSystemController;
        private Point _emitterLocation;
        private Point _location;

        public ParticleSystem(
            string mediaName,
            ISprite parentSprite,
            IParticleSystemController particleSystem,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager)
            : base(mediaName, parentSprite, particleSystem, layoutManager, tweenFactory, stateManager)
        {
            Initialize(particleSystem);
        }

        public ParticleSystem(
            ISprite parentSprite,
            IParticleSystemController particleSystem,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager)
            : base(typeof(ParticleSystem).Name, parentSprite, particleSystem, layoutManager, tweenFactory, stateManager)
        {

            Initialize(particleSystem);
        }


        /// <summary>
        /// Both constructors share this. The emitter offset starts at the origin, so the base
        /// location equals Location until an emitter offset is set.
        /// </summary>
        private void Initialize(IParticleSystemController particleSystem)
        {
            _particleSystemController = particleSystem;
            _emitterLocation = new Point(0, 0);
        }

        /// <summary>
        /// Sets the location of the emitter of the particles. This will be the
        /// point from which all particles are emitted. This will overwrite Location.
        /// It is not recommended that both functions be called.
        /// </summary>
        public Point EmitterLocation
        {
            get { return base.Location; }
            set
            {
                if (!new Rect(0, 0, Width, Height).Contains(value))
                {
                    throw new ArgumentException("EmitterLocation must be" +
                        " within the bounds of the ParticleSystem.");
                }
                // The offset is stored so that a later Location change keeps it. Example: Location
                // (100,50) with EmitterLocation (10,20) puts the base sprite at (110,70).
                _emitterLocation = value;
                base.Location = _location + value;
            }
        }

        /// <summary>
        /// Gets/Sets the location of the particle system. All particles will be
        /// generated within the bounds of the particle system. This will overwrite EmitterLocation.
        /// It is not recommended that both functions be called.
        /// </summary>
        public override Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                // Re-adds the stored emitter offset. Moving the system to (0,0) with an offset of
                // (10,20) leaves the base sprite at (10,20).
                base.Location = _location + _emitterLocation;
            }
        }

        /// <summary>
        /// Width of the bounding box displaying the particle system's area of particle emission.
        /// ie. this value is visible only to developer.
        /// PS: The texting on the particle system may seem small but it is not.
        /// The confining area that displays is represents the width of the
        /// particle system(NOT THE PARTICLES). Particles are emitted from a particle emitter
        /// object within that area.
        /// </summary>
        public override double Width { get; set; }

        /// <summary>
        /// Height of the bounding box displaying the particle system's area of particle emission.
        /// ie. this value is visible only to developer.
        /// PS: The texting on the particle system may seem small but it is not.
        /// The confining area that displays is represents the width of the
        /// particle system(NOT THE PARTICLES). Particles are emitted from a particle emitter
        /// object within that area.
        /// </summary>
        public override double Height { get; set; }


        /// <summary>
        /// ActualWidth returns the actual width of the particle the particle system should
        /// be able to reach. NOT THE ACTUAL WIDTH OR THE PARTICLES in it.
        /// ie. This is going to be the ending point of the particles(getting to its most
        /// far away point)
        /// </summary>
        public override int NaturalWidth
        {
            // If the controller reports a fractional size, Convert.ToInt32 rounds to the nearest
            // integer with halves going to even, so 2.5 gives 2 and 3.5 gives 4.
            get { return Convert.ToInt32(_particleSystemController.ActualWidth); }
        }


        /// <summary>
        /// ActualHeight returns the actual height of the particle the particle system should
        /// be able to reach. NOT THE ACTUAL HEIGHT OR THE PARTICLES in it.
        /// ie. This is going to be the ending point of the particles(getting to its most
        /// far away point)
        /// </summary>
        public override int NaturalHeight
        {
            get { return Convert.ToInt32(_particleSystemController.ActualHeight); }
        }


        /// <summary>
        /// This function will begin the particle emitter.
        /// The duration will be determined by developer
        /// </summary>
        public void Play()
        {
            _particleSystemController.Play();
        }


        /// <summary>
        /// This function will stop any form of activity in the particle emitter.
        /// </summary>
        public void Stop()
        {
            _particleSystemController.Stop();
        }

        public override SpriteType SpriteType
        {
            get
            {
                return SpriteType.PARTICLESYSTEM;
            }
        }
    }
}
