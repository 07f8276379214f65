/*
 * Builds a square heightmap terrain mesh from a script file and a raw byte heightmap, then draws
 * it with the effect's MultiTextured technique, blending four diffuse textures by per-vertex
 * weights read from a lookup texture. The constructor does all the work in a fixed order: read the
 * script, load the textures and weight colors, read and smooth the heights, then build vertices,
 * indices, normals and tangents. GenerateNormals walks the index list, so SetUpIndices must run
 * before it. The vertex buffer is filled last so that it receives the finished normals and
 * tangents.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PhantasmLib
{
    public class Terrain
    {
        public struct VertexMultitextured
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector3 Tangent;
            public Vector4 TextureCoordinate, TexWeights;
            public Vector4 NormalTextureCoord;

            /// <summary>
            /// 21 floats of 4 bytes give an 84-byte stride, and the offsets below are byte
            /// positions within it; texture usage indices 0, 1 and 2 map, in field order, to
            /// TextureCoordinate, TexWeights and NormalTextureCoord.
            /// </summary>
            public static int SizeInBytes = (3 + 3 + 3 + 4 + 4 + 4) * sizeof(float);
            public static VertexElement[] VertexElements = new VertexElement[]
			{
				new VertexElement( 0,  0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
				new VertexElement( 0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal  , 0 ),
                new VertexElement( 0, 24, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Tangent , 0 ),
                new VertexElement( 0, 36, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 ),
                new VertexElement( 0, 52, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1 ),
                new VertexElement( 0, 68, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 2 ),
			};
        }


        IndexBuffer terrainIndexBuffer;
        VertexBuffer terrainVertexBufferText;
        VertexMultitextured[] terrainVerticesText;
        int[] terrainIndices;

        int WIDTH, HEIGHT;
        float[,] smoothHeight;

        float heightScale = 1.0f;
        string TerrainPath;

        //Stuff to Texture terrain
        Effect effect;
        GraphicsDevice device;
        Texture2D WeightLookUpTexture;
        Color[] Weightdata;

        Texture2D diffTex1;
        Texture2D diffTex2;
        Texture2D diffTex3;
        Texture2D diffTex4;

        System.IO.StreamReader ScriptReader;

        /// <summary>
        /// Script lines are read in this order: heightmap path, grid size, weight lookup texture,
        /// four diffuse textures, two segment values, height scale. The single size line sets both
        /// WIDTH and HEIGHT, so the grid is always square. int.Parse and float.Parse throw if those
        /// lines are not plain numbers.
        /// </summary>
        public Terrain(ContentManager content, GraphicsDevice dev)
        {
            //LoadScript 
            string ScriptPath = ".\\Content\\Terrain\\Scripts\\Terrain Script.txt";
            using System.IO.StreamReader ScriptFile = ScriptReader = System.IO.File.OpenText(ScriptPath);
            TerrainPath = ScriptReader.ReadLine();
            WIDTH = HEIGHT = int.Parse(ScriptReader.ReadLine());
            string LookUp = ScriptReader.ReadLine();
            string Texture1 = ScriptReader.ReadLine();
            string Texture2 = ScriptReader.ReadLine();
            string Texture3 = ScriptReader.ReadLine();
            string Texture4 = ScriptReader.ReadLine();
            string Xsegment = ScriptReader.ReadLine();
            string Ysegment = ScriptReader.ReadLine();
            heightScale = float.Parse(ScriptReader.ReadLine());

            
            device = dev;
            effect = content.Load<Effect>(".\\Effects\\effect");

            WeightLookUpTexture = Asset_Handler.getTextureFromFilePath(LookUp);

            // The lookup texture must be at least WIDTH by HEIGHT pixels, because one color per
            // grid cell is read from its top-left region in row order.
            Weightdata = new Color[WIDTH * HEIGHT];

            WeightLookUpTexture.GetData(0, new Rectangle(0, 0, WIDTH, HEIGHT), Weightdata, 0, WIDTH * HEIGHT);

            diffTex1 = Asset_Handler.getTextureFromFilePath(Texture1);
            diffTex2 = Asset_Handler.getTextureFromFilePath(Texture2);
            diffTex3 = Asset_Handler.getTextureFromFilePath(Texture3);
            diffTex4 = Asset_Handler.getTextureFromFilePath(Texture4);

		    LoadHeightData();
            SmoothTerrain(50);
            SetUpVertices();
            SetUpIndices();
            
            GenerateNormals();
            GenerateTangents();
            // The buffer holds all WIDTH*HEIGHT vertices at 84 bytes each; a 256 grid needs 65,536
            // vertices and 5,505,024 bytes.
            terrainVertexBufferText = new VertexBuffer(device,
                VertexMultitextured.SizeInBytes * WIDTH * HEIGHT, BufferUsage.WriteOnly);
            terrainVertexBufferText.SetData(terrainVerticesText);
        }



        /// <summary>
        /// Reads one byte per cell, WIDTH*WIDTH bytes in all, from the raw heightmap file; a
        /// shorter file makes ReadByte throw at the end of the stream.
        /// </summary>
        void LoadHeightData()
        {
			smoothHeight = new float[WIDTH,HEIGHT];
            using System.IO.FileStream FS = new System.IO.FileStream(TerrainPath,
				System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader StrReader = new System.IO.BinaryReader(FS);
			
			for(int x = 0; x < WIDTH; x++)
			{
				for(int y = 0; y < WIDTH; y++)
				{
					// The height is the byte times heightScale, truncated toward zero: byte 7 with
					// scale 1.5 gives 10.5 and stores 10.
					int h = (int)(StrReader.ReadByte() * heightScale);
					// The file's outer loop becomes the reversed second index: with WIDTH 4 the
					// first byte lands at [0,3], the second at [1,3] and the fifth at [0,2].
					smoothHeight[y,WIDTH -1 - x] = h;
				}
			}

            StrReader.Close();
        }

        /// <summary>
        /// Each pass writes into a fresh array so that every cell reads only the previous pass's
        /// heights, then copies the result back. A Passes value of zero or less leaves the heights
        /// unchanged. Calling this after construction changes smoothHeight and the height queries,
        /// but not the vertex buffer already built.
        /// </summary>
        public void SmoothTerrain(int Passes)
        {
            while (Passes > 0)
            {
                Passes--;

                float[,] smoothed = new float[WIDTH, HEIGHT];
                for (int Xpos = 0; Xpos < WIDTH; Xpos++)
                {
                    for (int Ypos = 0; Ypos < HEIGHT; Ypos++)
                    {
                        int divisor = 0;
                        float addedHeights = 0;
                        if (Xpos - 1 > 0)
                        {
                            addedHeights += smoothHeight[Xpos - 1, Ypos];
                            divisor += 1;
                            if (Ypos - 1 > 0)
                            {
                                addedHeights += smoothHeight[Xpos - 1, Ypos - 1];
                                divisor += 1;
                            }
                            if (Ypos + 1 < HEIGHT)
                            {
                                addedHeights += smoothHeight[Xpos - 1, Ypos + 1];
                                divisor += 1;
                            }
                        }
                        if (Xpos + 1 < WIDTH)
                        {
                            addedHeights += smoothHeight[Xpos + 1, Ypos];
                            divisor += 1;
                            if (Ypos - 1 > 0)
                            {
                                addedHeights += smoothHeight[Xpos + 1, Ypos - 1];
                                divisor += 1;
                            }
                            if (Ypos + 1 < HEIGHT)
                            {
                                addedHeights += smoothHeight[Xpos + 1, Ypos + 1];
                                divisor += 1;
                            }
                        }
                        if (Ypos - 1 > 0)
                        {
                            addedHeights += smoothHeight[Xpos, Ypos - 1];
                            divisor += 1;
                        }
                        if (Ypos + 1 < HEIGHT)
                        {
                            addedHeights += smoothHeight[Xpos, Ypos + 1];
                            divisor += 1;
                        }

                        // The new height is the average of the old height and its neighbors' mean:
                        // an interior cell at 10 with all eight neighbors at 20 becomes (10 + 160
                        // / 8) * 0.5 = 15.
                        smoothed[Xpos, Ypos] = (smoothHeight[Xpos, Ypos] + (addedHeights / divisor)) * .5f;
                    }
                }

                for (int Ypos = 0; Ypos < HEIGHT; Ypos++)
                {
                    for (int Xpos = 0; Xpos < WIDTH; Xpos++)
                    {
                        smoothHeight[Ypos, Xpos] = smoothed[Ypos, Xpos];
                    }
                }
            }
        }

        /// <summary>
        /// Vertex (x, y) is stored at x + y*WIDTH with position (x, height, y), so the grid's
        /// second axis becomes world Z.
        /// </summary>
        void SetUpVertices()
        {
            terrainVerticesText = new VertexMultitextured[WIDTH * HEIGHT];
            for (int x = 0; x < WIDTH; x++)
            {
                for (int y = 0; y < HEIGHT; y++)
                {
                    terrainVerticesText[x + y * WIDTH].Position = new Vector3(x, smoothHeight[x, y], y);
			
				    // These coordinates grow by 0.2 per cell, so x = 12 gives 2.4.
				    terrainVerticesText[x + y*WIDTH].TextureCoordinate.X = (float)x / 5.0f;
				    terrainVerticesText[x + y*WIDTH].TextureCoordinate.Y = (float)y / 5.0f;

                    // These run from 0 up to (WIDTH-1)/WIDTH and span the grid once.
                    terrainVerticesText[x + y * WIDTH].NormalTextureCoord.X = (float)x / (float)WIDTH;
                    terrainVerticesText[x + y * WIDTH].NormalTextureCoord.Y = (float)y / (float)HEIGHT;
					
				    // Weightdata uses the same x + y*WIDTH order, so pixel column x and row y of
				    // the lookup texture weight vertex (x, y).
				    terrainVerticesText[x + y*WIDTH].TexWeights.X = Weightdata[x + y*WIDTH].R;
				    terrainVerticesText[x + y*WIDTH].TexWeights.Y = Weightdata[x + y*WIDTH].G;
				    terrainVerticesText[x + y*WIDTH].TexWeights.Z = Weightdata[x + y*WIDTH].B;
				    terrainVerticesText[x + y*WIDTH].TexWeights.W = Weightdata[x + y*WIDTH].A;

				    float total = terrainVerticesText[x + y*WIDTH].TexWeights.X;
				    total += terrainVerticesText[x + y*WIDTH].TexWeights.Y;
				    total += terrainVerticesText[x + y*WIDTH].TexWeights.Z;
				    total += terrainVerticesText[x + y*WIDTH].TexWeights.W;
				
				    // Dividing by the channel sum makes the four weights add up to 1: R 255, G
				    // 255, B 0, A 0 gives 0.5, 0.5, 0, 0. A pixel with all four channels at 0
				    // divides zero by zero and yields NaN weights.
				    terrainVerticesText[x + y*WIDTH].TexWeights.X /= total;
				    terrainVerticesText[x + y*WIDTH].TexWeights.Y /= total;
				    terrainVerticesText[x + y*WIDTH].TexWeights.Z /= total;
				    terrainVerticesText[x + y*WIDTH].TexWeights.W /= total;
                }
            }
        }

        /// <summary>
        /// Each grid cell gets two triangles, whose six indices start at slot (x + y*(WIDTH-1))*6.
        /// For WIDTH 3, the cell at (0,0) yields 4, 1, 0 and 4, 0, 3. The indices are 32-bit ints,
        /// matching the typeof(int) buffer.
        /// </summary>
        void SetUpIndices()
        {
            terrainIndices = new int[(WIDTH-1) * (HEIGHT-1) * 6];
            for (int x = 0; x < WIDTH-1; x++)
            {
                for (int y = 0; y < HEIGHT-1; y++)
                {
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 0] = (x + 1) + (y + 1) * WIDTH;
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 1] = (x + 1) + y * WIDTH;
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 2] = (x + 0) + y * WIDTH;
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 3] = (x + 1) + (y + 1) * WIDTH;
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 4] = (x + 0) + y * WIDTH;
                    terrainIndices[(x + y * (WIDTH-1)) * 6 + 5] = (x + 0) + (y + 1) * WIDTH;
                }
            }
            terrainIndexBuffer = new IndexBuffer(device, typeof(int), (WIDTH-1) * (HEIGHT-1) * 6, BufferUsage.WriteOnly);
            terrainIndexBuffer.SetData(terrainIndices);
        }

        void GenerateNormals()
        {
            // Face normals are summed into each triangle's three vertices, so a vertex shared by
            // six triangles gets the sum of six normals. This relies on every Normal starting at
            // zero, as it does in the newly allocated array.
            for (int i = 0; i < terrainIndices.Length; i += 3)
            {
                Vector3 P0 = terrainVerticesText[terrainIndices[i + 0]].Position;
				Vector3 P1 = terrainVerticesText[terrainIndices[i + 1]].Position;
				Vector3 P2 = terrainVerticesText[terrainIndices[i + 2]].Position;
				
				Vector3 Edge1 = P2-P0;
				Vector3 Edge2 = P1-P0;
				
				// For the flat triangle 4, 1, 0 of a WIDTH 3 grid, Edge1 is (-1,0,-1), Edge2 is
				// (0,0,-1) and the cross product is (0,-1,0), pointing down; the negation below
				// flips it to (0,1,0).
				Vector3 Normal = Vector3.Cross(Edge1,Edge2);
				Normal.Normalize();

				terrainVerticesText[terrainIndices[i + 0]].Normal += Normal;
				terrainVerticesText[terrainIndices[i + 1]].Normal += Normal;
				terrainVerticesText[terrainIndices[i + 2]].Normal += Normal;
            }

            for (int i = 0; i < terrainVerticesText.Length; i++)
            {
                terrainVerticesText[i].Normal = terrainVerticesText[i].Normal * -1;
                terrainVerticesText[i].Normal.Normalize();	
            }
		}

        /// <summary>
        /// Tangents point along +X toward the next vertex in the row. The last column takes the
        /// difference from the previous vertex instead, which keeps the same +X direction rather
        /// than reversing it.
        /// </summary>
        void GenerateTangents()
        {
            for (int y = 0; y < HEIGHT; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    int index = x + y * WIDTH;
                    Vector3 P = terrainVerticesText[index].Position;

                    if (x < (WIDTH - 1))
                    {
                        Vector3 nP = terrainVerticesText[index + 1].Position;
                        terrainVerticesText[index].Tangent = nP - P;
                    }
                    else
                    {
                        Vector3 nP = terrainVerticesText[index - 1].Position;
                        terrainVerticesText[index].Tangent = P - nP;
                    }
                    terrainVerticesText[index].Tangent.Normalize();
                }
            }
        }

        public void Draw(Matrix View, Matrix Projection, Vector3 LightPos, Vector3 CamPos, bool techFlag)
        {
            effect.CurrentTechnique = effect.Techniques["MultiTextured"];

            // A scale of 1 is the identity, so vertex positions are world positions and world2obj
            // is also identity.
            Matrix worldMatrix = Matrix.CreateScale(1);

            effect.Parameters["obj2projection"].SetValue(worldMatrix * View * Projection);
            effect.Parameters["obj2world"].SetValue(worldMatrix);
            effect.Parameters["world2obj"].SetValue(Matrix.Invert(worldMatrix));
            
            effect.Parameters["xTexture0"].SetValue(diffTex1);
            effect.Parameters["xTexture1"].SetValue(diffTex2);
            effect.Parameters["xTexture2"].SetValue(diffTex3);
            effect.Parameters["xTexture3"].SetValue(diffTex4);
  
            
            effect.Parameters["l1p"].SetValue(LightPos);
            effect.Parameters["eyePosition"].SetValue(CamPos);

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.Vertices[0].SetSource(terrainVertexBufferText, 0, VertexMultitextured.SizeInBytes);
                device.Indices = terrainIndexBuffer;
                // A new declaration is made every pass of every frame and disposed after the draw.
                device.VertexDeclaration = new VertexDeclaration(device, VertexMultitextured.VertexElements);
                // The primitive count (WIDTH-1)*(HEIGHT-1)*2 equals the index count divided by
                // three, so every triangle built in SetUpIndices is drawn.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, WIDTH * HEIGHT, 0,
                    (WIDTH - 1) * (HEIGHT - 1) * 2);
                device.VertexDeclaration.Dispose();


                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// X and Y index the same array as the vertex positions, so X is world X and Y is world Z;
        /// values outside 0 to WIDTH-1 throw IndexOutOfRangeException.
        /// </summary>
        public float getHeightValue(int X, int Y)
        {
            return smoothHeight[X,Y];
        }

	    /// <summary>
	    /// WIDTH equals HEIGHT, so this one value gives both grid dimensions.
	    /// </summary>
	    public int getWidhtHeight()
	    { return WIDTH; }
	
	    /// <summary>
	    /// Returns the live array rather than a copy, so a caller's writes change later
	    /// getHeightValue results.
	    /// </summary>
	    public float[,] getHeights()
	    { return smoothHeight; }
    }
}
