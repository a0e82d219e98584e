/*
 * Owns the Direct3D device for the simulator window: it creates the device, restores render state
 * after each reset, draws the scene objects each frame and finds the nearest object hit by a ray.
 * InitializeGraphics runs first; it sets up the Camera, picks the back buffer, depth and
 * multisample formats, creates the device and hooks its lost and reset events. The reset handler
 * reapplies transforms, blending, lights and sampler states, then raises DxReset so objects can
 * rebuild device resources, while DxLost lets them release theirs. Heartbeat renders only while
 * the device is usable.
 */
namespace Roomba_Simulator
{
    using MDX = Microsoft.DirectX;
    using MDX3D = Microsoft.DirectX.Direct3D;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;

    static class Graphics
    {
        public struct IntersectionInfo
        {
            public MDX3D.IntersectInformation Intersection;
            public MDX3D.Texture DXTexture;
            public MDX3D.Material DXMaterial;
            public IntersectionInfo(MDX3D.IntersectInformation Info, MDX3D.Texture Tex, MDX3D.Material Mat)
            {
                this.Intersection = Info;
                this.DXTexture = Tex;
                this.DXMaterial = Mat;
            }
        }
        public delegate void DxDirect3dDelegate(MDX3D.Device DXDevice);

        /// <summary>
        /// Raised after the shared render state is set, so subscribers can recreate their meshes,
        /// materials and textures, as Cylinder3D does.
        /// </summary>
        public static event DxDirect3dDelegate DxReset;

        public static event DxDirect3dDelegate DxLost;

        internal static MDX3D.Device GraphicsDevice;
        private static MDX3D.PresentParameters DXPresentParameters;
        private static Color ClearColor = Color.FromArgb(200, 220, 230);
        private static MDX.Matrix WorldMatrix = MDX.Matrix.Identity;
        /// <summary>
        /// One graphics unit is 30.48 cm or 12 in, so 61 cm is about 2 units.
        /// </summary>
        public const float GU_PER_CM = (1.0f / 30.48f), GU_PER_IN = (1.0f / 12.0f), EPSILON = 0.001f;
        internal static List<RenderableObject> SceneObjects;

        public static void InitializeGraphics(IntPtr WindowHandle, int Width, int Height)
        {
            // The camera is set up before the device so its matrices exist when the reset handler
            // copies them onto the device.
            Camera.InitializeCamera((float)Width / Height);
            Camera.SetCameraMode((Camera.CameraMode)Roomba_Simulator.Properties.Settings.Default.StartupViewMode);

            int Adapter = MDX3D.Manager.Adapters.Default.Adapter;

            BuildPresentationParameters(Width, Height);

            //Creates the graphics device. This is the only method that I know of to initialize this device...
            MDX3D.Caps DevCaps = MDX3D.Manager.GetDeviceCaps(Adapter, MDX3D.DeviceType.Hardware);
            MDX3D.CreateFlags BehaviorFlags;
            // Vertex transform and lighting run on the card when its capabilities allow, otherwise
            // on the CPU.
            if (DevCaps.DeviceCaps.SupportsHardwareTransformAndLight) BehaviorFlags = MDX3D.CreateFlags.HardwareVertexProcessing;
            else BehaviorFlags = MDX3D.CreateFlags.SoftwareVertexProcessing;

            GraphicsDevice = new MDX3D.Device(Adapter, MDX3D.DeviceType.Hardware, WindowHandle, BehaviorFlags,
                new MDX3D.PresentParameters[] { DXPresentParameters });

            if (GraphicsDevice == null) throw new Exception("Could not initialize graphics device.");
            GraphicsDevice.DeviceLost += new EventHandler(GraphicsDevice_DeviceLost);
            GraphicsDevice.DeviceReset += new EventHandler(GraphicsDevice_DeviceReset);
            SceneObjects = new List<RenderableObject>(5);
        }

