/*
 * Loads a mesh model from a file into the graphics device and builds one material and one texture
 * per mesh subset. The path and rotation are fixed when constructed; Sim_DxReset rebuilds the
 * mesh, bounding box, materials and textures from the file each time it runs. Textures come from a
 * Resources\Models\Textures folder beside the running assembly.
 */
using System;
using System.Windows.Forms;
using Sanford.Multimedia.Midi;
using Microsoft.DirectX.Direct3D;
using System.Reflection;
using Microsoft.DirectX;
using System.Drawing.Drawing2D;
using System.Timers;
using System.IO.Ports;
using ICSharpCode.SharpZipLib.Zip;

namespace Roomba_Simulator
{
    class MeshObject: CollideableObject
    {
        private string MeshPath;

        public MeshObject(string MeshPath, float Rotation)
            : base(Rotation)
        {
            this.MeshPath = MeshPath;
        }
        internal override void Sim_DxReset(Microsoft.DirectX.Direct3D.Device GraphicsDevice)
        {
            ExtendedMaterial[] meshMaterialsX;
            // The bounding box is computed right after loading, so it reflects the newly loaded
            // geometry.
            DXMesh = Mesh.FromFile(MeshPath, MeshFlags.DoNotClip, GraphicsDevice, out meshMaterialsX);
            ComputeBoundingBox();
            DXMaterials = new Microsoft.DirectX.Direct3D.Material[meshMaterialsX.Length];
            DXTextures = new Texture[meshMaterialsX.Length];

            for (int i = 0; i < meshMaterialsX.Length; i++)
            {
                DXMaterials[i] = meshMaterialsX[i].Material3D;
                // Ambient is set equal to diffuse, so ambient light shows each subset in its
                // diffuse colour.
                DXMaterials[i].Ambient = DXMaterials[i].Diffuse;
                if (meshMaterialsX[i].TextureFilename != null)
                {
                    try
                    {
                        string OpenPath = Assembly.GetExecutingAssembly().Location;
                        // Cuts after the last backslash, e.g. C:\Sim\Sim.exe becomes
                        // C:\Sim\Resources\Models\Textures\.
                        OpenPath = OpenPath.Substring(0, OpenPath.LastIndexOf('\\')) + "\\Resources\\Models\\Textures\\"; //Remove filename, open textures folder.
                        DXTextures[i] = TextureLoader.FromFile(GraphicsDevice, OpenPath + meshMaterialsX[i].TextureFilename, 0, 0, 0, 0,
                                                                Format.A8R8G8B8, Pool.Default, Filter.Linear, Filter.Linear, 0);
                    }
                    catch (DirectXException ex)
                    {
                        // A failed texture shows this message and leaves its slot null, so loading
                        // continues untextured.
                        MessageBox.Show(String.Format("Error loading texture {0}\nMessage:\n{1}", meshMaterialsX[i].TextureFilename, ex.Message),
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                }
                else
                {
                    DXTextures[i] = null;
                }
            }
        }
    }
}
