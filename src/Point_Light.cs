/*
 * Loads a level's point lights from a text script into parallel static arrays indexed by load
 * order, then serves them to the rest of the game by light ID. LoadLevelLights must run first: it
 * sizes every array, stores the marker model, and resets the flag that makes the first draw place
 * each light's bounding box in world space. Update blinks each light on and off on its own timer,
 * and getColor reports black for lights that are off. Nearest-light queries, ray picking and
 * marker drawing all walk the same arrays, so index i refers to the same light everywhere.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
    /* *PointLight
     *************************************************************************************************************/
    public class Point_Light
    {
        /// <summary>
        /// Ambient colour read from the script's first three lines; W is forced to 1.
        /// </summary>
        private static Vector4 Ambient;
        public static int numLights;

        /// <summary>
        /// Script-assigned IDs. Callers pass IDs, while the other arrays are indexed by load
        /// position, and findLight maps one to the other.
        /// </summary>
        private static int[] LightID;
        private static Vector4[] position;
        private static Vector4[] color;
        private static Vector4[] attenuation;
        private static Model lightModel;
        private static BoundingSphere[] boundSphere;
        private static SM_CustomBoundingBox[] boundBox;
        //### toggle lights on/off
        private static float[] currentTime;
        /// <summary>
        /// Light i waits i * 100 ms between flips, so the lights blink at different rates.
        /// </summary>
        private static float[] toggleTime;   // milliseconds
        private static bool[] onOffStatus;

        /// <summary>
        /// Parent bone of each marker mesh, used to place the bounding box pieces; rebuilt for
        /// every light, always from the same model.
        /// </summary>
        private static int[] meshParentBoneIndex;
        /// <summary>
        /// selectedLight is an array index and selectedLightID the matching script ID; both stay -1
        /// until picking hits a light.
        /// </summary>
        private static int selectedLight = -1;
        private static int selectedLightID = -1;

        private static float elapsedTime;
        /// <summary>
        /// True until the first draw after a load, which is the only time the bounding boxes are
        /// moved into world space.
        /// </summary>
        private static bool doOnce = true;



        /// <summary>
        /// Reads the script one value per line: ambient R, G, B, then the light count, then for
        /// each light its ID, position X Y Z, colour R G B, attenuation X Y Z and one more line
        /// that is skipped. Running out of lines early makes convertString fail on a null line, and
        /// a count of zero leaves every array empty.
        /// </summary>
        public static void LoadLevelLights(string LightScriptPath, Microsoft.Xna.Framework.Graphics.Model lMod, GraphicsDevice dev)
        {
            using StreamReader reader = File.OpenText(LightScriptPath);

            Ambient.X = convertString(reader);
            Ambient.Y = convertString(reader);
            Ambient.Z = convertString(reader);
            Ambient.W = 1.0f;

            numLights = (int)convertString(reader);
            LightID = new int[numLights];
            position = new Vector4[numLights];
            color = new Vector4[numLights];
            attenuation = new Vector4[numLights];
            boundSphere = new BoundingSphere[numLights];
            boundBox = new SM_CustomBoundingBox[numLights];
            currentTime = new float[numLights];
            toggleTime = new float[numLights];
            onOffStatus = new bool[numLights];
            lightModel = lMod;

            for (int i = 0; i < numLights; i++)
            {
                LightID[i] = (int)convertString(reader);

                position[i].X = convertString(reader);
                position[i].Y = convertString(reader);
                position[i].Z = convertString(reader);
                // W is 0 for positions and 1 for colour and attenuation; the getters return these
                // vectors as stored.
                position[i].W = 0;

                color[i].X = convertString(reader);
                color[i].Y = convertString(reader);
                color[i].Z = convertString(reader);
                color[i].W = 1.0f;

                attenuation[i].X = convertString(reader);
                attenuation[i].Y = convertString(reader);
                attenuation[i].Z = convertString(reader);
                attenuation[i].W = 1.0f;

                onOffStatus[i] = true;

                // Light 0 gets a zero interval, so it flips on every frame with any elapsed time,
                // while light 3 waits until more than 300 ms have built up.
                toggleTime[i] = i * 100f;   //nudge timeings for variety
                currentTime[i] = 0;


                // Consumes the separator line that follows each light's values.
                reader.ReadLine();
                boundSphere[i] = new BoundingSphere(new Vector3(position[i].X, position[i].Y, position[i].Z), 1.0f);


                // Every light shares one model, so the same per-mesh local boxes are built for
                // each light and only the world transform applied in draw differs.
                int meshCount = lightModel.Meshes.Count;
                BoundingBox[] bb = new BoundingBox[meshCount];
                meshParentBoneIndex = new int[meshCount];
                for (int j = 0; j < meshCount; j++)
                {
                    bb[j] = GetmeshBB(lightModel.Meshes[j]);

                    meshParentBoneIndex[j] = lightModel.Meshes[j].ParentBone.Index;
                }
                boundBox[i] = new SM_CustomBoundingBox(dev, bb);
            }

            elapsedTime = 0;
            // Makes the next draw place the new lights' boxes in world space.
            Point_Light.doOnce = true;
        }

        public static void Update(GameTime gameTime)
        {
            // The whole frame time is used in milliseconds, so a frame of one second or longer
            // adds its real length.
            elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            for (int i = 0; i < numLights; i++)
            {
                // Timers count up from 0 and reset on each flip. For example, light 2 (200 ms
                // interval) at 16 ms per frame flips on the 13th frame, when 208 > 200.
                currentTime[i] += elapsedTime;

                if (toggleTime[i] < currentTime[i])
                {
                    onOffStatus[i] = !onOffStatus[i];
                    currentTime[i] = 0;
                }
            }
        }


        /// <summary>
        /// Builds an axis-aligned box over a mesh's vertices by reading the raw vertex bytes and
        /// taking the first three floats of every vertex as X, Y, Z, so the vertex format must
        /// start with a float3 position. A mesh without parts returns min at float.MaxValue and max
        /// at float.MinValue.
        /// </summary>
        private static BoundingBox GetmeshBB(ModelMesh mesh)
        {
            Vector3 max = new Vector3(Single.MinValue, Single.MinValue, Single.MinValue);
            Vector3 min = new Vector3(Single.MaxValue, Single.MaxValue, Single.MaxValue);
            foreach (ModelMeshPart Mspart in mesh.MeshParts)
            {
                int MpartsSize = Mspart.VertexStride;
                int MpNumVerts = Mspart.NumVertices;
                VertexDeclaration declaration = Mspart.VertexDeclaration;

                byte[] vertexBytes = new byte[MpartsSize * MpNumVerts];
                // Reads NumVertices * stride bytes starting at the part's first vertex; the
                // element size of 1 copies plain bytes.
                mesh.VertexBuffer.GetData(Mspart.StreamOffset + Mspart.BaseVertex * MpartsSize, vertexBytes, 0, vertexBytes.Length, 1);

                // Stepping by the stride makes each i the start of one vertex.
                for (int i = 0; i < vertexBytes.Length; i += MpartsSize)
                {
                    float x = BitConverter.ToSingle(vertexBytes, i);
                    float y = BitConverter.ToSingle(vertexBytes, i + 4);
                    float z = BitConverter.ToSingle(vertexBytes, i + 8);

                    if (x < min.X) min.X = x;
                    if (x > max.X) max.X = x;

                    if (y < min.Y) min.Y = y;
                    if (y > max.Y) max.Y = y;

                    if (z < min.Z) min.Z = z;
                    if (z > max.Z) max.Z = z;
                }

            }

            return new BoundingBox(min, max);
        }


        /// <summary>
        /// Reads one line and parses the text after its first colon, or the whole line when there
        /// is none; for example, "Red: 0.5" gives 0.5. float.Parse follows the current culture and
        /// throws on text that is not a number.
        /// </summary>
        private static float convertString(StreamReader reader)
        {
            string text = reader.ReadLine();
            int index = text.IndexOf(":", 0);
            if (index != -1)
                text = text.Remove(0, index + 1);

            return float.Parse(text);
        }

        /// <summary>
        /// Linear scan from index 0, so with duplicate IDs the first loaded light wins; -1 means no
        /// light has that ID.
        /// </summary>
        public static int findLight(int ID)
        {
            for (int i = 0; i < numLights; i++)
            {
                if (LightID[i] == ID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unknown IDs yield Vector4.Zero rather than an error, and getAttenuation does the same.
        /// </summary>
        public static Vector4 getPosition(int ID)
        {
            int index = findLight(ID);
            if (index != -1)
            {
                return position[index];
            }
            return Vector4.Zero;
        }

        /// <summary>
        /// A light that is toggled off reports black, which is how the blinking from Update reaches
        /// whatever uses the colour.
        /// </summary>
        public static Vector4 getColor(int ID)
        {
            int index = findLight(ID);
            if (index != -1 && onOffStatus[index] == true)
            {
                return color[index];
            }
            return Vector4.Zero;
        }

        public static Vector4 getAttenuation(int ID)
        {
            int index = findLight(ID);
            if (index != -1)
            {
                return attenuation[index];
            }
            return Vector4.Zero;
        }

        public static Vector4 getAmbient()
        {
            return Ambient;
        }


        public static int getSelectedLightID()
        {
            return selectedLightID;
        }

        /// <summary>
        /// Returns the ID of the light closest to the given point, or -1 when there are no lights;
        /// the strict comparison keeps the earliest light when two are equally close.
        /// </summary>
        public static int getNearestLightID(Vector3 PlayerPosition)
        {
            float near = float.MaxValue;
            float second_near = float.MaxValue;
            int nearID = -1;

            if (numLights > 0)
            {
                for (int i = 0; i < numLights; i++)
                {
                    Vector3 pos = new Vector3(position[i].X, position[i].Y, position[i].Z);
                    float relativeDist = Vector3.Distance(PlayerPosition, pos);
                    if (near > relativeDist)
                    {
                        nearID = LightID[i];
                        second_near = near;
                        near = relativeDist;
                    }
                    else
                    {
                        if (second_near > relativeDist)
                        {
                            int nearID2 = LightID[i];
                            second_near = relativeDist;
                        }
                    }
                }

            }
            return nearID;
        }


        /// <summary>
        /// Keeps a running best and runner-up, and a new best pushes the old best into second
        /// place. With distances 5, 3, 4 the result is the light at 4: 5 is the first best, 3
        /// demotes it, then 4 beats only the runner-up. Returns -1 with fewer than two lights.
        /// </summary>
        public static int getSecondNearestLightID(Vector3 PlayerPosition)
        {
            float near = float.MaxValue;
            float second_near = float.MaxValue;
            int nearID = -1;
            int nearID2 = -1;

            if (numLights > 0)
            {
                for (int i = 0; i < numLights; i++)
                {
                    Vector3 pos = new Vector3(position[i].X, position[i].Y, position[i].Z);
                    float relativeDist = Vector3.Distance(PlayerPosition, pos);
                    if (near > relativeDist)
                    {
                        nearID2 = nearID;
                        nearID = LightID[i];
                        second_near = near;
                        near = relativeDist;
                    }
                    else
                    {
                        if (second_near > relativeDist)
                        {
                            nearID2 = LightID[i];
                            second_near = relativeDist;
                        }
                    }
                }

            }
            return nearID2;
        }


        /// <summary>
        /// Selects the light whose box the ray hits nearest, measured along the ray, but skips the
        /// light already selected, so repeated clicks on overlapping lights cycle through them. A
        /// miss, or a hit on only the current light, leaves the selection as it is.
        /// </summary>
        public static void picking(Ray mouseRay)
        {
            float minDist = float.MaxValue;
            int previousLight = selectedLight;
            for (int i = 0; i < numLights; i++)
                {
                    float? result = boundBox[i].globalBB.Intersects(mouseRay);

                    if (result != null)
                    {
                        float dist = (float)result;
                        if (minDist > dist && i != previousLight)
                        {
                            selectedLight = i;
                            selectedLightID = LightID[i];
                            minDist = dist;
                        }
                    }
                }

        }

        /// <summary>
        /// Draws the shared marker model at each light position, tinted with its stored colour
        /// whether or not the light is currently toggled off; the selected light also gets an
        /// emissive colour equal to its colour.
        /// </summary>
        public static void draw(GraphicsDevice dev, Matrix view, Matrix proj)
        {
            for (int i = 0; i < numLights; i++)
            {
                Matrix world = Matrix.CreateTranslation(new Vector3(position[i].X, position[i].Y, position[i].Z));

                // Lights do not move, so their boxes are placed once; picking relies on this
                // having run after each load.
                if (doOnce)
                {
                    Matrix[] boneTransforms = new Matrix[lightModel.Bones.Count];
                    lightModel.CopyAbsoluteBoneTransformsTo(boneTransforms);
                    boundBox[i].Update(boneTransforms, meshParentBoneIndex, world);
                }

                foreach (ModelMesh mesh in lightModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = false;

                   
                            effect.View = view;
                            effect.Projection = proj;

                            effect.DiffuseColor = new Vector3(color[i].X, color[i].Y, color[i].Z);
                            effect.World = world;
                            if (i == selectedLight)
                            {
                                effect.EmissiveColor = new Vector3(color[i].X, color[i].Y, color[i].Z);
                            }
                            else
                                effect.EmissiveColor = new Vector3(0, 0, 0);

                            mesh.Draw();
                    }
                }
            }

            // Cleared only after the loop, so every light's box is updated in the same frame.
            Point_Light.doOnce = false;
        }
    }
}
