/*
 * Keeps two static lists of live enemies, robots and characters, and drives them each frame.
 * StaticInit must run first: it stores the graphics resources and projection and creates the empty
 * lists that every other method indexes. AddRobot and AddCharacter then append enemies, with
 * optional random names. Each update call pushes overlapping enemies apart, moves or turns each
 * enemy depending on whether it touches the player, advances it, and removes it once it finishes
 * dying, recording its name and a kill count. draw reuses the view matrix stored by the latest
 * update. The getters build combined lists with all robots first and all characters after.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.IO;
using SkinnedModel;

namespace PhantasmLib
{
    // Static class for enemy management
    public static class EnemyManager
    {
        /// <summary>
        /// Mirrors EnemyRobots.Count and is refreshed after every add and remove; every robot loop
        /// uses it as its bound, so it must never be changed on its own.
        /// </summary>
        private static int numRobots;
        private static IList<Robot> EnemyRobots;
        /// <summary>
        /// Counts every robot ever added and is passed as the last Robot constructor argument.
        /// Neither StaticInit nor Reinit resets it, so the values keep growing across levels.
        /// </summary>
        private static int totalRobotsAdded;

        private static IList<Characters> EnemyCharacters;
        private static int numCharacters;
        private static int totalCharactersAdded;
        /// <summary>
        /// Filled by loadNames only when names are turned on; AddRobot and AddCharacter index it
        /// only under the same giveNames flag.
        /// </summary>
        private static IList<string> Names;
        private static bool giveNames = false;

        // Monogame resources
        private static GraphicsDevice DEVICE;
        private static ContentManager CONTENT;
        /// <summary>
        /// Written by update on each call and read by draw, so draw renders with the view from the
        /// most recent update.
        /// </summary>
        private static Matrix VIEW;
        private static Matrix PROJECTION;
        private static SpriteBatch SB;

        /// <summary>
        /// Name of the last enemy whose update reported death, or null until one dies or after
        /// Reinit.
        /// </summary>
        private static string DeadEnemyName = null;
        private static int numberEnemiesKilled = 0;

        /// <summary>
        /// One shared generator for names, hues and GetRandomInt callers, so values differ between
        /// calls made in quick succession.
        /// </summary>
        private static Random rand = new Random();

        // Initialization procedure
        public static void StaticInit(GraphicsDevice dev, ContentManager cont, Matrix projection, bool GiveNames)
        {
            DEVICE = dev;
            CONTENT = cont;
            PROJECTION = projection;
            // The SpriteBatch is created here and needs the device just stored.
            SB = new SpriteBatch(DEVICE);

            numRobots = 0;
            EnemyRobots = new List<Robot>();

            numCharacters = 0;
            EnemyCharacters = new List<Characters>();

            // Names are read once here and are kept by Reinit, which does not reload them.
            giveNames = GiveNames; 
            if (giveNames)
            {
                loadNames();
            }
        }

        /// <summary>
        /// Clears the enemies and kill statistics for a new level while keeping the device,
        /// content, projection and names from StaticInit.
        /// </summary>
        public static void Reinit()
        {
            numRobots = 0;
            EnemyRobots = new List<Robot>();

            numCharacters = 0;
            EnemyCharacters = new List<Characters>();

            DeadEnemyName = null;
            numberEnemiesKilled = 0;
        }

        // Loading random names for enemies
        private static void loadNames()
        {
            // Reads every line, blank ones included, as one candidate name; the path is relative
            // to the working directory.
            StreamReader namestream = new StreamReader(@".\Content\HUD\Scripts\names.txt");
            Names = new List<string>();
            while (!namestream.EndOfStream)
            {
                Names.Add(namestream.ReadLine());
            }
            namestream.Close();
            namestream.Dispose();
        }
        
        // Add robots to list
        public static void AddRobot(int robotID, Vector3 spawnPoint, EnemyLookATType lookAt)
        {
            string name = null;
            int index;
            if (giveNames)
            {
                // Random.Next excludes its upper bound, so the index runs from 0 to Names.Count -
                // 1. At least one name is needed, because an empty list gives index 0 and Names[0]
                // throws.
                index = EnemyManager.GetRandomInt(0, Names.Count);
                name = Names[index];
            } 

            // Incremented before use, so the first robot receives 1.
            ++totalRobotsAdded;
            EnemyRobots.Add(new Robot(robotID, spawnPoint, name, lookAt, totalRobotsAdded));
            numRobots = EnemyRobots.Count;
        }
        
        // Remove robots from list
        public static void removeRobot(int index)
        {
            // Sounds are released before the robot leaves the list, while the index still points
            // at it.
            EnemyRobots[index].unloadSounds();
            EnemyRobots.RemoveAt(index);
            numRobots = EnemyRobots.Count;
        }

        // Add characters to list
        public static void AddCharacter(int CharID, Vector3 spawnPoint, EnemyLookATType lookAt)
        {
            string name = null;
            int index;
            if (giveNames)
            {
                index = EnemyManager.GetRandomInt(0, Names.Count);
                name = Names[index];
            }

            // The initial hue is spread uniformly over the range -180 to 180.
            float hue = GetRandomFloat(-180, 180); // random initial hue
          
            ++totalCharactersAdded;
            // Like robots, the first character receives counter value 1.
            EnemyCharacters.Add(new Characters(CharID, spawnPoint, name, hue, lookAt, totalCharactersAdded));
            numCharacters = EnemyCharacters.Count;
        }
     
        // Updates position of character
        public static void update(GameTime gameTime, Matrix view, bool update)
        {
            // Stored before anything else so that draw, which gets no view argument, can use it
            // later in the frame.
            VIEW = view;            // needed for drawing

            #region NPC SEPARATION
            // BoundingBoxes
            BoundingBox R1BB;
            BoundingBox R2BB;
            if (numRobots != 0)
            {
                // Each unordered pair is visited once: R runs to the second last robot and R2 only
                // over later robots. With 3 robots the pairs are (0,1), (0,2) and (1,2).
                for (int R = 0; R < numRobots - 1; ++R)
                {
                    if (EnemyRobots[R].AIStatus != "death")       // ignore Robots which are dead
                    {
                        for (int R2 = R + 1; R2 < numRobots; ++R2)
                        {
                            if (EnemyRobots[R2].AIStatus != "death")   // ignore Robots which are dead
                            {
                                R1BB = EnemyRobots[R].getGlobalBoundingBox();
                                R2BB = EnemyRobots[R2].getGlobalBoundingBox();

                                // Any result other than Disjoint, whether Intersects or Contains,
                                // counts as an overlap.
                                if (R1BB.Contains(R2BB) != ContainmentType.Disjoint) // Collision
                                {
                                    // Box1 is R's box. The offset is split in half with opposite
                                    // signs, so R gets +offset/2 and R2 gets -offset/2. An offset
                                    // of (-1,0,0) gives R -0.5 and R2 +0.5 on X.
                                    Vector3 PosOffset = seperatePlayer(R1BB, R2BB);
                                    EnemyRobots[R].setPosition(PosOffset / 2f);
                                    EnemyRobots[R2].setPosition(PosOffset / -2f);
                                }
                            }
                        }
                    }
                }
            }


            // characters
            int C1, C2;
            if (numCharacters != 0)
            {
                for (C1 = 0; C1 < numCharacters - 1; ++C1)
                {
                    if (EnemyCharacters[C1].AIStatus != "death") // ignore Characters which are dead
                    {
                        for (C2 = C1 + 1; C2 < numCharacters; ++C2)
                        {
                            if (EnemyCharacters[C2].AIStatus != "death") // ignore Characters which are dead
                            {
                                R1BB = EnemyCharacters[C1].getGlobalBox();
                                R2BB = EnemyCharacters[C2].getGlobalBox();

                                if (R1BB.Contains(R2BB) != ContainmentType.Disjoint) // Collision
                                {
                                    Vector3 PosOffset = seperatePlayer(R1BB, R2BB);
                                    EnemyCharacters[C1].setTranslate(PosOffset / 2f);
                                    EnemyCharacters[C2].setTranslate(PosOffset / -2f);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            int i,j;
            for (i = 0; i < numRobots; i++)
            {
                if (update)
                {
                    // When update is false, robots are neither moved nor turned, but their own
                    // Update still runs below with the flag passed on.
                    BoundingBox playerBox = Player.getGlobalBoundingBox();
                    if (playerBox.Contains(EnemyRobots[i].getGlobalBoundingBox()) == ContainmentType.Disjoint)
                    {
                        EnemyRobots[i].move();  
                        EnemyRobots[i].setLookATVectorScale(10.0f);
                    }
                    else
                    {
                        EnemyRobots[i].changeLookAtPosition();
                        EnemyRobots[i].setLookATVectorScale(350.0f);
                    }
                }
                // Update returns true once the robot is finished dying. The robot is then recorded
                // as the last kill and removed from the list, which also lowers numRobots within
                // this loop; the next robot moves into slot i and is updated next.
                if (EnemyRobots[i].Update(gameTime, update))
                {
                    DeadEnemyName = EnemyRobots[i].getName();
                    ++numberEnemiesKilled;
                    removeRobot(i);
                    i--;
                }
            }

            // People
            for (j = 0; j < numCharacters; j++)
            {
                if (update)
                {
                    // Same rule as for robots: an enemy whose box does not touch the player's box
                    // moves with look-at scale 10, while a touching enemy only turns toward its
                    // look-at point with scale 350.
                    if (Player.getGlobalBoundingBox().Contains(EnemyCharacters[j].getGlobalBox()) == ContainmentType.Disjoint)
                    {
                        EnemyCharacters[j].move();
                        EnemyCharacters[j].setLookATVectorScale(10.0f);
                    }
                    else
                    {
                        EnemyCharacters[j].changeLookAtPosition();
                        EnemyCharacters[j].setLookATVectorScale(350.0f);
                    }
                }
                // Characters are removed the same way robots are; j-- makes the character that
                // slides into slot j get updated in this same pass.
                if (EnemyCharacters[j].update(gameTime, VIEW, update))
                {
                    DeadEnemyName = EnemyCharacters[j].getName();
                    ++numberEnemiesKilled;
                    removeCharacter(j);
                    j--;
                }
            }
        }

        // Deals with Enemy and player collision
        public static void playerEnemyCollsion()
        {
            BoundingBox R1BB, R2BB;

            // Check each character to the player for collision
            int C1;
            // Only the player is pushed out of characters: it gets -offset/2 and the character
            // stays where it is.
            for (C1 = 0; C1 < numCharacters; C1++)
            {
                if (EnemyCharacters[C1].AIStatus != "death") // ignore Characters which are dead
                {
                    R1BB = EnemyCharacters[C1].getGlobalBox();
                    R2BB = Player.getGlobalBoundingBox();

                    if (R1BB.Contains(R2BB) != ContainmentType.Disjoint) // Collision check
                    {
                        Vector3 PosOffset = seperatePlayer(R1BB, R2BB);
                        Player.SetTraslate(PosOffset / -2.0f);
                    }
                }
            }

            // Check each robot to the player for collision
            int R1;
            // With robots both sides move: the robot gets +offset/2 and the player gets -offset/2,
            // half each.
            for (R1 = 0; R1 < numRobots; R1++)
            {
                if (EnemyRobots[R1].AIStatus != "death") // ignore Robots which are dead
                {
                    R1BB = EnemyRobots[R1].getGlobalBoundingBox();
                    R2BB = Player.getGlobalBoundingBox();

                    if (R1BB.Contains(R2BB) != ContainmentType.Disjoint) // Collison check
                    {
                        Vector3 PosOffset = seperatePlayer(R1BB, R2BB);
                        EnemyRobots[R1].setPosition(PosOffset / 2.0f);
                        Player.SetTraslate(PosOffset / -2.0f);
                    }
                }
            }
        }

        // Gets position of enemy via worldID
        public static Vector3 getPosition(EnemyType Type, int worldID)
        {
            // Enemies are found by the ID given by their own getWorldID, not by list position. Any
            // type other than ROBOT searches the character list.
            if (Type == EnemyType.ROBOT)
            {
                for (int i = 0; i < numRobots; i++)
                {
                    if (EnemyRobots[i].getWorldID() == worldID)
                    {
                        return EnemyRobots[i].getPosition();
                    }
                }
                // Zero is returned when no robot has that ID, which cannot be told apart from an
                // enemy standing at the origin.
                return Vector3.Zero;
            }
            else
            {
                for (int i = 0; i < numCharacters; i++)
                {
                    if (EnemyCharacters[i].getWorldID() == worldID)
                    {
                        return EnemyCharacters[i].getPosition();
                    }
                }
                return Vector3.Zero;
            }
        }

        // Gets velocity of enemy
        public static Vector3 getVelocity(EnemyType Type, int worldID)
        {
            if (Type == EnemyType.ROBOT)
            {
                for (int i = 0; i < numRobots; i++)
                {
                    if (EnemyRobots[i].getWorldID() == worldID)
                    {
                        return EnemyRobots[i].getVelocity();
                    }
                }
                return Vector3.Zero;
            }
            else
            {
                for (int i = 0; i < numCharacters; i++)
                {
                    if (EnemyCharacters[i].getWorldID() == worldID)
                    {
                        return EnemyCharacters[i].getVelocity();
                    }
                }
                return Vector3.Zero;
            }
        }

        // Gets names of all enemies
        public static IList<string> getNames()
        {
            // All robot names come before all character names; entries are null for enemies added
            // while names were off.
            IList<string> namesReturn = new List<string>();
            for (int i = 0; i < numRobots; ++i)
            {
                namesReturn.Add(EnemyRobots[i].getName());
            }
            for (int i = 0; i < numCharacters; i++)
            {
                namesReturn.Add(EnemyCharacters[i].getName());
            }
            return namesReturn;
        }

        public static string getDeadEnemyName()
        {
            return DeadEnemyName;
        }

        public static int getNumberOfEneKilled()
        {
            return numberEnemiesKilled;
        }

        // Gets positions of all enemies
        public static IList<Vector3> getPositionArray()
        {
            IList<Vector3> ret = new List<Vector3>();
            int i, j;
            for (i = 0; i < numRobots; i++)
            {
                ret.Add(EnemyRobots[i].getPosition());
            }
            for (j = 0; j < numCharacters; j++)
            {
                ret.Add(EnemyCharacters[j].getPosition());
            }
            return ret;
        }

        // Gets visible positions
         public static IList<Vector3> getVisiblePositionArray()
         {
             // The visible position, health, current health and type lists all use the same filter
             // and the same robots-then-characters order, so entry k of each belongs to the same
             // enemy as long as visibility has not changed between the calls.
             IList<Vector3> ret = new List<Vector3>();
             int i, j;
             for (i = 0; i < numRobots; i++)
             {
                 if (EnemyRobots[i].getViewFrustumContainment())
                 {
                     ret.Add(EnemyRobots[i].getPosition());
                 }
             }
             for (j = 0; j < numCharacters; j++)
             {
                 if (EnemyCharacters[j].getViewFrustumContainment())
                 {
                     ret.Add(EnemyCharacters[j].getPosition());
                 }
             }
             return ret;
         }

        // Gets visible healths
         public static IList<float> getVisibleHealthArray()
         {
             IList<float> ret = new List<float>();
             int i, j;
             for (i = 0; i < numRobots; i++)
             {
                 if (EnemyRobots[i].getViewFrustumContainment())
                 {
                     ret.Add(EnemyRobots[i].getHealth());
                 }
             }
             for (j = 0; j < numCharacters; j++)
             {
                 if (EnemyCharacters[j].getViewFrustumContainment())
                 {
                     ret.Add(EnemyCharacters[j].getHealth());
                 }
             }
             return ret;
         }

        //Gets visible current health array
        public static IList<float> getVisibleCurrentHealthArray()
        {
            IList<float> ret = new List<float>();
            int i, j;
            for (i = 0; i < numRobots; i++)
            {
                if (EnemyRobots[i].getViewFrustumContainment())
                {
                    ret.Add(EnemyRobots[i].getCurrentHealth());
                }
            }
            for (j = 0; j < numCharacters; j++)
            {
                if (EnemyCharacters[j].getViewFrustumContainment())
                {
                    ret.Add(EnemyCharacters[j].getCurrentHealth());
                }
            }
            return ret;
        }

        // Gets the types of all enemies
        public static IList<EnemyType> getEnemyType()
        {
            // Gives one entry per enemy, in the same order as getPositionArray and getNames. For
            // example, 2 robots and 3 characters give ROBOT, ROBOT, CHARACTER, CHARACTER,
            // CHARACTER.
            IList<EnemyType> ret = new List<EnemyType>();
            int i, j;
            for (i = 0; i < numRobots; i++)
            {
                ret.Add(EnemyType.ROBOT);
            }
            for (j = 0; j < numCharacters; j++)
            {
                ret.Add(EnemyType.CHARACTER);
            }
            return ret;
        }

        // Gets the types of visible enemies
        public static IList<EnemyType> getVisibleEnemyType()
        {
            IList<EnemyType> ret = new List<EnemyType>();
            int i, j;
            for (i = 0; i < numRobots; i++)
            {
                if (EnemyRobots[i].getViewFrustumContainment())
                {
                    ret.Add(EnemyType.ROBOT);
                }
            }
            for (j = 0; j < numCharacters; j++)
            {
                if (EnemyCharacters[j].getViewFrustumContainment())
                {
                    ret.Add(EnemyType.CHARACTER);
                }
            }
            return ret;
        }

        // Get the nearest visible enemies
        public static Vector3 getNearestVisibleEnemy()
        {
            // Starting at float.MaxValue means the first visible, living enemy is always accepted.
            // The result stays Vector3.Zero if no such enemy exists.
            float dist = float.MaxValue;
            Vector3 pos;
            Vector3 ret = Vector3.Zero;
            int i;
            for (i = 0; i < numRobots; i++)
            {
                if (EnemyRobots[i].getViewFrustumContainment() && EnemyRobots[i].AIStatus != "death")
                {
                    pos = EnemyRobots[i].getPosition();
                    float distToPlayer = Vector3.Distance(pos, Player.translate);
                    // A strict comparison keeps the first of two equally distant enemies, and
                    // robots are checked before characters.
                    if (distToPlayer < dist)
                    {
                        dist = distToPlayer;
                        ret = pos;
                    }
                }
            }
            for (i = 0; i < numCharacters; i++)
            {
                if (EnemyCharacters[i].getViewFrustumContainment() && EnemyCharacters[i].AIStatus != "death")
                {
                    pos = EnemyCharacters[i].getPosition();
                    float distToPlayer = Vector3.Distance(pos, Player.translate);
                    if (distToPlayer < dist)
                    {
                        dist = distToPlayer;
                        ret = pos;
                    }
                }
            }
            return ret;
        }

        // Gets the array index of a robot that reached the end level box
        // Returns negative integer if no robot in Endlevel BoundingBox
        public static int getRobotReachedFinishBox()
        {
            // Returns the first matching robot's list index, not its world ID; when no level end
            // box exists, the result is -1 without any checks.
            if (SceneBoundingBoxes.levelEndBoxExists)
            {
                for (int i = 0; i < numRobots; i++)
                {
                    if (SceneBoundingBoxes.CollisionLevelEndBox(EnemyRobots[i].getGlobalBoundingBox()) != ContainmentType.Disjoint)
                    {
                        return i; // array index of robot causing collision
                    }
                }
            }
            return -1;
        }

        // Gets character boundingbox that collided with level End Box.
        // Returns -1 if no character caused collision
        public static int getCharacterReachedFinishBox()
        {
            if (SceneBoundingBoxes.levelEndBoxExists)
            {
                // Characters are checked first, and the index of the first overlapping character
                // is returned.
                for (int i = 0; i < numCharacters; i++)
                {
                    if (SceneBoundingBoxes.CollisionLevelEndBox(EnemyCharacters[i].getGlobalBox()) != ContainmentType.Disjoint)
                    {
                        return i; // array index of character causing collision
                    }
                }
                for (int i = 0; i < numRobots; i++)
                {
                    if (SceneBoundingBoxes.CollisionLevelEndBox(EnemyRobots[i].getGlobalBoundingBox()) != ContainmentType.Disjoint)
                    {
                        return i; // array index of robot causing collision
                    }
                }
            }
            return -1;
        }

        // Gets robot boundingboxes
        public static IList<BoundingBox> getRobotBoundingBoxes()
        {
            // The boxes come in robot list order, so position i matches EnemyRobots index i.
            IList<BoundingBox> ret = new List<BoundingBox>();
            for (int i = 0; i < numRobots; i++)
            {
                ret.Add(EnemyRobots[i].getGlobalBoundingBox());
            }
            return ret;
        }

        // Gets character bounding boxes
        public static IList<BoundingBox> getCharacterBoundingBoxes()
        {
            IList<BoundingBox> ret = new List<BoundingBox>();
            for (int i = 0; i < numCharacters; i++)
            {
                ret.Add(EnemyCharacters[i].getGlobalBox());
            }
            return ret;
        }

        // Removes enemy characters
        private static void removeCharacter(int Index)
        {
            // Private because its only caller is the update loop, which adjusts j itself after the
            // removal.
            EnemyCharacters[Index].unloadSounds();
            EnemyCharacters.RemoveAt(Index);
            numCharacters = EnemyCharacters.Count;
        }

        // Gets number of enemies
        public static int getNumberOfEnemies()
        {
            // Counts only enemies still in the lists. Dead enemies are removed during update, so
            // this count drops as they finish dying.
            return numCharacters + numRobots;
        }

        // Sets enemy health via ArrayIndex
        public static void updateEnemyHealth(EnemyType Type, int ArrayIndex, float healthInc)
        {
            // ArrayIndex is a combined index with robots first. A robot's combined index equals
            // its list index, so it is used unchanged.
            if (Type == EnemyType.ROBOT)
            {
                EnemyRobots[ArrayIndex].setHealth(healthInc);
            }
            else
            {
                // Character k sits at combined index numRobots + k. With 2 robots, combined index
                // 3 becomes character 1.
                EnemyCharacters[ArrayIndex - numRobots].setHealth(healthInc);
            }
        }
     
        // Draws enemy
        public static void draw(GameTime gameTime, Vector3 camPos, string TechFlag)
        {
            // Robots
            for (int i = 0; i < numRobots; ++i)
            {
                // Robot body
                EnemyRobots[i].Draw(gameTime, VIEW, PROJECTION, TechFlag, camPos);
                // Robots are given the view and projection on every draw call. Characters below
                // only get the projection, because they receive the view in update.
                EnemyRobots[i].DrawShadow(VIEW, PROJECTION);
                // Handle particles
                EnemyRobots[i].drawParticles(camPos);
                EnemyRobots[i].drawProjectiles(VIEW, PROJECTION, camPos, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            // Charcters
            int j;
            for (j = 0; j < numCharacters; j++)
            {
                // Characters are drawn after all robots, in list order.
                EnemyCharacters[j].draw(PROJECTION, TechFlag, camPos);
                EnemyCharacters[j].drawShadow(PROJECTION);
                EnemyCharacters[j].drawParticles(camPos);
                EnemyCharacters[j].drawProjectiles(camPos, PROJECTION);
            }
        }

        private static float GetRandomFloat(float min, float max) // generates random number that is a float
        {
            // NextDouble lies in [0, 1), so the result lies in [min, max). For the hue, 0.25 * 360
            // - 180 gives -90.
            return (float)rand.NextDouble() * (max - min) + min;
        }

        public static int GetRandomInt(int min, int max) // generates random number that is an int
        {
            // The upper bound is exclusive, so GetRandomInt(0, n) yields 0 to n-1.
            return rand.Next(min, max);
        }

        // Splits up enemy for less collision
        private static Vector3 seperatePlayer(BoundingBox Box1, BoundingBox Box2)
        {
            // Works out how far Box1 would move on X and Z to leave Box2 and keeps only the
            // smaller push; Y is never used. Example: Box1 Z 2..6 and Box2 Z 0..4 give Z = 4 - 2 =
            // 2, while Box1 X 0..2 and Box2 X 1..5 give X = 1 - 2 = -1. Since |2| > |-1|, the
            // result is (-1, 0, 0).
            Vector3 seperateBoxOffset = Vector3.Zero;

            // Box1 is against the back side box2
            if (Box1.Min.Z > Box2.Min.Z && Box1.Min.Z < Box2.Max.Z)
            {
                // Taken when Box1's minimum face lies strictly inside Box2's range. Edges that are
                // exactly equal, or a Box1 that spans all of Box2, leave this axis at 0.
                seperateBoxOffset.Z = Box2.Max.Z - Box1.Min.Z;
            }
            // Box1 is against the front side box2
            else if (Box1.Max.Z > Box2.Min.Z && Box1.Max.Z < Box2.Max.Z)
            {
                seperateBoxOffset.Z = Box2.Min.Z - Box1.Max.Z;
            }

            // Box1 is against the right side box2
            if (Box1.Min.X > Box2.Min.X && Box1.Min.X < Box2.Max.X)
            {
                // On X, the minimum face is tested first as well, so the maximum face only counts
                // when the minimum face is not inside Box2.
                seperateBoxOffset.X = Box2.Max.X - Box1.Min.X;
            }
            // Box1 is against the left side box2
            else if (Box1.Max.X > Box2.Min.X && Box1.Max.X < Box2.Max.X)
            {
                seperateBoxOffset.X = Box2.Min.X - Box1.Max.X;
            }

            // Keep only the offset along the axis with the smaller push
            if (Math.Abs(seperateBoxOffset.Z) > Math.Abs(seperateBoxOffset.X))
            {
                // On a tie the else branch clears X, so Z is kept; when both are 0 the result is
                // zero and nothing moves.
                seperateBoxOffset.Z = 0;
            }
            else
            {
                seperateBoxOffset.X = 0;
            }
            return seperateBoxOffset;

        }
    }
}
