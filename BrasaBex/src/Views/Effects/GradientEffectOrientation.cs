/*
 * Lists four gradient directions: horizontal, vertical, diagonal and anti-diagonal.
 */
namespace BrasaBex.Views.Effects
{
    public enum GradientEffectOrientation
    {
        Horizontal,
        Vertical,
        Diagonal,
        AntiDiagonal
    }
}
