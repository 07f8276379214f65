/*
 * Manages a group of projectiles that share one asset entry in Asset_Handler.projectiles. Parallel
 * lists hold each projectile's position, velocity, rotation, phase flag, frame counter and last
 * distance, and addProjectile and removeProjectile keep every list the same length. Each frame
 * Update may spawn one projectile from a bone transform, then flies each one: first a gravity arc,
 * then, after numFrames frames, a straight homing leg toward the target. Projectiles that reach
 * the ground or hit a box in collision are queued with a timer, and Update deletes them once that
 * timer passes removeTimer, shifting the queued indices to match. draw renders the model and the
 * idle or impact emitter for each projectile; the debug box drawing needs StaticInit to have set
 * the device first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace PhantasmLib
{
    public class Projectiles
    {
        /// <summary>
        /// Count of live projectiles; only indices 0 to NumberActive-1 are moved, drawn and tested.
        /// </summary>
        int NumberActive;
        /// <summary>
        /// Seconds a queued projectile waits before deletion, read from the asset; -1 disables
        /// queueing, so projectiles that land or hit are never removed.
        /// </summary>
        float removeTimer;

        IList<Vector3> Position;
        IList<Vector3> Velocity;
        IList<Quaternion> rotations;

        /// <summary>
        /// True during the launch arc, while gravity applies; it is set false once the projectile
        /// turns toward the target, and after that its velocity stays constant.
        /// </summary>
        IList<bool> ProjectileFlag;
        /// <summary>
        /// Frames flown since launch, compared with the asset's numFrames to decide when to turn
        /// toward the target.
        /// </summary>
        IList<int> ProjectileCounter;
        /// <summary>
        /// Indices queued for deletion, paired by position with RemoveListTimers; a queued
        /// projectile is frozen and excluded from collision tests until it is deleted.
        /// </summary>
        IList<int> RemoveListIndices;
        IList<float> RemoveListTimers;
        int AssetHandlerIndex;
        /// <summary>
        /// Distance to the target, recorded after each airborne step and starting at
        /// float.MaxValue.
        /// </summary>
        IList<float> previousDistance;

        /// <summary>
        /// One idle emitter and one impact emitter are shared by every projectile in this group,
        /// each built from an asset index in the constructor.
        /// </summary>
        cParticle particles;
        cParticle collParticles;

        /// <summary>
        /// Set by StaticInit and used by the bounding box drawing, so StaticInit must run before
        /// drawBoundingBoxes.
        /// </summary>
        static GraphicsDevice DEVICE;
        static ContentManager CONTENT;

        public static void StaticInit(GraphicsDevice dev, ContentManager content)
        {
            DEVICE = dev;
            CONTENT = content;
        }

        public Projectiles(int AssetHandlerArrayIndex)
        {
            AssetHandlerIndex = AssetHandlerArrayIndex;
            removeTimer = Asset_Handler.projectiles[AssetHandlerIndex].removeTimer;

            NumberActive = 0;
            Position = new List<Vector3>();
            Velocity = new List<Vector3>();
            rotations = new List<Quaternion>();
            ProjectileFlag = new List<bool>();
            ProjectileCounter = new List<int>();
            previousDistance = new List<float>();

            //Add a dummy vector because we shift start locations down
            Position.Add(Vector3.Zero);
            Velocity.Add(Vector3.Zero);
            rotations.Add(Quaternion.Identity);
            ProjectileFlag.Add(true);
            ProjectileCounter.Add(0);
            previousDistance.Add(float.MaxValue);

            RemoveListIndices = new List<int>();
            RemoveListTimers = new List<float>();

            particles = new cParticle(Asset_Handler.projectiles[AssetHandlerIndex].idlePartileArrayIndex);
            collParticles = new cParticle(Asset_Handler.projectiles[AssetHandlerIndex].collisionParticleAHIndex);
        }

        /// <summary>
        /// Splits the bone transform into scale, rotation and translation, then launches from the
        /// translation at speed initVelocity and elevation angle in radians in the local Y-Z plane,
        /// turned by the bone rotation. Example: initVelocity 2 and angle π/6 give the local
        /// velocity (0, 1, 1.732) before rotation.
        /// </summary>
        private void initializeVelocity(int Index, Matrix boneTransform, Vector3 targetPosition)
        {
            Quaternion q;
            Vector3 v, s;
            boneTransform.Decompose(out s, out q, out v);
            float theta = Asset_Handler.projectiles[AssetHandlerIndex].angle;

            Velocity[Index] = new Vector3(0, (float)(Asset_Handler.projectiles[AssetHandlerIndex].initVelocity * Math.Sin(theta)), (float)(Asset_Handler.projectiles[AssetHandlerIndex].initVelocity * Math.Cos(theta)));

            rotations[Index] = q;
            Velocity[Index] = Vector3.Transform(Velocity[Index], q);

            Position[Index] = v;
            ProjectileFlag[Index] = true;
            ProjectileCounter[Index] = 0;
            previousDistance[Index] = float.MaxValue;
        }

        /// <summary>
        /// Spawning comes first, then queued entries age and are deleted, then the rest move;
        /// deleting before the flight loop keeps that loop's indices in step with the lists.
        /// Velocities are per frame and are not scaled by elapsed time, while removal timers count
        /// real seconds.
        /// </summary>
        public void Update(GameTime gameTime, Matrix boneTrans, Vector3 targetPos, bool addFlag)
        {

            // Aims half a unit above the given point; targetPos is a struct copy, so the caller's
            // vector is unchanged.
            targetPos.Y += 0.5F;

            if (addFlag)
            {
                addProjectile(boneTrans, targetPos);
            }

            // Remove projectiles whose removal timer has run out
            for (int i = 0; i < RemoveListIndices.Count; i++)
            {
                // Milliseconds divided by 1000 give seconds, the unit of removeTimer. Example:
                // with removeTimer 0.5 at 60 updates per second, the entry is deleted on about the
                // 31st update.
                RemoveListTimers[i] += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000F;
                if (RemoveListTimers[i] > removeTimer)
                {
                    // Removing shifts later projectile indices down, so entries still queued
                    // above the removed one move down with them.
                    int removed = RemoveListIndices[i];
                    removeProjectile(removed);
                    RemoveListIndices.RemoveAt(i);
                    RemoveListTimers.RemoveAt(i);
                    for (int k = 0; k < RemoveListIndices.Count; k++)
                        if (RemoveListIndices[k] > removed)
                            RemoveListIndices[k]--;
                    // Step back, because RemoveAt moved the next queue entry into slot i.
                    i--;
                }
            }

            for (int i = 0; i < NumberActive; i++)
            {
                // Built from the pose before this frame's move, so the emitters follow the
                // previous position.
                Matrix mat = Matrix.CreateFromQuaternion(rotations[i]) * Matrix.CreateTranslation(Position[i]);
                // Queued projectiles are skipped, which leaves them frozen where they stopped.
                if (!RemoveListIndices.Contains(i))
                {
                    // A zero launch speed marks a projectile that rides the bone instead of
                    // flying.
                    if (Asset_Handler.projectiles[AssetHandlerIndex].initVelocity != 0)
                    {

                        ProjectileCounter[i]++;

                        // Example: with numFrames 20 the turn happens on the 21st flown frame, and
                        // it happens only once because the flag is then cleared.
                        if (ProjectileCounter[i] > Asset_Handler.projectiles[AssetHandlerIndex].numFrames && ProjectileFlag[i])
                        {
                            Vector3 newDirection = targetPos - Position[i];

                            newDirection.Normalize();

                            Velocity[i] = newDirection * (Asset_Handler.projectiles[AssetHandlerIndex].initVelocity * 2.5F);
                            ProjectileFlag[i] = false;


                            // Faces the model and its collision box along the new heading.
                            rotations[i] = GetOrientation(Position[i], newDirection, Vector3.Up);
                        }

                        float curDist = Vector3.Distance(targetPos, Position[i]);

                        // The projectile moves only while above ground (Y > 0); at or below zero
                        // it stops and, unless removeTimer is -1, is queued for deletion.
                        if (Position[i].Y > 0)
                        {
                            Position[i] += Velocity[i];
                            if (ProjectileFlag[i])
                            {
                                // Gravity is subtracted from Y each frame only during the arc; the
                                // homing leg keeps its velocity.
                                Velocity[i] -= new Vector3(0, Asset_Handler.projectiles[AssetHandlerIndex].gravity, 0);
                            }
                            previousDistance[i] = curDist;

                        }
                        else
                        {
                            if (removeTimer != -1.0F)
                            {
                                // Added only once, because later frames skip the projectile now
                                // that its index is in the queue.
                                RemoveListIndices.Add(i);
                                RemoveListTimers.Add(0F);
                                if (collParticles != null)
                                {
                                    collParticles.Reset();
                                }
                            }
                        }
                    }
                    else
                    {
                        Vector3 p; Quaternion q; Vector3 v;
                        // Decompose fills scale, rotation and translation in that order, so p
                        // receives the translation and v the scale.
                        boneTrans.Decompose(out v, out q, out p);
                        Position[i] = p;
                        rotations[i] = q;

                    }
                }

                // The same emitter is updated once for every active projectile, each time with
                // that projectile's matrix.
                if (particles != null)
                {
                    particles.Update((float)gameTime.ElapsedGameTime.TotalSeconds, mat);
                }

                if (collParticles != null)
                {
                    collParticles.Update((float)gameTime.ElapsedGameTime.TotalSeconds, mat);
                }
            }
        }

        // Returns the index of the projectile that collides with the box, or -1 if none does
        public int collision(BoundingBox otherBox)
        {
            Vector3 max, min;

            for (int activeProj = 0; activeProj < NumberActive; activeProj++)
            {
                if (!RemoveListIndices.Contains(activeProj))
                {
                    // The asset's model-space box is moved by each projectile's rotation and
                    // position, then re-enclosed in an axis-aligned box from the eight transformed
                    // corners, since BoundingBox cannot hold a rotation.
                    Vector3[] corners = Asset_Handler.projectiles[AssetHandlerIndex].boundBox.GetCorners();
                    for (int i = 0; i < corners.Length; i++)
                    {
                        corners[i] = Vector3.Transform(corners[i], Matrix.CreateFromQuaternion(rotations[activeProj])
                                                  * Matrix.CreateTranslation(Position[activeProj]));
                    }
                    // The bounds start inverted so the first corner sets every one of them.
                    float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
                    float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;

                    for (int i = 0; i < corners.Length; i++)
                    {
                        if (minX > corners[i].X)
                            minX = corners[i].X;

                        if (minY > corners[i].Y)
                            minY = corners[i].Y;

                        if (minZ > corners[i].Z)
                            minZ = corners[i].Z;

                        if (maxX < corners[i].X)
                            maxX = corners[i].X;

                        if (maxY < corners[i].Y)
                            maxY = corners[i].Y;

                        if (maxZ < corners[i].Z)
                            maxZ = corners[i].Z;
                    }

                    max = new Vector3(maxX, maxY, maxZ);
                    min = new Vector3(minX, minY, minZ);

                    BoundingBox currBox = new BoundingBox(min, max);
                    // Contains returns Intersects or Contains for any overlap, so partial overlap
                    // and full containment both count as a hit; only Disjoint is a miss.
                    ContainmentType intersects = otherBox.Contains(currBox);
                    if (intersects != ContainmentType.Disjoint)
                    {
                        // The hit projectile is queued only when removal is enabled; otherwise it
                        // stays active and can be reported again on the next call.
                        if (removeTimer != -1.0F)
                        {
                            RemoveListIndices.Add(activeProj);
                            RemoveListTimers.Add(0F);
                            if (collParticles != null)
                            {
                                collParticles.Reset();
                            }
                        }
                        // Returns at the first hit, so each call reports at most one projectile.
                        return activeProj;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds an orthonormal basis with the direction as the third row and converts it to a
        /// quaternion. Example: direction (0,0,1) with up (0,1,0) gives right (1,0,0) and up
        /// (0,1,0), which is the identity rotation.
        /// </summary>
        public static Quaternion GetOrientation(Vector3 v_Position, Vector3 v_Direction, Vector3 up)
        {

            Vector3 d = Vector3.Normalize(v_Direction);

            Vector3 right = Vector3.Cross(up, d);

            // When the direction is nearly parallel to up, the cross product almost vanishes, so Z
            // is used instead. Example: d = (0,1,0) gives right = UnitZ × d = (-1,0,0).
            if (right.Length() < .01f)
                right = Vector3.Cross(Vector3.UnitZ, d);

            right.Normalize();

            Vector3 upVector = Vector3.Normalize(Vector3.Cross(d, right));

            Matrix viewMatrix = Matrix.Identity;

            viewMatrix.M11 = right.X;
            viewMatrix.M12 = right.Y;
            viewMatrix.M13 = right.Z;

            viewMatrix.M21 = upVector.X;
            viewMatrix.M22 = upVector.Y;
            viewMatrix.M23 = upVector.Z;

            viewMatrix.M31 = d.X;
            viewMatrix.M32 = d.Y;
            viewMatrix.M33 = d.Z;

            viewMatrix.M41 = -Vector3.Dot(v_Position, right);
            viewMatrix.M42 = -Vector3.Dot(v_Position, upVector);
            viewMatrix.M43 = -Vector3.Dot(v_Position, d);



            // Only the 3x3 rotation part is read, so the translation row set above does not change
            // the result.
            return Quaternion.CreateFromRotationMatrix(viewMatrix);
        }

        /// <summary>
        /// Grows every list by one and initializes the slot at the old count, which is the spare
        /// entry left by the constructor or by the previous add. Example: the first call sets
        /// NumberActive to 1 and fills index 0, leaving index 1 spare.
        /// </summary>
        public void addProjectile(Matrix boneTrans, Vector3 targetPos)
        {
            this.NumberActive++;
            this.Position.Add(Vector3.Zero);
            this.Velocity.Add(Vector3.Zero);
            this.rotations.Add(Quaternion.Identity);
            this.ProjectileFlag.Add(true);
            this.ProjectileCounter.Add(0);
            this.previousDistance.Add(float.MaxValue);

            initializeVelocity(this.NumberActive - 1, boneTrans, targetPos);
        }

        /// <summary>
        /// Deletes the index from all six lists and decrements the count; an exception from an
        /// out-of-range index is caught and written to the console instead of propagating. Update
        /// shifts the indices in RemoveListIndices; this method does not.
        /// </summary>
        public void removeProjectile(int index)
        {
            try
            {
                // The lists always hold one entry more than NumberActive, the spare slot that
                // addProjectile fills next, so any active index may be removed.
                if ((this.NumberActive > 0) && (index >= 0))
                {
                    Position.RemoveAt(index);
                    Velocity.RemoveAt(index);
                    rotations.RemoveAt(index);
                    previousDistance.RemoveAt(index);
                    ProjectileFlag.RemoveAt(index);
                    ProjectileCounter.RemoveAt(index);

                    this.NumberActive--;
                }
            }
            catch
            {
                Console.WriteLine("Projectile Remove Error");
            }
        }

        /// <summary>
        /// Each projectile draws the model with a fixed diffuse colour and an optional texture,
        /// then the impact emitter if it is queued for deletion or the idle emitter otherwise; the
        /// emitters are shared, so one emitter may be drawn once for each matching projectile.
        /// </summary>
        public void draw(Matrix view, Matrix projection, float particleScale)
        {
            for (int i = 0; i < NumberActive; i++)
            {
                Matrix mat = Matrix.CreateFromQuaternion(rotations[i]) * Matrix.CreateTranslation(Position[i]);
                if (Asset_Handler.projectiles[AssetHandlerIndex].drawFlag)
                {
                    foreach (ModelMesh mesh in Asset_Handler.projectiles[AssetHandlerIndex].projectileModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.EnableDefaultLighting();
                            effect.DiffuseColor = new Vector3(0.66f, 0.44f, 0.44f);

                            effect.TextureEnabled = Asset_Handler.projectiles[AssetHandlerIndex].textureEnabled;
                            if (Asset_Handler.projectiles[AssetHandlerIndex].textureEnabled)
                            {
                                effect.Texture = Asset_Handler.projectiles[AssetHandlerIndex].projectileTexture;
                            }

                            // World uses the same rotation-then-translation order as Update and
                            // collision, so the model lines up with its collision box.
                            effect.World = mat;
                            effect.View = view;
                            effect.Projection = projection;
                        }
                        mesh.Draw();
                    }
                }

                if (RemoveListIndices.Contains(i))
                {
                    if (collParticles != null)
                    {
                        collParticles.Draw(particleScale);
                    }
                }
                else
                {
                    if (particles != null)
                    {
                        particles.Draw(particleScale);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the rotated model box of the projectile at index, before collision re-encloses it
        /// in an axis-aligned box; index must be within the list range.
        /// </summary>
        public void drawBoundingBoxes(Matrix view, Matrix projection, int index)
        {
            // For Collision Testing
            #region BoundingBox
            Vector3[] corners = Asset_Handler.projectiles[AssetHandlerIndex].boundBox.GetCorners();

            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = Vector3.Transform(corners[i], Matrix.CreateFromQuaternion(rotations[index])
                                              * Matrix.CreateTranslation(Position[index]));
            }

            for (int i = 0; i < NumberActive; i++)
            {
                DrawCube(view, projection, corners);
            }
            #endregion

        }

        /// <summary>
        /// GetCorners gives one face in its first four corners and the opposite face in the last
        /// four: red traces the first face, blue the second, and green joins matching corners. A
        /// new BasicEffect is created on each call.
        /// </summary>
        private void DrawCube(Matrix view, Matrix projection, Vector3[] corners)
        {

            BasicEffect basicEffect = new BasicEffect(DEVICE, null);
            // Simple Draw Cube
            DrawLine(corners[0], corners[1], Color.Red, view, projection, basicEffect);
            DrawLine(corners[0], corners[3], Color.Red, view, projection, basicEffect);
            DrawLine(corners[2], corners[1], Color.Red, view, projection, basicEffect);
            DrawLine(corners[2], corners[3], Color.Red, view, projection, basicEffect);
            DrawLine(corners[4], corners[5], Color.Blue, view, projection, basicEffect);
            DrawLine(corners[4], corners[7], Color.Blue, view, projection, basicEffect);
            DrawLine(corners[6], corners[5], Color.Blue, view, projection, basicEffect);
            DrawLine(corners[6], corners[7], Color.Blue, view, projection, basicEffect);
            DrawLine(corners[4], corners[0], Color.Green, view, projection, basicEffect);
            DrawLine(corners[5], corners[1], Color.Green, view, projection, basicEffect);
            DrawLine(corners[3], corners[7], Color.Green, view, projection, basicEffect);
            DrawLine(corners[2], corners[6], Color.Green, view, projection, basicEffect);
        }

        /// <summary>
        /// Draws one segment as a two-vertex line list; no World is set, so the points must already
        /// be in world space, as drawBoundingBoxes provides. It uses DEVICE, so StaticInit must run
        /// first.
        /// </summary>
        private void DrawLine(Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection, BasicEffect effect)
        {
            VertexPositionColor[] verts = new VertexPositionColor[] { new VertexPositionColor(point1, color), new VertexPositionColor(point2, color) };
            effect.VertexColorEnabled = true;
            effect.View = view;
            effect.Projection = projection;
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            DEVICE.VertexDeclaration = new VertexDeclaration(DEVICE, VertexPositionColor.VertexElements);
            DEVICE.DrawUserPrimitives(PrimitiveType.LineList, verts, 0, 1);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Scans every vertex of every part and grows the min and max, reading the position as the
        /// first three floats of each vertex. A mesh with no vertices returns the inverted box from
        /// float.MaxValue to float.MinValue.
        /// </summary>
        private static BoundingBox GetmeshBB(ModelMesh mesh)
        {

            Vector3 max, min;
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                int stride = part.VertexStride;
                int numVertices = part.NumVertices;
                VertexDeclaration declaration = part.VertexDeclaration;
                // Get vertex data as bytes
                byte[] vertexData = new byte[stride * numVertices];
                // The read starts at this part's first vertex in the mesh's shared buffer and is
                // sized from this part's stride and vertex count.
                mesh.VertexBuffer.GetData(part.StreamOffset + part.BaseVertex * stride, vertexData, 0, vertexData.Length, 1);

                // Iterate through vertices (possibly) growing bounding box
                for (int i = 0; i < vertexData.Length;)
                {
                    float x = BitConverter.ToSingle(vertexData, i);
                    float y = BitConverter.ToSingle(vertexData, i + 4);
                    float z = BitConverter.ToSingle(vertexData, i + 8);

                    if (x < min.X) min.X = x;
                    if (x > max.X) max.X = x;

                    if (y < min.Y) min.Y = y;
                    if (y > max.Y) max.Y = y;

                    if (z < min.Z) min.Z = z;
                    if (z > max.Z) max.Z = z;

                    // Advance by one whole vertex. Example: stride 32 and 3 vertices give 96
                    // bytes, read at offsets 0, 32 and 64.
                    i += stride;
                }
            }

            return new BoundingBox(min, max);

        }
    }
}
