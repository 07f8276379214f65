/*
 * Handles a collectible that spins in place, is drawn through a shared shader effect from
 * Asset_Handler, is culled against the camera frustum and gives the player a reward on contact.
 * The device, content manager, view, projection, frustum and effect are static and shared by every
 * pickup. Call staticInit before constructing, because the constructor passes the device to the
 * bounding box. Call the static update with the frame's view matrix before DrawModel. DrawModel
 * moves the bounding box and records whether the pickup is in view, and collisionDetection and
 * drawParticles both read that record, so each depends on DrawModel having run that frame.
 */
using System;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
    public class Pickups
    {
    public int ModelID;
    private int WorldID;
    /// <summary>
    /// Static and also assigned to every mesh part of the shared model, so all pickups render
    /// through one effect whose parameters are reset on each draw.
    /// </summary>
    private static Effect reliefEff;
    private Vector3 Position;
    private Vector3 RootRotationValues;
    private static Matrix projection;
    private static Matrix view;
    private static BoundingFrustum BF;
    private SM_CustomBoundingBox BoundBox;
    private int[] meshParentBoneIndex;
    /// <summary>
    /// Starts as Disjoint, the enum's default, so until the first DrawModel the pickup cannot be
    /// collected and its particles are not drawn.
    /// </summary>
    private ContainmentType viewFrustumContainFlag;
    /// <summary>
    /// Index into Asset_Handler.PUPackets, which holds the reward type, amount and texture refs.
    /// The next field indexes Asset_Handler.PUModels.
    /// </summary>
    private int AHModelPacketNumber;
    private int AHModelModelArrayRef;
    /// <summary>
    /// -1 means no point light. The toon pass then turns lighting off.
    /// </summary>
    private int lightID;
    private cParticle particleSystem;
    private int IdleParticleAHIndex;
    

    //statics
    private static GraphicsDevice dev;
    private static ContentManager cont;

    //Nonessential variables
    private static bool lightToggle = true;
    private static int lightToggleCounter = 0;
    public bool lightEnabled = true;
    private bool doOnce = true;
        
    public Pickups() { }
    /// <summary>
    /// Must run before any constructor, because the constructor needs dev for the bounding box.
    /// </summary>
    public static void staticInit(GraphicsDevice indev, ContentManager incont)
    {
        dev = indev;
        cont = incont;

        BF = new BoundingFrustum(view * projection);
    }
    ////---------------------------------------------
    //// The Magic Constructor
    ////---------------------------------------------
    public Pickups(Matrix proj, int iModelID, int iWorldID, Vector3 Pos, Vector3 InitRot, int inLightID)
    {
        // Projection is static, so each new pickup overwrites it for all pickups.
        projection = proj;
        reliefEff = Asset_Handler.cartoonEffect;

        //asset handler

        for (int i = 0;i < Asset_Handler.NumPUPackets;i++)
        {
            // If no packet matches, ModelID, WorldID and both indices keep their default 0, so
            // packet 0 and model 0 are used.
            if(Asset_Handler.PUPackets[i].ModelID == iModelID)
            {
                ModelID = iModelID;
                WorldID = iWorldID;
                AHModelPacketNumber = i;
                AHModelModelArrayRef = Asset_Handler.PUPackets[i].ModelArrayRef;
                int numBones = Asset_Handler.PUModels[AHModelModelArrayRef].Bones.Count;
                break;
            }
        }

        lightID = inLightID;

        Position = Pos;
        RootRotationValues = InitRot;

       
        //create bounding box

        int numMeshes = Asset_Handler.PUModels[AHModelModelArrayRef].Meshes.Count;
        BoundingBox[] meshBB = new BoundingBox[numMeshes];
        meshParentBoneIndex = new int[numMeshes];

        for (int i = 0; i < numMeshes; i++)
        {
           
            // Each mesh's model-space box is stored with its parent bone index so that
            // BoundBox.Update can move each box with its bone later.
            ModelMesh mesh = Asset_Handler.PUModels[AHModelModelArrayRef].Meshes[i];
            //store bounding box info
            meshBB[i] = GetmeshBB(mesh);
            //store reference to owning bone
            meshParentBoneIndex[i] = Asset_Handler.PUModels[AHModelModelArrayRef].Meshes[i].ParentBone.Index;

            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                 // This changes the effect on the model held in Asset_Handler, so it affects every
                 // pickup that uses the same model.
                 part.Effect = reliefEff;
            }
        }
  
        BoundBox = new SM_CustomBoundingBox(dev, meshBB);
        IdleParticleAHIndex = 0;
        loadParticles(dev);
       
        particleSystem = new cParticle(IdleParticleAHIndex);
       

    }
    /// <summary>
    /// The last setting named "IdleParticle" wins. With no match the index stays 0.
    /// </summary>
    private void loadParticles(GraphicsDevice dev)
    {
        for (int i = 0; i < Asset_Handler.numParticles; i++)
        {
            if (Asset_Handler.ParticleSettings[i].Name == "IdleParticle")
            {
                IdleParticleAHIndex = i;
            }
        }
    }
    //-------------------------------------
    // Create bounding volumes
    //-------------------------------------
    private static BoundingBox GetmeshBB(ModelMesh mesh)
    {
        // Max starts at the smallest float and min at the largest, so the first vertex sets both.
        // For x values -1 and 3, min.X ends at -1 and max.X at 3. A mesh with no vertices gives an
        // inverted box.
        Vector3 meshMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 meshMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        foreach (ModelMeshPart part in mesh.MeshParts)
        {
            //check for max vertex position in model space
            int stride = part.VertexStride;
            int vertexCount = part.NumVertices;
            VertexDeclaration declaration = part.VertexDeclaration;

            // Reads stride times NumVertices bytes from the part's own place in the mesh buffer.
            // This assumes position is the first 12 bytes of each vertex, as three floats.
            byte[] vertexData = new byte[stride * vertexCount];
            mesh.VertexBuffer.GetData(part.StreamOffset + part.BaseVertex * stride, vertexData, 0, vertexData.Length, 1);

            // Stepping by stride puts i at the start of each vertex, where the position floats are
            // read.
            for (int i = 0; i < vertexData.Length; i += stride)
            {
                float x = BitConverter.ToSingle(vertexData, i);
                float y = BitConverter.ToSingle(vertexData, i + 4);
                float z = BitConverter.ToSingle(vertexData, i + 8);
                if (x < meshMin.X)
                    meshMin.X = x;
                if (x > meshMax.X)
                    meshMax.X = x;
                if (y < meshMin.Y)
                    meshMin.Y = y;
                if (y > meshMax.Y)
                    meshMax.Y = y;
                if (z < meshMin.Z)
                    meshMin.Z = z;
                if (z > meshMax.Z)
                    meshMax.Z = z;
            }
        }

        //create the bounding box
        return new BoundingBox(meshMin, meshMax);

    }
    public bool collisionDetection(CustomBoundingBox otherBox)
    {
        // Only a pickup that was not outside the frustum at its last DrawModel can be collected.
        if (viewFrustumContainFlag != ContainmentType.Disjoint)
        {
            if (BoundBox.globalBB.Intersects(otherBox.globalBB) || BoundBox.globalBB.Intersects(otherBox.globalBB))
            {
                // weaponType 0 gives health, 1 trap ammo, 2 and 3 weapon ammo with the flag true
                // and false, 4 score. Any other type is still consumed and still returns true.
                if (Asset_Handler.PUPackets[AHModelPacketNumber].weaponType == 0)
                {
                    Player.setHealth(Asset_Handler.PUPackets[AHModelPacketNumber].number2AddValue);
                }
                else if (Asset_Handler.PUPackets[AHModelPacketNumber].weaponType == 1)
                {
                    Player.setTrapAmmo((Asset_Handler.PUPackets[AHModelPacketNumber].number2AddValue),
                       Asset_Handler.PUPackets[AHModelPacketNumber].weaponAHIndex);
                }
                else if (Asset_Handler.PUPackets[AHModelPacketNumber].weaponType == 2)
                {
                    Player.setWeaponAmmo(Asset_Handler.PUPackets[AHModelPacketNumber].number2AddValue,
                        Asset_Handler.PUPackets[AHModelPacketNumber].weaponAHIndex,true);
                }
                else if (Asset_Handler.PUPackets[AHModelPacketNumber].weaponType == 3)
                {
                    Player.setWeaponAmmo(Asset_Handler.PUPackets[AHModelPacketNumber].number2AddValue,
                        Asset_Handler.PUPackets[AHModelPacketNumber].weaponAHIndex,false);
                }
                else if (Asset_Handler.PUPackets[AHModelPacketNumber].weaponType == 4)
                {
                    Player.setScore(Asset_Handler.PUPackets[AHModelPacketNumber].number2AddValue);
                }
                // True tells the caller the boxes overlapped and the reward was applied.
                return true;
            }
            else
                return false;
        }
        return false;
    }

    //---------------------------------------
    // Copy Constructors 
    //---------------------------------------
    public void copyObject(Pickups toCopy)
    {
        // The bone index array is shared with the source, while the bounding box and particle
        // system are new objects, so moving or emitting from the copy leaves the source alone.
        ModelID = toCopy.ModelID;
        WorldID = toCopy.WorldID;

        Position = toCopy.Position;
        RootRotationValues = toCopy.RootRotationValues;

        viewFrustumContainFlag = toCopy.viewFrustumContainFlag;
        AHModelPacketNumber = toCopy.AHModelPacketNumber;
        AHModelModelArrayRef = toCopy.AHModelModelArrayRef;
        meshParentBoneIndex = toCopy.meshParentBoneIndex;

        BoundBox = new SM_CustomBoundingBox();
        BoundBox.copyObject(toCopy.BoundBox);

        lightEnabled = toCopy.lightEnabled;
        lightID = toCopy.lightID;
        doOnce = toCopy.doOnce;

        IdleParticleAHIndex = toCopy.IdleParticleAHIndex;

        particleSystem = new cParticle(IdleParticleAHIndex);
        
    }

    //----------------------------------
    //  Update
    //---------------------------------
    public static void update(Matrix viewInput)
    {
        // Rebuilding the frustum here is what keeps DrawModel's culling in step with the current
        // camera.
        view = viewInput;
        BF = new BoundingFrustum(view * projection);
    }
    public Vector3 getPosition()
    {
        return Position;
    }

    //----------------------------------
    //  Draw Model
    //----------------------------------
    public bool DrawModel(GameTime gameTime, string EffectName, Vector3 CamPos)
    {
        Matrix World;
        Matrix[] absBT = new Matrix[Asset_Handler.PUModels[AHModelModelArrayRef].Bones.Count];

        // The spin rate is 1 radian per second: a 1.2 s frame adds 1.2 rad.
        RootRotationValues.Y += (float)gameTime.ElapsedGameTime.TotalSeconds;
        Matrix RootRotationMatrix = Matrix.CreateRotationX(RootRotationValues.X) *
                                 Matrix.CreateRotationY(RootRotationValues.Y) *
                                 Matrix.CreateRotationZ(RootRotationValues.Z);

        World = RootRotationMatrix * Matrix.CreateTranslation(Position);
        // The shared model's root is set to this pickup's world matrix and the bone transforms are
        // copied right away, because the next pickup to draw overwrites the root.
        Asset_Handler.PUModels[AHModelModelArrayRef].Root.Transform = World;

        Asset_Handler.PUModels[AHModelModelArrayRef].CopyAbsoluteBoneTransformsTo(absBT);

        BoundBox.Update(absBT, meshParentBoneIndex, Matrix.Identity );
        // The stored result decides drawing here and also gates collisionDetection and
        // drawParticles until the next DrawModel.
        viewFrustumContainFlag = BF.Contains(BoundBox.globalBB);

        if (viewFrustumContainFlag != ContainmentType.Disjoint)
        {
            //Set Shared Params
            reliefEff.Parameters["view_proj_matrix"].SetValue(view * projection);
            reliefEff.Parameters["EyeLoc"].SetValue(CamPos);

            // Any other name leaves the technique and parameters set by the previous draw.
            if (EffectName == "Toon")
            {
                setToonPassParams();
            }
            else if (EffectName == "NormalDepth")
            {
                setDepthPassParams();
            }
            else if (EffectName == "DirectionalLightSpecular")
            {
                setSingleDirectionalLightParams();
            }
            //-----------------------------------
            for (int i = 0; i < Asset_Handler.PUModels[AHModelModelArrayRef].Meshes.Count; i++)
            {
                ModelMesh mesh = Asset_Handler.PUModels[AHModelModelArrayRef].Meshes[i];
                // Each mesh is placed by its parent bone's absolute transform, which already
                // includes the spin and position.
                reliefEff.Parameters["World"].SetValue(absBT[mesh.ParentBone.Index]);
                mesh.Draw();
            }

            // True means drawn and false means culled, which the caller can use for counting or
            // skipping.
            return true;
        }
        return false;
    }
    public void drawParticles(GameTime gameTime,Vector3 cameraPos)
    {
        // Particles advance every frame even when the pickup is culled, but are drawn only when it
        // is in view, with the camera distance passed to Draw.
        particleSystem.Update((float)gameTime.ElapsedGameTime.TotalSeconds,
            Matrix.CreateTranslation(Position));

        float distanceFromCamera;
        if (viewFrustumContainFlag != ContainmentType.Disjoint)
        {
            distanceFromCamera = Vector3.Distance(cameraPos, Position);
            particleSystem.Draw(distanceFromCamera);

        }
    }

    //Method to Set Toon Effect Parameters
    private void setToonPassParams()
    {
        reliefEff.CurrentTechnique = reliefEff.Techniques["Toon"];
        reliefEff.Parameters["lightEnable"].SetValue(lightEnabled);
        reliefEff.Parameters["view_proj_matrix"].SetValue(view * projection);
        reliefEff.Parameters["amb"].SetValue(Point_Light.getAmbient());

        reliefEff.Parameters["Texture"].SetValue(Asset_Handler.PUTextures[Asset_Handler.PUPackets[AHModelPacketNumber].TextureSetArrayRef_d]);
        int TexSetref_S = Asset_Handler.PUPackets[AHModelPacketNumber].TextureSetArrayRef_s;

        // The glow texture is one global map and is not chosen per pickup.
        reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);

        reliefEff.Parameters["enableTextureScroll"].SetValue(false);


        // A lightID of -1 means no point light, and lighting is turned off.
        if (lightID != -1)
        {
            reliefEff.Parameters["LightPosition"].SetValue(Point_Light.getPosition(lightID));
            reliefEff.Parameters["LightColor"].SetValue(Point_Light.getColor(lightID));
            reliefEff.Parameters["LightAttenuation"].SetValue(Point_Light.getAttenuation(lightID));
        }
        else
        {
            reliefEff.Parameters["lightEnable"].SetValue(false);
        }

    }

    //Method to Set Depth Effect Parameters
    private void setDepthPassParams()
    {
        // Only the technique changes. The depth pass uses the shared matrices and eye set in
        // DrawModel.
        reliefEff.CurrentTechnique = reliefEff.Techniques["NormalDepth"];
    }

    private void setSingleDirectionalLightParams()
    {

      
        reliefEff.CurrentTechnique = reliefEff.Techniques["DirectionalLightSpecular"];

        // Lighting is always on in this technique, whatever lightEnabled or lightID hold. It uses
        // the global directional light, with its colour widened to a Vector4 with alpha 1.
        reliefEff.Parameters["lightEnable"].SetValue(true);

        reliefEff.Parameters["amb"].SetValue(Point_Light.getAmbient());

        reliefEff.Parameters["enableTextureScroll"].SetValue(false);

      
        reliefEff.Parameters["lightDir1"].SetValue(Graphics_Settings.LightDir);
        reliefEff.Parameters["lightColor1"].SetValue(new Vector4(Graphics_Settings.LightColor, 1));

              
        reliefEff.Parameters["Texture"].SetValue(Asset_Handler.PUTextures[Asset_Handler.PUPackets[AHModelPacketNumber].TextureSetArrayRef_d]);
        reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);


    }
        
    }
}
