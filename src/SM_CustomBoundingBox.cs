/*
 * Keeps one bounding box per mesh of a model. On each Update it moves the eight corners of every
 * box into world space, first through that mesh's parent bone transform and then through the world
 * matrix, and takes the axis-aligned box around all those corners as globalBB. draw renders either
 * the stored per-mesh boxes or globalBB as red, blue and green wireframe lines, using one static
 * BasicEffect. The constructor that takes a device must run before draw, because it creates that
 * effect. The parameterless constructor leaves boundBox null, so Update and draw need copyObject
 * or the other constructor first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
    public class SM_CustomBoundingBox
    {
        //Boundingbox that encapsulates the entire enemy, same thing as the boundingbox in SM_Simplified Drawble Object
        public BoundingBox globalBB;

        BoundingBox[] boundBox; //Boundingbox that goes with each of the individual meshes
        Vector3[] TransformedModelcorners = null; //Corners of the global bounding box

        Vector3[][] transformedMeshCorners = null;  //Corners of all of the meshes

        /// <summary>
        /// The effect is static and shared by every instance; the first constructor with a device
        /// makes it. The parameterless constructor leaves it as it is.
        /// </summary>
        static BasicEffect effect;



        public SM_CustomBoundingBox() { }

        public SM_CustomBoundingBox(GraphicsDevice dev,BoundingBox[] meshBoxes)
        { 
            boundBox = meshBoxes;
            if (effect == null)
                effect = new BasicEffect(dev, null);
        }
        /// <summary>
        /// Updates the corners of all the vertecies of all the meshes and the global bounding box
        /// </summary>
        /// <param name="absoluteBoneTransforms">List of all the transformation matrices of the model</param>
        /// <param name="MeshParentboneIndex">List of the parent of each individual mesh</param>
        /// <param name="world">Transformation at which the model is put</param>
        public void Update(Matrix[] absoluteBoneTransforms,int[] MeshParentboneIndex,Matrix world)
        {
            // A fresh jagged array is built on each call, so arrays handed out earlier, including
            // one shared through copyObject, keep the previous call's corners.
            transformedMeshCorners = new Vector3[boundBox.Length][];

            //Updates all of the BoundingBoxes
            for (int mesh = 0; mesh < boundBox.Length; mesh++)
            {
                // GetCorners is called here only to get an eight-element array to overwrite;
                // corners holds the untransformed copy that the loop reads.
                transformedMeshCorners[mesh] = boundBox[mesh].GetCorners();
                Vector3[] corners = boundBox[mesh].GetCorners();
                for (int i = 0; i < transformedMeshCorners[mesh].Length; i++)
                {
                    // The bone transform is applied first, placing the mesh in model space, and
                    // world then places the model. MeshParentboneIndex[mesh] picks the bone, so
                    // both arrays must cover every index of boundBox.
                    transformedMeshCorners[mesh][i] = Vector3.Transform(corners[i], absoluteBoneTransforms[MeshParentboneIndex[mesh]]);
                    transformedMeshCorners[mesh][i] = Vector3.Transform(transformedMeshCorners[mesh][i], world);
                }

            }

            //Updates the global bounding box
            #region update BoundingBox
            //Gets the corners of the global bounding box
            float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
            // Minimums start at float.MaxValue and maximums at float.MinValue, so the first corner
            // replaces both. Corner X values of -2, 1 and 3 give minX -2 and maxX 3. With an empty
            // boundBox, nothing replaces these starting values.
            float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
            for (int mesh = 0; mesh < boundBox.Length; mesh++)
            {
                for (int i = 0; i < transformedMeshCorners[mesh].Length; i++)
                {
                    if (minX > transformedMeshCorners[mesh][i].X)
                        minX = transformedMeshCorners[mesh][i].X;
                    if (minY > transformedMeshCorners[mesh][i].Y)
                        minY = transformedMeshCorners[mesh][i].Y;
                    if (minZ > transformedMeshCorners[mesh][i].Z)
                        minZ = transformedMeshCorners[mesh][i].Z;

                    if (maxX < transformedMeshCorners[mesh][i].X)
                        maxX = transformedMeshCorners[mesh][i].X;
                    if (maxY < transformedMeshCorners[mesh][i].Y)
                        maxY = transformedMeshCorners[mesh][i].Y;
                    if (maxZ < transformedMeshCorners[mesh][i].Z)
                        maxZ = transformedMeshCorners[mesh][i].Z;
                }
            }
            Vector3 max = new Vector3(maxX, maxY, maxZ);
            Vector3 min = new Vector3(minX, minY, minZ);
            globalBB = new BoundingBox(min, max);
            TransformedModelcorners = globalBB.GetCorners();
            #endregion
        }
        /// <summary>
        /// Returns the corners of the stored mesh box, not the transformed corners computed by
        /// Update.
        /// </summary>
        public Vector3[] getMeshBoxCorners(int meshNumber)
        {
            return boundBox[meshNumber].GetCorners();
        }

        public void draw(GraphicsDevice dev, Matrix view, Matrix projection,bool flag)
        {
            // When flag is true, every stored mesh box is drawn untransformed, exactly as given to
            // the constructor. When it is false, globalBB is drawn, which reflects the last
            // Update.
            if (flag)
            {
                for (int i = 0; i < boundBox.Length; i++)
                {
                    DrawCube(dev, view, projection, boundBox[i].GetCorners());
                }
            }
            else
            {
                DrawCube(dev, view, projection, globalBB.GetCorners());
            }
        }

        /// <summary>
        /// Copies from toCopy into this object. globalBB is a struct and is copied by value, and
        /// TransformedModelcorners is copied element by element, but boundBox and
        /// transformedMeshCorners end up as arrays shared with toCopy. toCopy must have run Update
        /// first, or its TransformedModelcorners is null.
        /// </summary>
        public void copyObject(SM_CustomBoundingBox toCopy)
        {
            this.globalBB = toCopy.globalBB;
            this.boundBox = toCopy.boundBox;
            this.TransformedModelcorners = new Vector3[toCopy.TransformedModelcorners.Length];
            for (int i = 0; i < toCopy.TransformedModelcorners.Length; i++)
            {
                this.TransformedModelcorners[i] = toCopy.TransformedModelcorners[i];
            }
            this.transformedMeshCorners = toCopy.transformedMeshCorners;
        }

        #region Implementation Stuff
        /// <summary>
        /// Draws the twelve edges of a box from the GetCorners order: red joins corners 0 to 3,
        /// blue joins 4 to 7, and green links each corner of the first face to its partner on the
        /// second.
        /// </summary>
        public void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners)
        {

            DrawLine(dev, corners[0], corners[1], Color.Red, view, projection);
            DrawLine(dev, corners[0], corners[3], Color.Red, view, projection);
            DrawLine(dev, corners[2], corners[1], Color.Red, view, projection);
            DrawLine(dev, corners[2], corners[3], Color.Red, view, projection);
            DrawLine(dev, corners[4], corners[5], Color.Blue, view, projection);
            DrawLine(dev, corners[4], corners[7], Color.Blue, view, projection);
            DrawLine(dev, corners[6], corners[5], Color.Blue, view, projection);
            DrawLine(dev, corners[6], corners[7], Color.Blue, view, projection);
            DrawLine(dev, corners[4], corners[0], Color.Green, view, projection);
            DrawLine(dev, corners[5], corners[1], Color.Green, view, projection);
            DrawLine(dev, corners[3], corners[7], Color.Green, view, projection);
            DrawLine(dev, corners[2], corners[6], Color.Green, view, projection);

        }
        public void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection)
        {
            VertexPositionColor[] verts = new VertexPositionColor[2]
            {
                new VertexPositionColor(point1, color),
                new VertexPositionColor(point2,color)
            };

            // Only vertex coloring, View and Projection are set here; World stays as the shared
            // effect holds it.
            effect.VertexColorEnabled = true;
            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            // A vertex declaration is created for these two vertices and disposed right after the
            // draw. The primitive count, verts.Length / 2, is one line.
            dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);
            dev.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, verts, 0, verts.Length / 2);
            dev.VertexDeclaration.Dispose();

            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
        #endregion
    }
}
