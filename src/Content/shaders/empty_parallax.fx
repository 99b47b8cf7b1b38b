// Placeholder effect: passes the sprite colour through.
// Parameters the game sets:
float2 offset;

sampler TextureSampler : register(s0);

float4 PixelShaderFunction(float2 texCoord : TEXCOORD0, float4 color : COLOR0) : COLOR0
{
    return tex2D(TextureSampler, texCoord) * color;
}

technique PassThrough
{
    pass Pass0
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}
