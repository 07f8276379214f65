using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PhantasmLib
{
    /// <summary>
    /// Per-animation data for a rigid-body animated robot.
    /// </summary>
    public struct RigidBodyAnimation
    {
        public string AnimName;
        public int NumKeyFrames;
        /// <summary>
        /// Holds NumKeyFrames entries.
        /// </summary>
        public RBKeyFrame[] kFrames;

        //Animation speed multiplication factor = frame rate/animation key frames
        public float[] BoneAnimationSpeed;

        //If 0 then it's a cyclic animation else its non cyclic
        public ushort[] BoneAnimationFlag;

        //If true then enable texture animation
        public bool textureAnimationFlag;
        //Particles for this animation
        public int numParticles;
        public string[] particleName;
        public int[] ParticleBoneIndex;
        /// <summary>
        /// Frames are ints here, unlike the float frames in Character_Handler.AnimationAttached.
        /// </summary>
        public int[] ParticleStartEmissionFrame;
        //Projectiles for this animation
        public int numProjectiles;
        public string[] ProjectileName;
        public int[] ProjectileBoneIndex;
        public int[] ProjectileStartEmissionFrame;
        //Sounds for this animation
        public int numSounds;
        public string[] soundNames;
        public int[] soundStartFrame;
        public bool[] isPlaying;
        //aimation properties 
        public float HitPoints;//max health/min health. Value from zero to 1
        public float MovementSpeed;
        public float Range;//Distance from target before enemy becomes interested
        public float minRange;

    }
}
