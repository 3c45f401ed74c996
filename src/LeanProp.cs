/// <summary>
/// Lists position, single-axis, scale and color properties as enum values.
/// </summary>
public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}
