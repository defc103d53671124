public enum SwipeDirection
{
    Null,
    Up,
    Down,
    Left,
    Right
}
