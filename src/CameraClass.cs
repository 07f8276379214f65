/*
 * Builds a view matrix for one of several camera modes and keeps the resulting eye in Position and
 * the matrix in viewMatrix. Each update overload or mode method recomputes both from its arguments
 * and, in most modes, from the static player state (Player.translate, the player's world matrix or
 * forward vector), then returns the matrix. Scripted cameras are fixed eye points read from a text
 * file by loadCameras, which also stores the marker model that draw renders at each of them. Call
 * loadCameras before updateScriptedCamera, because the no-argument constructor leaves
 * scriptedCameras null.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
namespace PhantasmLib
{
    public class Camera
    {
    //classwide
    public Vector3 Position;
    private Vector3 Angles;
    public Matrix viewMatrix;
    private Vector3 Up;
    private Vector3 offset;
    /// <summary>
    /// Written only by the zoom-orbit update, which slerps it toward the player's orientation on
    /// each call.
    /// </summary>
    private Quaternion rotation;

    //scripted camera
    private struct preScriptedCamera
    {
        public int CameraID;
        public Vector3 Position;
        /// <summary>
        /// Picks the look mode in updateScriptedCamera: true aims at Player.translate, false aims
        /// at (0, 0, player Z). loadCameras sets it true for every camera it reads.
        /// </summary>
        public bool Type;
    }
   

    //scripted camera
    private int numScriptedCameras;
    private preScriptedCamera[] scriptedCameras;
    /// <summary>
    /// Kept between calls, so passing -1 or an ID with no match reuses the last selected camera. It
    /// starts at 0.
    /// </summary>
    private int currentScriptedCam;
    /// <summary>
    /// Static, so one marker model is shared by all Camera instances and is replaced by each
    /// loadCameras call.
    /// </summary>
    private static Model cameraModel;

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public Camera(Vector3 playerPos)
    {
        //create a camera beside the player with no rotation
        Position = new Vector3(-3, 3.5f, playerPos.Z);
        Angles = Vector3.Zero;
        Up = Vector3.Up;

        // Only the yaw-orbit update uses this, and it rotates the vector in place, so any yaw
        // applied there carries over to later calls.
        offset = new Vector3(5, 5, 10);
        numScriptedCameras = 0;
    }
    public Camera()
    {
        Position = new Vector3(-5, 100, 50);
        offset = new Vector3(5, 5, 10);
        Angles = Vector3.Zero;
        Up = Vector3.Up;
        numScriptedCameras = 0;
        scriptedCameras = null;
    }
    public void loadCameras(String scriptPath, Model cModel)
    {
        // The model is stored before the file is opened, so it is kept even if reading or parsing
        // the file then throws.
        cameraModel = cModel;

        using StreamReader Reader = File.OpenText(scriptPath);
        //however many cameras there are
        // The file format is a count line, then for each camera one ID line followed by X, Y and Z
        // lines. A non-numeric line throws FormatException.
        numScriptedCameras = int.Parse(Reader.ReadLine());

        // A new array replaces any cameras loaded earlier. A count of 0 gives an empty array, and
        // a negative count throws.
        scriptedCameras = new preScriptedCamera[numScriptedCameras];

        for (int i = 0; i < numScriptedCameras; i++)
        {
            scriptedCameras[i].CameraID = int.Parse(Reader.ReadLine());

            scriptedCameras[i].Position.X = float.Parse(Reader.ReadLine());
            scriptedCameras[i].Position.Y = float.Parse(Reader.ReadLine());
            scriptedCameras[i].Position.Z = float.Parse(Reader.ReadLine());

            scriptedCameras[i].Type = true;
        }
    }

    #endregion
    #region Update Function

    /// <summary>
    /// Move and turn the camera according to input
    /// </summary>
    /// <param name="MVec"></param>
    /// <param name="cameraAngles"></param>
    public Matrix update(Vector3 MVec, Vector2 cameraAngles)
    {
        // X is pitch (negated) and is applied before Y, which is yaw. MVec is in camera space, so
        // its Z component moves the camera along the current look direction.
        Matrix RotationMatrix =
            Matrix.CreateRotationX(-cameraAngles.X) *
            Matrix.CreateRotationY(cameraAngles.Y);

        // With both angles 0, an MVec of (0,0,1) moves Position one unit along +Z, and LookAt is
        // Position + (0,0,1).
        Position += Vector3.Transform(MVec, RotationMatrix);
        Vector3 LookAt = Position + Vector3.Transform(new Vector3(0.0f, 0.0f, 1.0f), RotationMatrix);
        Vector3 Up = Vector3.Transform(new Vector3(0.0f, 1.0f, 0.0f), RotationMatrix);
        viewMatrix = Matrix.CreateLookAt(Position, LookAt, Up);


        return viewMatrix;
    }

    public Matrix update(Vector3 positionOffset, Vector3 targetOffset)
    {
        //Camera moves with player
        Vector3 playerVector = Player.translate;

        // Both offsets are relative to the player. With the player at (10,0,0), positionOffset
        // (0,5,-10) and targetOffset (0,1,0), the eye is at (10,5,-10) looking at (10,1,0).
        Position = new Vector3(positionOffset.X + playerVector.X, positionOffset.Y + playerVector.Y, positionOffset.Z + playerVector.Z);
        Vector3 target = new Vector3(targetOffset.X + playerVector.X, targetOffset.Y + playerVector.Y, targetOffset.Z + playerVector.Z);
         viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);

        return viewMatrix;
    }

    //not moving with the player camera
    public Matrix updateSideScrollFixed(Vector3 positionOffset, Vector3 targetOffset)
    {
        //Camera moves with player
        Vector3 playerVector = Player.translate;

        // The eye follows the player in Y and Z but keeps a fixed X, and the target follows only
        // in Z. With offsets (-20,3,0) and (0,2,0) and the player at (0,1,8), the eye is (-20,4,8)
        // looking at (0,2,8).
        Position = new Vector3(positionOffset.X, positionOffset.Y + playerVector.Y, positionOffset.Z + playerVector.Z );
        Vector3 target = new Vector3(targetOffset.X, targetOffset.Y, targetOffset.Z + playerVector.Z);
        viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);

        return viewMatrix;
    }

    public Matrix update(float Zoom, Vector3 targetOffset)
    {
        // A unit back and half a unit up in the player's frame; its length is about 1.118, so Zoom
        // 10 puts the eye about 11.2 units from the target.
        Vector3 posOffset = new Vector3(0, 0.5f, -1);
        Vector3 target = targetOffset;

        //get players orientation
        Vector3 pScale, pPos;
        Quaternion pRotation;
        Player.getWorldMatrix().Decompose(out pScale, out pRotation, out pPos);

        //lerp it
        rotation = Quaternion.Slerp(rotation, pRotation, .01f);

        //rotate offsets accordingly
        posOffset = Vector3.Transform(posOffset, rotation);
       


        Position = target + posOffset * Zoom;
        viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);

        return viewMatrix;
    }

    public Matrix update(float yaw, float Zoom, Vector3 targetOffset)
    {
        Vector3 target = targetOffset;
        // The rotation adds up on every call: 0.1 per call turns the offset another 0.1 rad each
        // time, and 0 holds it still. The starting (5,5,10) is 15 units long before Zoom scales
        // it.
        offset = Vector3.Transform(offset, Matrix.CreateRotationY(yaw));

        Position = target + offset * Zoom;
         viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);
        return viewMatrix;
    }

    //======================
    // Cutscene flybys
    // Flybys loaded from file
    //======================
    public Matrix ImportedCameraUpdate()
    {
        // Transforming the origin by a matrix gives that matrix's translation, so the eye and
        // target are the translation parts of the two imported matrices.
        Position = Vector3.Zero;

        Vector3 target = Vector3.Zero;
        Position = Vector3.Transform(Position, Imported_Camera.CameraPositionRef);
        target = Vector3.Transform(target, Imported_Camera.TargetPositionRef);

        viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);

        return viewMatrix;
    }
    //======================
    // Third Person shoulder cam
    //======================
    public Matrix updateShoulderCam()
    {
        // Target is 1 unit above the player, and the eye is 5 units back along the forward vector
        // and 3 units higher. With the player at the origin facing (0,0,1), the eye is (0,4,-5)
        // looking at (0,1,0).
        Vector3 target = Player.translate;
        target.Y += 1;
        Position = target;
        Position = Position - (Player.playerForwardVector * 5.0f);
        Position.Y += 3;

        viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);

        return viewMatrix;
    }
    //======================
    // Scripted camera
    // allow the orientation of camera to be placed
    // at certain positions of the level.
    //======================
    public Matrix updateScriptedCamera(int cameraID)
    {
        //find the placement  
        if (cameraID != -1)
        {
            // Linear search in which the first matching ID wins, so duplicate IDs after the first
            // are never selected.
            for (int i = 0; i < numScriptedCameras; i++)
            {
                if (cameraID == scriptedCameras[i].CameraID)
                {
                    currentScriptedCam = i;
                    break;
                }
            }
        }

        if (scriptedCameras[currentScriptedCam].Type == true)
        {
            Position = scriptedCameras[currentScriptedCam].Position;
            viewMatrix = Matrix.CreateLookAt(scriptedCameras[currentScriptedCam].Position,Player.translate, Vector3.Up);
        }
        else if (scriptedCameras[currentScriptedCam].Type == false)
        {
            Position = new Vector3(scriptedCameras[currentScriptedCam].Position.X,
                scriptedCameras[currentScriptedCam].Position.Y,
                scriptedCameras[currentScriptedCam].Position.Z);
            Vector3 target = new Vector3(0, 0, Player.translate.Z);

            viewMatrix = Matrix.CreateLookAt(Position, target, Vector3.Up);
        }
        //back to normal
        return viewMatrix;
    }
    #endregion


    //=========================
    // Accessor 
    //=========================
    public Vector3 getPosition()
    {
        return Position;
    }
    public void draw(GraphicsDevice dev,Matrix view, Matrix proj)
    {

        for (int i = 0; i < numScriptedCameras; i++)
        {
            // Each marker is scaled by (10,15,20) and then moved to its camera's position, so
            // every scripted camera shows in the scene.
            Matrix World = Matrix.CreateScale(10,15,20) *  Matrix.CreateTranslation(new Vector3(
                scriptedCameras[i].Position.X,
                scriptedCameras[i].Position.Y,
                scriptedCameras[i].Position.Z));
            foreach (ModelMesh mesh in cameraModel.Meshes)
            {
                // Lighting is off and diffuse is white, so markers draw flat. The cast throws
                // InvalidCastException if the model carries any effect other than BasicEffect.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.LightingEnabled = false;
                    effect.View = view;
                    effect.Projection = proj;
                    effect.DiffuseColor = new Vector3(1, 1, 1);
                    effect.World = World;

                    mesh.Draw();
                }
            }
        }
    }
}
}
