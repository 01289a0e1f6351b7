// Stand-in for SlimDX's Direct3D 11, DXGI, D3DCompiler, Direct2D and Direct3D10 wrappers: a renderer
// that draws nothing, with only the members LittleBigTable calls. The members that load a named file
// (compiling an effect file, a texture from a file) read that file, and fail when it is missing.
using System;
using System.IO;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;

namespace SlimDX
{
    public class ComObject : IDisposable
    {
        /// <summary>
        /// Releases nothing here, whereas SlimDX's Dispose releases the wrapped COM interface.
        /// </summary>
        public void Dispose() { }
    }

    public struct Color4
    {
        public float Red, Green, Blue;

        public Color4(float red, float green, float blue) { Red = red; Green = green; Blue = blue; }
    }
}

namespace SlimDX.DXGI
{
    public enum Format { R8G8B8A8_UNorm, D32_Float, R16_UInt, R32G32_Float, R32G32B32_Float }
    public enum Usage { RenderTargetOutput }
    public enum SwapEffect { Discard }
    public enum PresentFlags { None }

    public struct Rational
    {
        public Rational(int numerator, int denominator) { }
    }

    public struct SampleDescription
    {
        public SampleDescription(int count, int quality) { }
    }

    public struct ModeDescription
    {
        public ModeDescription(int width, int height, Rational refreshRate, Format format) { }
    }

    public class SwapChainDescription
    {
        public int BufferCount { get; set; }
        public ModeDescription ModeDescription { get; set; }
        public Usage Usage { get; set; }
        public IntPtr OutputHandle { get; set; }
        public SampleDescription SampleDescription { get; set; }
        public bool IsWindowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
    }

    public class SwapChain : ComObject
    {
        public void Present(int syncInterval, PresentFlags flags) { }
    }

    public class Surface : ComObject { }
}

namespace SlimDX.D3DCompiler
{
    public enum ShaderFlags { None }
    public enum EffectFlags { None }

    public class ShaderBytecode : ComObject
    {
        internal byte[] Source;

        public static ShaderBytecode CompileFromFile(string fileName, string profile, ShaderFlags shaderFlags, EffectFlags effectFlags)
        {
            // Nothing is compiled: the file's bytes are kept as they are, so HLSL errors pass
            // unnoticed here, whereas SlimDX throws a CompilationException for them.
            return new ShaderBytecode { Source = File.ReadAllBytes(fileName) };
        }
    }

    public class ShaderSignature : ComObject { }
}

namespace SlimDX.Direct3D11
{
    public enum DriverType { Hardware }
    public enum DeviceCreationFlags { None }
    [Flags] public enum BindFlags { None = 0, VertexBuffer = 1, IndexBuffer = 2, DepthStencil = 64 }
    public enum CpuAccessFlags { None }
    public enum ResourceOptionFlags { None }
    public enum ResourceUsage { Default }
    public enum PrimitiveTopology { TriangleList }
    public enum DepthStencilClearFlags { Depth = 1 }

    public class Device : ComObject
    {
        public DeviceContext ImmediateContext { get; private set; }

        public static void CreateWithSwapChain(DriverType driverType, DeviceCreationFlags flags, SwapChainDescription description, out Device device, out SwapChain swapChain)
        {
            // No device or swap chain stands behind these objects, so creation never fails here,
            // whereas SlimDX throws when Direct3D 11 can't create them.
            device = new Device { ImmediateContext = new DeviceContext() };
            swapChain = new SwapChain();
        }
    }

    public class DeviceContext : ComObject
    {
        public InputAssemblerWrapper InputAssembler { get; } = new InputAssemblerWrapper();
        public OutputMergerWrapper OutputMerger { get; } = new OutputMergerWrapper();
        public RasterizerWrapper Rasterizer { get; } = new RasterizerWrapper();

        public void ClearRenderTargetView(RenderTargetView view, Color4 color) { }
        public void ClearDepthStencilView(DepthStencilView view, DepthStencilClearFlags flags, float depth, byte stencil) { }
        public void DrawIndexed(int indexCount, int startIndex, int baseVertex) { }
    }

    public class InputAssemblerWrapper
    {
        public PrimitiveTopology PrimitiveTopology { get; set; }
        public InputLayout InputLayout { get; set; }