        /// <summary>
        /// Each format list is tried in order and the first one the default adapter supports is
        /// kept, so a card without 32-bit color falls back to 16-bit. The depth format is checked
        /// against the chosen back buffer format, so the back buffer has to be picked first.
        /// </summary>
        private static void BuildPresentationParameters(int Width, int Height)
        {
            int Adapter = MDX3D.Manager.Adapters.Default.Adapter;

            DXPresentParameters = new MDX3D.PresentParameters();
            DXPresentParameters.Windowed = true;
            DXPresentParameters.BackBufferWidth = Width;
            DXPresentParameters.BackBufferHeight = Height;
            // Direct3D requires Discard when multisampling is on; interval One waits for vertical
            // retrace, capping frames at the display refresh rate.
            DXPresentParameters.SwapEffect = MDX3D.SwapEffect.Discard;
            DXPresentParameters.PresentationInterval = MDX3D.PresentInterval.One;
            DXPresentParameters.EnableAutoDepthStencil = true;
            MDX3D.Format[] DesiredFormats = {   MDX3D.Format.A8R8G8B8,
                                                MDX3D.Format.X8R8G8B8,
                                                MDX3D.Format.R5G6B5,
                                                MDX3D.Format.X1R5G5B5
                                            };
            //Back buffer pixel format
            foreach (MDX3D.Format DesiredFormat in DesiredFormats)
            {
                if (MDX3D.Manager.CheckDeviceType(Adapter, MDX3D.DeviceType.Hardware, DesiredFormat, DesiredFormat, true))
                {
                    DXPresentParameters.BackBufferFormat = DesiredFormat;
                    break;
                }
            }
            //Depth buffer
            MDX3D.DepthFormat[] DFormats = {   MDX3D.DepthFormat.D32,
                                                MDX3D.DepthFormat.D24S8,
                                                MDX3D.DepthFormat.D24X4S4,
                                                MDX3D.DepthFormat.D24X8,
                                                MDX3D.DepthFormat.D16
                                            };
            foreach (MDX3D.DepthFormat DFormat in DFormats)
            {
                if (MDX3D.Manager.CheckDeviceFormat(Adapter, MDX3D.DeviceType.Hardware,
                    DXPresentParameters.BackBufferFormat, MDX3D.Usage.DepthStencil, MDX3D.ResourceType.Surface, DFormat))
                {
                    DXPresentParameters.AutoDepthStencilFormat = DFormat;
                    break;
                }
            }
            //Multisampling
            if (MDX3D.Manager.CheckDeviceMultiSampleType(Adapter, MDX3D.DeviceType.Hardware,
                DXPresentParameters.BackBufferFormat,
                true, MDX3D.MultiSampleType.FourSamples))
            {
                // Four-sample antialiasing is used only when the chosen back buffer format
                // supports it.
                DXPresentParameters.MultiSample = MDX3D.MultiSampleType.FourSamples;
            }
        }

        internal static void ForceReset()
        {
            GraphicsDevice.Reset(new MDX3D.PresentParameters[] { DXPresentParameters });
        }

        public static void GraphicsDevice_DeviceLost(object sender, EventArgs e)
        {
            if (DxLost != null)
                DxLost(GraphicsDevice);
        }
        /// <summary>
        /// A reset loses device state, so transforms, render states, lights and texture stages are
        /// set again before subscribers rebuild their resources.
        /// </summary>
        public static void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            GraphicsDevice.Transform.View = Camera.CameraMatrix;
            GraphicsDevice.Transform.World = WorldMatrix;
            GraphicsDevice.Transform.Projection = Camera.ProjectionMatrix;

            // Triangles wound counter-clockwise on screen are culled, so front faces need
            // clockwise winding.
            GraphicsDevice.RenderState.CullMode = MDX3D.Cull.CounterClockwise;

            //Enable clipping
            GraphicsDevice.RenderState.Clipping = true;

            //Enable Alpha Blending
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Result = source × source alpha + destination × (1 − source alpha); alpha 0.25 keeps
            // 75% of what was already drawn.
            GraphicsDevice.RenderState.SourceBlend = MDX3D.Blend.SourceAlpha;
            GraphicsDevice.RenderState.DestinationBlend = MDX3D.Blend.InvSourceAlpha;

            InitializeLights();

            GraphicsDevice.SamplerState[0].MipFilter = MDX3D.TextureFilter.Linear;
            GraphicsDevice.SamplerState[0].MagFilter = MDX3D.TextureFilter.Linear;
            GraphicsDevice.SamplerState[0].MinFilter = MDX3D.TextureFilter.Linear;

