/*
 * Drives enemy spawning for a level from a text file of spawn nodes and trigger boxes, all held in
 * static fields. loadSpawnPoints must run first: it fills the node and sensor arrays, resets the
 * wave to 1 and returns the distinct enemy IDs used. Each Update then checks whether the current
 * wave is done and advances it. It lets Collision switch on the nodes named by a sensor box that
 * holds Player.translate, and has each switched-on node pass enemies to EnemyManager at its own
 * rate until it reaches its maximum. DrawBoundingBox shows the sensor boxes as wireframes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace PhantasmLib
{
    public static class Spawns_Manager
    {
        /// <summary>
        /// A spawn point. Once Alive, it adds up to MaxChar enemies of CharacterID, one every
        /// rateOfSpawn seconds as measured by elapsedTime. It can only be switched on while its
        /// waveID is the current wave.
        /// </summary>
        private struct SpawnNode //Single Node
        {
            public int ID;
            public Vector3 Position;
            public bool Alive;
            public int CharacterID;
            public int MaxChar;
            public int waveID;
            public Single rateOfSpawn;
            public int numAdded;
            public Single elapsedTime;
        }

        /// <summary>
        /// A trigger box. NodeIDs lists the nodes it switches on, matched against SpawnNode.ID
        /// rather than array position, and Alive marks the box as already fired in this wave.
        /// </summary>
        private struct SpawnSensors
        {
            public BoundingBox BoundBox;
            public int numNodes;
            public int[] NodeIDs;
            public bool Alive;
        }

        private static int NumNodes;
        private static SpawnNode[] Nodes;
        private static int numberSensors;
        private static SpawnSensors[] Sensors;
        private static int currentWave = 1; //always starts at wave 1
        /// <summary>
        /// Holds the highest waveID in the file; waves run from 1 up to this value.
        /// </summary>
        private static int NumberWaves = 0;
        public static Boolean AllWavesCompleted = false;

        public static IList<int> loadSpawnPoints(String LevelScriptRoot)
        {
            string filePath = ".\\Content\\Levels"; //Root folder for Levels
            StreamReader inFile;
            // No separator is added after Levels, so LevelScriptRoot must start with one: \Level1
            // gives .\Content\Levels\Level1\Spawns.txt.
            String fileToAppend = filePath + LevelScriptRoot + "\\Spawns.txt";
            IList<int> CharactersInFile = new List<int>();
            
            if (File.Exists(fileToAppend))
            {
                inFile = File.OpenText(fileToAppend);
                // Set to Int32.MinValue so the first node's waveID replaces it; with zero nodes it
                // keeps that value.
                NumberWaves = Int32.MinValue;

                // Node format, one value per line: the node count, then for each node its ID, X,
                // Y, Z, CharacterID, MaxChar, waveID and rateOfSpawn in seconds.
                NumNodes = Int32.Parse(inFile.ReadLine());

                Nodes = new SpawnNode[NumNodes];

                for (int count = 0; count < NumNodes; count++) //Reads in every node
                {
                    Nodes[count].ID = Int32.Parse(inFile.ReadLine());
                    {
                        Single fX, fY, fZ;
                        fX = Single.Parse(inFile.ReadLine());
                        fY = Single.Parse(inFile.ReadLine());
                        fZ = Single.Parse(inFile.ReadLine());
                        Nodes[count].Position = new Vector3(fX, fY, fZ);
                    }
                    Nodes[count].CharacterID = Int32.Parse(inFile.ReadLine());
                    Nodes[count].MaxChar = Int32.Parse(inFile.ReadLine());
                    Nodes[count].waveID = Int32.Parse(inFile.ReadLine());
                    if (NumberWaves < Nodes[count].waveID)
                        NumberWaves = Nodes[count].waveID;
                    Nodes[count].rateOfSpawn = Single.Parse(inFile.ReadLine());
                    Nodes[count].Alive = false;
                    Nodes[count].numAdded = 0;
                    Nodes[count].elapsedTime = 0.0f;
                    // Each CharacterID enters the returned list only once, in first-seen order, so
                    // two nodes that spawn enemy 4 add it a single time.
                    if (!CharactersInFile.Contains(Nodes[count].CharacterID))
                    {
                        CharactersInFile.Add(Nodes[count].CharacterID);
                    }

                }

                AllWavesCompleted = false;
                {
                    // Sensor format: the sensor count, then for each sensor an ID line that is
                    // parsed and discarded, the Min corner X, Y, Z, the Max corner X, Y, Z, the
                    // node count and that many node IDs.
                    numberSensors = Int32.Parse(inFile.ReadLine());
                    Sensors = new SpawnSensors[numberSensors];

                    Single fX, fY, fZ;
                    for (int cnt = 0; cnt < numberSensors; ++cnt) 
                    {
                        Int32.Parse(inFile.ReadLine()); //ID

                        fX = Single.Parse(inFile.ReadLine());
                        fY = Single.Parse(inFile.ReadLine());
                        fZ = Single.Parse(inFile.ReadLine());
                        Vector3 v1 = new Vector3(fX, fY, fZ);

                        fX = Single.Parse(inFile.ReadLine());
                        fY = Single.Parse(inFile.ReadLine());
                        fZ = Single.Parse(inFile.ReadLine());
                        Vector3 v2 = new Vector3(fX, fY, fZ);

                        Sensors[cnt].BoundBox = new BoundingBox(v1, v2);

                        Sensors[cnt].numNodes = Int32.Parse(inFile.ReadLine());

                        Sensors[cnt].NodeIDs = new int[Sensors[cnt].numNodes];

                        for (int cnt2 = 0; cnt2 < Sensors[cnt].numNodes; ++cnt2)
                        {
                            Sensors[cnt].NodeIDs[cnt2] = Int32.Parse(inFile.ReadLine());
                        }

                        Sensors[cnt].Alive = false;
                    }
                }

                inFile.Close();
                
            }
            else
            {
                // Without a file, the node and sensor arrays are null and the returned list is
                // null rather than empty, and AllWavesCompleted is set to true.
                NumNodes = 0;
                Nodes = null;

                numberSensors = 0;
                Sensors = null;
                CharactersInFile = null;
                AllWavesCompleted = true;
            }
            // Runs on both paths, so every load restarts at wave 1.
            currentWave = 1;
           
            return CharactersInFile;
        }

        public static void Update(GameTime gameTime, EnemyLookATType lookAt)
        {
            //See if the Wave, is completed.
            if (WaveCompleted())
            {
                // Advancing clears the Alive flag of every sensor, so boxes crossed in the
                // finished wave can fire again in the next one. After the last wave,
                // AllWavesCompleted is set; WaveCompleted stays true, so it is set again on each
                // frame.
                if (currentWave < NumberWaves)
                {
                    currentWave++;
                    for (int p = 0; p < numberSensors; p++)
                    {
                        Sensors[p].Alive = false;
                    }
                }
                else
                {
                    AllWavesCompleted = true;
                }
            }

            Collision();
            for (int i = 0; i < NumNodes; i++)
            {
                if (Nodes[i].Alive)
                {
                    if (Nodes[i].numAdded < Nodes[i].MaxChar)
                    {
                        // The whole elapsed time in seconds: a frame of 1.2 s adds 1.2.
                        Nodes[i].elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds; //Updates the timer

                        // When the timer reaches rateOfSpawn, one enemy is added and the timer is
                        // reset to 0, dropping any excess. With rateOfSpawn 2 and frames of 0.75
                        // s, the timer reaches 2.25 on the third frame, the node spawns and the
                        // count starts over from 0.
                        if (Nodes[i].elapsedTime >= Nodes[i].rateOfSpawn) //CHecks to see if it is time to spawn
                        {
                            
                            String enemyName = Asset_Handler.getEnemyName(Nodes[i].CharacterID);
                            EnemyType charType = Asset_Handler.getEnemyType(Nodes[i].CharacterID);

                            // The enemy type from Asset_Handler picks the EnemyManager call. For
                            // any other type nothing is added, but numAdded and the timer still
                            // advance.
                            if (charType == EnemyType.ROBOT)
                            {
                                EnemyManager.AddRobot(Nodes[i].CharacterID, Nodes[i].Position, lookAt);
                            }
                            else
                                if (charType == EnemyType.CHARACTER)
                                {
                                    EnemyManager.AddCharacter(Nodes[i].CharacterID, Nodes[i].Position, lookAt);
                                }
                            Nodes[i].numAdded++;
                            Nodes[i].elapsedTime = 0.0f;

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when EnemyManager reports no enemies and every node of the current
        /// wave has been switched on and has added its full MaxChar. A node of the current wave
        /// whose sensor never fired keeps the wave open. A wave with no nodes counts as complete
        /// once no enemies remain.
        /// </summary>
        private static bool WaveCompleted()
        {
            if (EnemyManager.getNumberOfEnemies() > 0)
                return false;
            for (int i = 0; i < NumNodes; i++)
            {
                if (Nodes[i].waveID == currentWave)
                {
                    if (!Nodes[i].Alive)
                        return false;
                    if (Nodes[i].numAdded < Nodes[i].MaxChar)
                        return false;
                }
            }
            return true;

        }
        /// <summary>
        /// Finds the first sensor, in array order, that has not yet fired and whose box contains or
        /// intersects Player.translate. It switches on the named nodes that belong to the current
        /// wave, marks the sensor fired and returns 1, or returns -1 if none fired. Only one sensor
        /// can fire per call, so a second overlapping sensor fires on the next Update.
        /// </summary>
        public static int Collision()
        {
            for (int i = 0; i < numberSensors; i++)
            {
                if (!Sensors[i].Alive) //Only runs once, when the sensor it set off
                {
                    ContainmentType type = Sensors[i].BoundBox.Contains(Player.translate);
                    if (type == ContainmentType.Intersects || type == ContainmentType.Contains)
                    {
                        for (int j = 0; j < Sensors[i].numNodes; j++) //Goes throuh all of the Nodes that can be turned on
                        {
                            for (int k = 0; k < NumNodes; k++) //goes throught all nodes onto it finds it
                            {
                                if (Sensors[i].NodeIDs[j] == Nodes[k].ID) // it finds the same node, check if it is the same node
                                {
                                    if (Nodes[k].waveID == currentWave) //makes  sure both nodes fall weithin the current wave, 
                                        Nodes[k].Alive = true;
                                }
                            }
                        }
                        // The sensor is marked fired even when none of its nodes are in the
                        // current wave, so it cannot fire again until the wave advances.
                        Sensors[i].Alive = true;
                        return 1;
                    }
                }
            }
            return -1;
        }

        #region DrawBoundingBox
        /// <summary>
        /// Draws every sensor box as a wireframe. A new BasicEffect is created on every call and
        /// disposed at its end.
        /// </summary>
        public static void DrawBoundingBox(GraphicsDevice dev, Matrix view, Matrix projection)
        {
            BasicEffect eff = new BasicEffect(dev, null);
            for (int i = 0; i < numberSensors; i++)
            {
                DrawCube(dev, view, projection, Sensors[i].BoundBox.GetCorners(), eff);
            }
            eff.Dispose();
        }
        /// <summary>
        /// Draws the same twelve-edge wireframe as SM_CustomBoundingBox.DrawCube, but with the
        /// caller's effect, so one effect serves every sensor in a DrawBoundingBox call.
        /// </summary>
        static void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners, BasicEffect eff)
        {

            DrawLine(dev, corners[0], corners[1], Color.Red, view, projection, eff);
            DrawLine(dev, corners[0], corners[3], Color.Red, view, projection, eff);
            DrawLine(dev, corners[2], corners[1], Color.Red, view, projection, eff);
            DrawLine(dev, corners[2], corners[3], Color.Red, view, projection, eff);
            DrawLine(dev, corners[4], corners[5], Color.Blue, view, projection, eff);
            DrawLine(dev, corners[4], corners[7], Color.Blue, view, projection, eff);
            DrawLine(dev, corners[6], corners[5], Color.Blue, view, projection, eff);
            DrawLine(dev, corners[6], corners[7], Color.Blue, view, projection, eff);
            DrawLine(dev, corners[4], corners[0], Color.Green, view, projection, eff);
            DrawLine(dev, corners[5], corners[1], Color.Green, view, projection, eff);
            DrawLine(dev, corners[3], corners[7], Color.Green, view, projection, eff);
            DrawLine(dev, corners[2], corners[6], Color.Green, view, projection, eff);

        }
        static void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection, BasicEffect effect)
        {
            VertexPositionColor[] verts = new VertexPositionColor[2]
            {
                new VertexPositionColor(point1, color),
                new VertexPositionColor(point2,color)
            };

            effect.VertexColorEnabled = true;
            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            // A new VertexDeclaration is created for every line drawn and disposed after it.
            dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);

            dev.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, verts, 0, verts.Length / 2);
            dev.VertexDeclaration.Dispose();

            effect.CurrentTechnique.Passes[0].End();
            effect.End();

        }
        #endregion
    }
}
