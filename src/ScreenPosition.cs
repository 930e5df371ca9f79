// The nine screen positions that ScreenPlacementExtension places an object at.
public enum ScreenPosition
{
    UpperLeft, UpperMiddle, UpperRight,
    Left, Middle, Right,
    LowerLeft, LowerMiddle, LowerRight
}