            GraphicsDevice.TextureState[0].ColorArgument1 = MDX3D.TextureArgument.TextureColor;
            // Stage 0 color is texture color times lit diffuse color; alpha is texture alpha plus
            // diffuse alpha.
            GraphicsDevice.TextureState[0].ColorOperation = MDX3D.TextureOperation.Modulate;
            GraphicsDevice.TextureState[0].ColorArgument2 = MDX3D.TextureArgument.Diffuse;
            GraphicsDevice.TextureState[0].AlphaArgument1 = MDX3D.TextureArgument.TextureColor;
            GraphicsDevice.TextureState[0].AlphaOperation = MDX3D.TextureOperation.Add;
            GraphicsDevice.TextureState[0].AlphaArgument2 = MDX3D.TextureArgument.Diffuse;

            GraphicsDevice.SetTexture(0, null);

            if (DxReset != null)
                DxReset(GraphicsDevice);
        }

        /// <summary>
        /// A new buffer size takes effect only through a device reset.
        /// </summary>
        public static void Resize(int Width, int Height)
        {
            BuildPresentationParameters(Width, Height);
            GraphicsDevice.Reset(new MDX3D.PresentParameters[] { DXPresentParameters });
        }

        private static void InitializeLights()
        {
            //Enable Lighting
            GraphicsDevice.RenderState.Lighting = true;
            GraphicsDevice.RenderState.Ambient = System.Drawing.Color.DarkGray;

            //Set up a directional light source
            GraphicsDevice.Lights[0].Enabled = true;
            GraphicsDevice.Lights[0].Type = MDX3D.LightType.Directional;
            GraphicsDevice.Lights[0].Diffuse = Color.FromArgb(100, 100, 100);
            GraphicsDevice.Lights[0].Specular = System.Drawing.Color.White;
            GraphicsDevice.Lights[0].Direction = new MDX.Vector3(1.0f, -2.0f, 1.0f);
            GraphicsDevice.Lights[0].Update();

            //Set up a specular light source
            //Adds realistic quality to metal robots
            //Disabled for now. Causes some flickering in some robot models and decreases graphics performance.  
            GraphicsDevice.Lights[1].Enabled = false;
            GraphicsDevice.Lights[1].Type = MDX3D.LightType.Point;
            GraphicsDevice.Lights[1].Diffuse = Color.FromArgb(250, 250, 230);
            GraphicsDevice.Lights[1].Specular = System.Drawing.Color.White;
            GraphicsDevice.Lights[1].Position = new MDX.Vector3(2.0f, 3.0f, 2.0f);
            GraphicsDevice.Lights[1].Range = 10.0f;
            // Point light falloff is 1 / (A0 + A1·d + A2·d²): at distance 2 that is 1 / 1.4, about
            // 0.71; the light is configured but stays disabled.
            GraphicsDevice.Lights[1].Attenuation0 = 1.0f;
            GraphicsDevice.Lights[1].Attenuation1 = 0.1f;
            GraphicsDevice.Lights[1].Attenuation2 = 0.05f;
            GraphicsDevice.Lights[1].Update();
        }

        /// <summary>
        /// Camera only recomputes its static matrices, so they are copied onto the device after
        /// every simulation step.
        /// </summary>
        internal static void UpdateCamera(MDX.Vector2 RobotPosition, MDX.Vector2 RobotDirection)
        {
            Camera.UpdateCamera(RobotPosition, RobotDirection);
            GraphicsDevice.Transform.View = Camera.CameraMatrix;
            GraphicsDevice.Transform.Projection = Camera.ProjectionMatrix;
        }

