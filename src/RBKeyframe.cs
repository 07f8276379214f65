using Microsoft.Xna.Framework;

namespace PhantasmLib
{
    //Key frame character for rigid-body animation
    public struct RBKeyFrame
    {
        /// <summary>
        /// One entry per bone.
        /// </summary>
        public Vector3[] RotationValues;
        public Vector3[] TranslationValues;
    }
}
