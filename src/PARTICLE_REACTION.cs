/// <summary>
/// Reactions valued as bit flags; NONE is 0, meaning no flag set.
/// </summary>
public enum PARTICLE_REACTION
{
    NONE = 0,
    DELETE = 1,
    BOUNCE = 2,
    SLIDE = 4,
}
