/*
 * Compiles an effect file and builds, from the signature of its first technique's first pass, the
 * input layout for 56-byte vertices. CompileShader must run before Set3DModel and Render, which
 * read the effect it stores. For each draw Set3DModel writes the world matrix and alpha, then
 * Render writes camera and light values, binds the layout, applies the pass and draws from the
 * index and vertex buffers already bound on the context. Values set in the effect reach the GPU
 * only through the Apply in Render.
 */
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;
using SlimDX.Direct3D11;
using Device = SlimDX.Direct3D11.Device;

namespace LittleBigTable
{
    /// <summary>
    /// The scene's effect, its first pass and the input layout of ZD3DObject's 14-float vertices.
    /// </summary>
    public class Shader
    {
        private Effect effect;
        private EffectPass pass;
        private InputLayout layout;

        public void CompileShader(Device device, string fileName, string profile)
        {
            using (ShaderBytecode bytecode = ShaderBytecode.CompileFromFile(fileName, profile, ShaderFlags.None, EffectFlags.None))
            {
                effect = new Effect(device, bytecode);
            }
            // Layout offsets are bytes: position takes 12, so TEXCOORD starts at 12, NORMAL at 12
            // + 8 = 20, TANGENT at 32 and BINORMAL at 44, ending at 56 bytes, the 14 floats per
            // vertex.
            pass = effect.GetTechniqueByIndex(0).GetPassByIndex(0);
            // Position 3, texture 2, normal 3, tangent 3 and binormal 3 floats, as ZD3DObject packs them.
            layout = new InputLayout(device, pass.Description.Signature, new[] {
                new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 12, 0),
                new InputElement("NORMAL", 0, Format.R32G32B32_Float, 20, 0),
                new InputElement("TANGENT", 0, Format.R32G32B32_Float, 32, 0),
                new InputElement("BINORMAL", 0, Format.R32G32B32_Float, 44, 0) });
        }

        public Effect GetEffect()
        {
            return effect;
        }

        public void Set3DModel(Device device, Vector3 position, Vector3 scale, Quaternion rotation, float alpha)
        {
            // SlimDX multiplies row vectors, so a vertex is scaled, then rotated, then moved; with
            // scale 2, no rotation and position (1, 0, 0), the vertex (1, 0, 0) ends at (3, 0, 0).
            Matrix world = Matrix.Scaling(scale) * Matrix.RotationQuaternion(rotation) * Matrix.Translation(position);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(world);
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
        }

        public void Render(Device device, Lighting lighting, Camera camera, int indexCount)
        {
            effect.GetVariableByName("viewMatrix").AsMatrix().SetMatrix(camera.GetViewMatrix());
            effect.GetVariableByName("projectionMatrix").AsMatrix().SetMatrix(camera.GetProjectionMatrix());
            effect.GetVariableByName("lightPosition").AsVector().Set(lighting.GetLightPosition());
            effect.GetVariableByName("ambientValue").AsScalar().Set(lighting.GetAmbientValue());
            effect.GetVariableByName("spotIntensity").AsScalar().Set(lighting.GetSpotIntensity());
            device.ImmediateContext.InputAssembler.InputLayout = layout;
            pass.Apply(device.ImmediateContext);
            // Draws indexCount indices from the start of the bound index buffer with no base
            // vertex offset.
            device.ImmediateContext.DrawIndexed(indexCount, 0, 0);
        }
    }
}