        public void SetVertexBuffers(int slot, VertexBufferBinding binding) { }
        public void SetIndexBuffer(Buffer buffer, Format format, int offset) { }
    }

    public class OutputMergerWrapper
    {
        public void SetTargets(DepthStencilView depthStencilView, RenderTargetView renderTargetView) { }
    }

    public class RasterizerWrapper
    {
        public void SetViewports(Viewport viewport) { }
    }

    public struct Viewport
    {
        public Viewport(float x, float y, float width, float height, float minZ, float maxZ) { }
    }

    public class Resource : ComObject
    {
        public static T FromSwapChain<T>(SwapChain swapChain, int index) where T : Resource, new() { return new T(); }
    }

    public class BufferDescription
    {
        public BindFlags BindFlags { get; set; }
        public CpuAccessFlags CpuAccessFlags { get; set; }
        public ResourceOptionFlags OptionFlags { get; set; }
        public int SizeInBytes { get; set; }
        public ResourceUsage Usage { get; set; }
    }

    public class Buffer : Resource
    {
        /// <summary>
        /// The data stream and the description are ignored here, whereas SlimDX copies the stream's
        /// contents into a new GPU buffer of that size.
        /// </summary>
        public Buffer(Device device, DataStream data, BufferDescription description) { }
    }

    public class Texture2DDescription
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int MipLevels { get; set; }
        public int ArraySize { get; set; }
        public Format Format { get; set; }
        public SampleDescription SampleDescription { get; set; }
        public ResourceUsage Usage { get; set; }
        public BindFlags BindFlags { get; set; }
    }

    public class Texture2D : Resource
    {
        public Texture2D() { }
        public Texture2D(Device device, Texture2DDescription description) { }

        public static Texture2D FromFile(Device device, string fileName)
        {
            // The bytes are not decoded, so a file that isn't an image still passes here, whereas
            // SlimDX throws when it can't load the file as a texture.
            File.ReadAllBytes(fileName);
            return new Texture2D();
        }
    }

    public class RenderTargetView : ComObject
    {
        public RenderTargetView(Device device, Resource resource) { }
    }

    public class DepthStencilView : ComObject
    {
        public DepthStencilView(Device device, Resource resource) { }
    }

    public class ShaderResourceView : ComObject
    {
        public ShaderResourceView(Device device, Resource resource) { }
    }

    public struct VertexBufferBinding
    {
        public VertexBufferBinding(Buffer buffer, int stride, int offset) { }
    }

    public struct InputElement
    {
        public InputElement(string name, int index, Format format, int offset, int slot) { }
    }

    public class InputLayout : ComObject
    {
        public InputLayout(Device device, ShaderSignature signature, InputElement[] elements) { }
    }

    public class Effect : ComObject
    {
        public Effect(Device device, ShaderBytecode data) { }

        public EffectTechnique GetTechniqueByIndex(int index) { return new EffectTechnique(); }
        public EffectVariable GetVariableByName(string name) { return new EffectVariable(); }
    }

    public class EffectTechnique
    {
        public EffectPass GetPassByIndex(int index) { return new EffectPass(); }
    }

    public class EffectPass
    {
        public EffectPassDescription Description { get; } = new EffectPassDescription();

        public void Apply(DeviceContext context) { }
    }

    public class EffectPassDescription
    {
        public ShaderSignature Signature { get; } = new ShaderSignature();
    }

    public class EffectVariable
    {
        public EffectResourceVariable AsResource() { return new EffectResourceVariable(); }
        public EffectMatrixVariable AsMatrix() { return new EffectMatrixVariable(); }
        public EffectScalarVariable AsScalar() { return new EffectScalarVariable(); }
        public EffectVectorVariable AsVector() { return new EffectVectorVariable(); }
    }

    public class EffectResourceVariable : EffectVariable
    {
        public void SetResource(ShaderResourceView view) { }
    }

    public class EffectMatrixVariable : EffectVariable
    {
        public void SetMatrix(Matrix matrix) { }
    }

    public class EffectScalarVariable : EffectVariable
    {
        public void Set(float value) { }
    }

    public class EffectVectorVariable : EffectVariable
    {
        public void Set(Vector3 value) { }
    }
}

namespace SlimDX.Direct3D10
{
    public class Device : ComObject { }
    public class Resource : ComObject { }
}

namespace SlimDX.Direct2D
{
    public class RenderTarget : ComObject { }
}
