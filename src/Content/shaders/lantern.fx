// Placeholder effect: passes the sprite colour through.
// Parameters the game sets:
float size;
float aspectRatio;
float2 lanternPosition;
float2 lanternPositions[10];
float lanternDistances[10];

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
