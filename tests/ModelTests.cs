/*
 * Loads Data/Model.xml in two ways: through the content pipeline into a SkinModel that needs a
 * graphics device, and straight from the file as a Document. The tests check bone parents and bind
 * pose, clip sampling, the split of faces into one part per material, tangent frames, and a
 * save-and-reload round trip, against values worked out from the file.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using RALRORIO;
using RALRORIO.XModel;
using Xunit;

namespace Dragoon.Tests
{
    // 004: the XML model in Data/Model.xml, loaded as the game loads its fighters.
    public class ModelTests
    {
        static SkinModel LoadModel()
        {
            // The device is created through the explicit interface call, so GraphicsDevice exists
            // without running the game.
            var game = new Game();
            var graphics = new GraphicsDeviceManager(game);
            ((IGraphicsDeviceManager)graphics).CreateDevice();
            game.Content.RootDirectory = "Content";
            // The path is relative to the Content root, so "../Data/Model" names Data/Model beside
            // it.
            XModelDocument document = game.Content.Load<XModelDocument>("../Data/Model");
            return document.ToModel(game.GraphicsDevice, "../Data", game.Content, true);
        }

        static Document LoadDocument()
        {
            // Reads the XML directly from the test output folder, with no content pipeline or
            // device.
            return new Document(Path.Combine(AppContext.BaseDirectory, "Data", "Model.xml"));
        }

        [Fact]
        public void BonesLinkTheirParentsAndAddUpTheBindPose()
        {
            SkinModel model = LoadModel();
            Bone root = model.Bones["Root"];
            Bone arm = model.Bones["Arm"];
            Assert.Null(root.ParentBone);
            Assert.Same(root, arm.ParentBone);
            // Root sits at (1, 0, 0) and Arm adds its own (0, 2, 0), giving (1, 2, 0).
            Near.Equal(new Vector3(1, 2, 0), arm.WorldBind.Translation);
        }

        [Fact]
        public void NamedClipGivesTheKeyedBoneTransformBetweenTwoKeys()
        {
            SkinModel model = LoadModel();
            var animator = new Animator();
            animator.Model = model;
            // Time 5 is halfway between the keys at frames 0 and 10.
            animator.Players.Add(new AnimationPlayer { Animation = model.Animations["Raise"], Time = 5 });
            animator.Update(Matrix.Identity);

            // Keys at frames 0 and 10 turn Arm from rest to 90 degrees about Z; Root (1 0 0) is not keyed.
            Matrix expected = Matrix.CreateRotationZ((float)Math.PI / 4) * Matrix.CreateTranslation(1, 2, 0);
            Near.Equal(expected, model.Bones.WorldTransforms[model.Bones["Arm"].Index]);
        }

        [Fact]
        public void FacesAreSplitIntoOneTriangulatedPartPerMaterial()
        {
            SkinModel model = LoadModel();
            Mesh mesh = model.Meshes[0];

            // The quad 0 1 2 3 becomes triangles 0 1 2 and 0 2 3. The Cloth triangle keeps 4 5 6,
            // counted from the start of the mesh, not from its VertexStart of 4.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 }, mesh.Indices);
            Assert.Equal(new[] { "Skin", "Cloth" }, mesh.Parts.ConvertAll(part => part.Name));
            Assert.Equal(new[] { 0, 4, 0, 6 }, new[] { mesh.Parts[0].VertexStart, mesh.Parts[1].VertexStart, mesh.Parts[0].IndexStart, mesh.Parts[1].IndexStart });
            // Effects follow the order of the materials, so part 1, Cloth, uses effect 1.
            Assert.Same(model.Effects[1], mesh.Parts[1].Effect);
            Near.Equal(new Vector3(1, 1, 1), model.Effects[0].DiffuseColor);
            Near.Equal(new Vector3(0.5f, 0.5f, 0.5f), model.Effects[1].DiffuseColor);
        }

        [Fact]
        public void TangentFrameOfAQuadFollowsItsTextureAxes()
        {
            // U grows along +X and V along -Y: the tangent points where U grows, the binormal against V.
            foreach (FaceVertex corner in LoadDocument().Meshes[0].Faces[0].Vertices)
            {
                Near.Equal(Vector3.UnitX, corner.Tangent);
                Near.Equal(Vector3.UnitY, corner.Binormal);
            }
        }

        [Fact]
        public void SavedModelLoadsBackWithItsMaterialsFaceMaterialsAndTrackBones()
        {
            Document document = LoadDocument();
            Material skin = document.Materials[0];
            skin.Normal = "SkinNormal";
            document.Materials[0] = skin;
            // A random name in the temp folder; the file is deleted as soon as it has been read
            // back.
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            document.Save(fileName);
            Document saved = new Document(fileName);
            File.Delete(fileName);

            Assert.Equal("SkinNormal", saved.Materials[0].Normal);
            Near.Equal(new Vector3(0.5f, 0.5f, 0.5f), saved.Materials[1].DiffuseColor);
            // Face 1 must keep material index 1, and the Raise track must keep its bone name.
            Assert.Equal(1, saved.Meshes[0].Faces[1].Material);
            Assert.Equal("Arm", saved.Animations["Raise"].AnimationKeys[0].Bone);
        }

        [Fact]
        public void ModelWithoutBonesDraws()
        {
            SkinModel model = LoadModel();
            // With Bones null, both Draw overloads must finish without throwing; no assert is
            // needed.
            model.Bones = null;
            model.Draw();
            model.Draw(model.Effects[0]);
        }

        [Fact]
        public void OneKeyTrackHoldsItsPoseOverTheClipDuration()
        {
            Animation hold = LoadDocument().Animations["Hold"];
            // The single key is read at time 0; (0, 0.6, 0, 0.8) has unit length, since 0.36 +
            // 0.64 = 1.
            Near.Equal(new Quaternion(0, 0.6f, 0, 0.8f), hold.AnimationKeys[0][0].Rotation);
        }
    }
}
