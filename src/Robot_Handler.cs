/*
 * Loads robot definitions from per-robot text script files into a shared static list and looks
 * them up by ID. staticInit must run first: it stores the device and content manager, loads the
 * one shared effect, and creates the list that LoadLevelRobot appends to. makeRobot reads script
 * lines in a fixed order, loads the model and optional textures, builds the animation data from
 * the model's bone count, and assigns the shared effect to each mesh part.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace PhantasmLib
{
    public static class Robot_Handler
    {
        /// <summary>
        /// Filled in load order by LoadLevelRobot; getIndexFromID returns positions in this list.
        /// </summary>
        public static IList<sRobot> Robots;
        static Effect effect;
        static ContentManager CONTENT;
        static GraphicsDevice DEVICE;

        public static void staticInit(GraphicsDevice dev, ContentManager content)
        {
            DEVICE = dev;
            CONTENT = content;

            // Every mesh part of every robot is given this same instance, so a parameter set on it
            // applies to whatever is drawn next.
            effect = content.Load<Effect>(".\\Effects\\CartoonEffect");

            Robots = new List<sRobot>();
        }

        public static void LoadLevelRobot(string ScriptPath)
        {
            // Robots is null until staticInit runs, so calling this earlier throws.
            Robots.Add(makeRobot(ScriptPath));
        }

        static sRobot makeRobot(string ScriptPath)
        {
            sRobot newRobot = new sRobot();
            int numBones;
            using StreamReader filestream = File.OpenText(".\\Content\\Robots\\Models\\Scripts\\" + ScriptPath + ".txt");
            
            // Lines are consumed in strict order; an extra or missing line shifts every later
            // field and usually makes a Parse call throw.
            newRobot.ID = int.Parse(filestream.ReadLine());
            
            string modelfilename = filestream.ReadLine();
            // This path is relative to the content manager's root, while the animation path below
            // adds ".\\Content" and ".txt" to the same model name.
            string filename = ".\\Robots\\Models\\" + modelfilename;
            newRobot.model = CONTENT.Load<Model>(filename);
            numBones = newRobot.model.Bones.Count;
            
            string texfilename = filestream.ReadLine();
            // Each texture variant is optional: a base name "tank" checks tank_d.xnb, tank_dt.xnb
            // and tank_g.xnb, and a missing file leaves that field null.
            string texPath = ".\\Content\\Robots\\Textures\\" + texfilename + "_d.xnb";
            if (File.Exists(texPath))
            { newRobot.diffuseTexture = Asset_Handler.getTextureFromFilePath(texPath); }
            else
            { newRobot.diffuseTexture = null; }

            texPath = ".\\Content\\Robots\\Textures\\" + texfilename + "_dt.xnb";
            if (File.Exists(texPath))
            { newRobot.diffScrollTexture = Asset_Handler.getTextureFromFilePath(texPath); }
            else
            { newRobot.diffScrollTexture = null; }

            texPath = ".\\Content\\Robots\\Textures\\" + texfilename + "_g.xnb";
            if (File.Exists(texPath))
            { newRobot.glowTexture = Asset_Handler.getTextureFromFilePath(texPath); }
            else
            { newRobot.glowTexture = null; }

            filestream.ReadLine(); // unused color text provided in file, not required

            newRobot.uv_flag = int.Parse(filestream.ReadLine());
            newRobot.uv_speed = float.Parse(filestream.ReadLine());
            newRobot.Y_offset = float.Parse(filestream.ReadLine());
            newRobot.health = float.Parse(filestream.ReadLine());

            // The animation file is named after the model file and receives the model's bone
            // count.
            newRobot.RB_Animations = new RigidBodyAnimations(numBones, ".\\Content\\Robots\\Animations\\" + modelfilename + ".txt");

            int numMesh = newRobot.model.Meshes.Count;

            BoundingBox[] MeshBBs = new BoundingBox[numMesh];
            newRobot.meshParentBoneIndex = new int[numMesh];

            for (int mesh = 0; mesh < numMesh; ++mesh)
            {
                ModelMesh m = newRobot.model.Meshes[mesh];

                MeshBBs[mesh] = GetmeshBB(m);

                // Stored per mesh in Meshes order, so index i here matches Meshes[i].
                newRobot.meshParentBoneIndex[mesh] = newRobot.model.Meshes[mesh].ParentBone.Index;


                foreach (ModelMeshPart meshPart in m.MeshParts)
                {
                    meshPart.Effect = effect;
                }
            }

            // These last two lines come after every earlier field and are parsed with TextParser
            // rather than float.Parse.
            newRobot.AIIntervalLower = TextParser.getFloatFromString(filestream.ReadLine());
            newRobot.AIIntervalUpper = TextParser.getFloatFromString(filestream.ReadLine());

            return (newRobot);
        }

        /// <summary>
        /// Linear scan returning the first match, so with duplicate IDs the earliest loaded robot
        /// wins; -1 means no robot has the ID.
        /// </summary>
        public static int getIndexFromID(int ID)
        {
            for (int i = 0; i < Robots.Count; ++i)
            {
                if (ID == Robots[i].ID)
                {
                    return i;
                }
            }

            return -1;
        }

        static BoundingBox GetmeshBB(ModelMesh mesh)
        {
            // Starting max at MinValue and min at MaxValue lets the first vertex set both; with no
            // vertices the box stays inverted, min above max.
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue),
                            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            foreach (ModelMeshPart meshpart in mesh.MeshParts)
            {
                int stride = meshpart.VertexStride;
                int vCount = meshpart.NumVertices;
                byte[] vertexData = new byte[stride * vCount];
                // Reads from this part's first vertex in the mesh's shared buffer, and assumes
                // position is the first 12 bytes of each vertex.
                mesh.VertexBuffer.GetData<byte>(meshpart.StreamOffset + meshpart.BaseVertex * stride, vertexData, 0, vertexData.Length, 1);

                // Stepping by stride lands on each vertex's first byte; with stride 32 and three
                // vertices, i takes 0, 32 and 64.
                for (int i = 0; i < vertexData.Length; i += stride)
                {
                    float x = BitConverter.ToSingle(vertexData, i);
                    float y = BitConverter.ToSingle(vertexData, i + 4);
                    float z = BitConverter.ToSingle(vertexData, i + 8);
                    if (x < min.X)
                        min.X = x;
                    if (x > max.X)
                        max.X = x;
                    if (y < min.Y)
                        min.Y = y;
                    if (y > max.Y)
                        max.Y = y;
                    if (z < min.Z)
                        min.Z = z;
                    if (z > max.Z)
                        max.Z = z;
                }
            }

            return new BoundingBox(min, max);
        }
    }
}
