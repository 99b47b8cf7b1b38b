/// <summary>
/// Eight directions clockwise from UP = 0, so adding 4 modulo 8 gives the opposite (UP 0 to DOWN
/// 4).
/// </summary>
public enum DIRECTIONS_8
{
    UP = 0,
    UP_RIGHT = 1,
    RIGHT = 2,
    DOWN_RIGHT = 3,
    DOWN = 4,
    DOWN_LEFT = 5,
    LEFT = 6,
    UP_LEFT = 7,
}
