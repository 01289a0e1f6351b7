// The scene's effect, compiled as fx_5_0 by SceneManager.Initialize: the colour map lit by the
// light at lightPosition through the normal map, over the vertices ZD3DObject packs.
matrix worldMatrix;
matrix viewMatrix;
matrix projectionMatrix;
float3 lightPosition;
float ambientValue;
float spotIntensity;
float alpha;
Texture2D colorTexture;
Texture2D normalTexture;

SamplerState linearSampler
{
    Filter = MIN_MAG_MIP_LINEAR;
    AddressU = Wrap;
    AddressV = Wrap;
};

struct VertexIn
{
    float3 pos : POSITION;
    float2 tex : TEXCOORD0;
    float3 normal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

struct PixelIn
{
    float4 pos : SV_POSITION;
    float2 tex : TEXCOORD0;
    float3 worldPos : TEXCOORD1;
    float3 normal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

PixelIn VS(VertexIn input)
{
    PixelIn output;
    float4 world = mul(float4(input.pos, 1), worldMatrix);
    output.pos = mul(mul(world, viewMatrix), projectionMatrix);
    output.worldPos = world.xyz;
    output.tex = input.tex;
    output.normal = mul(input.normal, (float3x3)worldMatrix);
    output.tangent = mul(input.tangent, (float3x3)worldMatrix);
    output.binormal = mul(input.binormal, (float3x3)worldMatrix);
    return output;
}

float4 PS(PixelIn input) : SV_Target
{
    float3 bump = normalTexture.Sample(linearSampler, input.tex).xyz * 2 - 1;
    float3 normal = normalize(bump.x * input.tangent + bump.y * input.binormal + bump.z * input.normal);
    float diffuse = saturate(dot(normal, normalize(lightPosition - input.worldPos))) * spotIntensity;
    float4 color = colorTexture.Sample(linearSampler, input.tex);
    return float4(color.rgb * saturate(ambientValue + diffuse), color.a * alpha);
}

technique11 Render
{
    pass P0
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetPixelShader(CompileShader(ps_5_0, PS()));
    }
}