        /// <summary>
        /// If the device is lost mid-frame, the exception is caught and the level is queried again
        /// so ErrorCode reflects the new state.
        /// </summary>
        internal static void Heartbeat()
        {
            if (GraphicsDevice != null)
            {
                int ErrorCode;
                if (GraphicsDevice.CheckCooperativeLevel(out ErrorCode))
                {
                    try { Render(); }
                    catch (MDX3D.DeviceLostException)
                    {
                        GraphicsDevice.CheckCooperativeLevel(out ErrorCode);
                    }
                    catch (MDX3D.DeviceNotResetException)
                    {
                        GraphicsDevice.CheckCooperativeLevel(out ErrorCode);
                    }
                }

                // For one code the loop pauses half a second; for the other the device is reset
                // with the stored parameters.
                if (ErrorCode == -2005530520) { Thread.Sleep(500); }
                else if (ErrorCode == -2005530519)
                {
                    GraphicsDevice.Reset(
                        new MDX3D.PresentParameters[] { DXPresentParameters });
                }
            }
        }

        private static void Render()
        {
            // Depth is cleared to the far value 1.0 so any drawn geometry passes the depth test.
            GraphicsDevice.Clear(MDX3D.ClearFlags.Target | MDX3D.ClearFlags.ZBuffer, ClearColor, 1.0f, 0);
            GraphicsDevice.BeginScene();

            foreach (RenderableObject Obj in SceneObjects)
            {
                GraphicsDevice.Transform.World = Obj.DXMatrix;
                // Subset i uses material i and texture i, so an object's texture array must be at
                // least as long as its material array; a null entry draws that subset untextured.
                for (int i = 0; i < Obj.DXMaterials.Length; i++)
                {
                    GraphicsDevice.Material = Obj.DXMaterials[i];
                    if (Obj.DXTextures[i] != null)
                        GraphicsDevice.SetTexture(0, Obj.DXTextures[i]);
                    else GraphicsDevice.SetTexture(0, null);
                    Obj.DXMesh.DrawSubset(i);
                }
            }

            if (Roomba_Simulator.Properties.Settings.Default.ShowBoundingBoxes)
            {
                GraphicsDevice.Material = BoundingBox.DXMaterial;
                GraphicsDevice.SetTexture(0, null);
                // Every box shares one material; each box mesh has one subset placed by its own
                // world matrix.
                foreach (CollideableObject Obj in Environment.Obstacles)
                {
                    GraphicsDevice.Transform.World = Obj.BoundBox.DXMatrix;
                    Obj.BoundBox.DXMesh.DrawSubset(0);
                }
            }

            if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
            {
                if (Environment.LineLists != null)
                {
                    // Line vertices carry their own color and world positions, so lighting is off
                    // and the world transform is identity; lighting comes back on for the next
                    // frame's meshes. Each vertex pair is one segment: 8 vertices draw 4 lines.
                    GraphicsDevice.RenderState.Lighting = false;
                    GraphicsDevice.VertexFormat = MDX3D.VertexFormats.Diffuse | MDX3D.VertexFormats.Position;
                    GraphicsDevice.Transform.World = MDX.Matrix.Identity;
                    foreach (MDX3D.CustomVertex.PositionColored[] Lines in Environment.LineLists)
                    {
                        GraphicsDevice.DrawUserPrimitives(MDX3D.PrimitiveType.LineList, Lines.Length / 2, Lines);
                    }
                    GraphicsDevice.RenderState.Lighting = true;
                }
            }

            GraphicsDevice.EndScene();
            GraphicsDevice.Present();
        }

        public static void Close()
        {
            // Subscribers release their device resources before the device is disposed; this runs
            // even when the device is already null.
            GraphicsDevice_DeviceLost(GraphicsDevice, null);
            if (GraphicsDevice != null)
            {
                GraphicsDevice.Dispose();
                GraphicsDevice = null;
            }
        }

        /// <summary>
        /// Casts the ray through every scene object and keeps the smallest hit distance, with ties
        /// keeping the earlier object; at least one scene object is required.
        /// </summary>
        internal static IntersectionInfo IntersectRayWithScene(MDX.Vector3 Start, MDX.Vector3 Direction)
        {
            IntersectionInfo Intersect = SceneObjects[0].IntersectRay(Start, Direction);
            for (int i = 1; i < SceneObjects.Count; i++)
            {
                IntersectionInfo TmpIntersect = SceneObjects[i].IntersectRay(Start, Direction);
                if (TmpIntersect.Intersection.Dist < Intersect.Intersection.Dist)
                {
                    Intersect = TmpIntersect;
                }
            }
            return Intersect;
        }
    }
}
