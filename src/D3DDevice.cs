/*
 * Creates a windowed Direct3D 11 device and swap chain on one window handle, binds a back-buffer
 * render target with a 32-bit float depth buffer, sets one full-window viewport, and acquires
 * DirectInput keyboard and mouse on the same window. CreateDevice must run before any other
 * member, since each of them uses the fields it sets. A frame is cleared with BeginScene and shown
 * with EndScene; UnBindMap clears the effect's texture slots between them.
 */
using System;
using SlimDX;
using SlimDX.DXGI;
using SlimDX.Direct3D11;
using SlimDX.DirectInput;
using Device = SlimDX.Direct3D11.Device;
using Resource = SlimDX.Direct3D11.Resource;

namespace LittleBigTable
{
    /// <summary>
    /// The Direct3D 11 device and swap chain of one window, with its render target, depth buffer and
    /// viewport, and the DirectInput keyboard and mouse on that window.
    /// </summary>
    public class D3DDevice
    {
        private Device device;
        private SwapChain swapChain;
        private RenderTargetView renderTarget;
        private DepthStencilView depthStencil;
        private Keyboard keyboard;
        private Mouse mouse;

        /// <summary>
        /// Read afresh on each use, so it is current wherever Render asks.
        /// </summary>
        public KeyboardState keyboardState
        {
            get { return keyboard.GetCurrentState(); }
        }

        /// <summary>
        /// width and height size the back buffer, the depth buffer and the viewport alike; the
        /// render target and depth view bound together by SetTargets must have the same size, so
        /// these should be the window's client size.
        /// </summary>
        public void CreateDevice(IntPtr handle, int width, int height)
        {
            SwapChainDescription description = new SwapChainDescription()
            {
                BufferCount = 1,
                ModeDescription = new ModeDescription(width, height, new Rational(60, 1), Format.R8G8B8A8_UNorm),
                Usage = Usage.RenderTargetOutput,
                OutputHandle = handle,
                SampleDescription = new SampleDescription(1, 0),
                IsWindowed = true,
                SwapEffect = SwapEffect.Discard
            };
            Device.CreateWithSwapChain(DriverType.Hardware, DeviceCreationFlags.None, description, out device, out swapChain);
            // Disposing the back buffer drops only this reference; the render target view made
            // from it holds its own.
            using (Texture2D backBuffer = Resource.FromSwapChain<Texture2D>(swapChain, 0))
            {
                renderTarget = new RenderTargetView(device, backBuffer);
            }
            // D32_Float has no stencil bits, which is why BeginScene clears only the depth.
            Texture2D depthBuffer = new Texture2D(device, new Texture2DDescription()
            {
                Width = width,
                Height = height,
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.D32_Float,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.DepthStencil
            });
            depthStencil = new DepthStencilView(device, depthBuffer);
            device.ImmediateContext.OutputMerger.SetTargets(depthStencil, renderTarget);
            device.ImmediateContext.Rasterizer.SetViewports(new Viewport(0, 0, width, height, 0.0f, 1.0f));

            DirectInput input = new DirectInput();
            keyboard = new Keyboard(input);
            // Nonexclusive and Background let the devices be read while the window lacks focus and
            // leave them shared with other programs.
            keyboard.SetCooperativeLevel(handle, CooperativeLevel.Nonexclusive | CooperativeLevel.Background);
            keyboard.Acquire();
            mouse = new Mouse(input);
            mouse.SetCooperativeLevel(handle, CooperativeLevel.Nonexclusive | CooperativeLevel.Background);
            mouse.Acquire();
        }

        public Device GetDevice()
        {
            return device;
        }

        public MouseState GetMouseState()
        {
            return mouse.GetCurrentState();
        }

        public void BeginScene(Effect effect)
        {
            device.ImmediateContext.ClearRenderTargetView(renderTarget, new Color4(0.0f, 0.0f, 0.0f));
            // Depth is reset to 1.0, the far end of the 0 to 1 range given to the viewport in
            // CreateDevice.
            device.ImmediateContext.ClearDepthStencilView(depthStencil, DepthStencilClearFlags.Depth, 1.0f, 0);
        }

        /// <summary>
        /// Unbinds the texture maps that the objects set on the effect.
        /// </summary>
        public void UnBindMap(Effect effect)
        {
            // Setting null alone changes only the effect variable; the Apply below pushes the
            // empty slots to the device context.
            effect.GetVariableByName("colorTexture").AsResource().SetResource(null);
            effect.GetVariableByName("normalTexture").AsResource().SetResource(null);
            effect.GetTechniqueByIndex(0).GetPassByIndex(0).Apply(device.ImmediateContext);
        }

        public void EndScene()
        {
            // A sync interval of 0 shows the frame at once, without waiting for the vertical
            // blank.
            swapChain.Present(0, PresentFlags.None);
        }
    }
}
