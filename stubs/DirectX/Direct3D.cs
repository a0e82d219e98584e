// A stand-in for Managed DirectX (Microsoft.DirectX / Microsoft.DirectX.Direct3D), which is not available
// here and is a renderer: real math and geometry, nothing drawn.
// This file: the device, which keeps what is set on it and draws nothing, the adapter manager, which finds
// one adapter able to do everything, and the enums and small types they use (values as in Direct3D 9).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// The kind of device: the hardware one.
    /// </summary>
    public enum DeviceType
    {
        Hardware = 1
    }

    [Flags]
    /// <summary>
    /// How the device processes vertices.
    /// </summary>
    public enum CreateFlags
    {
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40
    }

    /// <summary>
    /// Pixel formats of the back buffer.
    /// </summary>
    public enum Format
    {
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        R5G6B5 = 23,
        X1R5G5B5 = 24
    }

    /// <summary>
    /// Formats of the depth (and stencil) buffer.
    /// </summary>
    public enum DepthFormat
    {
        D32 = 71,
        D24S8 = 75,
        D24X8 = 77,
        D24X4S4 = 79,
        D16 = 80
    }

    /// <summary>
    /// Multisampling (antialiasing) levels.
    /// </summary>
    public enum MultiSampleType
    {
        FourSamples = 4
    }

    /// <summary>
    /// How the back buffer is presented.
    /// </summary>
    public enum SwapEffect
    {
        Discard = 1
    }

    /// <summary>
    /// How often the picture may be presented: once per screen refresh.
    /// </summary>
    public enum PresentInterval
    {
        One = 1
    }

    [Flags]
    /// <summary>
    /// What a resource is used for.
    /// </summary>
    public enum Usage
    {
        DepthStencil = 0x2
    }

    /// <summary>
    /// Kinds of resource.
    /// </summary>
    public enum ResourceType
    {
        Surface = 1
    }

    /// <summary>
    /// Where a resource is kept.
    /// </summary>
    public enum Pool
    {
        Default = 0
    }

    /// <summary>
    /// Which triangles are not drawn (by winding).
    /// </summary>
    public enum Cull
    {
        CounterClockwise = 3
    }

    /// <summary>
    /// Blend factors for alpha blending.
    /// </summary>
    public enum Blend
    {
        SourceAlpha = 5,
        InvSourceAlpha = 6
    }

    /// <summary>
    /// Sampler filters.
    /// </summary>
    public enum TextureFilter
    {
        Linear = 2
    }

    /// <summary>
    /// Inputs of a texture stage.
    /// </summary>
    public enum TextureArgument
    {
        Diffuse = 0,
        TextureColor = 2
    }

    /// <summary>
    /// Operations of a texture stage.
    /// </summary>
    public enum TextureOperation
    {
        Modulate = 4,
        Add = 7
    }

    /// <summary>
    /// Kinds of light.
    /// </summary>
    public enum LightType
    {
        Point = 1,
        Directional = 3
    }

    [Flags]
    /// <summary>
    /// Which buffers Device.Clear clears.
    /// </summary>
    public enum ClearFlags
    {
        Target = 1,
        ZBuffer = 2
    }

    /// <summary>
    /// Kinds of primitive drawn from vertices.
    /// </summary>
    public enum PrimitiveType
    {
        LineList = 2
    }

    [Flags]
    /// <summary>
    /// What a vertex holds (a flexible vertex format).
    /// </summary>
    public enum VertexFormats
    {
        Position = 0x002,
        Diffuse = 0x040
    }

    /// <summary>
    /// The settings of the presented picture, as given to the Device constructor and Reset.
    /// </summary>
    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public Format BackBufferFormat { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public MultiSampleType MultiSample { get; set; }
    }

    /// <summary>
    /// The adapters: one, the default, able to do everything asked.
    /// </summary>
    public static class Manager
    {
        public static AdapterListCollection Adapters { get; } = new AdapterListCollection();

        public static Caps GetDeviceCaps(int Adapter, DeviceType DeviceType)
        {
            // These are fixed values, whereas Managed DirectX queries the adapter and reports its
            // real capabilities and format support.
            return new Caps();
        }

        public static bool CheckDeviceType(int Adapter, DeviceType DeviceType, Format DisplayFormat, Format BackBufferFormat, bool Windowed)
        {
            return true;
        }

        public static bool CheckDeviceFormat(int Adapter, DeviceType DeviceType, Format AdapterFormat, Usage Usage, ResourceType ResourceType, DepthFormat CheckFormat)
        {
            return true;
        }

        public static bool CheckDeviceMultiSampleType(int Adapter, DeviceType DeviceType, Format SurfaceFormat, bool Windowed, MultiSampleType MultiSampleType)
        {
            return true;
        }
    }

    /// <summary>
    /// The adapters of the machine: here only the default one.
    /// </summary>
    public class AdapterListCollection
    {
        public AdapterInformation Default { get; } = new AdapterInformation();
    }

    /// <summary>
    /// One adapter.
    /// </summary>
    public class AdapterInformation
    {
        /// <summary>
        /// The adapter's ordinal: 0, the only one.
        /// </summary>
        public int Adapter
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// What an adapter can do.
    /// </summary>
    public struct Caps
    {
        public DeviceCaps DeviceCaps
        {
            get { return new DeviceCaps(); }
        }
    }

    /// <summary>
    /// What a device can do: hardware transform and lighting.
    /// </summary>
    public struct DeviceCaps
    {
        public bool SupportsHardwareTransformAndLight
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The colours of a surface under light.
    /// </summary>
    public struct Material
    {
        public Color Diffuse;
        public Color Ambient;
    }

    /// <summary>
    /// The ready-made vertex layouts.
    /// </summary>
    public static class CustomVertex
    {
        /// <summary>
        /// A vertex with a position and a colour (an ARGB value), as for lines.
        /// </summary>
        public struct PositionColored
        {
            public Vector3 Position;
            public int Color;
        }
    }

    /// <summary>
    /// The world, view and projection transforms of a device.
    /// </summary>
    public class Transforms
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
    }

    /// <summary>
    /// The render states of a device that the simulator sets.
    /// </summary>
    public class RenderStates
    {
        public Cull CullMode { get; set; }
        public bool Clipping { get; set; }
        public bool Lighting { get; set; }
        public Color Ambient { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
    }

    /// <summary>
    /// The filters of one texture sampler.
    /// </summary>
    public class SamplerStateManager
    {
        public TextureFilter MinFilter { get; set; }
        public TextureFilter MagFilter { get; set; }
        public TextureFilter MipFilter { get; set; }
    }

    /// <summary>
    /// How one texture stage blends colour and alpha.
    /// </summary>
    public class TextureStateManager
    {
        public TextureArgument ColorArgument1 { get; set; }
        public TextureArgument ColorArgument2 { get; set; }
        public TextureOperation ColorOperation { get; set; }
        public TextureArgument AlphaArgument1 { get; set; }
        public TextureArgument AlphaArgument2 { get; set; }
        public TextureOperation AlphaOperation { get; set; }
    }

    /// <summary>
    /// One light of a device.
    /// </summary>
    public class Light
    {
        public bool Enabled { get; set; }
        public LightType Type { get; set; }
        public Color Diffuse { get; set; }
        public Color Specular { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public float Range { get; set; }
        public float Attenuation0 { get; set; }
        public float Attenuation1 { get; set; }
        public float Attenuation2 { get; set; }

        /// <summary>
        /// Hands the light's settings to the device: here they are simply kept.
        /// </summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// The numbered lights, samplers or texture stages of a device: each is made when first asked for
    /// and then kept, so that what is set on it stays.
    /// </summary>
    public class DeviceStateCollection<T> where T : new()
    {
        private readonly Dictionary<int, T> Items = new Dictionary<int, T>();

        public T this[int Index]
        {
            get
            {
                if (!Items.TryGetValue(Index, out T Item))
                {
                    Item = new T();
                    Items[Index] = Item;
                }
                return Item;
            }
        }
    }

    /// <summary>
    /// A rendering device: keeps its transforms, states, lights and material; draws nothing.
    /// </summary>
    public class Device : IDisposable
    {
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;

        public Transforms Transform { get; } = new Transforms();
        public RenderStates RenderState { get; } = new RenderStates();
        public DeviceStateCollection<SamplerStateManager> SamplerState { get; } = new DeviceStateCollection<SamplerStateManager>();
        public DeviceStateCollection<TextureStateManager> TextureState { get; } = new DeviceStateCollection<TextureStateManager>();
        public DeviceStateCollection<Light> Lights { get; } = new DeviceStateCollection<Light>();
        public Material Material { get; set; }
        public VertexFormats VertexFormat { get; set; }

        /// <summary>
        /// All arguments are ignored here; Managed DirectX creates a device for the window and
        /// throws when it cannot.
        /// </summary>
        public Device(int Adapter, DeviceType DeviceType, IntPtr RenderWindowHandle, CreateFlags BehaviorFlags, PresentParameters[] PresentationParameters)
        {
        }

        /// <summary>
        /// Resets the device: raises DeviceLost, then DeviceReset (when the simulator builds its meshes).
        /// </summary>
        public void Reset(PresentParameters[] PresentationParameters)
        {
            // This only raises the two events in turn and applies none of the parameters.
            DeviceLost?.Invoke(this, EventArgs.Empty);
            DeviceReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the device can render: always, with Result 0 (D3D_OK).
        /// </summary>
        public bool CheckCooperativeLevel(out int Result)
        {
            // Always reports a usable device, unlike Direct3D, which returns false with an error
            // code when the device is lost.
            Result = 0;
            return true;
        }

        public void Clear(ClearFlags Flags, Color Color, float ZDepth, int Stencil)
        {
        }

        public void BeginScene()
        {
        }

        public void SetTexture(int Stage, Texture Texture)
        {
        }

        public void DrawUserPrimitives(PrimitiveType PrimitiveType, int PrimitiveCount, object VertexStreamZeroData)
        {
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// Empty here, so nothing is shown; Direct3D presents the back buffer.
        /// </summary>
        public void Present()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Thrown when the device is lost (never, here).
    /// </summary>
    public class DeviceLostException : DirectXException
    {
    }

    /// <summary>
    /// Thrown when a lost device can be reset but was not yet (never, here).
    /// </summary>
    public class DeviceNotResetException : DirectXException
    {
    }
}
