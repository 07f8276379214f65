/*
 * Runs a particle emitter whose particles live in fixed slots of parallel arrays, all
 * NUM_PARTICLES long and sharing one index. A constructor reads the emitter settings and brings
 * the first EmitPerFrame slots to life. Each Update ages and moves live particles and marks
 * expired ones dead, and makeParticles then revives up to EmitPerFrame dead slots. Draw sends only
 * the live sprites to the device as point sprites, and Draw2D renders them through a SpriteBatch
 * instead. staticInit must run before any instance is built, and the static update must supply
 * view and projection before Draw.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion Using Statements

namespace PhantasmLib
{
    //A class that represents a particle emitter (particle systems). Well you would want more than one particle emitter in a large game
    public class cParticle
    {
        /// <summary>
        /// One generator shared by every emitter for all random ranges.
        /// </summary>
        private static System.Random rand = new System.Random();

        #region Declarations
        /// <summary>
        /// The vertex sent to the device for each particle: position, point size and colour.
        /// </summary>
        public struct VertexPointSprite
        {
            public Vector3 Position;
            public float PointSize;
            public Color Color;


            public VertexPointSprite(Vector3 Pos, Color col, float pointSize, Vector2 tex)
            {
                Position = Pos;
                Color = col;
                PointSize = pointSize;
            }
            public static int SIZEINBYTES = 40;

            /// <summary>
            /// Describes the struct layout to the device in stream 0, in field order: Position at
            /// byte 0 (three floats, 12 bytes), PointSize at byte 12 (one float) and Color at byte
            /// 16 (four bytes).
            /// </summary>
            public static VertexElement[] VertexElements = new VertexElement[]
             {



                 new VertexElement(
                                    0,
                                    0,
                                    VertexElementFormat.Vector3,
                                    VertexElementMethod.Default,
                                    VertexElementUsage.Position,
                                    0
                                    ),

                new VertexElement(
                                    0,
                                    12,
                                    VertexElementFormat.Single,
                                    VertexElementMethod.Default,
                                    VertexElementUsage.PointSize,
                                    0
                                    ),
                 new VertexElement(
                                    0,
                                    16,
                                    VertexElementFormat.Color,
                                    VertexElementMethod.Default,
                                    VertexElementUsage.Color,
                                    0
                                    )
             };
        }
        #endregion

        #region Fields
        #region static fields
        /// <summary>
        /// Static, so it is shared by all emitters, and each constructor replaces it with a new
        /// declaration for the current device.
        /// </summary>
        static VertexDeclaration vertexPosColDecl;
        Effect pointSpritesEffect;
        //Settings for the system according to the values assigned in the Particle settings class
        int NUM_PARTICLES;
        /// <summary>
        /// Slot i of each per-particle array below belongs to the same particle. Slots are reused
        /// rather than compacted, and isAlive says which of them hold live particles.
        /// </summary>
        VertexPointSprite[] spriteArray;
        Vector3[] Velocity;
        Vector3[] accelaration;
        float[] lifeTime;
        Vector3[] externalForce;
        internal float[] Age;
        internal bool[] isAlive;
        internal float[] ColorChangeRate;
        internal float[] CurrentColorTime;
        internal int[] CurrentColorIndex;
        internal float[] startSize;
        internal float[] endSize;


        /// <summary>
        /// Number of particles revived in the current makeParticles call, capped at EmitPerFrame.
        /// </summary>
        int numberCreated;
        /// <summary>
        /// Count of true entries in isAlive, which Draw uses as the number of points.
        /// </summary>
        int numAlive;
        /// <summary>
        /// Particles created since construction or Reset. With doOnce set, emission stops once this
        /// reaches NUM_PARTICLES.
        /// </summary>
        int totalCreated;
        Matrix world;
        static GraphicsDevice DEVICE;
        static ContentManager CONTENT;
        static Matrix projection;
        static Matrix view;
        #endregion

        ParticleSystemSettings PSSettings;
        #endregion

        #region initializers
        //Some initialization functions that have to be called from the desired starting point
        public static void staticInit(GraphicsDevice Dev, ContentManager content)
        {

            // Must be called before any cParticle is constructed, because both constructors create
            // a vertex declaration on DEVICE and load the effect through CONTENT.
            DEVICE = Dev;
            CONTENT = content;



        }
        //Initializer for cParticle. Set all the parameters depending on the desired result or the emitter. 
        public cParticle(ParticleSystemSettings settings)
        {
            // Builds the emitter from settings passed in directly.
            vertexPosColDecl = new VertexDeclaration(DEVICE, VertexPointSprite.VertexElements);
            pointSpritesEffect = CONTENT.Load<Effect>(@".\Effects\ParticleEffect");

            PSSettings = settings;

            NUM_PARTICLES = settings.NUM_PARTICLES;

            spriteArray = new VertexPointSprite[NUM_PARTICLES];
            Velocity = new Vector3[NUM_PARTICLES];
            accelaration = new Vector3[NUM_PARTICLES];
            lifeTime = new float[NUM_PARTICLES];
            externalForce = new Vector3[NUM_PARTICLES];
            isAlive = new bool[NUM_PARTICLES];
            ColorChangeRate = new float[NUM_PARTICLES];
            Age = new float[NUM_PARTICLES];
            CurrentColorIndex = new int[NUM_PARTICLES];
            CurrentColorTime = new float[NUM_PARTICLES];
            startSize = new float[NUM_PARTICLES];
            endSize = new float[NUM_PARTICLES];

            numAlive = 0;
            numberCreated = 0;
            totalCreated = 0;

            // Caps the per-frame emission so the initial burst cannot index past the arrays. For
            // example, EmitPerFrame 50 with NUM_PARTICLES 20 becomes 20.
            if (PSSettings.EmitPerFrame > PSSettings.NUM_PARTICLES)
            {
                PSSettings.EmitPerFrame = PSSettings.NUM_PARTICLES;
            }
            spriteArray = new VertexPointSprite[NUM_PARTICLES];
            Velocity = new Vector3[NUM_PARTICLES];

            // Initial burst: slots 0 to EmitPerFrame - 1 start alive, so afterwards all three
            // counters equal EmitPerFrame.
            for (int i = 0; i < PSSettings.EmitPerFrame; ++i)
            {
                Initialize(i,true);
                numAlive++;
                numberCreated++;
                totalCreated++;
            }
            world = Matrix.Identity;
        }


        /// <summary>
        /// Same setup as the other constructor, but the settings come from
        /// Asset_Handler.ParticleSettings at the given index.
        /// </summary>
        public cParticle(int AssetHandlerArrayIndex)
        {
            vertexPosColDecl = new VertexDeclaration(DEVICE, VertexPointSprite.VertexElements);
            pointSpritesEffect = CONTENT.Load<Effect>(@".\Effects\ParticleEffect");

            PSSettings = Asset_Handler.ParticleSettings[AssetHandlerArrayIndex];

            NUM_PARTICLES = PSSettings.NUM_PARTICLES;

            spriteArray = new VertexPointSprite[NUM_PARTICLES];
            Velocity = new Vector3[NUM_PARTICLES];
            accelaration = new Vector3[NUM_PARTICLES];
            lifeTime = new float[NUM_PARTICLES];
            externalForce = new Vector3[NUM_PARTICLES];
            isAlive = new bool[NUM_PARTICLES];
            ColorChangeRate = new float[NUM_PARTICLES];
            Age = new float[NUM_PARTICLES];
            CurrentColorIndex = new int[NUM_PARTICLES];
            CurrentColorTime = new float[NUM_PARTICLES];
            startSize = new float[NUM_PARTICLES];
            endSize = new float[NUM_PARTICLES];

            numAlive = 0;
            numberCreated = 0;
            totalCreated = 0;

            spriteArray = new VertexPointSprite[NUM_PARTICLES];
            Velocity = new Vector3[NUM_PARTICLES];
            if (PSSettings.EmitPerFrame > PSSettings.NUM_PARTICLES)
            {
                PSSettings.EmitPerFrame = PSSettings.NUM_PARTICLES;
            }
            
            for (int i = 0; i < PSSettings.EmitPerFrame; ++i)
            {
                Initialize(i, true);
                numAlive++;
                numberCreated++;
                totalCreated++;
            }
            world = Matrix.Identity;
        }
        #endregion


        #region Initialize
        //Sets all the parameters value within a random range. All of these parameters are generated using a GetRandomFloat or GetRandomInt funcion. These take the max and min values from the settings file.
        internal void Initialize(int Index, bool makeAlive)
        {
            // Resets the slot's age and colour progress, and draws fresh random values for
            // position, sizes, velocity, acceleration and lifetime from the ranges in the
            // settings.
            Age[Index] = 0f;
            isAlive[Index] = makeAlive;

            //Assets random position within the EmitPosition defined
            Vector3 min = PSSettings.EmitPosition - (PSSettings.EmitRange * 0.5f);
            // Position is uniform in a box centred on EmitPosition with sides EmitRange. For
            // example, EmitPosition (0,0,0) and EmitRange (2,4,2) give X in [-1,1) and Y in
            // [-2,2).
            Vector3 max = PSSettings.EmitPosition + (PSSettings.EmitRange * 0.5f);
            Vector3 pos = GetRandomVector3(min, max);
            spriteArray[Index].Position = pos;
            startSize[Index] = GetRandomFloat(PSSettings.MinimumStartSize, PSSettings.MaximumStartSize);
            endSize[Index] = GetRandomFloat(PSSettings.MinimumEndSize, PSSettings.MaximumEndSize);
            
            spriteArray[Index].PointSize = startSize[Index];
            if (PSSettings.EmitRadius != Vector2.Zero)
            {
                float angle = GetRandomFloat(0, MathHelper.TwoPi);
                // A nonzero EmitRadius pushes the point onto an ellipse around the box position in
                // the XZ plane, using EmitRadius.X for X and EmitRadius.Y for Z, and leaves Y
                // unchanged.
                spriteArray[Index].Position = (new Vector3(pos.X + ((float)Math.Sin(angle) * PSSettings.EmitRadius.X), pos.Y, pos.Z + ((float)Math.Cos(angle) * PSSettings.EmitRadius.Y)));
            }
            Velocity[Index] = GetRandomVector3(PSSettings.MinimumVelocity, PSSettings.MaximumVelocity);
            accelaration[Index] = GetRandomVector3(PSSettings.MinimumAcceleration, PSSettings.MaximumAcceleration);
            lifeTime[Index] = GetRandomFloat(PSSettings.MinimumLifetime, PSSettings.MaximumLifetime);
            CurrentColorTime[Index] = 0;
            CurrentColorIndex[Index] = 0;
            if (PSSettings.DisplayColorsInOrder)
            {
                spriteArray[Index].Color = PSSettings.Colors[0];
                // Ordered colours split the lifetime evenly: a 3 second life with 3 colours
                // changes colour every second.
                ColorChangeRate[Index] = lifeTime[Index] / PSSettings.Colors.Length;
            }
            else
            {
                // GetRandomInt excludes its upper bound, so any index of Colors can be chosen.
                spriteArray[Index].Color = PSSettings.Colors[GetRandomInt(0, PSSettings.Colors.Length)];
            }
            externalForce[Index] = PSSettings.ExternalForce;
        }

        //Helper functions to generate Random parameters
        public static Vector3 GetRandomVector3(Vector3 min, Vector3 max)
        {
            // Each component is drawn independently, so the result lies in the box spanned by min
            // and max.
            return (new Vector3(GetRandomFloat(min.X, max.X), GetRandomFloat(min.Y, max.Y), GetRandomFloat(min.Z, max.Z)));
        }

        public static float GetRandomFloat(float min, float max)
        {
            // NextDouble lies in [0, 1), so the result lies in [min, max). For example, min 2, max
            // 6 and a draw of 0.25 give 3.
            return ((float)rand.NextDouble() * (max - min)) + min;
        }

        public static int GetRandomInt(int min, int max)
        {
            // Random.Next treats max as exclusive.
            return rand.Next(min, max);
        }
        #endregion

        #region makeParticles
        //Emitt's particle for every frame. Number of the EmitPerFrame specified in the PSSettings class. A confusing piece of logic
        private void makeParticles()
        {
            // Revives dead slots, scanning from slot 0, until EmitPerFrame have been created in
            // this call or the array ends. With doOnce set, nothing is made once totalCreated
            // reaches NUM_PARTICLES, so the emitter fills once and then empties as its particles
            // expire.
            if (PSSettings.doOnce && totalCreated >= PSSettings.NUM_PARTICLES)
            {
                return;
            }
            numberCreated = 0;
            for (int i = 0; i < NUM_PARTICLES; i++)
            {
                if (numberCreated >= PSSettings.EmitPerFrame)
                {
                    return;
                }
                if (isAlive[i] == false)
                {
                    Initialize(i, true);
                    numberCreated++;
                    totalCreated++;
                    numAlive++;
                }
            }
        }



        #endregion

        #region Update & Draw functions
        /// <summary>
        /// View and projection are shared by every emitter and must be set before Draw.
        /// </summary>
        public static void update(Matrix viewMatrix, Matrix projectionMatrix)
        {
            view = viewMatrix;
            projection = projectionMatrix;
        }


        // Update function for the cParticle class. Usually called within it's parent class.
        public void Update(float elapsedTime, Matrix WMatrix)
        {

            // Perform actions on all particles
            for (int i = 0; i < NUM_PARTICLES; ++i)
            {
                // Live particles age, and a particle whose age reaches its lifetime is marked
                // dead, freeing its slot for makeParticles.
                if (isAlive[i])
                {
                    Age[i] += elapsedTime;
                    CurrentColorTime[i] += elapsedTime;
                    if (Age[i] >= lifeTime[i])
                    {
                        isAlive[i] = false;
                        numAlive--;
                    }
                    else
                    {
                        // Updating Velocity
                        Velocity[i] = Velocity[i] + accelaration[i];
                        // Acceleration and external force change velocity once per call without
                        // being scaled by elapsedTime, while position moves by velocity times
                        // elapsedTime. Size changes by (endSize - startSize) per second. For
                        // example, start 4 and end 2 over a 1 second life ends at size 2.
                        Velocity[i] = Velocity[i] - externalForce[i];
                        //Update Point Sprite Position
                        spriteArray[i].Position = spriteArray[i].Position + (Velocity[i] * elapsedTime);
                        //updating size
                        spriteArray[i].PointSize = spriteArray[i].PointSize + ((endSize[i] - startSize[i]) * elapsedTime);
                        //Updating color, only for colors shown in order
                        if (PSSettings.DisplayColorsInOrder && CurrentColorTime[i] > ColorChangeRate[i] && CurrentColorIndex[i] < PSSettings.Colors.Length - 1)
                        {
                            // The colour advances once more than ColorChangeRate has passed since
                            // the last change, and it stops at the last colour.
                            CurrentColorIndex[i]++;
                            spriteArray[i].Color = PSSettings.Colors[CurrentColorIndex[i]];
                            CurrentColorTime[i] = 0.0f;
                        }

                    }
                }
            }
            // Emission runs after aging, so slots freed in this call can be reused at once.
            makeParticles();
            // The world matrix is stored for Draw rather than applied to the positions.
            world = WMatrix;
        }



        //Resets all the parameters and settings. In other words starts the entire particle system from scratch.
        public void Reset()
        {
            // New isAlive and spriteArray arrays leave every slot dead. The other per-particle
            // arrays keep their old values until Initialize overwrites them when a slot is
            // revived.
            numAlive = 0;
            numberCreated = 0;
            totalCreated = 0;
            isAlive = new bool[NUM_PARTICLES];
            spriteArray = new VertexPointSprite[NUM_PARTICLES];

            for (int i = 0; i < PSSettings.EmitPerFrame; ++i)
            {
                Initialize(i, true);
                numAlive++;
                numberCreated++;
                totalCreated++;
            }
        }

        //Draw Function for the particle class. Sets all the renderstates and draws the particles. 
        public void Draw(float scale)
        {
            DEVICE.RenderState.PointSpriteEnable = true;                            //the 'magic' render state. Without this everything draws as full square particles
            // Blending uses source alpha with the destination blend from the settings, and depth
            // writes are off so particles do not hide each other. These states are set even when
            // no particle is alive.
            DEVICE.RenderState.AlphaBlendEnable = true;
            DEVICE.RenderState.SourceBlend = Blend.SourceAlpha;
            DEVICE.RenderState.DestinationBlend = PSSettings.blendOption;
            DEVICE.RenderState.DepthBufferWriteEnable = false;

            if (numAlive > 0)
            {
                DEVICE.VertexDeclaration = vertexPosColDecl;
                pointSpritesEffect.CurrentTechnique = pointSpritesEffect.Techniques[0];
                pointSpritesEffect.Parameters["World"].SetValue(world);
                pointSpritesEffect.Parameters["View"].SetValue(view);
                pointSpritesEffect.Parameters["Projection"].SetValue(projection);
                pointSpritesEffect.Parameters["SpriteTexture"].SetValue(PSSettings.AlphaLookUpTexture);
                // Rotation uses the age of slot 0 only and applies to every sprite in the draw.
                pointSpritesEffect.Parameters["rotateAngle"].SetValue(Age[0] * PSSettings.roatationSpeed);
                // scale is divided by 100, so a scale of 250 gives a ViewScale of 2.5.
                pointSpritesEffect.Parameters["ViewScale"].SetValue((scale / 100f));
                pointSpritesEffect.Begin();

                foreach (EffectPass pass in pointSpritesEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // Only the live entries of spriteArray are drawn, wherever their slots are.
                    DEVICE.DrawUserPrimitives<VertexPointSprite>(PrimitiveType.PointList, spriteArray.Where((sprite, i) => isAlive[i]).ToArray(), 0, numAlive);
                    pass.End();
                }
                pointSpritesEffect.End();
            }

            // Turns point sprites off, turns depth testing and writing on, and disables alpha
            // blending with the usual source and inverse source alpha factors, for whatever draws
            // next.
            DEVICE.RenderState.PointSpriteEnable = false;
            DEVICE.RenderState.DepthBufferWriteEnable = true;
            DEVICE.RenderState.DepthBufferEnable = true;
            DEVICE.RenderState.SourceBlend = Blend.SourceAlpha;
            DEVICE.RenderState.AlphaBlendEnable = false;
            DEVICE.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

        }

        /// <summary>
        /// Draws live particles as screen rectangles. X and Y of each sprite position are offset by
        /// EmitPosition, Z is ignored, and PointSize becomes the side length in pixels, truncated
        /// to an integer. SaveState mode restores device state when the batch ends.
        /// </summary>
        public void Draw2D(SpriteBatch SB, Vector2 EmitPosition)
        {
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            for (int i = 0; i < NUM_PARTICLES; i++)
            {
                if (!isAlive[i]) continue;
                Vector2 Pos = EmitPosition + new Vector2(spriteArray[i].Position.X, spriteArray[i].Position.Y);
                Rectangle pos = new Rectangle(((int)Pos.X), ((int)Pos.Y), ((int)spriteArray[i].PointSize), ((int)spriteArray[i].PointSize));
                SB.Draw(PSSettings.AlphaLookUpTexture,
                    pos,
                spriteArray[i].Color
                   );
            }
            SB.End();
        }
        #endregion
    }
}
