using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
    /// <summary>
    /// Runtime data for a rigid-body robot enemy.
    /// </summary>
    public struct sRobot
    {
        public int ID;//robot identification number
        //3D Data
        public Model model;//3D model
        public int uv_flag;
        public float uv_speed;
        public float Y_offset;//The height of this enemy model
        public Texture2D diffuseTexture;//The diffuse texture (mainly used as main color component of shader)
        public Texture2D diffScrollTexture;//The diffuse texture (mainly used as main color component of shader)
        public Texture2D glowTexture;//3D enemy texture which is needed for shader
        public float health;//Health of the robot
        public RigidBodyAnimations RB_Animations;
        /// <summary>
        /// Index i gives the parent bone of mesh i.
        /// </summary>
        public int[] meshParentBoneIndex; //size = no. of mesh
        public float AIIntervalUpper;
        public float AIIntervalLower;

    }

}
