/*
 * Numbered text effects: none, fade in, fade out, or both.
 */
namespace LittleBigTable
{
    public enum TextEffect
    {
        NONE = 0,

        FADE_IN = 1,

        FADE_OUT = 2,

        FADE_IN_OUT = 3,
    }
}
