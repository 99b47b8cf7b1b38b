/// <summary>
/// Four directions valued 0 to 3, with opposites paired, so XOR with 1 flips them (UP 0 gives DOWN
/// 1).
/// </summary>
public enum DIRECTIONS_4
{
    UP = 0,
    DOWN = 1,
    LEFT = 2,
    RIGHT = 3,
}
